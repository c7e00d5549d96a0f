/*
 * DataContract payloads for RunKeeper activities: starting a live activity, completing it, adding
 * points to it, posting a whole new activity, and single path points. Only members marked
 * DataMember are serialized. Those with EmitDefaultValue = false are left out when they hold their
 * default (null, 0 or false). NewFitnessActivity keeps start_time as a string and converts it
 * through start_time_DateTime.
 */
using System;
using System.Globalization;

namespace BravoLia.Commons.ExternalProviders.RunKeeper
{
    /// <summary>
    /// type and start_time are always written; secondary_type and equipment are dropped while they
    /// are null.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LiveFitnessActivity
    {
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string start_time { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string secondary_type { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string equipment { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class LiveFitnessActivityCompletion
    {
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string notes { get; set; }
        /// <summary>
        /// Because false is the default and is not emitted, these flags reach the payload only when
        /// set to true.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool post_to_facebook { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool post_to_twitter { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool detect_pauses { get; set; }
    }

    /// <summary>
    /// Either array is left out while it is null, so an update can carry heart-rate samples only,
    /// path points only, or both.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class LiveFitnessActivityUpdate
    {
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public heartRate[] heart_rate { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public path[] path { get; set; }
    }

    /// <summary>
    /// The full activity body: start_time, total_distance and duration are always written, and the
    /// optional fields follow the EmitDefaultValue rule.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class NewFitnessActivity
    {
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string secondary_type { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string equipment { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string start_time { get; set; }
        /// <summary>
        /// This property has no DataMember, so the serializer skips it. It only reads and writes
        /// start_time.
        /// </summary>
        public DateTime? start_time_DateTime
        {
            get
            {
                CultureInfo us = new CultureInfo("en-us");
                // A null or empty start_time gives an empty DateTime?. Any other text is parsed
                // with en-US formats, and DateTime.Parse throws if it does not match.
                return string.IsNullOrEmpty(start_time) ? new DateTime?() : DateTime.Parse(start_time, us.DateTimeFormat);
            }
            set
            {
                // The "R" format writes the RFC1123 pattern ending in GMT and formats the value as
                // it stands, with no time-zone conversion. Null stores "" rather than null, so
                // start_time is still emitted, and the getter turns "" back into an empty
                // DateTime?.
                if (value.HasValue)
                    this.start_time = value.Value.ToString("R");
                else
                    this.start_time = "";
            }
        }
        /// <summary>
        /// total_distance and duration have no EmitDefaultValue = false, so a value of 0 is still
        /// written.
        /// </summary>
        [System.Runtime.Serialization.DataMember]
        public double total_distance { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double duration { get; set; }
        /// <summary>
        /// An average of 0 equals the int default and is omitted from the payload.
        /// </summary>
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public int average_heart_rate { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public heartRate[] heart_rate { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public double total_calories { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public string notes { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public path[] path { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool post_to_facebook { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool post_to_twitter { get; set; }
        [System.Runtime.Serialization.DataMember(EmitDefaultValue = false)]
        public bool detect_pauses { get; set; }
    }

    [System.Runtime.Serialization.DataContract]
    public class path
    {
        public const string TYPE_START = "start";
        public const string TYPE_END = "end";
        public const string TYPE_GPS = "gps";
        public const string TYPE_PAUSE = "pause";
        public const string TYPE_RESUME = "resume";
        public const string TYPE_MANUAL = "manual";

        /// <summary>
        /// Built lazily on the first read of types and kept for the life of the process.
        /// Dictionary.Add throws on a duplicate key, so each TYPE_ constant may appear only once.
        /// </summary>
        private static  System.Collections.Generic.Dictionary<string, int> _types;
        private static System.Collections.Generic.Dictionary<string, int> types
        {
            get
            {
                if (_types == null)
                {
                    _types = new System.Collections.Generic.Dictionary<string, int>();
                    _types.Add(TYPE_START, 1);
                    _types.Add(TYPE_END, 2);
                    _types.Add(TYPE_GPS, 0);
                    _types.Add(TYPE_PAUSE, 3);
                    _types.Add(TYPE_RESUME, 4);
                    _types.Add(TYPE_MANUAL, 5);
                }
                return _types;
            }
        }


        [System.Runtime.Serialization.DataMember]
        public double timestamp { get; set; }//Elapsed seconds since the start of the activity. The value must increase or stay the same relatvie to the previous value in the array.
        [System.Runtime.Serialization.DataMember]
        public double latitude { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double longitude { get; set; }
        [System.Runtime.Serialization.DataMember]
        public double altitude { get; set; }
        [System.Runtime.Serialization.DataMember]
        public string type { get; set; }//start, end, gps, pause, resume, manual - [defaults to gps]
    }
}
