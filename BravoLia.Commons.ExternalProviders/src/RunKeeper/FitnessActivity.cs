using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace BravoLia.Commons.ExternalProviders.RunKeeper
{
	[DataContract]
	public class FitnessActivity
	{
		#region Members

		#region ========== READ-WRITE PROPERTIES ==========
		// required (POST)
		// uri field populated (GET)
		// new activities have a GUID uri field ("randomly" generated); it's best to let the server create it
		[DataMember(EmitDefaultValue = false)]
		// Some fields match RK but I've kept all property names lowercased with underscores, in keeping with RK API.
		public string uri { get; set; }

		/// <summary>
		/// A userID of 0 is the default and is not emitted.
		/// </summary>
		[DataMember(EmitDefaultValue = false)]
		// required (POST)
		public int userID { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// required (POST)
		public string type { get; set; }

		[DataMember(Name = "secondary_type", EmitDefaultValue = false)]
		public string secondary_type { get; set; }

		[DataMember(Name = "equipment", EmitDefaultValue = false)]
		// 'manual', 'gps', or 'polar'
		public string equipment { get; set; }

		[DataMember(Name = "start_time", EmitDefaultValue = false)]
		// required (POST)
		// POST the date in RFC822 (like Wed, 02 Jun 1993 07:00:00) and the RK site 
		// will zero out the hours & minutes
		// However the server will always GET dates with their preferred timezone offset,
		// in the RK format (E.g.,  Fri, 5 Dec 2008 10:33:00)
		public string start_time { get; set; }
        // Convenience DateTime version of start_time
        // Returns null if start_time is empty
        public DateTime? start_time_DateTime
        {
            get
            {
                if (!String.IsNullOrEmpty(this.start_time))
                {
                    // Parsed with en-US formats so RFC822 text such as "Fri, 5 Dec 2008 10:33:00"
                    // reads the same whatever the thread culture; unparseable text throws
                    // FormatException.
                    return DateTime.Parse(this.start_time, ci.DateTimeFormat);
                }

                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    // "R" writes RFC1123 text ending in GMT without converting the value, so a
                    // local time is labelled GMT as it stands.
                    this.start_time = value.Value.ToString("R", ci.DateTimeFormat);
                }
                else
                    this.start_time = String.Empty;
            }
        }


		[DataMember(EmitDefaultValue = false)]
		// required (POST)
		// In meters
		public string total_distance { get; set; }
        // Convenience Double version of total_distance
        public double total_distance_Double
        {
            get
            {
                double dbl = 0;
                // Null, empty or non-numeric text yields 0, so a zero here does not show whether
                // the distance was missing or really zero.
                bool success = Double.TryParse(this.total_distance, NumberStyles.Any, ci.NumberFormat, out dbl);
                if (success)
                {
                    return dbl;
                }
                return 0;
            }
        }

		[DataMember(EmitDefaultValue = false)]
		// required (POST)
		// In seconds
		public string duration { get; set; }
        // Convenience Double version of duration
        public double duration_Double
        {
            get
            {
                double dbl = 0;
                // Missing or malformed duration reads as 0 rather than throwing.
                bool success = Double.TryParse(this.duration, NumberStyles.Any, ci.NumberFormat, out dbl);
                if (success)
                {
                    return dbl;
                }
                return 0;
            }
        }


		[DataMember(Name = "average_heart_rate", EmitDefaultValue = false)]
		public string average_heart_rate { get; set; }
        // Convenience Int version of average_heart_rate
        public int average_heart_rate_int
        {
            get
            {
                int i = 0;
                // Parsed with the current culture and default integer style, so a decimal value
                // such as "142.5" fails and gives 0.
                bool success = Int32.TryParse(this.average_heart_rate, out i);
                if (success)
                {
                    return i;
                }
                return 0;
            }
        }

		[DataMember(Name = "total_calories", EmitDefaultValue = false)]
		public string total_calories { get; set; }
        public int total_calories_Int
        {
            get
            {
                int i = 0;
                bool success = Int32.TryParse(this.total_calories, out i);
                if (success)
                {
                    return i;
                }
                return 0;
            }
        }

		[DataMember(EmitDefaultValue = false)]
		// In meters
		public string climb { get; set; }

		[DataMember(EmitDefaultValue = false)]
		public string notes { get; set; }

		/// <summary>
		/// With EmitDefaultValue false, a false value is left out of the output entirely.
		/// </summary>
		[DataMember(Name = "is_live", EmitDefaultValue = false)]
		// live status of activity - is still in progress (bool, defaults to false)
		public bool is_live { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// basically friendly print of 'equipment' - string
		public string source { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// App-driven string that exposes location in app where activity was recorded
		public string activity { get; set; }
		#endregion

		#region ========== READ-ONLY PROPERTIES ==========


		[DataMember(Name = "heart_rate", EmitDefaultValue = false)]
		// [Flattened] HR data, set separately
		public heartRate[] heart_rate { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// [FLattened] Path data, set separately
		public path[] path { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// URL to previous activity URI
		public string previous { get; set; }

		[DataMember(EmitDefaultValue = false)]
		// URL to next activity URI
		public string next { get; set; }

		/// <summary>
		/// Instance field with no DataMember, so it is not serialized; it fixes en-US formatting
		/// for the date and number helpers.
		/// </summary>
		private static CultureInfo ci = new CultureInfo("en-us");
		#endregion

		#endregion
	}

    // Activity feed element, for GET /alternateFitnessActivities or /fitnessActivities
    // Legacy style, not [DataContract]
    public class FitnessActivityFeed
    {
        public string previous { get; set; }
        public FitnessActivityFeedItem[] items { get; set; }
        public string next { get; set; }
        public int size { get; set; }
    }

    // Piece of a FitnessActivityFeed
    // Legacy style, not [DataContract]
    public class FitnessActivityFeedItem
    {
        public string uri { get; set; }
        public string start_time { get; set; }
        public string type { get; set; }
        /// <summary>
        /// Unlike FitnessActivity, duration and distance here are numbers, so the feed JSON must
        /// carry them as numeric values.
        /// </summary>
        public double duration { get; set; }
        public double total_distance { get; set; }
        public string source { get; set; }

        public DateTime? start_time_DateTime
        {
            get
            {
                if (!String.IsNullOrEmpty(this.start_time))
                {
                    // Uses the same en-US parsing as FitnessActivity, so both types read the same
                    // text alike.
                    return DateTime.Parse(this.start_time, ci.DateTimeFormat);
                }

                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    // see http://msdn.microsoft.com/en-us/library/system.datetime.tostring.aspx
                    this.start_time = value.Value.ToString("R");
                }
                else
                    this.start_time = String.Empty;
            }
        }


        /// <summary>
        /// Shared by all instances; not serialized because it is static.
        /// </summary>
        private static CultureInfo ci = new CultureInfo("en-us");

    }
}
