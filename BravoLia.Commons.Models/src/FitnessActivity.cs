using System;
using System.Collections.Generic;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// A recorded workout with its totals, its GPS and heart-rate points and its messages.
    /// Distances are in meters and durations in seconds.
    /// </summary>
    public class FitnessActivity
    {
        /// <summary>
        /// FitnessActivity Id
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// FitnessActivityTypeId corresponding to the FitnessActivityTypeList
        /// </summary>
        public short FitnessActivityTypeId { get; set; }

        /// <summary>
        /// Other FitnessActivityTypeName for FitnessActivityTypeId equal to other
        /// </summary>
        public String FitnessActivityTypeOtherName { get; set; }

        /// <summary>
        /// FitnessEquipmentTypeId corresponding to the FitnessEquipmentTypeList
        /// </summary>
        public short? FitnessEquipmentTypeId { get; set; }

        /// <summary>
        /// This is the start date of the FitnessActivity
        /// </summary>
        public DateTimeOffset StartDate { get; set; }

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
        /// Total FitnessActivity FitnessActivityPoints
        /// </summary>
        public int TotalFitnessActivityPoints { get; set; }

        /// <summary>
        /// Total FitnessActivity HeartActivityPoints
        /// </summary>
        public int TotalHeartActivityPoints { get; set; }

        /// <summary>
        /// The average HearRate for the FitnessActivity
        /// </summary>
        public int? AverageHeartRate { get; set; }

        /// <summary>
        /// The user notes about the FitnessActivity
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// FitnessActivity Id on RunKeeper side and used only when FitnessActivity was sent to RunKeeper
        /// </summary>
        public string RunkeeperUrlId { get; set; }

        /// <summary>
        /// Timestamp of when the FitnessActivity entity was created
        /// </summary>
        public DateTime CreatedDateTime { get; set; }

        /// <summary>
        /// Timestamp of the last modification of the FitnessActivity entity
        /// </summary>
        public DateTime LastModifiedDateTime { get; set; }

        /// <summary>
        /// The list of FitnessActivityPoints for the FitnessActivity
        /// </summary>
        public IEnumerable<FitnessActivityPoint> FitnessActivityPoints { get; set; }

        /// <summary>
        /// The list of HeartActivityPoints for the FitnessActivity
        /// </summary>
        public IEnumerable<HeartActivityPoint> HeartActivityPoints { get; set; }

        /// <summary>
        /// User workout messages/comments (per environment and not committed), you could use like a chat for friends.
        /// </summary>
        public IEnumerable<Message> Messages { get; set; }

        /// <summary>
        /// Gets or sets the local identifier.
        /// </summary>
        /// <value>The local identifier.</value>
        public Guid LocalId { get; set; }

        /// <summary>
        /// Compares only the scalar fields, so the point, heart-rate and message lists and the
        /// local id, created and modified timestamps never affect the result. Start dates are
        /// matched to the whole second.
        /// </summary>
        public bool HaveSameDataOf(FitnessActivity fa)
        {
            //Datetimeoffset trunc the miliseconds after comparison. Force all to 0
            var fastart = new DateTimeOffset(fa.StartDate.Year, fa.StartDate.Month, fa.StartDate.Day, fa.StartDate.Hour, fa.StartDate.Minute, fa.StartDate.Second, 0, fa.StartDate.Offset);
            // Both start dates are rebuilt with zero milliseconds and the same offset, so
            // 10:00:05.900 and 10:00:05.100 compare as equal.
            var mystart = new DateTimeOffset(StartDate.Year, StartDate.Month, StartDate.Day, StartDate.Hour, StartDate.Minute, StartDate.Second, 0, StartDate.Offset);
            // TotalDistance is a double compared exactly, so two distances computed in different
            // ways can differ in the last bits and make this return false.
            if (AverageHeartRate == fa.AverageHeartRate &&
                FitnessActivityTypeId == fa.FitnessActivityTypeId &&
                FitnessActivityTypeOtherName == fa.FitnessActivityTypeOtherName &&
                (int?)FitnessEquipmentTypeId == (int?)fa.FitnessEquipmentTypeId &&
                Id == fa.Id &&
                Notes == fa.Notes &&
                RunkeeperUrlId == fa.RunkeeperUrlId &&
                mystart == fastart &&
                TotalCalories == fa.TotalCalories &&
                TotalClimb == fa.TotalClimb &&
                TotalDistance == fa.TotalDistance &&
                TotalFitnessActivityPoints == fa.TotalFitnessActivityPoints &&
                TotalHeartActivityPoints == fa.TotalHeartActivityPoints &&
                TotalSeconds == fa.TotalSeconds &&
                TotalSteps == fa.TotalSteps)
            {
                return true;
            }

            return false;

        }
    }
}
