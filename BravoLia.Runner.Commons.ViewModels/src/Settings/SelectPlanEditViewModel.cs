using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    /// <summary>
    /// Chooses the workout of the next run: free, an interval training, the day of the training
    /// plan, or a target. Every choice is written straight to LocalSettings, and SaveCommand
    /// persists them; the start-screen panel (StartSelectPlanVewModel) reads the same settings.
    /// </summary>
    public class SelectPlanEditViewModel : BaseViewModel
    {
        /// <summary>
        /// Step of one press, and the smallest target: distance and speed in the user's units,
        /// time and pace in seconds, calories in kcal.
        /// </summary>
        private const double DISTANCE_STEP = 0.1;
        private const double TIME_STEP = 60;
        private const double CALORIES_STEP = 10;
        private const double PACE_STEP = 5;
        private const double SPEED_STEP = 0.1;

        private readonly IMvxNavigationService _navigationService;

        public SelectPlanEditViewModel(IMvxNavigationService navigationService) : base("MainPage.json")
        {
            _navigationService = navigationService;
        }

        #region Workout type

        public List<WorkoutType> WorkoutTypes => WorkoutTypeList.instance;

        /// <summary>
        /// Premium-only types send a non-premium user to the premium page and keep the previous
        /// choice. Choosing the plan without a current plan closes this screen and asks the start
        /// screen to open the plan list.
        /// </summary>
        public WorkoutType SelectedWorkoutType
        {
            get => WorkoutTypeList.instance.FirstOrDefault(a => a.Id == LocalSettings.Instance.NewActivity_WorkoutType) ?? WorkoutTypeList.instance.FirstOrDefault();
            set
            {
                if (value.PremiumOnly && !UserManager.Instance.User.IsPremium)
                {
                    _navigationService.Navigate<PremiumViewModel>();
                }
                else if (value.Id == WorkoutTypeList.WORKOUTTYPE_PLAN && UserManager.Instance.CurrentTrainingPlan == null)
                {
                    StartViewModel.CloseAndGoToTrainingPlanSelector = true;
                    _navigationService.Close(this);
                }
                else
                {
                    LocalSettings.Instance.NewActivity_WorkoutType = value.Id;
                }
                RaisePropertyChanged(() => SelectedWorkoutType);
            }
        }

        #endregion

        #region Interval training and plan

        /// <summary>
        /// The user's own interval trainings for premium users, the built-in samples otherwise.
        /// </summary>
        public List<Workout> IntervalTrainings => UserManager.Instance.User.IsPremium
            ? UserManager.Instance.MyInternvalTrainings
            : IntervalTrainingsDefaultsList.Samples;

        public Workout SelectedIntervalTraining
        {
            get => IntervalTrainings.FirstOrDefault(a => a.Id == LocalSettings.Instance.NewActivity_SelectedIntervalTraining) ?? IntervalTrainings.FirstOrDefault();
            set
            {
                LocalSettings.Instance.NewActivity_SelectedIntervalTraining = value.Id;
                RaisePropertyChanged(() => SelectedIntervalTraining);
                RaisePropertyChanged(() => SelectedIntervalTraining_Interval_AllData);
            }
        }

        public ObservableCollection<WorkoutSegmentViewModel> SelectedIntervalTraining_Interval_AllData => SegmentsOf(SelectedIntervalTraining);

        /// <summary>
        /// The workouts of the current training plan; empty without a plan.
        /// </summary>
        public List<Workout> Plans => UserManager.Instance.CurrentTrainingPlan?.Workouts?.ToList() ?? new List<Workout>();

        public Workout SelectedPlan
        {
            get => Plans.FirstOrDefault(a => a.Id == LocalSettings.Instance.NewActivity_SelectedPlan) ?? Plans.FirstOrDefault();
            set
            {
                LocalSettings.Instance.NewActivity_SelectedPlan = value.Id;
                RaisePropertyChanged(() => SelectedPlan);
                RaisePropertyChanged(() => SelectedPlan_Interval_AllData);
            }
        }

        public ObservableCollection<WorkoutSegmentViewModel> SelectedPlan_Interval_AllData => SegmentsOf(SelectedPlan);

        #endregion

        #region Commands

        public MvxCommand SaveCommand => new MvxCommand(SaveCommandImplementation);

        public MvxCommand IncrementDistanceCommand => new MvxCommand(() => ChangeDistance(DISTANCE_STEP));
        public MvxCommand DecrementDistanceCommand => new MvxCommand(() => ChangeDistance(-DISTANCE_STEP));
        public MvxCommand IncrementTimeCommand => new MvxCommand(() => ChangeTime(TIME_STEP));
        public MvxCommand DecrementTimeCommand => new MvxCommand(() => ChangeTime(-TIME_STEP));
        public MvxCommand IncrementCaloriesCommand => new MvxCommand(() => ChangeCalories(CALORIES_STEP));
        public MvxCommand DecrementCaloriesCommand => new MvxCommand(() => ChangeCalories(-CALORIES_STEP));
        public MvxCommand IncrementPaceCommand => new MvxCommand(() => ChangePace(PACE_STEP));
        public MvxCommand DecrementPaceCommand => new MvxCommand(() => ChangePace(-PACE_STEP));
        public MvxCommand IncrementSpeedCommand => new MvxCommand(() => ChangeSpeed(SPEED_STEP));
        public MvxCommand DecrementSpeedCommand => new MvxCommand(() => ChangeSpeed(-SPEED_STEP));

        private void SaveCommandImplementation()
        {
            LocalSettings.SaveLocalSettingsToLocalStorage();
            _navigationService.Close(this);
        }

        #endregion

        #region Methods

        /// <summary>
        /// The lists may have changed while the screen was hidden (interval trainings edited, a
        /// plan started), so every choice is announced again.
        /// </summary>
        public void OnResume()
        {
            RaisePropertyChanged(() => SelectedWorkoutType);
            RaisePropertyChanged(() => IntervalTrainings);
            RaisePropertyChanged(() => SelectedIntervalTraining);
            RaisePropertyChanged(() => SelectedIntervalTraining_Interval_AllData);
            RaisePropertyChanged(() => Plans);
            RaisePropertyChanged(() => SelectedPlan);
            RaisePropertyChanged(() => SelectedPlan_Interval_AllData);
        }

        private void ChangeDistance(double step)
        {
            LocalSettings.Instance.NewActivity_TargetDistance_InUnits = Math.Max(DISTANCE_STEP, Math.Round(LocalSettings.Instance.NewActivity_TargetDistance_InUnits + step, 1));
        }

        private void ChangeTime(double step)
        {
            LocalSettings.Instance.NewActivity_TargetTime = Math.Max(TIME_STEP, LocalSettings.Instance.NewActivity_TargetTime + step);
        }

        private void ChangeCalories(double step)
        {
            LocalSettings.Instance.NewActivity_TargetCalories = Math.Max(CALORIES_STEP, LocalSettings.Instance.NewActivity_TargetCalories + step);
        }

        private void ChangePace(double step)
        {
            LocalSettings.Instance.NewActivity_TargetPace_InUnits = Math.Max(PACE_STEP, LocalSettings.Instance.NewActivity_TargetPace_InUnits + step);
        }

        private void ChangeSpeed(double step)
        {
            LocalSettings.Instance.NewActivity_TargetSpeed_InUnits = Math.Max(SPEED_STEP, Math.Round(LocalSettings.Instance.NewActivity_TargetSpeed_InUnits + step, 1));
        }

        private static ObservableCollection<WorkoutSegmentViewModel> SegmentsOf(Workout workout)
        {
            var result = new ObservableCollection<WorkoutSegmentViewModel>();
            if (workout?.Segments != null)
            {
                foreach (var segment in workout.Segments)
                    result.Add(new WorkoutSegmentViewModel(segment));
            }
            return result;
        }

        #endregion
    }
}
