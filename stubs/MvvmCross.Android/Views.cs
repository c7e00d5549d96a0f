// Stand-in for MvvmCross's Android views (not served here): the activity and fragment bases that carry a view
// model and tell it when they appear, and the splash screen that runs the setup and the app start. Own code,
// written from the callers (003's activities, BaseFragment, HamburgerMenuFragment, SplashScreenActivity).
using System;
using Android.OS;
using AndroidX.AppCompat.App;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views
{
    /// <summary>An activity or fragment that shows a view model; the presenter sets ViewModel before its lifecycle starts.</summary>
    public interface IMvxAndroidView
    {
        IMvxViewModel ViewModel { get; set; }
    }

    /// <summary>
    /// Tells the view model ViewAppearing as the activity starts and ViewAppeared once it is resumed; its layout's
    /// views are bound to the view model.
    /// </summary>
    public abstract class MvxAppCompatActivity : AppCompatActivity, IMvxAndroidView
    {
        public IMvxViewModel ViewModel { get; set; }

        public override void SetContentView(int layoutResID)
        {
            SetContentView(Binding.MvxBindingInflater.Inflate(this, layoutResID, null, ViewModel));
        }

        protected override void OnStart()
        {
            base.OnStart();
            ViewModel?.ViewAppearing();
        }

        protected override void OnResume()
        {
            base.OnResume();
            ViewModel?.ViewAppeared();
        }
    }

    public abstract class MvxAppCompatActivity<TViewModel> : MvxAppCompatActivity where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }

    /// <summary>
    /// Shows its layout, brings itself to the front, runs the setup (once for the process) and then the app
    /// start, which navigates to the first view model.
    /// </summary>
    public abstract class MvxSplashScreenActivity : global::Android.App.Activity
    {
        private readonly int _resourceId;

        protected MvxSplashScreenActivity(int resourceId)
        {
            _resourceId = resourceId;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(_resourceId);
            MvxAndroidCurrentTopActivity.Instance.Activity = this;
            MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext).EnsureInitialized();
            Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
        }
    }
}

namespace MvvmCross.Platforms.Android.Views.Fragments
{
    using AndroidX.Fragment.App;

    /// <summary>Tells the view model ViewAppearing and ViewAppeared as the fragment is resumed, and ViewDestroy as it is destroyed.</summary>
    public class MvxFragment : Fragment, IMvxAndroidView
    {
        public IMvxViewModel ViewModel { get; set; }

        public override void OnResume()
        {
            ViewModel?.ViewAppearing();
            base.OnResume();
            ViewModel?.ViewAppeared();
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            ViewModel?.ViewDestroy();
        }
    }

    public class MvxFragment<TViewModel> : MvxFragment where TViewModel : class, IMvxViewModel
    {
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
