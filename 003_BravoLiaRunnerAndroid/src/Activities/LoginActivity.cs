using Android.App;
using Android.Content.PM;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The sign-in screen that AskCloudViewModel opens: e-mail and password or Twitter, each done by
    /// the view model's commands.
    /// </summary>
    [Activity(Label = "login", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.LoginActivity")]
    public class LoginActivity : BaseActivity<LoginViewModel>
    {
    }
}
