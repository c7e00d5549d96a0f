/*
 * Stores one heart-rate reading of a workout in the FitnessHeartPoint table, tied to the workout
 * by FitnessActivityId. It converts readings to and from the shared HeartActivityPoint model,
 * which carries only the timestamp and the value, so Id, the owning workout id and the sync flags
 * live on the row alone.
 */
using System;
using System.Collections.Generic;
using BravoLia.Commons.Models;
using SQLite;

namespace BravoLia.Runner.Commons.Models.Database
{
	[Table("FitnessHeartPoint")]
	public class LocalHeartActivityPoint
	{
		[PrimaryKey]
		public Guid Id { get; set; }
		public Guid FitnessActivityId { get; set; }
		/// <summary>
		/// DataContext weights each reading by the gap between this timestamp and the previous one,
		/// so readings are read back in rising timestamp order.
		/// </summary>
		public double ActivityTimestamp { get; set; }
		public int Value { get; set; }
		public bool SentToPrinovo { get; set; }
		public bool SentToRunKeeper { get; set; }

		internal static HeartActivityPoint ToHeartActivityPoint(LocalHeartActivityPoint point)
		{
			return new HeartActivityPoint()
			{
				ActivityTimestamp = point.ActivityTimestamp,
				Value = point.Value
			};
		}

		/// <summary>
		/// An empty input array gives an empty result; otherwise the output keeps the input order.
		/// </summary>
		internal static HeartActivityPoint[] ToHeartActivityPoints(LocalHeartActivityPoint[] fa)
		{
			var points = new List<HeartActivityPoint>();
			if (fa.Length > 0)
			{
				foreach (var point in fa)
				{
					points.Add(ToHeartActivityPoint(point));
				}
			}
			return points.ToArray();
		}

		public LocalHeartActivityPoint()
		{
			Id = Guid.NewGuid();
		}

		internal static LocalHeartActivityPoint FromHeartActivityPoint(Guid localFitnessId, HeartActivityPoint hap)
		{
			return new LocalHeartActivityPoint()
			{
				ActivityTimestamp = hap.ActivityTimestamp,
				FitnessActivityId = localFitnessId,
				Value = hap.Value,
				SentToPrinovo = false,
				SentToRunKeeper = false
			};

		}

		/// <summary>
		/// Gives an empty array when TotalHeartActivityPoints is 0 or less, or when the list is
		/// null. Otherwise each new row is linked to the given workout and starts unsent to both
		/// sync targets.
		/// </summary>
		internal static LocalHeartActivityPoint[] FromActivity(Guid localFitnessActivityId, FitnessActivity fa)
		{
			List<LocalHeartActivityPoint> result = new List<LocalHeartActivityPoint>();
			if (fa.TotalHeartActivityPoints > 0 && fa.HeartActivityPoints != null)
			{
				foreach (var p in fa.HeartActivityPoints)
				{
					result.Add(FromHeartActivityPoint(localFitnessActivityId, p));

				}
			}
			return result.ToArray();
		}
	}
}
