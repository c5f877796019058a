/*
 * Fixed user-facing error texts. The paired-devices message is used when the API request for
 * devices fails.
 */
namespace EvviTo.Shared
{
    public class ExceptionMessages
    {
        public const string ApiErrorWhenRetrievingPairedDevices = "There was an api error when retrieving paired devices.";
        public const string ErrorProcessingLatestDeviceEventsResponse = "There was an error processing the latest events from the device";
		/// <summary>
		/// The blank line before the last sentence comes from the two embedded newline characters.
		/// </summary>
		public const string UnknownErrorWhenSyncingWithDevice = "There was an error when syncing with your Airbrio device. " +
                "Ensure your Airbrio device is in sync mode and bluetooth is enabled on this device. " + 
                "\n\nTo place your Airbrio device in sync mode hold the button on it until all lights are displayed then release.";
    }
}
