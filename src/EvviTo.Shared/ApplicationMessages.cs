/*
 * Collects the user-facing text shown in alerts and instructions, grouped by the situation that
 * triggers each message: listing paired devices, searching, Bluetooth support, pairing, removal,
 * patient prerequisites and syncing.
 */
namespace EvviTo.Shared
{
    /// <summary>
    /// Every message is a const string, so its text is compiled into each caller. Editing a message
    /// requires rebuilding the assemblies that use it.
    /// </summary>
    public class ApplicationMessages
    {
        public const string BeforePairing = "You are about to pair with your Airbrio Device. Please avoid interacting with your Airbrio and mobile devices whilst pairing takes place.";
        /// <summary>
        /// Shares its exact text with UserMessageWhenNoInternetAndGettingPairedDevices, but the two
        /// are separate constants, so changing one leaves the other as it is.
        /// </summary>
        public const string NoInternetConnectionErrorMessage = "No Internet Connection Detected. Please check your device settings and try again.";

        public const string UserMessageWhenNoInternetAndGettingPairedDevices = "No Internet Connection Detected. Please check your device settings and try again.";
        public const string UserMessageWhenGettingGeneralErrorGettingPairedDevices = "Unable to show paired devices as there was an error. Please try again later.";
        /// <summary>
        /// These two explain an empty paired-device list and point the user at the step still
        /// missing: pairing, or adding a patient first.
        /// </summary>
        public const string UserMessageWhenNoPairedDevices = "To get started with Airbrio you must pair with your Airbrio device";
        public const string UserMessageWhenNoPatientsOnAccountOnPairedDevices = "You must add patient details before you can pair with the Airbrio device";

        public const string UnknownErrorWhenSearchingForAvailableDevices = "There was an error when searching for available Bluetooth devices. Check your device settings and try again.";
        public const string CannotSearchBluetoothDevicesAsNotEnabled = "It is not possible to search for Bluetooth Devices as Bluetooth is not enabled on this device";
        public const string UnknownErrorMessage = "There was an unknown error. If the problem persists please contact customer services.";
        /// <summary>
        /// MainViewModel shows this through ShowErrorAlert when authenticationService.Logout
        /// throws. It therefore appears under the title Error, and NavigateToView is not called.
        /// </summary>
        public const string LogoutErrorMessage = "There was an error when logging out. If the problem persists please contact customer services.";

        public const string BluetoothNotSupportedMessage = "This device is incompatible with your Airbrio device as it does not support Bluetooth.";
        public const string BluetoothCannotBeEnabledMessage = "Bluetooth cannot be enabled on this device. Check your device settings. For instance, do you have flight mode enabled?";

        public const string BluetoothDevicePairiedWithAnotherPatientMessage = "This EvviTo device has been paired with a different patient. Please contact customer services or select a different device.";
        public const string BluetoothDevicePairingErrorMessage = "There was an error pairing with your EvviTo device. Check that your mobile device is connected to the internet and that bluetooth is enabled.";

        public const string ErrorWhenGettingMyDevices = "There was an error when checking for your paired devices. If the problem persists please contact customer service.";
        /// <summary>
        /// Worded as a yes-or-no question, like EnableBluetoothToSync, so it can be passed to
        /// ShowConfirmationAlert, which returns an IObservable&lt;bool&gt;.
        /// </summary>
        public const string ConfirmDeviceRemoval = "You are about to remove this device from your account. Are you sure you wish to continue?";
        public const string ErrorRemovingDevice = "These was an error removing your device. Please contact customer services if the problem persists.";

        public const string FindingDevicesToPairInstructions = "Select your device and Pair or if your Airbrio device is not found ensure it is turned on and Search Again";
        public const string PairingInstructions = "Pairing with your device. This may take a couple of minutes. Please wait";

        /// <summary>
        /// These are two separate refusals: one for a patient whose registration is incomplete, and
        /// one for when no patient details are available at all.
        /// </summary>
        public const string CannotPairDevicesWithIncompletePatient = "You must complete patient registration before you can pair your device.";
        public const string CannotPairDevicesWhenNoPatient = "You cannot pair with a device at this time as no patient details are available. Check that your internet connection is available.";

        /// <summary>
        /// Pairs with UnableToSyncAsBluetoothNotEnabled: this one offers to enable Bluetooth, while
        /// that one is a plain statement with no choice.
        /// </summary>
        public const string EnableBluetoothToSync = "You must enable bluetooth before syncing with your device. Do you want to enable it now?";
        public const string UnableToSyncAsBluetoothNotEnabled = "You must enable bluetooth before syncing with your device";
        public const string NeedInternetToSync = "No internet connection detected. You must be connected to the internet to sync with your Airbrio device. Check your settings and try again.";
        public const string SyncStarting = "Starting to sync with device";
    }
}
