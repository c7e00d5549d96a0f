/*
 * Maps one stored workout row of the FitnessActivity table and converts it to and from the shared
 * FitnessActivity model. The row also holds local bookkeeping that the model lacks, such as sync
 * flags, the current and deleted flags, and training progress. The conversions copy only the
 * shared fields, so the bookkeeping stays as it is on the row. LocalId is the table key, while
 * CloudId travels as the model's Id.
 */
using System;
using BravoLia.Commons.Models;
using Newtonsoft.Json;
using SQLite;

namespace BravoLia.Runner.Commons.Models.Database
{
	[Table("FitnessActivity")]
	public class LocalFitnessActivity
	{
		/// <summary>
		/// Key used by DataContext lookups, and the value stored in each sample row's
		/// FitnessActivityId.
		/// </summary>
		[PrimaryKey]
		public Guid LocalId { get; set; }
		public Guid CloudId { get; set; }
		public short FitnessActivityTypeId { get; set; }
		public string FitnessActivityTypeOtherName { get; set; }
		public short? FitnessEquipmentTypeId { get; set; }
		public DateTimeOffset StartDate { get; set; }
		public int TotalSeconds { get; set; }
		public double TotalDistance { get; set; }
		public int TotalCalories { get; set; }
		public int TotalClimb { get; set; }
		public int TotalSteps { get; set; }
		public int TotalFitnessActivityPoints { get; set; }
		public int TotalHeartActivityPoints { get; set; }
		public int? AverageHeartRate { get; set; }
		public string Notes { get; set; }
		public string RunkeeperUrlId { get; set; }
		public DateTimeOffset CreatedDateTime { get; set; }
		public DateTimeOffset LastModifiedDateTime { get; set; }
		public bool SentToPrinovo { get; set; }
		public bool SentToRunKeeper { get; set; }
		public bool IsDeleted { get; set; }
		public bool IsCurrentActivity { get; set; }
		/// <summary>
		/// The three training fields are written by DataContext.UpdateFitnessActivityTrainingData
		/// and are not part of either conversion.
		/// </summary>
		public int TrainingSegment { get; set; }
		public double TrainingSegmentStartValue { get; set; }
		public double TrainingCurrentValue { get; set; }


		/// <summary>
		/// New rows start as already sent, so nothing is synced until code sets SentToPrinovo to
		/// false.
		/// </summary>
		public LocalFitnessActivity() // Costruttore per new()
		{
			LocalId = Guid.NewGuid();
			CloudId = Guid.NewGuid();
			SentToPrinovo = true;
			SentToRunKeeper = true;
			IsCurrentActivity = false;
			IsDeleted = false;
		}

		/// <summary>
		/// Sync flags, the current and deleted flags, and training progress are not carried over,
		/// and sample lists are left for the caller to attach.
		/// </summary>
		internal FitnessActivity ToFitnessActivity()
		{
			var fitnessActivity = new FitnessActivity()
			{
				Id = CloudId,
				FitnessActivityTypeId = FitnessActivityTypeId,
				FitnessActivityTypeOtherName = FitnessActivityTypeOtherName
			};
			// A missing equipment type comes out as 0 rather than null.
			fitnessActivity.FitnessEquipmentTypeId = FitnessEquipmentTypeId.HasValue ? FitnessEquipmentTypeId : 0;
			fitnessActivity.StartDate = StartDate;
			fitnessActivity.TotalSeconds = TotalSeconds;
			fitnessActivity.TotalDistance = TotalDistance;
			fitnessActivity.TotalCalories = TotalCalories;
			fitnessActivity.TotalClimb = TotalClimb;
			fitnessActivity.TotalSteps = TotalSteps;
			fitnessActivity.TotalFitnessActivityPoints = TotalFitnessActivityPoints;
			fitnessActivity.TotalHeartActivityPoints = TotalHeartActivityPoints;
			fitnessActivity.AverageHeartRate = AverageHeartRate;
			fitnessActivity.Notes = Notes;
			fitnessActivity.RunkeeperUrlId = RunkeeperUrlId;
			// Both dates are handed out as local clock time, so the stored offset is not kept.
			fitnessActivity.CreatedDateTime = CreatedDateTime.LocalDateTime;
			fitnessActivity.LastModifiedDateTime = LastModifiedDateTime.LocalDateTime;
			// LocalId is copied so callers can pass the object back to DataContext methods that
			// look rows up by it.
			fitnessActivity.LocalId = LocalId;
			return fitnessActivity;
		}

		internal LocalFitnessActivity FromActivity(FitnessActivity fa)
		{
            var userOffset = TimeSpan.FromHours(0);
            // The clock fields are kept to the whole second but stamped with a zero offset. For
            // example, 19:05:42.300 +02:00 is stored as 19:05:42 +00:00, losing the milliseconds
            // and the original offset.
            var dt1 = new DateTimeOffset(fa.StartDate.Year, fa.StartDate.Month, fa.StartDate.Day, fa.StartDate.Hour, fa.StartDate.Minute, fa.StartDate.Second, 0, userOffset);
            // A new workout has no Id yet and keeps the cloud id made for the row.
            CloudId = fa.Id == Guid.Empty ? CloudId : fa.Id;
			FitnessActivityTypeId = fa.FitnessActivityTypeId;
			FitnessActivityTypeOtherName = fa.FitnessActivityTypeOtherName;
			FitnessEquipmentTypeId = fa.FitnessEquipmentTypeId;
			StartDate = dt1;
			TotalSeconds = fa.TotalSeconds;
			TotalDistance = fa.TotalDistance;
			TotalCalories = fa.TotalCalories;
			TotalClimb = fa.TotalClimb;
			TotalSteps = fa.TotalSteps;
			TotalFitnessActivityPoints = fa.TotalFitnessActivityPoints;
			TotalHeartActivityPoints = fa.TotalHeartActivityPoints;
			AverageHeartRate = fa.AverageHeartRate;
			Notes = fa.Notes;
			RunkeeperUrlId = fa.RunkeeperUrlId;
			CreatedDateTime = (DateTimeOffset)fa.CreatedDateTime;
			LastModifiedDateTime = (DateTimeOffset)fa.LastModifiedDateTime;
            // Returns the same instance it filled.
            return this;
        }
	}
}
