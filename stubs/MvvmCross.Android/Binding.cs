// Stand-in for MvvmCross's Android binding (not served here): BindingInflate, which inflates a layout (there is
// no binding engine: no caller binds from code, and the layouts hold just the views the code looks up), and the
// spinner. Own code, written from the callers (003's BaseFragment, HamburgerMenuFragment and SelectPlanEdit).
using Android.Content;
using Android.Util;
using Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;

namespace MvvmCross.Platforms.Android.Binding.BindingContext
{
    public static class MvxBindingFragmentExtensions
    {
        /// <summary>The layout inflated by the fragment's activity's inflater, into the view group if one is given.</summary>
        public static View BindingInflate(this MvxFragment fragment, int resourceId, ViewGroup viewGroup)
        {
            return fragment.Activity.LayoutInflater.Inflate(resourceId, viewGroup);
        }
    }
}

namespace MvvmCross.Platforms.Android.Binding.Views
{
    public class MvxSpinner : global::Android.Widget.Spinner
    {
        public MvxSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }
    }
}
