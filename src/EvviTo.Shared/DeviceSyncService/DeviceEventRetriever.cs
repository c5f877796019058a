/*
 * Fetches the events a device holds that have not yet been synced. It first asks for the last
 * synced event for the device. It then connects over Bluetooth, reads the device's event history,
 * works out how many newer events to pull, and tags them with the device id and current patient.
 * Last, it sends a set-date-time command before emitting the list. The device session has a
 * 120-second timeout and disconnects when the sequence ends, fails or is unsubscribed.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;

using EvviTo.Shared.Services;

namespace EvviTo.Shared
{
    public class DeviceEventRetriever : IDeviceEventRetriever
    {
        private ILastSyncedEventRetriever lastSyncedEventRetriever;
        private IBluetoothDeviceOperations bluetoothOperations;
        private readonly IPatientService patientService;
        private readonly IBluetoothDeviceMessageFactory bluetoothMessageFactory;

        public DeviceEventRetriever(ILastSyncedEventRetriever lastSyncedEventRetriever,
                                    IBluetoothDeviceOperations bluetoothDeviceOperations, IPatientService patientService,
                                    IBluetoothDeviceMessageFactory bluetoothMessageFactory)

        {
			this.bluetoothMessageFactory = bluetoothMessageFactory;
		    this.patientService = patientService;
		    this.lastSyncedEventRetriever = lastSyncedEventRetriever;
            this.bluetoothOperations = bluetoothDeviceOperations;
        }

        public IObservable<List<InhalerEvent>> GetEvents(string evviToDeviceId)
        {
            // SelectMany starts one device session for each last-synced value emitted. When
            // offline, a single null is emitted, meaning nothing has been synced yet.
            return lastSyncedEventRetriever.GetLastSyncedEvent(evviToDeviceId)
                                          .SelectMany(lastSyncedEvent => OnLastSyncedEventRetrieved(lastSyncedEvent, evviToDeviceId));
        }

        private IObservable<List<InhalerEvent>> OnLastSyncedEventRetrieved(InhalerEvent lastSyncedEvent, string evviToDeviceId)
        {
            // Each step starts only after the previous one emits. The date-time command is sent
            // after the events are read, so it is skipped if reading fails.
            var deviceObservable = bluetoothOperations.Connect(BuildEvviToDeviceWithMatchingId(evviToDeviceId))
                                               .SelectMany(unit => bluetoothOperations.GetDeviceEventHistory())
                                               .SelectMany(deviceEventHistory => RetrieveLatestEventsFromDevice(deviceEventHistory, lastSyncedEvent, evviToDeviceId))
                                               .SelectMany(deviceEventHistory => SetLatestDateTime(deviceEventHistory))
                                               .Timeout(TimeSpan.FromSeconds(120))
                                               .Finally(() => bluetoothOperations.Disconnect());

            return deviceObservable;
        }

		private IObservable<List<InhalerEvent>> SetLatestDateTime(List<InhalerEvent> deviceEventHistory)
		{
            // Waits for the command's reply, then re-emits the same event list unchanged.
            return bluetoothOperations.SendCommand(bluetoothMessageFactory.GetSetDateTimeCommandMessage())
                                      .SelectMany(unit => Observable.Return(deviceEventHistory));
		}

		private IObservable<List<InhalerEvent>> RetrieveLatestEventsFromDevice(DeviceEventHistory deviceEventHistory,
                                                                             InhalerEvent lastSyncedEvent, string deviceId)
        {
            int eventsToRetrieve = GetNumberOfEventsToRetrieve(deviceEventHistory, lastSyncedEvent);

            // A count of zero or less skips the device read and emits an empty list. The sync
            // service treats an empty list as nothing to store.
            if (eventsToRetrieve <= 0)
            {
                return GetEmptyListOfEvents();
            }

            return bluetoothOperations.GetLatestEvents(eventsToRetrieve)
                                      .Do<List<InhalerEvent>>(events => EnrichEventsWithAdditionalData(events, deviceId));
        }

		private void EnrichEventsWithAdditionalData(List<InhalerEvent> events, string evviToDeviceId)
		{
			foreach (var item in events) 
			{
				item.EvvitoDeviceId = evviToDeviceId;
			    // CurrentPatient is read for every event, so it must be set by this point.
			    item.PatientId = patientService.CurrentPatient.PatientId;
			}
		}

        private IObservable<List<InhalerEvent>> GetEmptyListOfEvents()
        {
            return Observable.Return(new List<InhalerEvent>());
        }

        private int GetNumberOfEventsToRetrieve(DeviceEventHistory deviceEventHistory, InhalerEvent lastSyncedEvent)
        {
            if (deviceEventHistory.NumberOfEventsStoredInDevice == 0)
            {
                return 0;
            }

            // With no synced event the count starts from zero, so every numbered event up to the
            // latest is wanted. Example: latest 120, last synced 100 and stored 50 gives 20.
            // Latest 120 with nothing synced gives 120, which is capped to 50.
            int syncId = (lastSyncedEvent == null) ? 0 : lastSyncedEvent.InhalerRecordId;

            int numToBeRetrieved = deviceEventHistory.LatestEventNumber - syncId;

            return AdjustNumberOfEventsToBeRetrievedToAllowForEventsActuallyStoredOnDevice(deviceEventHistory, numToBeRetrieved);
        }

        private int AdjustNumberOfEventsToBeRetrievedToAllowForEventsActuallyStoredOnDevice(DeviceEventHistory deviceEventHistory, int numberToBeRetrieved)
        {
            // The count is capped at the number of events the device reports it still stores.
            if (numberToBeRetrieved > deviceEventHistory.NumberOfEventsStoredInDevice) return deviceEventHistory.NumberOfEventsStoredInDevice;

            return numberToBeRetrieved;
        }

		private EvviToDevice BuildEvviToDeviceWithMatchingId(string evviToDeviceId)
		{
			var evviToDevice = new EvviToDevice.Builder().DeviceId(evviToDeviceId).Build();
			return evviToDevice;
		}
    }
}
