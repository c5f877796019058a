/*
 * An account patient read from JSON; its id keys device lookups, and IsComplete decides whether
 * pairing may start.
 */
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class Patient
    {
        [JsonProperty(PropertyName = "patientId")]
        public int PatientId { get; set; }

        [JsonProperty(PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "isComplete")]
        public bool IsComplete { get; set; }
    }
}
