/*
 * Holds a user's device record whose JSON keys are set by attributes, with the userDeviceId key
 * mapping to Id. Its Builder requires the name in its constructor, and Build copies the collected
 * id, MAC address and device id into a new instance.
 */
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class UserDevice
    {
        public UserDevice(string name)
        {
            Name = name;
        }

        [JsonProperty(PropertyName = "userDeviceId")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "macAddress")]
        public string MacAddress { get; set; }

        [JsonProperty(PropertyName = "evvitoDeviceId")]
        public string EvviToDeviceId { get; set; }

        /// <summary>
        /// This lists all four fields; null strings print as empty text in the interpolation.
        /// </summary>
        public override string ToString()
        {
            return $"UserDevice - Name: {Name}, Id: {Id}, MacAddress: {MacAddress}, EvviToDeviceId: {EvviToDeviceId}";
        }

        /// <summary>
        /// Fields left unset keep their defaults: an id of 0 and null strings.
        /// </summary>
        public class Builder
        {
            private string name;
            private int id;
            private string macAddress;
            private string evviToDeviceId;

            public Builder(string name)
            {
                this.name = name;
            }

            public Builder Id(int id)
            {
                this.id = id;
                return this;
            }
            public Builder MacAddress(string macAddress)
            {
                this.macAddress = macAddress;
                return this;
            }
            public Builder EvviToDeviceId(string evviToDeviceId)
            {
                this.evviToDeviceId = evviToDeviceId;
                return this;
            }

            public UserDevice Build()
            {
                return new UserDevice(name)
                { 
                    Id = id,
                    MacAddress = macAddress,
                    EvviToDeviceId = evviToDeviceId
                };    
            }
        }
    }
}
