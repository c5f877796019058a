/*
 * Turns raw device response bytes into model objects: the event-history reply becomes a
 * DeviceEventHistory, and a latest-event reply becomes an InhalerEvent with its breath records.
 * Every field is read at a fixed byte offset, and two-byte numbers are big-endian. The six
 * timestamp bytes are handed to the injected date-time converter.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace EvviTo.Shared
{
    public class DeviceResponseParser : IDeviceResponseParser
    {
        private readonly IDateTimeToByteArrayConverter dateTimeConverter;

        public DeviceResponseParser(IDateTimeToByteArrayConverter dateTimeConverter)
        {
            this.dateTimeConverter = dateTimeConverter;
        }

        /// <summary>
        /// The latest event number comes from bytes 4 and 5, the start of the payload. The
        /// stored-event count comes from bytes 6 and 7.
        /// </summary>
        public DeviceEventHistory ParseDeviceEventHistory (byte[] historyResponse)
        {
            const int valueIndex = BluetoothMessageConstants.messagePayloadStartingPosition;

            return new DeviceEventHistory.Builder()
                .LatestEventNumber(GetIntFromTwoBytes(historyResponse.Skip(valueIndex).Take(2).ToArray()))
                .NumberOfEventsStoredInDevice(GetIntFromTwoBytes(historyResponse.Skip(6).Take(2).ToArray()))
                .Build();
        }

        /// <summary>
        /// Big-endian: the bytes {1, 44} give 1 * 256 + 44 = 300. The array needs at least two
        /// bytes.
        /// </summary>
        int GetIntFromTwoBytes(Byte[] bytes)
        {
            return Convert.ToInt32(bytes[0]) * 256 + Convert.ToInt32(bytes[1]);
        }

        public InhalerEvent ParseLatestEvent (byte[] commandResponse)
        {
            return new InhalerEvent.Builder()
                .InhalerRecordId(GetIntFromTwoBytes(commandResponse.Skip(5).Take(2).ToArray()))
                .LightColour(AppConstants.MidiToLedColourMapping[Convert.ToInt32(commandResponse[7].GetLowNibble())])
                .ShakeDuration(Convert.ToInt32(commandResponse[10]))
                .EventStartTimestamp(dateTimeConverter.GetDateTime(commandResponse.Skip(11).Take(6).ToArray()))
                .InhalationScore(Convert.ToInt32(commandResponse[19]))
                .Breathes(GetBreathes(commandResponse))
                .Build();
        }

        private List<Breathe> GetBreathes(byte[] commandResponse)
        {
            var breathes = new List<Breathe>();
            // Byte 17 holds the breath count. Each breath takes four bytes starting at byte 20, so
            // the second breath (index 1) reads bytes 24 to 27. BreatheIndex is one-based.
            var numBreathes = Convert.ToInt32(commandResponse[17]);

            for (int index = 0; index < numBreathes; index++)
            {
                var breathe = new Breathe
                {
                    BreatheIndex = index + 1,
                    InhalationRate = Convert.ToInt32(commandResponse[20 + (4 * index)]),
                    AverageVolume = Convert.ToInt32(commandResponse[21 + (4 * index)]),
                    DurationOfBreath = Convert.ToInt32(commandResponse[22 + (4 * index)]),
                    TimeSinceLastBreath = Convert.ToInt32(commandResponse[23 + (4 * index)]),
                };

                breathes.Add(breathe);
            }

            return breathes;
        }
    }
}
