/*
 * Builds the start screen's plan panel from shared state in LocalSettings and UserManager. Every
 * property read looks up the selected workout type, interval training or plan, and falls back to
 * the first list entry when the stored id has no match. The Is* flags choose between the free,
 * interval, plan and target-activity layouts, and BigText formats a target value in the user's
 * units. Nothing is cached and no getter raises its own notification, so after the settings change
 * a caller must invoke RefreshUI for bound views to re-read.
 */
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross.Commands;

using MvvmCross.Navigation;

using System.Collections.ObjectModel;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class StartSelectPlanVewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public StartSelectPlanVewModel(IMvxNavigationService navigationService)
            : base("MainPage.json")
        {
            _navigationService = navigationService;
        }

        #region Methods

        /// <summary>
        /// Raises a notification for each computed binding. A property left out of this list keeps
        /// showing its old value after the settings change.
        /// </summary>
        public void RefreshUI()
        {
            RaisePropertyChanged(() => IsFreeWorkout);
            RaisePropertyChanged(() => IsIntervalTraining);
            RaisePropertyChanged(() => IsPlan);
            RaisePropertyChanged(() => IsTargetActivity);
            RaisePropertyChanged(() => ShowBigText);
            RaisePropertyChanged(() => BigText);
            RaisePropertyChanged(() => IntervalTrainingTitleText);
            RaisePropertyChanged(() => IntervalTrainingDescriptionText);
            RaisePropertyChanged(() => PlanTitleText);
            RaisePropertyChanged(() => PlanDescriptionText);
            RaisePropertyChanged(() => Interval_AllData);

            _refreshUIWithoutBinding();
        }

        #endregion Methods

        #region Bindings

        /// <summary>
        /// Ids 0, 1 and 2 select the free, interval and plan layouts. Each flag repeats the lookup,
        /// so an unmatched stored id behaves like the first entry of WorkoutTypeList.
        /// </summary>
        public bool IsFreeWorkout
        {
            get { return _getSelectedWorkoutType().Id == 0; }
        }

        public bool IsIntervalTraining
        {
            get { return _getSelectedWorkoutType().Id == 1; }
        }

        public bool IsPlan
        {
            get { return _getSelectedWorkoutType().Id == 2; }
        }

        /// <summary>
        /// True for the target types, which BigText formats case by case: 3 distance, 4 time, 5
        /// calories, 6 pace and 7 speed.
        /// </summary>
        public bool IsTargetActivity
        {
            get
            {
                WorkoutType workoutType = _getSelectedWorkoutType();
                return workoutType.Id == 3 ||
                    workoutType.Id == 4 ||
                    workoutType.Id == 5 ||
                    workoutType.Id == 6 ||
                    workoutType.Id == 7 ||
                    workoutType.Id == 6 ||
                    workoutType.Id == 7;
            }
        }

        /// <summary>
        /// The big text is shown only for free workouts and targets. Interval and plan layouts use
        /// their own title and description bindings.
        /// </summary>
        public bool ShowBigText
        {
            get { return IsFreeWorkout || IsTargetActivity; }
        }

        /// <summary>
        /// A free workout shows the display name of type 0. A target fills the String_Target format
        /// with a value and a unit label, for example the converted distance plus the distance unit
        /// for the user's Units setting. Any other id returns one of the ERROR marker strings.
        /// </summary>
        public string BigText
        {
            get
            {
                if (IsFreeWorkout)
                {
                    return WorkoutTypeList.instance.Where(a => a.Id == 0).FirstOrDefault().DisplayName;
                }
                else if (IsTargetActivity)
                {
                    if (_getSelectedWorkoutType().Id == 3) // Distancia
                    {
                        return string.Format(TextSource.GetText("String_Target"),
                                             Converters.Distance_ToString(LocalSettings.Instance.NewActivity_TargetDistance_InUnits),
                                             Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units)
                                             );
                    }
                    else if (_getSelectedWorkoutType().Id == 4) // Tiempo
                    {
                        // Time passes an empty unit, so only the formatted time fills the value
                        // slot.
                        return string.Format(TextSource.GetText("String_Target"),
                                             Converters.Time_ToString(LocalSettings.Instance.NewActivity_TargetTime),
                                             ""
                                             );
                    }
                    else if (_getSelectedWorkoutType().Id == 5) // Calorias
                    {
                        // Calories go in as the raw setting with no converter, followed by a
                        // literal kcal.
                        return string.Format(TextSource.GetText("String_Target"),
                                             LocalSettings.Instance.NewActivity_TargetCalories,
                                             "kcal"
                                             );
                    }
                    else if (_getSelectedWorkoutType().Id == 6) // Ritmo
                    {
                        return string.Format(TextSource.GetText("String_Target"),
                                             Converters.Pace_ToString(LocalSettings.Instance.NewActivity_TargetPace_InUnits),
                                             Converters.Unit_ToPaceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units)
                                             );
                    }
                    else if (_getSelectedWorkoutType().Id == 7) // Velocidad
                    {
                        return string.Format(TextSource.GetText("String_Target"),
                                             Converters.Speed_ToString(LocalSettings.Instance.NewActivity_TargetSpeed_InUnits),
                                             Converters.Unit_ToSpeedString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units)
                                             );
                    }
                    else
                    {
                        return "ERROR1";
                    }
                }
                else
                {
                    return "ERROR2";
                }
            }
        }

        public string IntervalTrainingTitleText
        {
            // Empty if the interval list is empty, because the helper then returns null.
            get { var w = _getSelectedIntervalTraininig(); return w == null ? "" : w.Name; }
        }

        public string IntervalTrainingDescriptionText
        {
            get { var w = _getSelectedIntervalTraininig(); return w == null ? "" : w.Description; }
        }

        public string PlanTitleText
        {
            get
            {
                var w = _getSelectedPlan();
                // Plan texts are empty when the plan has no workouts.
                return w == null ? "" : w.Name;
            }
        }

        public string PlanDescriptionText
        {
            get { var w = _getSelectedPlan(); return w == null ? "" : w.Description; }
        }

        /// <summary>
        /// Builds a new collection on every read, wrapping each segment of the selected interval
        /// training. With no training available the collection is empty, not null.
        /// </summary>
        public ObservableCollection<WorkoutSegmentViewModel> Interval_AllData
        {
            get
            {
                ObservableCollection<WorkoutSegmentViewModel> result = new ObservableCollection<WorkoutSegmentViewModel>();

                var w = _getSelectedIntervalTraininig();

                if (w != null)
                {
                    foreach (var item in w.Segments)
                    {
                        result.Add(new WorkoutSegmentViewModel(item));
                    }
                }

                return result;
            }
        }

        public MvxCommand EditCommand
        {
            get { return new MvxCommand(EditCommandImplementation); }
        }

        private void EditCommandImplementation()
        {
            _navigationService.Navigate<SelectPlanEditViewModel>();
        }

        #endregion

        #region Private

        /// <summary>
        /// Matches the stored NewActivity_WorkoutType id and otherwise takes the first list entry.
        /// The result is null only if WorkoutTypeList is empty.
        /// </summary>
        private WorkoutType _getSelectedWorkoutType()
        {
            return WorkoutTypeList.instance.Where(a => a.Id == LocalSettings.Instance.NewActivity_WorkoutType).FirstOrDefault() ?? WorkoutTypeList.instance.FirstOrDefault();
        }

        /// <summary>
        /// Premium users choose from their own interval trainings and others from the built-in
        /// samples. The stored id is matched first, then the first item is used, so the result is
        /// null only for an empty list.
        /// </summary>
        private BravoLia.Commons.Models.Workout _getSelectedIntervalTraininig()
        {
            var iul = UserManager.Instance.User.IsPremium ?
                     UserManager.Instance.MyInternvalTrainings :
                     IntervalTrainingsDefaultsList.Samples;

            var i = iul.Where(a => a.Id == LocalSettings.Instance.NewActivity_SelectedIntervalTraining).FirstOrDefault();
            i = i != null ? i : iul.FirstOrDefault();

            return i;
        }

        /// <summary>
        /// Uses the same match-then-first rule over the current plan's workouts, keyed by
        /// NewActivity_SelectedPlan.
        /// </summary>
        private BravoLia.Commons.Models.Workout _getSelectedPlan()
        {
            var plans = UserManager.Instance.CurrentTrainingPlan.Workouts;

            var p = plans.Where(a => a.Id == LocalSettings.Instance.NewActivity_SelectedPlan).FirstOrDefault();

            return p ?? plans.FirstOrDefault();
        }

        private void _refreshUIWithoutBinding()
        {
        }

        #endregion
    }
}
