/*
 * Converts between DateTime and a six-byte form: year offset from 2000, month, day, hour, minute,
 * second.
 */
using System;

namespace EvviTo.Shared
{
    public class DateTimeToByteArrayConverter : IDateTimeToByteArrayConverter
    {
        public byte[] GetCurrentDateTime()
        {
            DateTime now = DateTime.Now;
            byte[] bytes = new byte[6];

            // For 2024 this stores 24; years from 2256 on (or before 2000) give 256 or more and
            // make Convert.ToByte throw.
            bytes[0] = Convert.ToByte(now.Year % 2000);
            bytes[1] = Convert.ToByte(now.Month);
            bytes[2] = Convert.ToByte(now.Day);
            bytes[3] = Convert.ToByte(now.Hour);
            bytes[4] = Convert.ToByte(now.Minute);
            bytes[5] = Convert.ToByte(now.Second);

            return bytes;
        }

        public DateTime GetDateTime(byte[] dateTimeInBytes)
        {
            var year = 2000 + Convert.ToInt32(dateTimeInBytes[0]);
            var month = Convert.ToInt32(dateTimeInBytes[1]);
            var day = Convert.ToInt32(dateTimeInBytes[2]);
            var hour = Convert.ToInt32(dateTimeInBytes[3]);
            var minute = Convert.ToInt32(dateTimeInBytes[4]);
            var second = Convert.ToInt32(dateTimeInBytes[5]);
            // Throws if any field is out of range, such as month 0 or day 31 in April.
            return new DateTime(year, month, day, hour, minute, second);
        }
    }
}
