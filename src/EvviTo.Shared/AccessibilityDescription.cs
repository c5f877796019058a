/*
 * Defines fixed label strings for pairing, login, registration and Bluetooth controls, so that
 * every screen refers to one shared value per control.
 */
namespace EvviTo.Shared
{
    /// <summary>
    /// All members are const, so their values are copied into each assembly that uses them at
    /// compile time. Changing a label means rebuilding those assemblies too.
    /// </summary>
    public class AccessibilityDescription
    {
        public const string PairNewDeviceButton = "Pair New Device";
        public const string CompletePairingButton = "Complete Pairing";
        public const string PairButton = "Pair";
        public const string SearchAgainButton = "Search Again";
        public const string EmailAddressTextField = "Email Address";
        public const string PasswordTextField = "Password";
        public const string LoginButton = "Login";
        public const string ForgotPasswordButton = "Forgot Password";
        public const string RegisterForAccountButton = "Register For Account";
        public const string EnableBluetoothButton = "Enable Bluetooth";
        public const string FindDevicesButton = "Find Devices";
        public const string RemoveDeviceButton = "Remove Device";
        public const string DevicePairingInstructions = "Device Pairing Instructions";
        public const string TryAgainButton = "Try Again";
    }
}
