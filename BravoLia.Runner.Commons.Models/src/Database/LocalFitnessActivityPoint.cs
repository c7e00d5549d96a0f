/*
 * Stores one timed sample of a workout (position, distance, calories, steps and point type) in the
 * FitnessActivityPoint table, linked to its workout by FitnessActivityId. Static helpers convert
 * between these rows and the shared FitnessActivityPoint model in both directions. Instance
 * methods give a flat-earth distance and a rhumb-line bearing to another position.
 */
using System;
using System.Collections.Generic;
using BravoLia.Commons.Models;
using SQLite;

namespace BravoLia.Runner.Commons.Models.Database
{
	[Table("FitnessActivityPoint")]
	public class LocalFitnessActivityPoint
	{
		/// <summary>
		/// The constructor sets a new Guid, so every row built here gets its own key.
		/// </summary>
		[PrimaryKey]
		public Guid Id { get; set; }
		public Guid FitnessActivityId { get; set; }
		public double ActivityTimestamp { get; set; }
		public double? Latitude { get; set; }
		public double? Longitude { get; set; }
		public double? Altitude { get; set; }
		/// <summary>
		/// Accuracy is not copied by either conversion.
		/// </summary>
		public double? Accuracy { get; set; }
		public double DistanceCovered { get; set; }
		public double CaloriesBurned { get; set; }
		public int StepCount { get; set; }
		public int PointType { get; set; }
		public bool SentToPrinovo { get; set; }
		public bool SentToRunKeeper { get; set; }

		/// <summary>
		/// The model receives only the measured values; Id, the owning workout id, Accuracy and the
		/// sync flags stay on the row.
		/// </summary>
		internal static FitnessActivityPoint ToFitnessActivityPoint(LocalFitnessActivityPoint point)
		{
			return new FitnessActivityPoint()
			{
				ActivityTimestamp = point.ActivityTimestamp,
				Altitude = point.Altitude,
				CaloriesBurned = point.CaloriesBurned,
				DistanceCovered = point.DistanceCovered,
				Latitude = point.Latitude,
				Longitude = point.Longitude,
				PointType = point.PointType,
				StepCount = point.StepCount
			};
		}

		/// <summary>
		/// An empty input array gives an empty result; otherwise the output has one point per row,
		/// in the same order.
		/// </summary>
		internal static FitnessActivityPoint[] ToFitnessActivityPoint(LocalFitnessActivityPoint[] fa)
		{
			var points = new List<FitnessActivityPoint>();
			if (fa.Length > 0)
			{
				foreach (var point in fa)
				{
					points.Add(ToFitnessActivityPoint(point));
				}
			}
			return points.ToArray();
		}

		/// <summary>
		/// New rows start unsent to both sync targets.
		/// </summary>
		internal static LocalFitnessActivityPoint FromFitnessActivityPoint(Guid localFitnessActivityId, FitnessActivityPoint fap)
		{
			return new LocalFitnessActivityPoint()
			{
				ActivityTimestamp = fap.ActivityTimestamp,
				Altitude = fap.Altitude,
				CaloriesBurned = fap.CaloriesBurned,
				DistanceCovered = fap.DistanceCovered,
				FitnessActivityId = localFitnessActivityId,
				Latitude = fap.Latitude,
				Longitude = fap.Longitude,
				PointType = fap.PointType,
				StepCount = fap.StepCount,
				SentToPrinovo = false,
				SentToRunKeeper = false
			};
		}

		/// <summary>
		/// Gives an empty array when TotalFitnessActivityPoints is 0 or less, or when the list is
		/// null, even if the list holds points. Otherwise it makes one row per point, each linked
		/// to the given workout id.
		/// </summary>
		internal static LocalFitnessActivityPoint[] FromActivity(Guid localFitnessActivityId, FitnessActivity fa)
		{
			List<LocalFitnessActivityPoint> result = new List<LocalFitnessActivityPoint>();
			if (fa.TotalFitnessActivityPoints > 0 && fa.FitnessActivityPoints != null)
			{
				foreach (var p in fa.FitnessActivityPoints)
				{
					result.Add(FromFitnessActivityPoint(localFitnessActivityId, p));

				}
			}
			return result.ToArray();

		}

		public LocalFitnessActivityPoint()
		{
			Id = Guid.NewGuid();
		}

		[Obsolete("da cambiare posto")]
		public double DistanceFrom(LocalFitnessActivityPoint other)
		{
			// Casting a null coordinate throws InvalidOperationException, so both points need
			// latitude and longitude.
			var lon1 = _degreesToRadians((double)Longitude);
			var lat1 = _degreesToRadians((double)Latitude);
			var lon2 = _degreesToRadians((double)other.Longitude);
			var lat2 = _degreesToRadians((double)other.Latitude);

			return _calculateDistance(lon1, lat1, lon2, lat2);
		}

		[Obsolete("da cambiare posto")]
		public double DistanceFrom(double longitude2, double latitude2)
		{
			var lon1 = _degreesToRadians((double)Longitude);
			var lat1 = _degreesToRadians((double)Latitude);
			var lon2 = _degreesToRadians((double)longitude2);
			var lat2 = _degreesToRadians((double)latitude2);

			return _calculateDistance(lon1, lat1, lon2, lat2);
		}

		[Obsolete("da cambiare posto")]
		private double _degreesToRadians(double degrees)
		{
			return System.Math.PI * degrees / 180.0;
		}

		[Obsolete("da cambiare posto")]
		private double _calculateDistance(double lon1, double lat1, double lon2, double lat2)
		{
			// Equirectangular approximation: the longitude gap is shrunk by the cosine of the mean
			// latitude, then combined by Pythagoras and scaled to metres. Example: points 0.001
			// degrees of latitude apart give 1.745e-5 rad times 6371000, about 111 m.
			var earthRadiusMeters = 6371e3;
			var x = (lon2 - lon1) * System.Math.Cos((lat1 + lat2) / 2);
			var y = (lat2 - lat1);
			return System.Math.Sqrt(x * x + y * y) * earthRadiusMeters;
		}

		public double DegreeBearingFrom(LocalFitnessActivityPoint point)
		{
			return DegreeBearing((double)this.Latitude, (double)this.Longitude, (double)point.Latitude, (double)point.Longitude);
		}

		public double DegreeBearingFrom(double lat2, double lon2)
		{
			return DegreeBearing((double)this.Latitude, (double)this.Longitude, lat2, lon2);
		}

		public double DegreeBearing(double lat1, double lon1, double lat2, double lon2)
		{
			// Rhumb-line bearing, where dPhi is the difference between Mercator-stretched
			// latitudes. Example: going from 0,0 to 0,1 gives dLon 0.01745 and dPhi 0, so Atan2
			// yields pi/2, a bearing of 90.
			var dLon = _toRad(lon2 - lon1);
			var dPhi = System.Math.Log(System.Math.Tan((_toRad(lat2) / 2.0) + System.Math.PI / 4.0) / System.Math.Tan(_toRad(lat1) / 2.0 + System.Math.PI / 4.0));
			// A longitude gap over 180 degrees is turned the short way across the antimeridian.
			// For example, 170 to -170 gives -340 degrees, which becomes +20, heading east.
			if (System.Math.Abs(dLon) > System.Math.PI)
			{
				dLon = dLon > 0.0 ? -(2.0 * System.Math.PI - dLon) : (2.0 * System.Math.PI + dLon);
			}
			return _toBearing(System.Math.Atan2(dLon, dPhi));
		}

		private double _toRad(double degrees)
		{
			return degrees * (System.Math.PI / 180.0);
		}
		private double _toDegrees(double radians)
		{
			return radians * 180 / System.Math.PI;
		}
		private double _toBearing(double radians)
		{
			// Atan2 gives -180 to 180 degrees; adding 360 and taking the remainder maps this to 0
			// up to 360, so -90 becomes 270.
			return (_toDegrees(radians) + 360.0) % 360;
		}
	}
}
