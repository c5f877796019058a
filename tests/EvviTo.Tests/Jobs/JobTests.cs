/*
 * Each test drives the app through host commands in a fresh AppSession and checks the printed
 * screens, the server store and its log. Being in one xUnit collection keeps the tests from
 * running in parallel. This matters because Phone, the main looper, the environment variables and
 * Console.Out are process-wide. A session can call Start more than once; the data folder survives
 * each restart, so a restarted app finds what it saved before.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using AndroidStandIn;
using Xunit;

namespace EvviTo.Tests.Jobs
{
    /// <summary>One test a job, each through the app as the host starts it. They share the app's static state.</summary>
    [Collection("The app")]
    public class JobTests
    {
        const string NoBluetoothPhone = @"{ ""manufacturer"": ""Acme"", ""model"": ""One"", ""bluetooth"": ""none"", ""network"": ""wifi"" }";

        /// <summary>The phone with Pelralor 02 in range as well.</summary>
        static readonly string TwoInhalers = AppSession.Phone
            .Replace(@"{ ""name"": ""Headphones""", @"{ ""name"": ""Pelralor 02"", ""address"": ""C0:FF:EE:00:00:02"", ""records"": [ RECORDS ] }, { ""name"": ""Headphones""");

        [Fact]
        public void SigningInShowsTheDashboardOrWhyNot()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.Do("type EmailAddressEditText alice@pelralor.example");
                app.Do("type PasswordEditText wrong");
                app.Do("tap LoginButton");
                Assert.Contains("The email address or password is incorrect.", app.Do("waitfor Dialog: Error"));
                app.Do("ok");
                // The same tap with the network gone is expected to give a different error, and
                // sign-in then succeeds once wifi is back.
                app.Do("network off");
                app.Do("tap LoginButton");
                Assert.Contains("No Internet Connection Detected.", app.Do("waitfor Dialog: Error"));
                app.Do("ok");
                app.Do("network wifi");

                Assert.Contains("/#/dashboard?token=", app.SignIn("alice@pelralor.example", "alice-pass"));
            }
        }

        [Fact]
        public void ARestartedAppSignsInAgainUntilLogOut()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.SignIn("alice@pelralor.example", "alice-pass");

                app.Start();
                app.Do("waitfor Title: Dashboard");
                // A count of 2 means the restarted app logged in again on its own, without the
                // login screen. After log out (menu 7) a restart shows Login, and the count stays
                // at 2.
                Assert.Equal(2, app.Server.Log.Count(line => line == "POST /api/account/login 200"));

                app.Do("menu 7");
                app.Start();
                Assert.Contains("Title: Login", app.Do("waitfor LoginButton"));
                Assert.Equal(2, app.Server.Log.Count(line => line == "POST /api/account/login 200"));
            }
        }

        [Fact]
        public void TheMenuMatchesTheLoginStateAndBackFollowsTheNavigation()
        {
            using (var app = new AppSession())
            {
                app.Start();
                // Dropping "\r" makes the expected newline-joined menu match whatever line endings
                // the screen uses.
                Assert.Contains("0 Sign Up\n1 Forgot Password\n2 Login", app.Do("menu").Replace("\r", ""));
                Assert.Contains("Title: Forgot Password", app.Do("menu 1"));
                Assert.Contains("Title: Login", app.Do("back"));

                app.SignIn("alice@pelralor.example", "alice-pass");
                Assert.Contains("5 Device Sync\n6 Account Details\n7 Log out", app.Do("menu").Replace("\r", ""));
                Assert.Contains("Title: My Devices", app.Do("menu 2"));
                app.Do("waitfor PairNewDeviceButton");
                Assert.Contains("Title: How To Pair", app.Do("tap PairNewDeviceButton"));
                Assert.Contains("Title: My Devices", app.Do("back"));
                // The test expects a second back from My Devices, opened through the menu, to
                // finish the app rather than return to the Dashboard.
                Assert.Contains("(the app has finished)", app.Do("back"));
            }
        }

        [Fact]
        public void WebPagesCarryTheTokenOnceSignedIn()
        {
            using (var app = new AppSession())
            {
                app.Start();
                Assert.Contains("WebView https://app.pelralor.example/#/register?isMobileApp=true", app.Do("tap RegisterForAccountButton"));
                app.Do("back");
                Assert.Contains("WebView https://app.pelralor.example/#/requestPasswordReset?isMobileApp=true", app.Do("tap ForgotPasswordButton"));
                app.Do("back");

                // The server's token is a Guid in "N" form, 32 hex digits, so \w+ captures all of
                // it and stops at the "&" that follows.
                var token = Regex.Match(app.SignIn("alice@pelralor.example", "alice-pass"), "token=(\\w+)").Groups[1].Value;
                Assert.NotEmpty(token);
                // Each entry is a menu index and the page it should open; for example, "3 rewards"
                // sends "menu 3" and expects "#/rewards?token=<token>&isMobileApp=true".
                foreach (var page in new[] { "1 patients", "3 rewards", "4 reportsDashboard", "6 userProfile" })
                {
                    var item = page.Split(' ');
                    Assert.Contains("#/" + item[1] + "?token=" + token + "&isMobileApp=true", app.Do("menu " + item[0]));
                }
            }
        }

        [Fact]
        public void MyDevicesSaysWhyThereIsNothingToShow()
        {
            using (var app = new AppSession())
            {
                app.Start();
                Assert.Contains("To get started with Airbrio you must pair", app.SignInToMyDevices("alice@pelralor.example", "alice-pass"));
                Assert.Contains("Title: How To Pair", app.Do("tap PairNewDeviceButton"));
                // The network is cut while How To Pair is open, so going back to My Devices is
                // expected to report the missing connection.
                app.Do("network off");
                app.Do("back");
                Assert.Contains("No Internet Connection Detected.", app.Do("waitfor Dialog: Error"));
                app.Do("ok");
                app.Do("network wifi");
                app.Do("menu 7");

                // Bob and then Carol sign in after restarts, each account expected to give its own
                // reason why there is nothing to pair or show.
                app.Start();
                app.SignInToMyDevices("bob@pelralor.example", "bob-pass");
                Assert.Contains("You must complete patient registration", app.Do("tap PairNewDeviceButton"));
                app.Do("no");
                app.Do("menu 7");

                app.Start();
                Assert.Contains("You must add patient details", app.SignInToMyDevices("carol@pelralor.example", "carol-pass"));
            }
        }

        [Fact]
        public void ADeviceRemovedAfterConfirmationIsGoneFromTheServer()
        {
            using (var app = new AppSession())
            {
                // The pairing is seeded before Start, so My Devices lists it at once. "no" must
                // leave it on the server, and "ok" must delete it.
                app.PairOnServer();
                app.Start();
                app.SignInToMyDevices("alice@pelralor.example", "alice-pass");
                app.Do("waitfor Paired with Google Pixel 3");
                var details = app.Do("tap PairedDeviceIdTextView");
                Assert.Contains("Title: Device Details", details);
                Assert.Contains("[DeviceDetailsEvviToId] TextView \"[C0:FF:EE:00:00:01]\"", details);
                Assert.Contains("Paired on ", details);

                app.Do("tap RemoveButton");
                app.Do("no");
                Assert.Single(app.Server.PairedDevices(1));
                app.Do("tap RemoveButton");
                app.Do("ok");
                Assert.Contains("Title: My Devices", app.Do("waitfor To get started"));
                Assert.Empty(app.Server.PairedDevices(1));
            }
        }

        [Fact]
        public void HowToPairFollowsBluetooth()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.SignInToMyDevices("alice@pelralor.example", "alice-pass");
                app.Do("bluetooth off");
                Assert.Contains("[findDevicesButton] Button \"Find Devices\" (disabled)", app.Do("tap PairNewDeviceButton"));
                app.Do("tap enableBluetoothButton");
                var enabled = app.Do("waitfor bluetooth enabled");
                // A newline is appended to the screen and expected after the label, proving no "
                // (disabled)" follows even when the button is the last line.
                Assert.Contains("[findDevicesButton] Button \"Find Devices\"\n", enabled.Replace("\r", "") + "\n");
                Assert.Contains("Title: Find Devices", app.Do("tap findDevicesButton"));

                app.Start(NoBluetoothPhone);
                // Signing in is skipped: the data folder outlives the phone change, so the app is
                // expected to open on the Dashboard.
                app.Do("waitfor Title: Dashboard");
                app.Do("menu 2");
                app.Do("waitfor PairNewDeviceButton");
                Assert.Contains("does not support Bluetooth", app.Do("tap PairNewDeviceButton"));
            }
        }

        /// <summary>From My Devices, through How To Pair and the scan, pairs with Pelralor 01 (Pair pressed and confirmed that often); returns what the scan found.</summary>
        static string PairTheInhalerFound(AppSession app, int presses = 1)
        {
            app.Do("tap PairNewDeviceButton");
            app.Do("tap findDevicesButton");
            var found = app.Do("waitfor Pelralor 01 5");
            app.Do("tap DeviceRadioButton");
            // All Pair taps come before any confirmation, so with presses 2 the second tap arrives
            // while the first pairing is still unconfirmed.
            for (int press = 0; press < presses; press++) app.Do("tap PairButton");
            for (int press = 0; press < presses; press++) app.Do("ok");
            return found;
        }

        [Fact]
        public void PairingNamesTheInhalerAndRecordsItWithThePhone()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.SignInToMyDevices("alice@pelralor.example", "alice-pass");
                var standardOutput = Console.Out;
                var output = new StringWriter();
                // Output is captured while pairing runs and restored in finally, so later writes
                // never go to the discarded writer. The server's own lines also land in it, with
                // addresses but not the word macAddress.
                Console.SetOut(output);
                try
                {
                    Assert.DoesNotContain("Headphones", PairTheInhalerFound(app, presses: 2));
                    app.Do("waitfor Title: Successfully Paired");
                }
                finally
                {
                    Console.SetOut(standardOutput);
                }
                Assert.DoesNotContain("macaddress", output.ToString(), StringComparison.OrdinalIgnoreCase);
                // Exactly one inhaler lookup despite two Pair presses.
                Assert.Single(app.Server.Log, line => line.StartsWith("GET /api/evviToDevices/"));

                var inhaler = Phone.Inhalers[0];
                Assert.Equal("Pelralor Alice", inhaler.Name);
                Assert.InRange(inhaler.Clock.Value, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Equal(1, (int)app.Server.Inhaler("C0:FF:EE:00:00:01")["patientId"]);
                Assert.Equal("02:00:00:AA:BB:CC", (string)app.Server.PairedDevices(1).Single()["macAddress"]);
                app.Do("tap CompletePairingButton");
                Assert.Contains("Paired with Google Pixel 3", app.Do("waitfor PairedDeviceIdTextView"));
                app.Do("menu 7");

                app.Start();
                app.SignInToMyDevices("dave@pelralor.example", "dave-pass");
                // Dave is a different patient; the inhaler is already stored for patient 1, so
                // pairing is expected to fail with an error.
                PairTheInhalerFound(app);
                Assert.Contains("paired with a different patient", app.Do("waitfor Dialog: Error"));
            }
        }

        [Fact]
        public void SyncSendsTheNewRecordsToTheServer()
        {
            using (var app = new AppSession())
            {
                app.PairOnServer();
                app.PairOnServer(inhaler: "C0:FF:EE:00:00:02");
                app.Start(TwoInhalers);
                app.SignIn("alice@pelralor.example", "alice-pass");
                app.Do("menu 5");
                app.Do("waitfor Device Sync Complete");
                // One record for each of the two paired inhalers. AddRecords has turned the string
                // start into milliseconds, compared here with UTC.
                Assert.Equal(2, app.Server.Records.Count);
                var record = app.Server.Records[0];
                Assert.Equal(1, (int)record["inhalerRecordId"]);
                Assert.Equal(85, (int)record["inhalationScore"]);
                Assert.Equal("Green", (string)record["lightColour"]);
                Assert.Equal(new DateTimeOffset(2026, 12, 1, 8, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds(), (long)record["eventStartTimestamp"]);
                // Take(2) covers the two Pelralor inhalers and leaves Headphones out.
                Assert.All(Phone.Inhalers.Take(2), inhaler => Assert.NotNull(inhaler.Clock));

                app.Start(TwoInhalers, records: 3);
                app.Do("waitfor Title: Dashboard");
                app.Do("menu 5");
                app.Do("waitfor Device Sync Complete");
                app.Do("tap TryAgainButton");
                app.Do("waitfor Device Sync Complete");
                // Substring(15) keeps the last two characters of the address, so
                // "C0:FF:EE:00:00:01" becomes "01". After the restart, only records 2 and 3 of
                // each inhaler are added. The Try Again sync adds nothing, so six stay stored.
                Assert.Equal(new[] { "01 1", "02 1", "01 2", "01 3", "02 2", "02 3" },
                    app.Server.Records.Select(stored => ((string)stored["evvitoDeviceId"]).Substring(15) + " " + stored["inhalerRecordId"]));

                app.Do("bluetooth off");
                app.Do("tap TryAgainButton");
                // Declining to turn Bluetooth on is expected to leave the sync screen saying why.
                // The message also stays after back.
                app.Do("no");
                Assert.Contains("You must enable bluetooth before syncing with your device", app.Do("screen"));
                app.Do("tap TryAgainButton");
                Assert.Contains("You must enable bluetooth before syncing with your device", app.Do("back"));
                app.Do("bluetooth on");
                app.Do("network off");
                app.Do("tap TryAgainButton");
                Assert.Contains("You must be connected to the internet to sync", app.Do("ok"));
                app.Do("network wifi");

                // Each pass removes whichever pairing My Devices lists first, until neither
                // inhaler is paired.
                for (int removed = 0; removed < 2; removed++)
                {
                    app.Do("menu 2");
                    app.Do("waitfor PairedDeviceIdTextView");
                    app.Do("tap PairedDeviceIdTextView");
                    app.Do("tap RemoveButton");
                    app.Do("ok");
                    app.Do("waitfor PairNewDeviceButton");
                }
                // Six syncs in a row with nothing paired are expected each time to end on the same
                // message, with Try Again still offered.
                for (int sync = 0; sync < 6; sync++)
                {
                    app.Do(sync == 0 ? "menu 5" : "tap TryAgainButton");
                    Assert.Contains("[TryAgainButton] Button \"Try Again\"", app.Do("waitfor No paired devices found."));
                }
            }
        }

        [Fact]
        public void LogOutReturnsToTheLoginScreenAndItsMenu()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.SignIn("alice@pelralor.example", "alice-pass");
                Assert.Contains("Title: Login", app.Do("menu 7"));
                Assert.DoesNotContain("Log out", app.Do("menu"));
            }
        }

        [Fact]
        public void NetworkAndBluetoothChangesReachTheOpenScreen()
        {
            using (var app = new AppSession())
            {
                app.Start();
                app.SignIn("alice@pelralor.example", "alice-pass");
                var offline = app.Do("network off");
                // With the network gone, the signed-in page swaps its web view for the spinner
                // layout. Cellular counts as connected and brings the web view back.
                Assert.Contains("[webviewSpinnerLayout]", offline);
                Assert.DoesNotContain("[webview]", offline);
                Assert.Contains("[webview]", app.Do("network cellular"));

                app.Do("menu 2");
                app.Do("waitfor PairNewDeviceButton");
                app.Do("tap PairNewDeviceButton");
                // How To Pair is expected to update its text as soon as Bluetooth is switched off
                // or on, without being reopened.
                Assert.Contains("\"enable bluetooth\"", app.Do("bluetooth off"));
                Assert.Contains("\"bluetooth enabled\"", app.Do("bluetooth on"));
            }
        }
    }
}
