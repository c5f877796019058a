/*
 * Represents one device already paired with a patient, as returned by the API client's device
 * list. It holds the user's name for the device, the device id, the patient id, a user-device id,
 * the MAC address, and the date added in epoch milliseconds via DateTimeConverter. The nested
 * Builder sets these fluently, and Build copies them into a new instance.
 */
using System;
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class PairedDevice    
    {
        /// <summary>
        /// The JSON key "name" maps to UserDeviceName here. The evvitoDeviceId and macAddress keys
        /// match those used by EvviToDevice and UserDevice.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string UserDeviceName { get; set; }

        [JsonProperty(PropertyName = "evvitoDeviceId")]
        public string EvviToDeviceId { get; set; }

        [JsonProperty(PropertyName = "patientId")]
        public int PatientId { get; set; }

        [JsonProperty(PropertyName = "dateAdded")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime DateAdded { get; set; }

        [JsonProperty(PropertyName = "userDeviceId")]
        public int UserDeviceId { get; set; }

        [JsonProperty(PropertyName = "macAddress")]
        public string MacAddress { get; set; }

        /// <summary>
        /// Fields left unset stay at their defaults in Build: null strings, zero ids and
        /// default(DateTime). The converter writes that default date as a large negative
        /// millisecond count.
        /// </summary>
        public class Builder
        {
            private string userDeviceName;
            private string evviToDeviceId;
            private int patientId;
            private DateTime dateAdded;
            private int userDeviceId;
            private string macAddress;

            public Builder UserDeviceName(string userDeviceName)
            {
                this.userDeviceName = userDeviceName;
                return this;
            }
            public Builder EvviToDeviceId(string evviToDeviceId)
            {
                this.evviToDeviceId = evviToDeviceId;
                return this;
            }
            public Builder PatientId(int patientId)
            {
                this.patientId = patientId;
                return this;
            }
            public Builder DateAdded(DateTime dateAdded)
            {
                this.dateAdded = dateAdded;
                return this;
            }
            public Builder UserDeviceId(int userDeviceId)
            {
                this.userDeviceId = userDeviceId;
                return this;
            }
            public Builder MacAddress(string macAddress)
            {
                this.macAddress = macAddress;
                return this;
            }
            public PairedDevice Build()
            {
                return new PairedDevice()
                {
                    EvviToDeviceId = evviToDeviceId,
                    DateAdded = dateAdded,
                    PatientId = patientId,
                    UserDeviceName = userDeviceName,
                    UserDeviceId = userDeviceId,
                    MacAddress = macAddress
                };    
            }
        }
    }
}
