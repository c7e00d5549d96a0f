using Android.App;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// Adding or editing an activity by hand: the view model's fields and commands (save, undo, delete).
    /// </summary>
    [Activity(Label = "fitnessactivityedit", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.FitnessActivityEditActivity")]
    public class FitnessActivityEditActivity : BaseActivity<FitnessActivityEditActivityViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.fitness_activity_edit);
        }
    }
}
