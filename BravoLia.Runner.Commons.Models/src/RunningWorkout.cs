/*
 * Wraps a Workout with the progress state of a run through it. The constructor copies the
 * workout's identity, segments and totals, and setting CurrentSegment looks up the matching
 * segment object for CurrentSegmentData.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.Models
{
	public class RunningWorkout : Workout
	{
		int _currentSegment;
		WorkoutSegment _currentSegmentData;

		public RunningWorkout (Workout workout)
		{
			Author = workout.Author;
			Id = workout.Id;
			Name = workout.Name;
			Segments = workout.Segments;
			TotalMeters = workout.TotalMeters;
			TotalSeconds = workout.TotalSeconds;
			TotalCalories = workout.TotalCalories;

			Segment_StartValue = 0;
			Segment_30_100_Message = false;
		}

		public int CurrentSegment
		{
			get { return _currentSegment; }
			set
			{
				_currentSegment = value;
				_currentSegmentData = null;
				int i = 0;
				// Walks the whole sequence by position; an index that is negative or past the end
				// leaves CurrentSegmentData null.
				foreach (var s in Segments) 
				{
					if (i == _currentSegment)
						_currentSegmentData = s;
					++i;
				}
			}
		}

		public double CurrentStartValue
		{
			get;
			set;
		}

		public double CurrentValue
		{
			get;
			set;
		}

		public double Segment_StartValue
		{
			get;
			set;
		}

		public bool Segment_30_100_Message
		{
			get;
			set;
		}

		public WorkoutSegment CurrentSegmentData
		{
			get { return _currentSegmentData; }
		}

		public bool BaloonIsVisible { get; set; }
		public string BaloonLeftText { get; set; }
		public string BaloonRightText { get; set; }

    }

}
