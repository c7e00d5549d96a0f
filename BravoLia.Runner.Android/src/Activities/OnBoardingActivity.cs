using Android.App;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using Xamarin.Forms.Platform.Android;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The introduction that MainViewModel shows once a major version: 009's Forms OnBoardingView on the
    /// view model, hosted in a fragment as the home page hosts its Forms page.
    /// </summary>
    [Activity(Label = "onboarding", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.OnBoardingActivity")]
    public class OnBoardingActivity : BaseActivity<OnBoardingViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var app = new Commons.App();
            var page = new OnBoardingView() { BindingContext = ViewModel };
            SupportFragmentManager.BeginTransaction().Add(global::Android.Resource.Id.Content, page.CreateSupportFragment(this), null).Commit();
        }
    }
}
