/*
 * Shows a training plan as a calendar page whose content comes from the layout and the bound view
 * model. The plan is reloaded on every resume, before the base activity resumes. Back navigation
 * is left to the base behaviour.
 */
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using BravoLia.Runner.Android.Helpers;
using Android.Widget;
using Android.OS;
using Android.Content;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Content.PM;

namespace BravoLia.Runner.Android.Activities.TrainingPlans
{
    [Activity(Label = "trainingplancalendar", Name = "bravoLia.Runner.Android.Activities.TrainingPlans.TrainingPlanCalendarActivity", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleInstance)]
    public class TrainingPlanCalendarActivity : BaseActivity<TrainingPlanCalendarViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.trainingPlanCalendarPage);
        }

        protected override void OnResume()
        {
            // Runs on every return to this screen, not only at creation, so the calendar shows the
            // plan as loaded at that moment.
            ViewModel.LoadTrainingPlan();
            base.OnResume();
        }

        public override void OnBackPressed()
        {
            base.OnBackPressed();
        }

    }
}
