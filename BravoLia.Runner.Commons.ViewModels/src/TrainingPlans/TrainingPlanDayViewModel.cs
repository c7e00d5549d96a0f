/*
 * Builds the screen model for one workout day of the user's current training plan. Prepare looks
 * the workout up by id and reads the plan's start date from UserManager, and Start then turns each
 * segment of that workout into a TrainingPlanDayRow. The date flags compare the current time with
 * the start date plus the workout's day offset. Setting WorkoutDone writes the status into the
 * workout object held by the current plan, and SaveCalendarActivity or the start command then
 * persist that plan through UserManager. Prepare must run before Start and before any property is
 * read, since most properties read the workout it finds.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Xamarin.Essentials;

namespace BravoLia.Runner.Commons.ViewModels.TrainingPlans
{
    /// <summary>
    /// One display row per workout segment: the colour and String1 come from the segment type, and
    /// String2 comes from the segment length, read as a distance or a time depending on the mode.
    /// </summary>
    public class TrainingPlanDayRow:GenericItem
    {

        public TrainingPlanDayRow (WorkoutSegment segment)
        {
            this.ObjectModel = segment;

            this.Color = Converters.WorkoutSegment_ToColor (segment.Type);
            this.String1 = WorkoutSpeedTypeList.instance [segment.Type];

            // Only the distance and time modes fill String2; any other mode leaves it unset.
            switch (segment.Mode)
            {
                case WorkoutSegment.MODE_DISTANCE:
                    // The length is converted to the user's unit system and shown with one
                    // decimal, followed by the unit label, so a converted value of 12.34 displays
                    // as "12.3" plus that label.
                    this.String2 = string.Format ("{0:0.0}{1}",
                                                Converters.Distance_ToUnits ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, segment.Lenght),
                                                Converters.Unit_ToDistanceString ((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units));
                    break;
                case WorkoutSegment.MODE_TIME:
                    this.String2 = string.Format ("{0}", Converters.Time_ToString_Short (segment.Lenght));
                    break;
                default:
                    break;
            }
        }

        public Color Color { get; set; }


    }

    public class TrainingPlanDayViewModel : BaseViewModel<int>
    {
        #region Methods

        /// <summary>
        /// FirstOrDefault leaves _workout null when no workout has this id, and the start date
        /// keeps only the clock time of the stored DateTimeOffset, without its offset.
        /// </summary>
        public override void Prepare (int trainingId)
        {
            #region Search in the Id

            this._workout = UserManager.Instance.CurrentTrainingPlan.Workouts.Where (a => a.Id == trainingId).FirstOrDefault ();
            _startDate = UserManager.Instance.CurrentTrainingPlan.UserStartDate.Value.DateTime;

            #endregion Search in the Id
        }

        /// <summary>
        /// Persists the whole current plan, including any status change made through the
        /// WorkoutDone setter.
        /// </summary>
        public void SaveCalendarActivity ()
        {
            UserManager.Instance.SaveCurrentTrainingPlan ();
        }

        public override void Start ()
        {
            base.Start ();

            // Relies on Prepare having already set _startDate and _workout.
            this.LoadTrainingDay (this._startDate, this._workout);
        }

        #endregion Methods

        #region Constructors

        public TrainingPlanDayViewModel (IMvxNavigationService navigationService) : base ("Training.json")
        {
            this._navigationService = navigationService;
        }

        public MvxCommand StartTrainingWorkoutCommand
        {
            get
            {
                return new MvxCommand (() => {
                    StartTrainingWorkoutCommandImplementation ();
                });
            }
        }

        /// <summary>
        /// Saves the plan first so status changes are not lost, then records this workout's id and
        /// the plan workout type in LocalSettings before StartViewModel opens.
        /// </summary>
        private void StartTrainingWorkoutCommandImplementation ()
        {
            UserManager.Instance.SaveCurrentTrainingPlan();

            LocalSettings.Instance.NewActivity_SelectedPlan = this._workout.Id;
            LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_PLAN;
            this._navigationService.Navigate<StartViewModel> ();
        }

        private readonly IMvxNavigationService _navigationService;

        #endregion Constructors
        #region Properties

        public string ActivityDate
        {
            get
            {
                // The workout falls DaysOffset days after the plan start; for example, offset 3 is
                // three days after it. The pattern gives the abbreviated weekday, abbreviated
                // month, day and four-digit year in the current culture.
                return this._startDate.AddDays (this._workout.DaysOffset).ToString ("ddd MMM d yyyy");
            }
        }

        private Workout _workout;

        public string Name
        {
            get
            {
                return this._workout.Name ?? "";
            }
        }

        public string Description
        {
            get { return this._workout.Description; }
        }

        public bool PremiumTraining
        {
            get
            {
                return UserManager.Instance.CurrentTrainingPlan.Premium;
            }
        }

        public bool WorkoutPlanned
        {
            get
            {
                // A workout counts as planned until one full day after its scheduled date, so with
                // offset 2 it is planned until start plus 3 days. From then on WorkoutDue is true
                // instead, and neither flag is true once the workout is done.
                return DateTime.Now < this._startDate.AddDays (this._workout.DaysOffset).AddDays (1) && !this.WorkoutDone;
            }
        }

        public bool WorkoutDue
        {
            get
            {
                return DateTime.Now >= this._startDate.AddDays (this._workout.DaysOffset).AddDays (1) && !this.WorkoutDone;
            }
        }

        public bool WorkoutDone
        {
            get
            {
                return this._workout.UserStatus == Workout.STATUS_DONE;
            }
            set
            {
                this._workout.UserStatus = value ? Workout.STATUS_DONE : Workout.STATUS_TODO;

                // WorkoutDue and WorkoutPlanned both depend on WorkoutDone, so their bindings are
                // refreshed as well.
                this.RaisePropertyChanged (() => WorkoutDone);
                this.RaisePropertyChanged (() => WorkoutDue);
                this.RaisePropertyChanged (() => WorkoutPlanned);
            }
        }

        private DateTime _startDate;

        public List<TrainingPlanDayRow> Intervals { get; set; }

        #endregion Properties

        #region Private Methods

        private void LoadTrainingDay (DateTime startDate, Workout workout)
        {
            // When no workout was found, Intervals stays null and nothing is raised.
            if (workout != null)
            {
                this.RaisePropertyChanged (() => WorkoutDone);

                // A fresh list is built and announced once at the end, because a plain List does
                // not report the items added to it.
                Intervals = new List<TrainingPlanDayRow> ();

                foreach (var segment in workout.Segments)
                {
                    TrainingPlanDayRow row = new TrainingPlanDayRow (segment);

                    this.Intervals.Add (row);
                }

                this.RaisePropertyChanged (() => Intervals);
            }
        }

        #endregion Private Methods
    }
}
