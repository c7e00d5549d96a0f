/*
 * Declares an activity that closes itself as soon as it is created. UserInteraction uses it as the
 * tap target for notifications, so a tap does not open a real screen.
 */
using Android.App;
using Android.OS;

namespace BravoLia.Runner.Android.Specific.Support
{
    [Activity(Label = "AutoCloseActivity", LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Specific.Support.AutoCloseActivity")]
    public class AutoCloseActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }
}
