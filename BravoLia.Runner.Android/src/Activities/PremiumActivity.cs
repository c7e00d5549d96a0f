using Android.App;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using Xamarin.Forms.Platform.Android;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The premium page that PremiumViewModel's callers navigate to: 009's Forms PremiumView on the
    /// view model, hosted in a fragment as the home page hosts its Forms page.
    /// </summary>
    [Activity(Label = "premium", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.PremiumActivity")]
    public class PremiumActivity : BaseActivity<PremiumViewModel>
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            var app = new Commons.App();
            var page = new PremiumView() { BindingContext = ViewModel };
            SupportFragmentManager.BeginTransaction().Add(global::Android.Resource.Id.Content, page.CreateSupportFragment(this), null).Commit();
        }
    }
}
