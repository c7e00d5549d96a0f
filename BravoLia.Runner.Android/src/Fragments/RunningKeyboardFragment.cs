/*
 * Binds RunningKeyboardViewModel to runningkeyboard_layout, with all inflation and binding done by
 * BaseFragment.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Register fixes the Java class name used when Android recreates the fragment.
    /// </summary>
    [Register("bravolia.runner.android.fragments.RunningKeyboardFragment")]
    public class RunningKeyboardFragment : BaseFragment<RunningKeyboardViewModel>
    {
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.runningkeyboard_layout;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }
    }
}
