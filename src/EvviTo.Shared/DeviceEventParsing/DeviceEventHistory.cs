/*
 * Holds the two counters the device reports about its event log: the number of its latest event
 * and how many events it still stores. The nested builder collects each value, and Build copies
 * them into a new instance. Any value that was never set stays zero.
 */
namespace EvviTo.Shared
{
    public class DeviceEventHistory
    {
        public int LatestEventNumber { get; set; }
        public int NumberOfEventsStoredInDevice { get; set; }

        public class Builder
        {
            int latestEventNumber;
            int numberOfEventsStoredInDevice;

            public Builder LatestEventNumber(int latestEventNumber)
            {
                this.latestEventNumber = latestEventNumber;
                return this;
            }

            public Builder NumberOfEventsStoredInDevice(int numberOfEventsStoredInDevice)
            {
                this.numberOfEventsStoredInDevice = numberOfEventsStoredInDevice;
                return this;
            }

            public DeviceEventHistory Build()
            {
                return new DeviceEventHistory
                {
                    LatestEventNumber = latestEventNumber,
                    NumberOfEventsStoredInDevice = numberOfEventsStoredInDevice
                };
            }
        }
    }
}
