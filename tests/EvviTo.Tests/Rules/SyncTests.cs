/*
 * Exercises sync in two layers. DeviceEventRetriever works out how many records to fetch from an
 * inhaler since the last synced one. DeviceSyncService walks the paired devices, reads and stores
 * their events, and emits a SyncStatus for each step. Inhaler and Source stand in for the
 * Bluetooth, server and storage collaborators and log what they are asked; the Sync helper also
 * varies when the paired-device list arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EvviTo.Shared;
using Xunit;

namespace EvviTo.Tests.Rules
{
    public class SyncTests
    {
        class Inhaler : IBluetoothDeviceOperations, ILastSyncedEventRetriever
        {
            /// <summary>
            /// Returned by GetDeviceEventHistory; tests set it to model the inhaler's counters.
            /// </summary>
            public DeviceEventHistory History;
            public InhalerEvent LastSynced;
            /// <summary>
            /// How many events the retriever asked for; it stays 0 until GetLatestEvents is called.
            /// </summary>
            public int Requested;

            public IObservable<InhalerEvent> GetLastSyncedEvent(string evvitoId) => Observable.Return(LastSynced);
            public IObservable<Unit> Connect(EvviToDevice device) => Observable.Return(Unit.Default);
            public IObservable<Unit> SendCommand(byte[] commandMessage) => Observable.Return(Unit.Default);
            public IObservable<Unit> Disconnect() => Observable.Return(Unit.Default);
            public IObservable<DeviceEventHistory> GetDeviceEventHistory() => Observable.Return(History);

            public IObservable<List<InhalerEvent>> GetLatestEvents(int numberOfEvents)
            {
                Requested = numberOfEvents;
                // Returns exactly as many blank events as were requested, so the returned count
                // mirrors the request.
                return Observable.Return(Enumerable.Range(0, numberOfEvents).Select(index => new InhalerEvent()).ToList());
            }
        }

        class Source : IDeviceSyncDeviceRetriever, IDeviceEventRetriever, IDeviceEventStorer
        {
            /// <summary>
            /// A ReplaySubject keeps what was sent, so a list or an error pushed before anyone
            /// subscribes still reaches the sync.
            /// </summary>
            public readonly ReplaySubject<List<PairedDevice>> Devices = new ReplaySubject<List<PairedDevice>>();
            /// <summary>
            /// Starts with one inhaler; tests can add more before the sync receives the list.
            /// </summary>
            public readonly List<PairedDevice> Paired = new List<PairedDevice> { new PairedDevice { EvviToDeviceId = "C0:FF:EE:00:00:01" } };
            public List<InhalerEvent> Events = new List<InhalerEvent>();
            /// <summary>
            /// Storage succeeds on the server by default; tests can swap in a failing observable.
            /// </summary>
            public IObservable<StorageLocation> Storing = Observable.Return(StorageLocation.Server);
            /// <summary>
            /// Counts the events passed to StoreEvents, even when storing then fails.
            /// </summary>
            public int Stored;
            /// <summary>When set, each inhaler's events come when the test sends them, and the log says when each read is let go.</summary>
            public List<Subject<List<InhalerEvent>>> Reading;
            public readonly List<string> Log = new List<string>();

            public IObservable<List<PairedDevice>> GetDevices() => Devices;

            public IObservable<List<InhalerEvent>> GetEvents(string evviToDeviceId)
            {
                // Without Reading set, events come back at once from Events.
                if (Reading == null) return Observable.Return(Events);
                Log.Add("read " + evviToDeviceId);
                Reading.Add(new Subject<List<InhalerEvent>>());
                // Finally logs once the read ends or its subscription is disposed; the tests only
                // send a value, so a release entry shows that the sync let go of the read.
                return Reading[Reading.Count - 1].Finally(() => Log.Add("released " + evviToDeviceId));
            }

            public IObservable<StorageLocation> StoreEvents(List<InhalerEvent> events)
            {
                Stored += events.Count;
                return Storing;
            }
        }

        /// <summary>
        /// The cases agree with asking for the latest number minus the last synced one, or the
        /// latest number when nothing was synced, never more than the inhaler stores: 10 − 7 = 3,
        /// 10 − 5 = 5 capped to the 2 stored, and 7 − 7 = 0.
        /// </summary>
        [Theory]
        [InlineData(10, 10, 7, 3)]
        [InlineData(10, 2, 5, 2)]
        [InlineData(5, 0, -1, 0)]
        [InlineData(4, 10, -1, 4)]
        [InlineData(7, 7, 7, 0)]
        public void TheRetrieverAsksForTheRecordsSinceTheLastSyncedOne(int latest, int stored, int lastSynced, int expected)
        {
            // A negative lastSynced stands for no synced event, so the lookup returns null.
            var inhaler = new Inhaler
            {
                History = new DeviceEventHistory { LatestEventNumber = latest, NumberOfEventsStoredInDevice = stored },
                LastSynced = lastSynced < 0 ? null : new InhalerEvent { InhalerRecordId = lastSynced }
            };
            // The one Inhaler object serves both the Bluetooth operations and the last-synced
            // lookup, and the fake patient supplies patient id 1.
            var retriever = new DeviceEventRetriever(inhaler, inhaler, new FakePatientService(),
                new BluetoothDeviceMessageFactory(new Crc8ChecksumCalculator(), new FixedClock()));

            var events = retriever.GetEvents("C0:FF:EE:00:00:01").Wait();

            Assert.Equal(expected, inhaler.Requested);
            Assert.Equal(expected, events.Count);
            // Each event is stamped with the device id that was asked for and the current
            // patient's id.
            Assert.All(events, inhalerEvent => Assert.Equal("C0:FF:EE:00:00:01 1", inhalerEvent.EvvitoDeviceId + " " + inhalerEvent.PatientId));
        }

        /// <summary>Syncs, the paired devices (or the error) answered before Sync, before the subscription or after it.</summary>
        static (List<SyncStatus> statuses, List<Exception> errors, Source source) Sync(Action<Source> arrange, Exception devicesError = null,
                                                                                     string answered = "after Subscribe")
        {
            var source = new Source();
            arrange(source);
            var statuses = new List<SyncStatus>();
            var errors = new List<Exception>();
            Action answer = () =>
            {
                // The ReplaySubject keeps an error as well, so all three timings see it.
                if (devicesError != null) source.Devices.OnError(devicesError);
                else source.Devices.OnNext(source.Paired);
            };
            if (answered == "before Sync") answer();
            var sync = new DeviceSyncService(source, source, source).Sync();
            if (answered == "before Subscribe") answer();
            // Completion is recorded as the out-of-range status -1, so an expected list ends with
            // it only when the sync completed.
            sync.Subscribe(statuses.Add, errors.Add, () => statuses.Add((SyncStatus)(-1)));
            if (answered == "after Subscribe") answer();
            return (statuses, errors, source);
        }

        [Theory]
        [InlineData("before Sync")]
        [InlineData("before Subscribe")]
        [InlineData("after Subscribe")]
        public void NoMatchingPairedDeviceEndsTheSyncWithThatStatus(string answered)
        {
            var sync = Sync(source => { }, new NoMatchingPairedDevicesException(), answered);

            // A missing paired device is reported as a status and the sync then completes, with no
            // error under any timing.
            Assert.Equal(new[] { SyncStatus.NoPairedDevicesFound, (SyncStatus)(-1) }, sync.statuses);
        }

        [Fact]
        public void NoNewEventsCompleteTheSyncWithoutStoring()
        {
            var sync = Sync(source => { });

            // With no events, nothing is stored and the sync goes straight from getting events to
            // complete.
            Assert.Equal(new[] { SyncStatus.GettingEvents, SyncStatus.SyncComplete, (SyncStatus)(-1) }, sync.statuses);
            Assert.Equal(0, sync.source.Stored);
        }

        [Fact]
        public void PairedInhalersAreSyncedOneAfterAnother()
        {
            var sync = Sync(source =>
            {
                source.Reading = new List<Subject<List<InhalerEvent>>>();
                source.Paired.Add(new PairedDevice { EvviToDeviceId = "C0:FF:EE:00:00:02" });
            });
            // The first inhaler answers with one event, which must be stored before the second
            // read starts.
            sync.source.Reading[0].OnNext(new List<InhalerEvent> { new InhalerEvent() });
            sync.source.Reading[1].OnNext(new List<InhalerEvent>());

            // Each read is released before the next one begins, so the inhalers are read in turn
            // rather than together.
            Assert.Equal(new[] { "read C0:FF:EE:00:00:01", "released C0:FF:EE:00:00:01", "read C0:FF:EE:00:00:02", "released C0:FF:EE:00:00:02" },
                         sync.source.Log);
            // The statuses repeat for each inhaler, and SyncComplete follows only the last one.
            Assert.Equal(new[] { SyncStatus.GettingEvents, SyncStatus.StoringEvents, SyncStatus.EventsStoredOnServer,
                                 SyncStatus.GettingEvents, SyncStatus.SyncComplete, (SyncStatus)(-1) }, sync.statuses);
        }

        [Fact]
        public void BluetoothThatCannotBeEnabledStopsTheSyncSoItCanBeTriedAgain()
        {
            var bluetooth = new FakeBluetoothService { IsBluetoothEnabled = false, CanEnable = false };
            var viewModel = new DeviceSyncViewModel(null, new FakeDialogs(), bluetooth,
                new ViewModelConfiguration { NavigateToView = path => { } }, new FakeInternetMonitor());

            // Bluetooth is off and cannot be enabled, so Sync must stop without calling the
            // server.
            viewModel.Sync();

            Assert.False(viewModel.IsCallingServer);
            // Try-again stays available, so the user can retry once Bluetooth can be switched on.
            Assert.True(viewModel.TryAgainCommand.CanExecute(null));
            Assert.Equal("You must enable bluetooth before syncing with your device", viewModel.SyncStatus);
        }

        [Fact]
        public void NewEventsAreStoredAndAStoringErrorReachesTheSubscriber()
        {
            var stored = Sync(source => source.Events.Add(new InhalerEvent()));
            var failed = Sync(source =>
            {
                source.Events.Add(new InhalerEvent());
                source.Storing = Observable.Throw<StorageLocation>(new Exception("server down"));
            });

            Assert.Equal(new[] { SyncStatus.GettingEvents, SyncStatus.StoringEvents, SyncStatus.EventsStoredOnServer, SyncStatus.SyncComplete, (SyncStatus)(-1) }, stored.statuses);
            // A storing failure reaches the subscriber's error channel wrapped as
            // ErrorStoringEventsException.
            Assert.IsType<ErrorStoringEventsException>(Assert.Single(failed.errors));
            // The one event was handed to storage before the failure came back.
            Assert.Equal(1, failed.source.Stored);
        }
    }
}
