/*
 * Launcher activity that shows the splash layout while MvvmCross setup runs, before moving to the
 * app's first view. NoHistory keeps it off the back stack.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Platforms.Android.Views;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "Prinovo Runner", MainLauncher = true, Icon = "@drawable/icon", Theme = "@style/AppTheme.Splash", NoHistory = true
        , ScreenOrientation = ScreenOrientation.Unspecified)]
    public class SplashScreenActivity : MvxSplashScreenActivity
    {
        public SplashScreenActivity() : base(Resource.Layout.SplashScreen)
        {
        }
    }
}
