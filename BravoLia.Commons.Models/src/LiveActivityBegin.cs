using System;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// Data sent when a live activity starts. The totals and points follow later in
    /// LiveActivityUpdate messages.
    /// </summary>
    public class LiveActivityBegin
    {


        public Guid FitnessActivityId { get; set; }
        /// <summary>
        /// FitnessActivityTypeId corresponding to the FitnessActivityTypeList
        /// </summary>
        public short FitnessActivityTypeId { get; set; }

        /// <summary>
        /// Other FitnessActivityTypeName for FitnessActivityTypeId equal to other
        /// </summary>
        public string FitnessActivityTypeOtherName { get; set; }

        /// <summary>
        /// FitnessEquipmentTypeId corresponding to the FitnessEquipmentTypeList
        /// </summary>
        public short? FitnessEquipmentTypeId { get; set; }


        /// <summary>
        /// This is the start date of the FitnessActivity
        /// </summary>
        public DateTimeOffset StartDate { get; set; }

    }

}
