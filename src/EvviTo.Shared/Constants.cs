/*
 * API base address and relative endpoint paths for the EvviTo web API client.
 */
using System;

namespace EvviTo.Shared
{
    public static class ApiConstants
    {
        /// <summary>
        /// Read on each access, so the EVVITO_API_URL environment variable overrides the built-in
        /// default whenever it is set.
        /// </summary>
        public static string BaseUrl => Environment.GetEnvironmentVariable("EVVITO_API_URL") ?? "https://app.pelralor.example/api/";
        public const string LoginPath = "account/login";
        public const string EvviToDevices = "evviToDevices";
        public const string UserDevices = "userDevices";
        public const string PairedDevices = "pairedDevices";
        public const string CreateInhalerEvents = "inhalerEvent/addEvents";
        public const string InhalerEvent = "inhalerEvent";
        public const string AccountPatients = "patient/account";
    }
}
