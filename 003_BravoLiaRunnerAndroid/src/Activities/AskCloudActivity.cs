using Android.App;
using Android.Content.PM;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The sign-in prompt that AskCloudViewModel's callers navigate to: sign in, sign up or not now,
    /// each done by the view model's commands.
    /// </summary>
    [Activity(Label = "askcloud", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.AskCloudActivity")]
    public class AskCloudActivity : BaseActivity<AskCloudViewModel>
    {
    }
}
