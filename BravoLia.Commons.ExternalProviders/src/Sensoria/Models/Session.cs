/*
 * Models one recorded session in the shape Newtonsoft.Json reads and writes: splits, category,
 * optional metadata, telemetry and activity details. Properties marked to ignore nulls are left
 * out of the serialized output when they are null.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class Session
    {
        public int SessionId { get; set; }

        public int? UserId { get; set; }

        public DateTimeOffset RecordedDateTime { get; set; }

        public List<Split> Splits { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public SessionMetaData MetaData { get; set; }

        public SessionCategory Category { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Telemetry Telemetry { get; set; }

        /// <summary>
        /// DateTime is not nullable, so the null-ignoring setting never drops this value, and an
        /// unset value is written as DateTime.MinValue; the same holds for CreatedDateTime.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime LastModifiedDateTime { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public DateTime CreatedDateTime { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public short? ActivityTypeId { get; set; }

        /// <summary>
        /// Outside code cannot assign this, but the JsonProperty attribute lets Newtonsoft.Json use
        /// the protected setter during deserialization.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public ActivityType ActivityType { get; protected set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public int? Duration { get; set; }
    }
}
