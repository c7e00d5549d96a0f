/*
 * Shows one day of a training plan from its layout and bound view model. Leaving by back first
 * saves the day's calendar activity through the view model, and only then lets the base class
 * navigate away.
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
    [Activity(Label = "trainingplanday", Name = "bravoLia.Runner.Android.Activities.TrainingPlans.TrainingPlanDayActivity", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleInstance)]
    public class TrainingPlanDayActivity : BaseActivity<TrainingPlanDayViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.trainingPlanDayPage);
        }

        public override void OnBackPressed()
        {
            // Called before the base handler so the save is requested before the activity
            // finishes.
            ViewModel.SaveCalendarActivity();
            base.OnBackPressed();
        }

    }
}
