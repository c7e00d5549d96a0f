using System;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// Current Live Activity
    /// </summary>

    public class LiveActivity
    {
        /// <summary>
        /// Its the datetime offset when the LiveActivity was captured
        /// </summary>
        public DateTimeOffset QueryTimeStamp { get; set; }

        /// <summary>
        /// Its the current FitnessActivity
        /// </summary>
        public FitnessActivity FitnessActvity { get; set; }
    }
}
