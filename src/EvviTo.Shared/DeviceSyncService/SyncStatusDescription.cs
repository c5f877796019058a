/*
 * Maps each sync status to the text shown for it. The table is filled once by the static
 * constructor.
 */
using System.Collections.Generic;

namespace EvviTo.Shared
{
    public static class SyncStatusDescription
    {
        /// <summary>
        /// Looking up, through the indexer, a status that was not added here throws
        /// KeyNotFoundException.
        /// </summary>
        public static Dictionary<SyncStatus, string> LookUp;

        static SyncStatusDescription ()
        {
            LookUp = new Dictionary<SyncStatus, string>();
            LookUp.Add(SyncStatus.NoPairedDevicesFound,
                       "No paired devices found. Make sure you pair Airbrio device with this device.");
            LookUp.Add(SyncStatus.SearchingForDevice, "Searching for devices");
            LookUp.Add(SyncStatus.GettingEvents, "Getting latest events from device");
            LookUp.Add (SyncStatus.StoringEvents, "Storing events");
            LookUp.Add(SyncStatus.ErrorSearchingForPairedDevices,
                       "Error searching for paired devices. Check that you have paired an Airbrio device with " +
                       "this device. If the error persists please contact customer services.");
            LookUp.Add(SyncStatus.EventsStoredLocally, "Events stored locally");
            // Storage on the server and full completion show the same text.
            LookUp.Add(SyncStatus.EventsStoredOnServer, "Device Sync Complete");
			LookUp.Add (SyncStatus.SyncComplete, "Device Sync Complete");
        }
    }
}
