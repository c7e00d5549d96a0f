// Stand-in for MvvmCross.Platforms.Android.Presenters (not served here): the presentation attributes and the
// presenter that shows a view model's activity or fragment. Own code, written from the callers (003's Setup,
// activities and fragments with their attributes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using AndroidX.Fragment.App;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Presenters.Attributes
{
    public enum MvxPopBackStack
    {
        /// <summary>Leaves the back stack as it is.</summary>
        None,

        /// <summary>Drops the host's fragment back stack before the fragment is shown.</summary>
        Inclusive,
    }

    /// <summary>Shows the fragment in the container fragmentContentId of the activity that shows activityHostViewModelType.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class MvxFragmentPresentationAttribute : Attribute
    {
        public MvxFragmentPresentationAttribute(Type activityHostViewModelType, int fragmentContentId, bool addToBackStack = true, MvxPopBackStack popBackStackImmediateFlag = MvxPopBackStack.None)
        {
            ActivityHostViewModelType = activityHostViewModelType;
            FragmentContentId = fragmentContentId;
            AddToBackStack = addToBackStack;
            PopBackStackImmediateFlag = popBackStackImmediateFlag;
        }

        public Type ActivityHostViewModelType { get; }

        public int FragmentContentId { get; }

        /// <summary>Whether the fragment it replaces in the container comes back when it is closed.</summary>
        public bool AddToBackStack { get; }

        public MvxPopBackStack PopBackStackImmediateFlag { get; }
    }
}

namespace MvvmCross.Platforms.Android.Presenters
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    /// <summary>
    /// Finds the view of a view model among the view assemblies: a fragment marked with MvxFragmentPresentation, or
    /// else an activity, whose base class has the view model type as its generic argument. An activity is created,
    /// given its view model, brought to the front and taken through OnCreate, OnStart and OnResume (the one it
    /// covers through OnPause and OnStop), through the stand-in's lifecycle hooks, as Android would. A fragment goes into its container in the activity of its host view
    /// model, which is navigated to first unless it is in front. Closing reverses either; a closed fragment gives
    /// its container back to the one it replaced when it was shown with AddToBackStack. Android's part goes through it
    /// too: an activity the app starts with an explicit intent is shown, and one that finishes itself is closed.
    /// </summary>
    public class MvxAndroidViewPresenter : IMvxAndroidViewPresenter, global::Android.Host.IActivityHost
    {
        private readonly IEnumerable<Assembly> _viewAssemblies;
        private readonly List<Activity> _activities = new List<Activity>();
        private readonly List<ShownFragment> _fragments = new List<ShownFragment>();
        private Dictionary<Type, Type> _views;

        public MvxAndroidViewPresenter(IEnumerable<Assembly> androidViewAssemblies)
        {
            _viewAssemblies = androidViewAssemblies;
            global::Android.Host.Device.Activities = this;
        }

        private static MvxAndroidCurrentTopActivity Top => MvxAndroidCurrentTopActivity.Instance;

        public Task<bool> Show(MvxViewModelRequest request)
        {
            var viewModel = request.ViewModelInstance;
            if (!ViewTypes().TryGetValue(viewModel.GetType(), out var viewType))
            {
                Trace($"no view for {viewModel.GetType().Name}");
                return Task.FromResult(false);
            }
            var view = (IMvxAndroidView)Activator.CreateInstance(viewType);
            view.ViewModel = viewModel;
            Trace($"shows {viewType.Name} for {viewModel.GetType().Name}");
            return Task.FromResult(view is Activity activity ? ShowActivity(activity) : ShowFragment((Fragment)view, viewType.GetCustomAttribute<MvxFragmentPresentationAttribute>()));
        }

        public Task<bool> Close(IMvxViewModel viewModel)
        {
            var activity = _activities.FindLast(a => (a as IMvxAndroidView)?.ViewModel == viewModel);
            if (activity != null)
            {
                activity.Finish();
                return Task.FromResult(true);
            }
            var shown = _fragments.FindLast(f => ((IMvxAndroidView)f.Fragment).ViewModel == viewModel);
            if (shown == null)
            {
                return Task.FromResult(false);
            }
            var wasShowing = TopOf(shown.Host, shown.ContainerId) == shown;
            _fragments.Remove(shown);
            var transaction = shown.Host.SupportFragmentManager.BeginTransaction().Remove(shown.Fragment);
            var below = TopOf(shown.Host, shown.ContainerId);
            if (wasShowing && below != null)
            {
                transaction.Add(below.ContainerId, below.Fragment, below.Fragment.GetType().Name);
            }
            transaction.Commit();
            return Task.FromResult(true);
        }

        void global::Android.Host.IActivityHost.Start(Activity activity)
        {
            ShowActivity(activity);
        }

        void global::Android.Host.IActivityHost.Finish(Activity activity)
        {
            FinishActivity(activity);
        }

        private bool ShowActivity(Activity activity)
        {
            var covered = Top.Activity;
            _activities.Add(activity);
            Top.Activity = activity;
            if (covered != null)
            {
                covered.PerformPause();
            }
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (covered != null)
            {
                covered.PerformStop();
            }
            return true;
        }

        /// <summary>Destroys the activity; if it was in front, the one it covered comes back.</summary>
        private void FinishActivity(Activity activity)
        {
            _activities.Remove(activity);
            foreach (var shown in _fragments.FindAll(f => f.Host == activity))
            {
                _fragments.Remove(shown);
                shown.Host.SupportFragmentManager.BeginTransaction().Remove(shown.Fragment).Commit();
            }
            activity.PerformPause();
            if (Top.Activity == activity)
            {
                var uncovered = _activities.LastOrDefault();
                Top.Activity = uncovered;
                if (uncovered != null)
                {
                    uncovered.PerformStart();
                    uncovered.PerformResume();
                }
            }
            activity.PerformStop();
            activity.PerformDestroy();
        }

        private bool ShowFragment(Fragment fragment, MvxFragmentPresentationAttribute attribute)
        {
            if (!attribute.ActivityHostViewModelType.IsInstanceOfType((Top.Activity as IMvxAndroidView)?.ViewModel))
            {
                Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(attribute.ActivityHostViewModelType);
            }
            if (!(Top.Activity is FragmentActivity host) || !attribute.ActivityHostViewModelType.IsInstanceOfType(((IMvxAndroidView)host).ViewModel))
            {
                Trace($"no host for {fragment.GetType().Name}");
                return false;
            }
            if (attribute.PopBackStackImmediateFlag == MvxPopBackStack.Inclusive)
            {
                _fragments.RemoveAll(f => f.Host == host && TopOf(host, f.ContainerId) != f);
            }
            _fragments.RemoveAll(f => f.Host == host && f.ContainerId == attribute.FragmentContentId && !attribute.AddToBackStack);
            _fragments.Add(new ShownFragment(host, attribute.FragmentContentId, fragment));
            host.SupportFragmentManager.BeginTransaction().Replace(attribute.FragmentContentId, fragment, fragment.GetType().Name).Commit();
            return true;
        }

        /// <summary>The fragment showing in the container, or null.</summary>
        private ShownFragment TopOf(FragmentActivity host, int containerId)
        {
            return _fragments.FindLast(f => f.Host == host && f.ContainerId == containerId);
        }

        /// <summary>View model type to view type, from the view assemblies on the first show.</summary>
        private Dictionary<Type, Type> ViewTypes()
        {
            if (_views != null)
            {
                return _views;
            }
            _views = new Dictionary<Type, Type>();
            var candidates = _viewAssemblies.Distinct().SelectMany(LoadableTypes)
                .Where(t => !t.IsAbstract && typeof(IMvxAndroidView).IsAssignableFrom(t)
                    && (typeof(Activity).IsAssignableFrom(t) || t.IsDefined(typeof(MvxFragmentPresentationAttribute))))
                .OrderBy(t => typeof(Activity).IsAssignableFrom(t));
            foreach (var type in candidates)
            {
                var viewModelType = ViewModelTypeOf(type);
                if (viewModelType != null && !_views.ContainsKey(viewModelType))
                {
                    _views[viewModelType] = type;
                }
            }
            return _views;
        }

        /// <summary>The view model type argument of the nearest generic base class, e.g. BaseActivity&lt;MainViewModel&gt;.</summary>
        private static Type ViewModelTypeOf(Type viewType)
        {
            for (var type = viewType; type != null; type = type.BaseType)
            {
                var argument = type.IsGenericType ? type.GetGenericArguments().FirstOrDefault(a => typeof(IMvxViewModel).IsAssignableFrom(a) && !a.IsGenericParameter) : null;
                if (argument != null)
                {
                    return argument;
                }
            }
            return null;
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static void Trace(string message)
        {
            Mvx.IoCProvider.Resolve<IMvxLogProvider>().GetLogFor<MvxAndroidViewPresenter>().Trace(message);
        }

        private sealed class ShownFragment
        {
            public ShownFragment(FragmentActivity host, int containerId, Fragment fragment)
            {
                Host = host;
                ContainerId = containerId;
                Fragment = fragment;
            }

            public FragmentActivity Host { get; }

            public int ContainerId { get; }

            public Fragment Fragment { get; }
        }
    }
}
