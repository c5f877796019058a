/*
 * JSON model of one inhaler event together with its breaths, plus a fluent Builder. The attributes
 * rename properties to camelCase, route EventStartTimestamp through a custom DateTimeConverter,
 * and leave SyncTimestamp and PrescriptionComplianceScore out of the JSON. Builder stores each
 * value in a private field and returns itself so calls can be chained. Build copies the fields
 * into a new InhalerEvent, so values never set keep their defaults.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvviTo.Shared
{

    public class InhalerEvent
    {
        [JsonProperty(PropertyName = "patientId")]
        public int PatientId { get; set; }

        [JsonProperty(PropertyName = "inhalerEventId")] 
        public long InhalerEventId { get; set; }

        [JsonProperty(PropertyName = "inhalerRecordId")] 
        public int InhalerRecordId { get; set; }

        /// <summary>
        /// Ignored by Json.NET in both directions: it is never written out, and a deserialized
        /// event keeps default(DateTime) here.
        /// </summary>
        [JsonIgnore] 
        public DateTime SyncTimestamp { get; set; }

        [JsonProperty(PropertyName = "inhalationScore")]
        public int InhalationScore { get; set; }

        /// <summary>
        /// Also ignored in JSON, so it holds a value only on objects built or set in code.
        /// </summary>
        [JsonIgnore]
        public double PrescriptionComplianceScore { get; set; }

        [JsonProperty(PropertyName = "evvitoDeviceId")]
        public string EvvitoDeviceId { get; set; }

        [JsonProperty(PropertyName = "lightColour")]
        public string LightColour { get; set; }

        [JsonProperty(PropertyName = "shakeDuration")]
        public int ShakeDuration { get; set; }

        /// <summary>
        /// Read and written through DateTimeConverter instead of Json.NET's default date handling.
        /// </summary>
        [JsonProperty(PropertyName = "eventStartTimestamp")]
        [JsonConverter(typeof(DateTimeConverter))]
        public DateTime EventStartTimestamp { get; set; }

        /// <summary>
        /// Null unless set; the Builder passes on its list reference as is, so the builder and
        /// every event built from it share one list.
        /// </summary>
        [JsonProperty(PropertyName = "breathes")]
        public List<Breathe> Breathes { get; set; }

        public class Builder
        {
            private int patientId;
            /// <summary>
            /// Held as int although InhalerEventId is long, so a built event's id is limited to the
            /// int range and widened in Build.
            /// </summary>
            private int inhalerEventId;
            private int inhalerRecordId;
            private DateTime syncTimestamp;
            private int inhalationScore;
            private double prescriptionComplianceScore;
            private string evvitoDeviceId;
            private string lightColour;
            private int shakeDuration;
            private DateTime eventStartTimestamp;
            /// <summary>
            /// Defaults to null, so an event built without Breathes(...) has a null list, not an
            /// empty one.
            /// </summary>
            private List<Breathe> breathes;

            public Builder PatientId(int patientId)
            {
                this.patientId = patientId;
                return this;
            }

            public Builder InhalerEventId(int inhalerEventId)
            {
                this.inhalerEventId = inhalerEventId;
                return this;
            }

            public Builder InhalerRecordId(int inhalerRecordId)
            {
                this.inhalerRecordId = inhalerRecordId;
                return this;
            }

            public Builder SyncTimestamp(DateTime syncTimestamp)
            {
                this.syncTimestamp = syncTimestamp;
                return this;
            }

            public Builder InhalationScore(int inhalationScore)
            {
                this.inhalationScore = inhalationScore;
                return this;
            }

            public Builder PrescriptionComplianceScore(double prescriptionComplianceScore)
            {
                this.prescriptionComplianceScore = prescriptionComplianceScore;
                return this;
            }

            public Builder EvvitoDeviceId(string evvitoDeviceId)
            {
                this.evvitoDeviceId = evvitoDeviceId;
                return this;
            }

            public Builder LightColour(string lightColour)
            {
                this.lightColour = lightColour;
                return this;
            }

            public Builder ShakeDuration(int shakeDuration)
            {
                this.shakeDuration = shakeDuration;
                return this;
            }

            public Builder EventStartTimestamp(DateTime eventStartTimestamp)
            {
                this.eventStartTimestamp = eventStartTimestamp;
                return this;
            }

            public Builder Breathes(List<Breathe> breathes)
            {
                this.breathes = breathes;
                return this;
            }

            /// <summary>
            /// Can be called repeatedly, and each call makes a new event from the current field
            /// values. For example, new Builder().PatientId(3).Build() gives PatientId 3, id fields
            /// 0, strings null and both timestamps DateTime.MinValue.
            /// </summary>
            public InhalerEvent Build()
            {
                return new InhalerEvent
                {
                    PatientId = patientId,
                    Breathes = breathes,
                    EventStartTimestamp = eventStartTimestamp,
                    InhalationScore = inhalationScore,
                    InhalerEventId = inhalerEventId,
                    InhalerRecordId = inhalerRecordId,
                    LightColour = lightColour,
                    PrescriptionComplianceScore = prescriptionComplianceScore,
                    ShakeDuration = shakeDuration,
                    EvvitoDeviceId = evvitoDeviceId,
                    SyncTimestamp = syncTimestamp
                };
            }
        }
    }

}
