using System;
using System.Collections.Generic;

namespace BravoLia.Commons.Models
{

	/// <summary>
	/// Training Plan with Author and Info about the Workouts that the Plan has.
	/// </summary>
	public class TrainingPlan
    {

        /// <summary>
        /// These are plan category ids, not ids of individual plans.
        /// </summary>
        public const int BEGINNER = 0;
        public const int WEIGHTLOSS = 1;
        public const int COVERDISTANCE = 2;
        public const int GETINSHAPE = 3;

        /// <summary>
        /// TrainingPlan Id
        /// </summary>
        public int Id { get; set; }
        public string Badge { get; set; }

        /// <summary>
        /// Plan Name
        /// </summary>
        public string Name { get; set; }
     
        
        /// <summary>
        /// Plan Description
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Plan Image
        /// </summary>
        public string Photo { get; set; }

		/// <summary>
		/// Plan Category Image
		/// </summary>
		public string CategoryPhoto { get; set; }


        /// <summary>
        /// Total TrainingPlan weeks
        /// </summary>
        public int TotalWeeks { get; set; }
        /// <summary>
        /// Total TrainingPlan workouts
        /// </summary>
        public int TotalWorkouts { get; set; }       
		/// <summary>
		/// Goal of this Plan
		/// </summary>
		public string Goal { get; set; }
		/// <summary>
		/// Plan Author full name
		/// </summary>
		public string Author { get; set; }		
		/// <summary>
		/// Plan Author bio
		/// </summary>
		public string AuthorBio { get; set; }	
        /// <summary>
        /// Premium Plan?
		/// </summary>
		public bool Premium { get; set; }
		/// <summary>
		/// The date that the user start the sessions
		/// </summary>
		public DateTimeOffset? UserStartDate { get; set; }

        /// <summary>
        /// The list of Workouts
        /// </summary>
        public IEnumerable<Workout> Workouts { get; set; }
        



    }

}
