/*
 * Shows the user's current training plan as a calendar. Start copies the plan's header fields from
 * UserManager and builds one TrainingPlanCalendarItem per workout, dated from the user's start
 * date. Selecting an item opens TrainingPlanDayViewModel with that workout's id. The stop command
 * asks for confirmation, then resets the workout type to free, clears the current plan and closes
 * the screen.
 */
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Commands;

using MvvmCross.Navigation;
using System;
using System.Collections.Generic;

namespace BravoLia.Runner.Commons.ViewModels.TrainingPlans
{
    public class TrainingPlanCalendarViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        public TrainingPlanCalendarViewModel(IMvxNavigationService navigationService) : base("Training.json")
        {
            _navigationService = navigationService;
        }

        public override void Start()
        {
            base.Start();

            LoadTrainingPlan();
        }

        //--------------------------------------------

        public MvxCommand StopTrainingPlanCommand
        {
            get { return new MvxCommand(StopTrainingPlanCommandImplementation); }
        }

        public MvxCommand<TrainingPlanCalendarItem> WorkoutSelectedCommand
        {
            get { return new MvxCommand<TrainingPlanCalendarItem>(WorkoutSelectedCommandImplementation); }
        }

        //--------------------------------------------

        private async void StopTrainingPlanCommandImplementation()
        {
            if (await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("TrainingPlan_AbandonPlanConfirmation"),
                                                                               "Prinovo Runner",
                                                                               "OK",
                                                                               "Cancel"))
            {
                // Runs only after the user confirms. Cancelling leaves the workout type, the plan
                // and the screen unchanged.
                LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_FREE;

                UserManager.Instance.CurrentTrainingPlan = null;

                await _navigationService.Close(this);
            }
        }

        private void WorkoutSelectedCommandImplementation(TrainingPlanCalendarItem _training)
        {
            // Passes only the workout id, which the day screen receives as its int parameter.
            _navigationService.Navigate<TrainingPlanDayViewModel, int>(_training.WorkoutId);
        }

        //--------------------------------------------

        public string StartDate { get; set; }

        public string Description { get; set; }

        public string Name { get; set; }

        public string ImageURL { get; set; }

        public string Header { get; set; }

        public bool PremiumTraining { get; set; }

        public List<TrainingPlanCalendarItem> Workouts { get; set; }

        //--------------------------------------------

        public void LoadTrainingPlan()
        {
            // Requires a current plan whose UserStartDate has a value. Every item is dated from
            // this start plus its own day offset.
            DateTime _trainingStartDate = UserManager.Instance.CurrentTrainingPlan.UserStartDate.Value.DateTime;

            StartDate = TextSource.GetText("TrainingPlan_StartDate") + ": " + _trainingStartDate.ToString("ddd, MMM d, yyyy");
            Description = UserManager.Instance.CurrentTrainingPlan.Description;
            Name = UserManager.Instance.CurrentTrainingPlan.Name;
            ImageURL = UserManager.Instance.CurrentTrainingPlan.Photo;
            PremiumTraining = UserManager.Instance.CurrentTrainingPlan.Premium;

            // Joins the plan name and the start line, which is the localized label, ": " and the
            // date in ddd, MMM d, yyyy form.
            Header = Name + " - " + StartDate;

            //--------------------------------------------

            Workouts = new List<TrainingPlanCalendarItem>();

            foreach (var item in UserManager.Instance.CurrentTrainingPlan.Workouts)
            {
                TrainingPlanCalendarItem wo = new TrainingPlanCalendarItem();
                wo.FromTrainingWorkout(_trainingStartDate, item);
                Workouts.Add(wo);
            }

            // These auto-properties raise no notifications of their own, so one call after filling
            // them refreshes all bindings at once.
            this.RaiseAllPropertiesChanged();
        }

    }
}
