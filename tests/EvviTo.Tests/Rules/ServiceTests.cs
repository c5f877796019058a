/*
 * Covers the service layer. HttpResponseProcessor turns HTTP answers into values or
 * ApiErrorResponseException, and AuthenticationService tracks sign-in state and token lifetime.
 * DevicePairingService decides whether an inhaler is paired and under what name, and
 * FindDevicesViewModel must report a pairing error that arrives after it is initialised.
 * Observables are awaited with Wait, which rethrows their errors so Assert.Throws can catch them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using EvviTo.Shared;
using EvviTo.Shared.Exceptions;
using EvviTo.Shared.Services;
using Newtonsoft.Json;
using Xunit;

namespace EvviTo.Tests.Rules
{
    public class ServiceTests
    {
        readonly HttpResponseProcessor processor = new HttpResponseProcessor();

        /// <summary>
        /// The default body is an error answer in the API's shape, with one message under errors.
        /// </summary>
        static HttpResponseMessage Response(HttpStatusCode status, string body = "{\"errors\":[\"No such device.\"]}")
        {
            return new HttpResponseMessage(status) { Content = new StringContent(body) };
        }

        [Fact]
        public void NotFoundMeansNothingStoredYet()
        {
            // A 404 is read as nothing stored rather than as an error: null for single objects and
            // an empty list for paired devices.
            Assert.Null(processor.GetEvviToDevice(Response(HttpStatusCode.NotFound)).Wait());
            Assert.Null(processor.GetLastSyncedInhalerEvent(Response(HttpStatusCode.NotFound)).Wait());
            Assert.Empty(processor.GetPairedDevices(Response(HttpStatusCode.NotFound)).Wait());
        }

        [Fact]
        public void AnErrorAnswerCarriesTheServersMessage()
        {
            var error = Assert.Throws<ApiErrorResponseException>(() =>
                processor.GetAuthenticatedUser(Response(HttpStatusCode.Unauthorized, "{\"errors\":[\"Wrong password.\"]}"), new User()).Wait());

            // The exception message comes from the body's errors list, and the HTTP status code is
            // kept on the exception.
            Assert.Equal("Wrong password.", error.Message);
            Assert.Equal(HttpStatusCode.Unauthorized, error.HttpStatusCode);
        }

        [Fact]
        public void AConflictIsAcceptedOnlyForAUserDeviceAlreadyAdded()
        {
            // A conflict completes without error here, since the user device already exists, while
            // the general created-entity check still throws on the same answer.
            processor.CheckAddUserDeviceOperationSuccessful(Response(HttpStatusCode.Conflict)).Wait();

            Assert.Throws<ApiErrorResponseException>(() => processor.CheckCreatedEntitySuccesfully(Response(HttpStatusCode.Conflict)).Wait());
        }

        [Fact]
        public void AFailedLoginLeavesNobodySignedIn()
        {
            var api = new FakeApiClient();
            var datastore = new FakeDatastore();
            var authentication = new AuthenticationService(api, datastore);
            // A first sign-in succeeds through the default OnLogin echo, so the failed attempt has
            // a signed-in state to clear.
            authentication.Authenticate(new User { EmailAddress = "alice@pelralor.example", AuthToken = "token" }).Wait();

            // From here on, every login answers with an error.
            api.OnLogin = user => Observable.Throw<User>(new ApiErrorResponseException("Wrong password.", HttpStatusCode.Unauthorized));
            Assert.Throws<ApiErrorResponseException>(() => authentication.Authenticate(new User()).Wait());

            Assert.False(authentication.IsLoggedIn);
            Assert.False(authentication.IsAuthTokenValid());
        }

        [Theory]
        [InlineData(22.9, true)]
        [InlineData(23.1, false)]
        public void ATokenIsValidForTwentyThreeHours(double hoursAgo, bool valid)
        {
            var authentication = new AuthenticationService(new FakeApiClient(), new FakeDatastore());
            authentication.Authenticate(new User { AuthToken = "token" }).Wait();

            // Backdates the sign-in on the authenticated user; the cases just either side of 23
            // hours show where validity ends.
            authentication.AuthenticatedUser.LastAuthenticated = DateTime.Now.AddHours(-hoursAgo);

            Assert.Equal(valid, authentication.IsAuthTokenValid());
        }

        static DevicePairingService Pairing(FakeApiClient api, FakeBluetoothService bluetooth, string firstName)
        {
            var patients = new FakePatientService();
            // The fake patient has id 1, so that is the patient each paired inhaler must belong
            // to.
            patients.CurrentPatient.FirstName = firstName;
            return new DevicePairingService(api, bluetooth, patients, new ImmediateSchedulers(), new FakeLocalStore());
        }

        [Fact]
        public void AnInhalerOfAnotherPatientIsNotPaired()
        {
            // The server already holds this inhaler for patient 3, not the current patient 1.
            var api = new FakeApiClient { StoredDevice = new EvviToDevice("Pelralor Dave") { DeviceId = "C0:FF:EE:00:00:01", PatientId = 3 } };
            var bluetooth = new FakeBluetoothService();

            Assert.Throws<EvviToDevicePairedWithAnotherPatientException>(() =>
                Pairing(api, bluetooth, "Alice").PairWithEvviToDevice(new EvviToDevice("Pelralor 01") { DeviceId = "C0:FF:EE:00:00:01" }, new UserDevice("Google Pixel 3")).Wait());

            Assert.Empty(bluetooth.Paired);
            // Pairing is refused before anything reaches Bluetooth, yet the user device is still
            // deleted once.
            Assert.Single(api.DeletedDevices);
        }

        [Theory]
        [InlineData("Alice", "Pelralor Alice")]
        [InlineData("Christopher", "Pelralor Christop")]
        public void TheInhalerIsNamedAfterThePatientsFirstEightLetters(string firstName, string name)
        {
            var api = new FakeApiClient();
            var bluetooth = new FakeBluetoothService();

            Pairing(api, bluetooth, firstName).PairWithEvviToDevice(new EvviToDevice("Pelralor 01") { DeviceId = "C0:FF:EE:00:00:01" }, new UserDevice("Google Pixel 3")).Wait();

            // The new name keeps at most eight letters of the first name, so an eleven-letter name
            // is cut to its first eight.
            Assert.Equal(name, Assert.Single(bluetooth.Paired).Name);
            // The inhaler is registered with the server under the current patient's id.
            Assert.Equal(1, Assert.Single(api.AddedDevices).PatientId);
        }

        [Fact]
        public void APairedDeviceStoredLocallyReadsBackWithItsDate()
        {
            var added = new DateTime(2026, 12, 1, 8, 0, 0, DateTimeKind.Utc);
            var json = JsonConvert.SerializeObject(new List<PairedDevice> { new PairedDevice { DateAdded = added } });

            // Both the value and the UTC kind must survive a JSON round trip.
            Assert.Equal(added, JsonConvert.DeserializeObject<List<PairedDevice>>(json).Single().DateAdded);
        }

        class PairingInProgress : IDevicePairingService
        {
            /// <summary>
            /// The pairing stays pending until the test pushes an error or a value into this
            /// subject.
            /// </summary>
            public readonly Subject<Unit> Pairing = new Subject<Unit>();

            public IObservable<Unit> PairWithEvviToDevice(EvviToDevice evviToDevice, UserDevice userDevice) => Pairing;
        }

        [Fact]
        public void APairingThatFailsAfterTheScreenIsReenteredSaysWhy()
        {
            var bluetooth = new FakeBluetoothService();
            var devicePairing = new PairingInProgress();
            var userDevicePairing = new UserDevicePairingService(devicePairing, new MobileDeviceService("Pixel 3", "Google"), bluetooth);
            // Pairing starts before the view model exists, so its error must reach a screen that
            // was entered after the attempt began.
            userDevicePairing.PairWithEvviToDevice(new EvviToDevice("Pelralor 01"));
            var dialogs = new FakeDialogs();
            var viewModel = new FindDevicesViewModel(bluetooth, new ViewModelConfiguration { NavigateToView = path => { } }, dialogs,
                                                     userDevicePairing, new FakeInternetMonitor()) { Schedulers = new ImmediateSchedulers() };
            viewModel.Initialise();

            // The failure arrives only after Initialise has subscribed.
            devicePairing.Pairing.OnError(new EvviToDevicePairedWithAnotherPatientException());

            Assert.Contains("paired with a different patient", Assert.Single(dialogs.Errors));
            // After the failure, the user can search again.
            Assert.True(viewModel.SearchAgainCommand.CanExecute(null));
        }
    }
}
