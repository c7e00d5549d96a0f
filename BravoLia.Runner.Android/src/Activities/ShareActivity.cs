/*
 * Shows a set of switches that choose which workout fields are shared, and passes each toggle on
 * to the view model. The five switches share one handler. That handler reads the field name from
 * the switch's Tag and runs the enable or disable sharing command with it. The Up button runs the
 * view model's not-now command before going back.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "shareactivity", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.ShareActivity")]

    public class ShareActivity : BaseActivity<ShareFitnessActivityViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._shareactivity);

            // Each switch's Tag must hold a string, because the shared handler casts it. A Tag of
            // any other type makes that cast throw InvalidCastException.
            FindViewById<Switch>(Resource.Id.ShareActivitySwitchPower).CheckedChange += _generic_CheckedChange;
            FindViewById<Switch>(Resource.Id.ShareActivitySwitchcadence).CheckedChange += _generic_CheckedChange;
            FindViewById<Switch>(Resource.Id.ShareActivitySwitchtime).CheckedChange += _generic_CheckedChange;
            FindViewById<Switch>(Resource.Id.ShareActivitySwitchdistance).CheckedChange += _generic_CheckedChange;
            FindViewById<Switch>(Resource.Id.ShareActivitySwitchheartrate).CheckedChange += _generic_CheckedChange;
            // AdjustPan makes the window pan instead of resizing when the soft keyboard opens.
            Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        private void _generic_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            // The Tag is the only thing that tells the five switches apart, so its value is the
            // field name passed to the command.
            string field = (string)((Switch)sender).Tag;

            if (e.IsChecked)
            {
                ViewModel.EnableSharingCommand.Execute(field);
            }
            else
            {
                ViewModel.DisableSharingCommand.Execute(field);
            }
        }
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // The not-now command runs before OnBackPressed, so the view model gets it
                    // while the activity is still alive.
                    ViewModel.NotNowCommand.Execute();
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
