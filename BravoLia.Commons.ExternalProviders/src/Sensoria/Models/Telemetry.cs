/*
 * Holds a session's time series, one per measured quantity, and each series maps a timestamp to a
 * list of double values. The series are public fields, not properties, and Newtonsoft.Json matches
 * each field name to a JSON key. A null field is left out when serializing, so the output contains
 * only the series that are present. No field is initialized here, so any of them is null after
 * deserialization if its key is missing from the JSON.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public class Telemetry
    {
        /// <summary>
        /// The key is a DateTimeOffset, so Newtonsoft.Json parses each JSON property name in this
        /// object as a timestamp. One dictionary can hold at most one list per instant.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> ascent;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> cadence;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> calories;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> descent;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> distance;

        /// <summary>
        /// Left and right foot readings are kept in separate dictionaries, so their timestamps need
        /// not line up.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> leftFootContactTime;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> rightFootContactTime;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> footLandingFactor;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> heartRate;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> pace;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> speed;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> stepCount;

        /// <summary>
        /// A list per timestamp lets one instant carry more than one number. The class does not fix
        /// how many values a list holds, so readers of location or gps must check the count.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> location;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> gps;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> elevation;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> leftHeelFactor;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> rightHeelFactor;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> leftPronation;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> rightPronation;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> leftSupination;

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> rightSupination;

        /// <summary>
        /// This series uses the same double lists as the measured series, and the class gives no
        /// meaning to its numbers.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<DateTimeOffset, List<double>> detectedActivity;
    }
}
