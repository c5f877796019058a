/*
 * A Newtonsoft.Json converter that stores DateTime values as milliseconds since the Unix epoch.
 * For example, 1500 reads as 1970-01-01 00:00:01.5 UTC.
 */
using System;
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class DateTimeConverter: JsonConverter
    {
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.Value == null)
            {
                return null;
            }
            var millisecs = Convert.ToDouble(reader.Value);
            return epoch.AddMilliseconds(millisecs);
        }
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The count is written as a string, not as a JSON number.
            writer.WriteValue(((DateTime)value - epoch).TotalMilliseconds.ToString());
        }
    }
}
