/*
 * Provides the MvvmCross base for fragments that bind to a layout supplied by each subclass
 * through FragmentId, which OnCreateView inflates with binding. The generic subclass makes sure
 * the MvvmCross setup has run before the view is built. It also exposes the view model under its
 * concrete type. OnConfigurationChanged and OnActivityCreated only forward to the base class.
 */
using Android.Content.Res;
using Android.OS;
using Android.Views;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Core;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Android.Fragments
{
    public abstract class BaseFragment : MvxFragment
    {
        protected abstract int FragmentId { get; }

        protected BaseFragment()
        {
            // A retained instance is kept across configuration changes such as rotation, so fields
            // and the bound view model survive the host activity being recreated.
            RetainInstance = true;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            base.OnCreateView(inflater, container, savedInstanceState);

            // Inflates with a null parent so the layout is not attached here; the container
            // attaches the returned view.
            var view = this.BindingInflate(FragmentId, null);
            return view;
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }
    }

    public abstract class BaseFragment<TViewModel> : BaseFragment
            where TViewModel : class, IMvxViewModel
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Needs an attached Activity for its application context. EnsureInitialized runs the
            // setup only if it has not run yet.
            var setup = MvxAndroidSetupSingleton.EnsureSingletonAvailable(Activity.ApplicationContext);
            setup.EnsureInitialized();            
        }

        /// <summary>
        /// The cast throws if the bound view model is of another type; a null view model stays
        /// null.
        /// </summary>
        public new TViewModel ViewModel
        {
            get { return (TViewModel)base.ViewModel; }
            set { base.ViewModel = value; }
        }
    }
}
