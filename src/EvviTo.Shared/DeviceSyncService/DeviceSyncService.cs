/*
 * Syncs every paired device in turn and reports progress as a stream of SyncStatus values. Sync
 * fetches the device list and queues it. Devices are then handled one at a time: read new events,
 * store them if there are any, and move on to the next device. The last device ends with
 * SyncComplete. A device-list error ends the stream normally after an error status, while
 * event-read and storage errors end it with an exception. Calling Sync while a run is active
 * returns the same stream.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace EvviTo.Shared
{
    public class DeviceSyncService : IDeviceSyncService, IDisposable
    {
        private IDeviceSyncDeviceRetriever deviceRetriever;
        private IDeviceEventRetriever eventRetriever;
        private IDeviceEventStorer eventStorer;
        /// <summary>
        /// The subject is non-null only while a run is active. CleanUp clears it so the next Sync
        /// starts a new run.
        /// </summary>
        private ReplaySubject<SyncStatus> statusSubject;
        private Queue<PairedDevice> devicesToSync;
        private bool isLastDevice;
        private IDisposable deviceListener;
        private IDisposable eventListener;
        private IDisposable storageListener;
	    private bool disposed;

		public DeviceSyncService(IDeviceSyncDeviceRetriever deviceRetriever, IDeviceEventRetriever eventRetriever,
                                 IDeviceEventStorer eventStorer)
		{
		    this.deviceRetriever = deviceRetriever;
		    this.eventRetriever = eventRetriever;
		    this.eventStorer = eventStorer;
		}

		public IObservable<SyncStatus> Sync()
		{
		    // Returns the active run's stream instead of starting a second run. Because it is a
		    // ReplaySubject, late subscribers also see earlier statuses.
		    if (statusSubject != null) return statusSubject;

		    // The subject is kept in a local because a retriever that answers synchronously may
		    // finish the run and clear the field before Sync returns.
		    var createdSubject = statusSubject = new ReplaySubject<SyncStatus>();

		    deviceListener = deviceRetriever.GetDevices()
		                                    .Subscribe(pairedDevices => OnPairedDevicesFound(pairedDevices),
		                                               error => OnErrorFindingDevices(error));

		    return createdSubject;
		}

		private void OnErrorFindingDevices(Exception error)
		{
		    // NoMatchingPairedDevicesException, raised by the filtering retriever, maps to
		    // NoPairedDevicesFound. Every other error maps to ErrorSearchingForPairedDevices.
		    if (error is NoMatchingPairedDevicesException)
		    {
		        PublishStatus(SyncStatus.NoPairedDevicesFound);
		    }
		    else
		    {
		        PublishStatus(SyncStatus.ErrorSearchingForPairedDevices);
		    }

		    statusSubject.OnCompleted();
		    CleanUp();
		}

		private void OnPairedDevicesFound(List<PairedDevice> pairedDevices)
		{
		    devicesToSync = new Queue<PairedDevice>(pairedDevices);
		    // Starts with the first device while the rest wait in the queue.
		    GetEvents(devicesToSync.Dequeue());
		}

		private void GetEvents(PairedDevice device)
		{
		    // The flag is set before the read starts so CompleteSync knows whether to move on.
		    // With three devices it is false, false, then true.
		    isLastDevice = devicesToSync.Count == 0;
		    PublishStatus(SyncStatus.GettingEvents);

		    eventListener = eventRetriever.GetEvents(device.EvviToDeviceId)
		                                  .Subscribe(events => OnEventsFound(events),
		                                             error => OnErrorGettingEvents(error));
		}

		private void OnErrorGettingEvents(Exception error)
		{
		    statusSubject.OnError(new ErrorRetrievingEventsFromDeviceException("Error getting events from device", error));
		    CleanUp();
		}

		private void OnEventsFound(List<InhalerEvent> events)
		{
		    // No new events skips storage and goes straight to the next device or to completion.
		    if (events.Count == 0)
		    {
		        CompleteSync();
		        return;
		    }

		    StoreEvents(events);
		}

		private void StoreEvents(List<InhalerEvent> events)
		{
		    PublishStatus(SyncStatus.StoringEvents);

		    storageListener = eventStorer.StoreEvents(events)
		                                 .Subscribe(storageLocation => OnEventsStored(storageLocation),
		                                            error => OnErrorStoringEvents(error));
		}

		private void OnErrorStoringEvents(Exception error)
		{
		    statusSubject.OnError(new ErrorStoringEventsException("Error storing events", error));
		    CleanUp();
		}

		private void OnEventsStored(StorageLocation storageLocation)
		{
		    PublishStatus(GetStorageStatus(storageLocation));
		    CompleteSync();
		}

		private SyncStatus GetStorageStatus(StorageLocation storageLocation)
		{
		    if (storageLocation == StorageLocation.Local) return SyncStatus.EventsStoredLocally;

		    return SyncStatus.EventsStoredOnServer;
		}

		private void PublishStatus(SyncStatus status)
		{
		    statusSubject.OnNext(status);
		}

		private void CompleteSync()
		{
		    if (!isLastDevice)
		    {
		        // The previous device's subscriptions are released before the fields are
		        // overwritten with the next device's.
		        if (eventListener != null) eventListener.Dispose();
		        if (storageListener != null) storageListener.Dispose();
		        GetEvents(devicesToSync.Dequeue());
		        return;
		    }

		    PublishStatus(SyncStatus.SyncComplete);
		    statusSubject.OnCompleted();
		    CleanUp();
		}

		private void CleanUp()
		{
		    // Clearing the subject lets Sync start a new run. The subscriptions are disposed only
		    // after the stream has already ended.
		    statusSubject = null;

		    if (deviceListener != null) deviceListener.Dispose();
		    if (eventListener != null) eventListener.Dispose();
		    if (storageListener != null) storageListener.Dispose();
		}

	    public void Dispose()
	    {
	        Dispose(true);
	        GC.SuppressFinalize(this);
	    }

	    protected virtual void Dispose(bool disposing)
	    {
	        if (disposed) return;

	        if (disposing)
	        {
	            CleanUp();
	        }

	        disposed = true;
	    }
    }
}
