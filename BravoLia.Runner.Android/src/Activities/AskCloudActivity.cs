using Android.App;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The sign-in prompt that AskCloudViewModel's callers navigate to: sign in, sign up or not now,
    /// the buttons of its layout bound to the view model's commands.
    /// </summary>
    [Activity(Label = "askcloud", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.AskCloudActivity")]
    public class AskCloudActivity : BaseActivity<AskCloudViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.AskCloudScreen);
        }
    }
}
