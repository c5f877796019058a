/*
 * Describes a device that comes from a Bluetooth scan and is handed to the pairing service. Its
 * JSON key names are fixed by attributes, and the date added is carried as epoch milliseconds
 * through DateTimeConverter. The nested Builder collects fields fluently, and Build copies them
 * into a new instance.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class EvviToDevice
    {
        public EvviToDevice(string name)
        {
            Name = name;
        }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty(PropertyName = "evvitoDeviceId")]
        public string DeviceId { get; set; }

        [JsonProperty(PropertyName = "patientId")]
        public int PatientId { get; set; }

        [JsonProperty(PropertyName = "dateAdded")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime DateAdded { get; set; }

        /// <summary>
        /// This property has no JsonProperty attribute, so the serializer uses the C# name
        /// PairedDevices as its key.
        /// </summary>
        public List<UserDevice> PairedDevices { get; set; }

        public override string ToString()
        {
            return $"EvviToDevice - Name: {Name}, DeviceId: {DeviceId}, MacAddress: {MacAddress}, PatientId: {PatientId}";
        } 

        /// <summary>
        /// Fields left unset keep their defaults in Build: null strings, a patient id of 0 and
        /// default(DateTime). The parameterless constructor also leaves Name null.
        /// </summary>
        public class Builder
        {
            private string name;
            private string deviceId;
            private int patientId;
            private string macAddress;
            private DateTime dateAdded;

            public Builder() { }
            public Builder(string name)
            {
                this.name = name;
            }

            public Builder DeviceId(string id)
            {
                deviceId = id;
                return this;
            }
            public Builder PatientId(int patientId)
            {
                this.patientId = patientId;
                return this;
            }
            public Builder MacAddress(string macAddress)
            {
                this.macAddress = macAddress;
                return this;
            }
            public Builder DateAdded(DateTime dateAdded)
            {
                this.dateAdded = dateAdded;
                return this;
            }

            public EvviToDevice Build()
            {
                return new EvviToDevice(name)
                { 
                    DeviceId = deviceId,
                    PatientId = patientId,
                    MacAddress = macAddress,
                    DateAdded = dateAdded
                };    
            }
        }
    }
}
