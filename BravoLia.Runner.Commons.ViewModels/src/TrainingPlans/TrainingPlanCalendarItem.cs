/*
 * Holds one row of a training plan calendar. FromTrainingWorkout fills it as a dated entry with a
 * day and month badge and a done, due or planned state. fromIntervalTraining fills it as an
 * undated entry with empty badge rows.
 */
using System;

using BravoLia.Commons.Models;

namespace BravoLia.Runner.Commons.ViewModels.TrainingPlans
{
    public class TrainingPlanCalendarItem
    {
        public int WorkoutId { get; set; }

        public string Name { get; set; }
        public string Description { get; set; }

        public string Badge { get; set; }
        public string BadgeRow1 { get; set; }
        public string BadgeRow2 { get; set; }

        public bool WorkoutPlanned { get; set; }
        public bool WorkoutDue { get; set; }
        public bool WorkoutDone { get; set; }
        public DateTime Date { get; set; }

        public void fromIntervalTraining(Workout tw)
        {
            WorkoutId = tw.Id;
            Name = tw.Name;
            Description = tw.Description;
            BadgeRow1 = "";
            BadgeRow2 = "";
        }

        public void FromTrainingWorkout(DateTime startDate, Workout tw)
        {

            DateTime workoutDate = startDate.AddDays(tw.DaysOffset);

            WorkoutId = tw.Id;
            Name = tw.Name;
            Description = tw.Description;

            BadgeRow1 = workoutDate.ToString("MMM").ToUpper();
            BadgeRow2 = workoutDate.ToString("dd");

            // The badge stacks the day over the month, for example "05\nMAR" under an English
            // culture.
            Badge = BadgeRow2 + "\n" + BadgeRow1;

            Date = workoutDate;

            if (tw.UserStatus == 1)
            {
                WorkoutDone = true;
            }
            else
            {
                // A workout not yet done turns due one full day after its date. With a start of
                // the 10th at midnight and an offset of 2, it is planned throughout the 12th and
                // due from midnight on the 13th.
                if (DateTime.Now >= workoutDate.AddDays(1))
                    WorkoutDue = true;
                else
                    WorkoutPlanned = true;
            }
        }

        public override string ToString()
        {
            return Name;
        }

    }
}
