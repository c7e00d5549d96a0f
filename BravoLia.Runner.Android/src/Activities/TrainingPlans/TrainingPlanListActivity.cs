/*
 * Shows the list of training plans from its layout and bound view model, with no logic beyond
 * loading the layout. The back override only calls the base behaviour, so back works as in any
 * other activity.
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
    [Activity(Label = "trainingplanlist", Name = "bravoLia.Runner.Android.Activities.TrainingPlans.TrainingPlanListActivity", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleInstance)]
    public class TrainingPlanListActivity : BaseActivity<TrainingPlanListViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.trainingPlanListPage);
        }

        public override void OnBackPressed()
        {
            
            // Nothing is saved or checked here before leaving.
            base.OnBackPressed();
        }

    }
}
