using System.Collections.Generic;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// A periodic live-activity snapshot. The totals are running values, and the point lists hold
    /// what is sent with this update.
    /// </summary>
    public  class LiveActivityUpdate
    {

        /// <summary>
        /// Total FitnessActivity duration in seconds
        /// </summary>
        public int TotalSeconds { get; set; }

        /// <summary>
        /// Total FitnessActivity distance in meters
        /// </summary>
        public double TotalDistance { get; set; }

        /// <summary>
        /// Total FitnessActivity calories
        /// </summary>
        public int TotalCalories { get; set; }

        /// <summary>
        /// Total FitnessActivity climb in meters
        /// </summary>
        public int TotalClimb { get; set; }

        /// <summary>
        /// Total FitnessActivity steps
        /// </summary>
        public int TotalSteps { get; set; }


        /// <summary>
        /// The average HearRate for the FitnessActivity
        /// </summary>
        public int? AverageHeartRate { get; set; }

        /// <summary>
        /// The list of FitnessActivityPoints for the FitnessActivity
        /// </summary>
        public IEnumerable<FitnessActivityPoint> FitnessActivityPoints { get; set; }

        /// <summary>
        /// The list of HeartActivityPoints for the FitnessActivity
        /// </summary>
        public IEnumerable<HeartActivityPoint> HeartActivityPoints { get; set; }

    }
}
