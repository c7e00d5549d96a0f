// Stand-in for AndroidX.Fragment (Xamarin.AndroidX.Fragment): fragments, the activity that hosts them and the
// fragment manager, which applies a transaction on Commit and drives each fragment's lifecycle in Android's order:
// an added fragment is resumed with its activity, at once if the activity is resumed, else when it resumes, and is
// destroyed with it.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Imitates AndroidX fragments. A transaction collects add, replace and remove steps, and the
    /// manager runs them in commit order. Each step attaches a fragment to its activity, places its
    /// view in the container, and resumes or destroys it along with the activity.
    /// </summary>
    public class Fragment : Java.Lang.Object
    {
        public Fragment() { }
        public Fragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentActivity Activity { get; internal set; }
        public Context Context => Activity;
        public View View { get; internal set; }
        public string Tag { get; internal set; }
        public FragmentManager ParentFragmentManager { get; internal set; }
        public Bundle Arguments { get; set; }
        public bool RetainInstance { get; set; }
        public bool HasOptionsMenu { get; set; }

        internal int ContainerId;
        internal ViewGroup Container;
        internal bool Resumed;

        /// <summary>
        /// When the fragment is not attached, this throws NullReferenceException, where Android
        /// throws IllegalStateException.
        /// </summary>
        public void StartActivity(Intent intent) => Activity.StartActivity(intent);

        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnResume() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        // Called by the manager each time the fragment is resumed (a dialog fragment shows its dialog the first time).
        internal virtual void Shown() { }
    }

    public class FragmentActivity : Activity
    {
        public FragmentActivity() { SupportFragmentManager = new FragmentManager(this); }

        public FragmentManager SupportFragmentManager { get; }

        // As Android's FragmentActivity: its fragments resume after its own OnResume and pause with it.
        public override void PerformResume()
        {
            base.PerformResume();
            SupportFragmentManager.DispatchResume();
        }

        public override void PerformPause()
        {
            SupportFragmentManager.DispatchPause();
            base.PerformPause();
        }

        public override void PerformDestroy()
        {
            base.PerformDestroy();
            SupportFragmentManager.DispatchDestroy();
        }
    }

    public class FragmentManager : Java.Lang.Object
    {
        readonly FragmentActivity _activity;
        readonly List<Fragment> _added = new List<Fragment>();
        readonly Queue<List<Action>> _pending = new Queue<List<Action>>();
        bool _executing;
        bool _resumed;

        internal FragmentManager(FragmentActivity activity) { _activity = activity; }

        public IList<Fragment> Fragments => _added.AsReadOnly();

        public FragmentTransaction BeginTransaction() => new FragmentTransaction(this);

        public Fragment FindFragmentByTag(string tag) => _added.FindLast(f => f.Tag == tag);

        // A transaction committed while another one runs (e.g. from OnCreateView) runs right after it,
        // as Android runs commits later on the main thread: the views of the running one are in place by then.
        internal void Enqueue(List<Action> operations)
        {
            _pending.Enqueue(operations);
            if (_executing)
                return;
            _executing = true;
            try
            {
                while (_pending.Count > 0)
                    foreach (var operation in _pending.Dequeue())
                        operation();
            }
            finally
            {
                _executing = false;
            }
        }

        internal void Attach(int containerId, Fragment fragment, string tag)
        {
            _added.Add(fragment);
            fragment.Activity = _activity;
            fragment.ParentFragmentManager = this;
            fragment.Tag = tag;
            fragment.ContainerId = containerId;
            fragment.OnCreate(null);
            var container = containerId == 0 ? null : _activity.FindViewById(containerId) as ViewGroup;
            fragment.View = fragment.OnCreateView(_activity.LayoutInflater, container, null);
            if (fragment.View != null && container != null)
            {
                fragment.Container = container;
                container.AddView(fragment.View);
            }
            fragment.OnActivityCreated(null);
            if (_resumed)
                Resume(fragment);
        }

        internal void DispatchResume()
        {
            _resumed = true;
            foreach (var fragment in _added.ToArray())
                Resume(fragment);
        }

        internal void DispatchPause()
        {
            _resumed = false;
            _added.ForEach(f => f.Resumed = false);
        }

        internal void DispatchDestroy()
        {
            foreach (var fragment in _added.ToArray())
                Detach(fragment);
        }

        void Resume(Fragment fragment)
        {
            if (fragment.Resumed || !_added.Contains(fragment))
                return;
            fragment.Resumed = true;
            fragment.OnResume();
            fragment.Shown();
        }

        internal void Detach(Fragment fragment)
        {
            if (!_added.Remove(fragment))
                return;
            fragment.Container?.RemoveView(fragment.View);
            fragment.Container = null;
            fragment.Resumed = false;
            fragment.OnDestroyView();
            fragment.OnDestroy();
            fragment.OnDetach();
            fragment.Activity = null;
            fragment.ParentFragmentManager = null;
        }

        internal void DetachAll(int containerId)
        {
            foreach (var fragment in _added.FindAll(f => f.ContainerId == containerId))
                Detach(fragment);
        }
    }

    public class FragmentTransaction : Java.Lang.Object
    {
        readonly FragmentManager _manager;
        readonly List<Action> _operations = new List<Action>();

        internal FragmentTransaction(FragmentManager manager) { _manager = manager; }

        public FragmentTransaction Add(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.Attach(containerViewId, fragment, tag));
            return this;
        }

        public FragmentTransaction Replace(int containerViewId, Fragment fragment) => Replace(containerViewId, fragment, null);

        public FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag)
        {
            _operations.Add(() => _manager.DetachAll(containerViewId));
            return Add(containerViewId, fragment, tag);
        }

        public FragmentTransaction Remove(Fragment fragment)
        {
            _operations.Add(() => _manager.Detach(fragment));
            return this;
        }

        /// <summary>
        /// Runs the steps at once, or right after the transaction already running, and returns 0.
        /// Android schedules the commit on the main thread and returns a negative number unless the
        /// transaction was added to the back stack.
        /// </summary>
        public int Commit()
        {
            _manager.Enqueue(_operations);
            return 0;
        }
    }

    // Instantiates each page once, from GetItem, adding its fragment to the pager through the fragment manager.
    public abstract class FragmentStatePagerAdapter : AndroidX.ViewPager.Widget.PagerAdapter
    {
        readonly FragmentManager _manager;
        readonly Dictionary<int, Fragment> _fragments = new Dictionary<int, Fragment>();

        protected FragmentStatePagerAdapter(FragmentManager fm) { _manager = fm; }

        public abstract Fragment GetItem(int position);

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (!_fragments.TryGetValue(position, out var fragment))
            {
                _fragments[position] = fragment = GetItem(position);
                _manager.BeginTransaction().Add(container.Id, fragment, null).Commit();
            }
            return fragment;
        }
    }

    public class DialogFragment : Fragment
    {
        public DialogFragment() { }
        public DialogFragment(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }

        /// <summary>
        /// This stub gives null, so a dialog fragment that does not override this shows nothing.
        /// Android's default builds a plain dialog.
        /// </summary>
        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => null;

        public void Show(FragmentManager manager, string tag) => manager.BeginTransaction().Add(0, this, tag).Commit();

        internal override void Shown()
        {
            if (Dialog != null)
                return;
            Dialog = OnCreateDialog(null);
            Dialog?.Show();
        }
    }
}
