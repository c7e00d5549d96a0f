using System.Collections.Generic;

namespace BravoLia.Commons.Models
{
	/// <summary>
	/// Workout belongs to a training plan
	/// </summary>
	public class Workout
	{

		/// <summary>
		/// Values for UserStatus.
		/// </summary>
		public const int STATUS_TODO = 0;
		public const int STATUS_DONE = 1;

		/// <summary>
		/// Ws id
		/// </summary>
		public int Id { get; set; }

		/// <summary>
		/// Workout Name
		/// </summary>
		public string Name { get; set; }
     
        
		/// <summary>
		/// Workout comments
		/// </summary>
		public string Description { get; set; }
   
         /// <summary>
		/// Workout author (can be null
		/// </summary>
		public string Author
        { get; set; }

        /// <summary>
        /// Days offset to complete the workout
        /// </summary>
        public int DaysOffset { get; set; }

			
		/// <summary>
		/// Total seconds
		/// </summary>
		public int? TotalSeconds { get; set; }
		
		/// <summary>
		/// Total Meters
		/// </summary>
		public int? TotalMeters { get; set; }
		
		/// <summary>
		/// Total Calories
		/// </summary>
		public int? TotalCalories { get; set; }
				

		/// <summary>
		/// Workout status.  0=addded to user, 1=completed
		/// </summary>
		public int UserStatus { get; set; }

        /// <summary>
        /// Workout - ws
        /// </summary>
        public IEnumerable<WorkoutSegment> Segments { get; set; }

    }
}
