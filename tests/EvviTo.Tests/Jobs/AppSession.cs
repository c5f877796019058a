using System;
using System.IO;
using System.Linq;
using AndroidHost;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PelralorApi;
using Xunit;

namespace EvviTo.Tests.Jobs
{
    /// <summary>
    /// The API stand-in on a free loopback port, a data folder of its own, and the app started through the host.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        /// <summary>
        /// RECORDS is not JSON; Start replaces it with the records asked for. The Headphones entry
        /// has no records list and is the device a scan is expected to leave out.
        /// </summary>
        public const string Phone = @"{ ""manufacturer"": ""Google"", ""model"": ""Pixel 3"", ""bluetooth"": ""on"",
  ""bluetoothAddress"": ""02:00:00:AA:BB:CC"", ""network"": ""wifi"",
  ""inhalers"": [ { ""name"": ""Pelralor 01"", ""address"": ""C0:FF:EE:00:00:01"", ""records"": [ RECORDS ] },
    { ""name"": ""Headphones"", ""address"": ""C0:FF:EE:00:00:03"" } ] }";

        public const string Record = @"{ ""colour"": 3, ""shakeSeconds"": 4, ""start"": ""2026-12-01T08:00:00"", ""score"": 85,
  ""breaths"": [ { ""rate"": 30, ""volume"": 40, ""duration"": 2, ""sinceLast"": 0 } ] }";

        readonly WebApplication api;
        readonly string folder;

        public AppSession()
        {
            folder = Directory.CreateTempSubdirectory("evvito-").FullName;
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(folder, "data"));
            // Port 0 lets the system pick a free port. The port it picked is only known from
            // api.Urls after StartAsync, which is why the URL variable is set after the start.
            api = PelralorApi.Program.Create(Path.Combine(AppContext.BaseDirectory, "accounts.json"), new[] { "--urls", "http://127.0.0.1:0" });
            api.StartAsync().GetAwaiter().GetResult();
            Server = api.Services.GetRequiredService<PelralorStore>();
            Environment.SetEnvironmentVariable("EVVITO_API_URL", api.Urls.First() + "/api/");
        }

        public PelralorStore Server { get; }

        public Host Host { get; private set; }

        /// <summary>Starts the app on the phone given (or the one with Pelralor 01), its inhalers holding the records given.</summary>
        public string Start(string phone = null, int records = 1)
        {
            var file = Path.Combine(folder, "phone.json");
            // With records 3 the placeholder becomes three copies of Record joined by commas; with
            // 0 it becomes an empty array. Phone text without the placeholder passes through
            // unchanged.
            File.WriteAllText(file, (phone ?? Phone).Replace("RECORDS", string.Join(",", Enumerable.Repeat(Record, records))));
            Host = Host.Start(file);
            return Host.Screen();
        }

        public string Do(string command)
        {
            var screen = Host.Run(command);
            Assert.False(screen.Contains("never showed") || screen.Contains("Crash:"), command + "\n" + screen);
            return screen;
        }

        public string SignIn(string email, string password)
        {
            Do("type EmailAddressEditText " + email);
            Do("type PasswordEditText " + password);
            Do("tap LoginButton");
            return Do("waitfor Title: Dashboard");
        }

        public string SignInToMyDevices(string email, string password)
        {
            SignIn(email, password);
            Do("menu 2");
            return Do("waitfor PairNewDeviceButton");
        }

        /// <summary>What the server would hold had Alice paired this phone with the inhaler (Pelralor 01 unless named).</summary>
        public void PairOnServer(int patientId = 1, string phoneAddress = "02:00:00:AA:BB:CC", string inhaler = "C0:FF:EE:00:00:01")
        {
            // Written straight into the store, so the server log gets its stored lines but no
            // request lines, and the stored inhaler has no macAddress.
            Server.AddInhaler(new System.Text.Json.Nodes.JsonObject { ["name"] = "Pelralor Alice", ["evvitoDeviceId"] = inhaler, ["patientId"] = patientId });
            Server.AddPhone(new System.Text.Json.Nodes.JsonObject { ["name"] = "Google Pixel 3", ["macAddress"] = phoneAddress, ["evvitoDeviceId"] = inhaler });
        }

        public void Dispose()
        {
            api.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(folder, true);
        }
    }
}
