/*
 * Test doubles for the shared services, used by the rule tests to build real services and view
 * models. Each answers with a fixed value or a synchronous observable, and records what it was
 * given in public lists or counters. Tests set public fields such as a stored device or a login
 * handler before running the code, then read the recordings afterwards. InhalerMessage builds byte
 * messages in the inhaler's framing with a real CRC, so validators and parsers get well-formed
 * input.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using EvviTo.Shared;
using EvviTo.Shared.Services;

namespace EvviTo.Tests.Rules
{
    /// <summary>
    /// Gives the message factory a constant date, so set-date-time commands come out identical on
    /// every run; reading bytes back still goes through the real converter.
    /// </summary>
    class FixedClock : IDateTimeToByteArrayConverter
    {
        public byte[] GetCurrentDateTime() => new byte[] { 26, 12, 10, 14, 30, 0 };

        public DateTime GetDateTime(byte[] bytes) => new DateTimeToByteArrayConverter().GetDateTime(bytes);
    }

    class ImmediateSchedulers : ISchedulers
    {
        /// <summary>
        /// Work scheduled for the UI thread runs at once on the calling thread, so assertions made
        /// right after a call already see its effects.
        /// </summary>
        public IScheduler UIThread => Scheduler.Immediate;
    }

    class FakeDatastore : IDatastore
    {
        /// <summary>
        /// Values are kept as given, keyed by string; reading a missing key yields default(T), and
        /// reading with a different type than was written fails on the cast.
        /// </summary>
        public readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

        public void WriteSecureObject<T>(string key, T value) => Objects[key] = value;

        public T GetSecureObject<T>(string key) => Objects.TryGetValue(key, out var value) ? (T)value : default(T);

        public void ClearSecureObject(string key) => Objects.Remove(key);
    }

    class FakeApiClient : IEvviToApiClient
    {
        /// <summary>
        /// Replaceable per test; by default a login succeeds and echoes back the user it was sent.
        /// </summary>
        public Func<User, IObservable<User>> OnLogin = user => Observable.Return(user);
        public EvviToDevice StoredDevice;
        public readonly List<EvviToDevice> AddedDevices = new List<EvviToDevice>();
        public readonly List<UserDevice> DeletedDevices = new List<UserDevice>();

        public IObservable<User> Login(User user) => OnLogin(user);
        /// <summary>
        /// Emits whatever StoredDevice holds, null included, which lets tests model an inhaler the
        /// server does not know.
        /// </summary>
        public IObservable<EvviToDevice> GetDevice(string deviceId) => Observable.Return(StoredDevice);
        /// <summary>
        /// These members throw at the call itself, not through the observable, so any code path
        /// that reaches them fails immediately.
        /// </summary>
        public IObservable<List<Patient>> GetPatientsForAccount() => throw new NotSupportedException();
        /// <summary>
        /// Unlike the overload taking an EvviToDevice, this one records nothing.
        /// </summary>
        public IObservable<Unit> AddDevice(UserDevice device) => Observable.Return(Unit.Default);
        public IObservable<List<PairedDevice>> GetDevices(int patientId) => Observable.Return(new List<PairedDevice>());
        public IObservable<InhalerEvent> GetLastSyncedInhalerEvent(string evvitoDeviceId) => throw new NotSupportedException();
        public IObservable<Unit> AddInhalerEvents(List<InhalerEvent> inhalerEvents) => throw new NotSupportedException();

        public IObservable<Unit> AddDevice(EvviToDevice device)
        {
            AddedDevices.Add(device);
            return Observable.Return(Unit.Default);
        }

        public IObservable<Unit> DeleteDevice(UserDevice device)
        {
            DeletedDevices.Add(device);
            return Observable.Return(Unit.Default);
        }
    }

    class FakePatientService : IPatientService
    {
        /// <summary>
        /// Each instance starts with its own patient whose id is 1; tests change fields on that
        /// object to vary the patient.
        /// </summary>
        public Patient CurrentPatient { get; set; } = new Patient { PatientId = 1, FirstName = "Alice", IsComplete = true };
        public bool IsCurrentPatientAvailable => CurrentPatient != null;
        public IObservable<Unit> RefreshPatients() => Observable.Return(Unit.Default);
    }

    class FakeBluetoothService : IBluetoothService
    {
        public readonly List<EvviToDevice> Paired = new List<EvviToDevice>();

        public event PropertyChangedEventHandler PropertyChanged;
        public string CurrentDeviceMacAddress => "02:00:00:AA:BB:CC";
        /// <summary>
        /// Setting this raises no event; a test must call RaiseIsBluetoothEnabledPropertyChanged
        /// when a listener has to hear of the change.
        /// </summary>
        public bool IsBluetoothEnabled { get; set; } = true;
        public bool CanEnable = true;
        public void RaiseIsBluetoothEnabledPropertyChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsBluetoothEnabled)));
        /// <summary>
        /// Reports CanEnable without changing IsBluetoothEnabled.
        /// </summary>
        public bool EnableBluetooth() => CanEnable;
        /// <summary>
        /// Completes at once with no devices found.
        /// </summary>
        public IObservable<EvviToDevice> ScanForAvailableDevices() => Observable.Empty<EvviToDevice>();
        public void StopScanningForAvailableDevices() { }

        public IObservable<Unit> PairWithDevice(EvviToDevice device)
        {
            Paired.Add(device);
            return Observable.Return(Unit.Default);
        }
    }

    class FakeInternetMonitor : IInternetConnectionStatusMonitor
    {
        public InternetConnectionStatus InternetConnectionStatus => InternetConnectionStatus.Connected;
        /// <summary>
        /// Never emits or completes, so the connection stays Connected for the whole test.
        /// </summary>
        public IObservable<InternetConnectionStatus> InternetConnectionStatusChanged => Observable.Never<InternetConnectionStatus>();
    }

    class FakeLocalStore : IPairedDeviceLocalStore
    {
        /// <summary>
        /// Returns a fresh empty list on every call, and lists handed to StorePairedDevices are
        /// dropped.
        /// </summary>
        public List<PairedDevice> GetPairedDevices() => new List<PairedDevice>();
        public void StorePairedDevices(List<PairedDevice> pairedDevices) { }
    }

    class FakeAuthenticationService : IAuthenticationService
    {
        public bool IsLoggedIn { get; set; } = true;
        /// <summary>
        /// Counts Logout calls so tests can check that signing out happened exactly once.
        /// </summary>
        public int Logouts;

        public IObservable<User> Authenticate(User user) => throw new NotSupportedException();
        public bool IsThereALocallyStoredUser() => false;
        public IObservable<User> AuthenticateWithLocallyStoredUser() => throw new NotSupportedException();
        public User AuthenticatedUser => null;
        public void Logout() => Logouts++;
        /// <summary>
        /// Token validity simply follows IsLoggedIn, which tests switch off to model a signed-out
        /// user.
        /// </summary>
        public bool IsAuthTokenValid() => IsLoggedIn;
    }

    class FakeDialogs : IUserDialogService
    {
        public readonly List<string> Errors = new List<string>();

        public void ShowErrorAlert(string errorMessage) => Errors.Add(errorMessage);
        /// <summary>
        /// Every confirmation is accepted.
        /// </summary>
        public IObservable<bool> ShowConfirmationAlert(string title, string message) => Observable.Return(true);
    }

    /// <summary>The inhaler's message format: [0x41, crc, directive, payload length, payload...].</summary>
    static class InhalerMessage
    {
        public static byte[] Build(byte directive, params byte[] payload)
        {
            // The checksum byte stays zero until the last step, because it depends on the bytes
            // written after it.
            var message = new byte[4 + payload.Length];
            message[0] = 0x41;
            message[2] = directive;
            // The length occupies one byte, so payloads are meant to stay under 256 bytes.
            message[3] = (byte)payload.Length;
            payload.CopyTo(message, 4);
            // The CRC covers everything from the directive onward, so it is computed only once
            // directive, length and payload are in place; for Build(2, 0, 0) the message is 0x41,
            // crc, 2, 2, 0, 0 and the CRC runs over 2, 2, 0, 0.
            message[1] = new Crc8ChecksumCalculator().CalculateChecksum(message[2..]);
            return message;
        }

        /// <summary>A record: number 261, colour Green (3, under a high nibble), shake 4 s, started 2026-12-01 08:00:05, score 85, two breaths.</summary>
        public static byte[] Record()
        {
            // The first argument, 7, is the directive, and the 24 payload bytes make a 28-byte
            // message, which the event-message test splits into 20-byte packets.
            return Build(7, 0, 0x01, 0x05, 0x53, 0, 0, 4, 26, 12, 1, 8, 0, 5, 2, 0, 85, 30, 40, 2, 0, 31, 41, 3, 1);
        }
    }
}
