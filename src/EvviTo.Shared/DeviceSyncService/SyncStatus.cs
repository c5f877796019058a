/*
 * Steps and outcomes of a device sync, from looking for a paired device to where events were
 * stored.
 */
namespace EvviTo.Shared
{
    public enum SyncStatus
    {
        NoPairedDevicesFound,
        SearchingForDevice,
        GettingEvents,
        StoringEvents,
        ErrorSearchingForPairedDevices,
        EventsStoredLocally,
        EventsStoredOnServer,
        SyncComplete
    }
}
