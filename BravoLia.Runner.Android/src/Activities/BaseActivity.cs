using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// Common base of the app's screens: an AppCompat MvvmCross activity typed by its view model,
    /// whose SetContentView inflates the layout with bindings.
    /// </summary>
    public abstract class BaseActivity<TViewModel> : MvxAppCompatActivity<TViewModel>
        where TViewModel : class, IMvxViewModel
    {
        /// <summary>
        /// Back closes the view model through navigation, so the presenter finishes this screen
        /// and the one below comes back.
        /// </summary>
        public override void OnBackPressed()
        {
            Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(ViewModel);
        }
    }
}
