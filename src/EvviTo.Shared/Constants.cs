namespace EvviTo.Shared
{
    public static class ApiConstants
    {
        public const string BaseUrl = "https://app.pelralor.example/api/";
        public const string LoginPath = "account/login";
        public const string EvviToDevices = "evviToDevices";
        public const string UserDevices = "userDevices";
        public const string PairedDevices = "pairedDevices";
        public const string CreateInhalerEvents = "inhalerEvent/addEvents";
        public const string InhalerEvent = "inhalerEvent";
        public const string AccountPatients = "patient/account";
    }
}
