using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Commons.ViewModels;
using Xamarin.Facebook;
using Xamarin.Facebook.Login;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The sign-in screen that AskCloudViewModel opens: e-mail and password or Twitter, each done by
    /// the view model's commands, or Facebook through the Facebook login button of its layout.
    /// </summary>
    [Activity(Label = "login", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.LoginActivity")]
    public class LoginActivity : BaseActivity<LoginViewModel>, IFacebookCallback
    {
        /// <summary>
        /// Receives the Facebook login results that OnActivityResult forwards and passes them to
        /// this activity's callback.
        /// </summary>
        private ICallbackManager callbackManager;

        protected override void OnCreate(Bundle bundle)
        {
            this.callbackManager = CallbackManagerFactory.Create();
            LoginManager.Instance.RegisterCallback(this.callbackManager, this);

            base.OnCreate(bundle);
            SetContentView(Resource.Layout.LoginScreen);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            this.callbackManager.OnActivityResult(requestCode, (int)resultCode, data);
            base.OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Hands the Facebook token to the view model's sign-in, then logs out of Facebook, as the
        /// Facebook sharing settings do.
        /// </summary>
        public void OnSuccess(Java.Lang.Object result)
        {
            this.ViewModel.SignInFacebook(AccessToken.CurrentAccessToken.Token, null);
            LoginManager.Instance.LogOut();
        }

        public void OnCancel()
        {
        }

        public void OnError(FacebookException error)
        {
        }
    }
}
