/*
 * Builds fixed-size chart series from the local points in the shared RunningDataContext.Instance.
 * The heart series has thirty slots at ten-second steps and the speed series has ten slots over
 * thirty-second windows, both counted back from the current duration. The last slot is the newest.
 * The constructor fills both series, and callers re-run each Recalculate method to refresh a
 * series and its maximum.
 */
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Running;
using System.Linq;

namespace BravoLia.Runner.Commons.Models.Reporting
{
	public class LiveStats
	{
		public int[] HeartRateData;
		public int HeartRateDataMax { get; set; }

		public float[] SpeedData;
		public float SpeedDataMax { get; set; }

		public LiveStats()
		{
			RecalculateHeartRateData();
			RecalculateSpeedData();
		}

		public void RecalculateHeartRateData()
		{
			// Every slot starts at 1, so slots with no reading, or slots that would fall before
			// the run began, still hold a value.
			HeartRateData = new int[30];
			for (int i=0; i<30; i++)
			{
				HeartRateData[i] = 1;
			}
			var LocalHeartActivityPoints = RunningDataContext.Instance.LocalHeartActivityPoints;
			if (LocalHeartActivityPoints != null)
			{
				double intervalEnd = RunningDataContext.Instance.CurrentDuration;

				intervalEnd -= 10;
				for (int i = 29; i >= 0 && intervalEnd > 0; i--)
				{
					// Takes the first point, in list order, at or after the slot's boundary. For
					// example, at duration 100 the last slot (i=29) uses a point at or after 90,
					// and the next slot uses one at or after 80.
					var HeartPoint = LocalHeartActivityPoints.Where(a => a.ActivityTimestamp >= intervalEnd).FirstOrDefault();
					HeartRateData[i] = HeartPoint?.Value ?? 1;
				
					intervalEnd -= 10;
				}
			}

			HeartRateDataMax = 0;
			foreach (var s in HeartRateData)
			{
				if (s > HeartRateDataMax) HeartRateDataMax = s;
			}
		}

		public void RecalculateSpeedData()
		{
			SpeedData = new float[10];
			for (int i = 0; i < 10; i++)
			{
				// Slots start at 0.5, and computed speeds below 0.5 are raised to it, so no slot
				// drops under that floor.
				SpeedData[i] = 0.5f;
			}

			var LocalFitnessActivityPoints = RunningDataContext.Instance.LocalFitnessActivityPoints;
			if (LocalFitnessActivityPoints != null)
			{
				double intervalEnd = RunningDataContext.Instance.CurrentDuration;
				double intervalBegin = intervalEnd - 30;
				
				for (int i = 9; i >= 0 && intervalEnd > 0; i--)
				{
					var FitnessPoints = LocalFitnessActivityPoints.Where(a => a.ActivityTimestamp >= intervalBegin && a.ActivityTimestamp <= intervalEnd);
					var FitnessPointPos1 = FitnessPoints.FirstOrDefault();
					var FitnessPointPos2 = FitnessPoints.LastOrDefault();
					if (FitnessPointPos1 != null && FitnessPointPos2 != null)
					{
						double deltaTime = FitnessPointPos2.ActivityTimestamp - FitnessPointPos1.ActivityTimestamp;
                        // A zero span, such as a window holding a single point, leaves the slot at
                        // its default.
                        if (deltaTime != 0)
                        {
							// Average speed from the first to the last point in the window,
							// multiplied by 3.6. For example, 50 distance units over 10 seconds
							// gives 5, stored as 18.
							float curSpeed = (float)((FitnessPointPos2.DistanceCovered - FitnessPointPos1.DistanceCovered) / deltaTime);
							curSpeed *= 3.6f;
							SpeedData[i] = curSpeed > 0.5f ? curSpeed : 0.5f;

						}
												
					}

					intervalBegin -= 30;
					intervalEnd -= 30;
				}
			}

			SpeedDataMax = 0;
			foreach (var s in SpeedData)
			{
				if (s > SpeedDataMax) SpeedDataMax = s;
			}
		}
	}
}
