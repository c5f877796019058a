/*
 * JSON model of one breath in an InhalerEvent's Breathes list; each attribute sets the camelCase
 * name used when Newtonsoft.Json writes or reads the object.
 */
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class Breathe
    {
        [JsonProperty(PropertyName = "breatheIndex")]
        public long BreatheIndex { get; set; }

        [JsonProperty(PropertyName = "timeSinceLastBreath")]
        public int TimeSinceLastBreath { get; set; }

        [JsonProperty(PropertyName = "durationOfBreath")]
        public int DurationOfBreath { get; set; }

        [JsonProperty(PropertyName = "averageVolume")]
        public int AverageVolume { get; set; }

        [JsonProperty(PropertyName = "inhalationRate")]
        public int InhalationRate { get; set; }
    }

}
