/*
 * Settings screen placed by MvvmCross into the main activity's content frame, bound to a
 * SettingsViewModel. On every resume it runs the view model's resume step, asks it to save its
 * user object, and then adjusts the shared toolbars of the host activity: the title comes from the
 * view model, the subtitle is cleared and the second toolbar is hidden. The fragment creates no
 * state of its own.
 */
using System;
using System.Globalization;

using Android.Views;
using Android.OS;
using Android.App;

using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using AndroidX.AppCompat.Widget;
using Android.Runtime;
using BravoLia.Runner.Android.Activities;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// MainViewModel is the host view model and content_frame the container this fragment is shown
    /// in; Register gives the class a fixed Java name.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("bravolia.runner.android.fragments.MainSettingsFragment")]
    public class MainSettingsFragment : TelemetryBaseFragment<SettingsViewModel>
    {
        protected override int FragmentId => Resource.Layout.MainSettingsFragment;

        /// <summary>
        /// OnCreateView
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            // The view model's resume and SaveUserObject run before SetToolBar, so the title is
            // read only after the view model has resumed.
            ViewModel.OnResume();
            ViewModel.SaveUserObject();

            SetToolBar();
        }

        /// <summary>
        /// SetToolBar
        /// </summary>
        private void SetToolBar()
        {
            // The toolbar belongs to the host activity, so it is looked up through Activity rather
            // than through this fragment's own view.
            Toolbar toolbar = Activity.FindViewById<Toolbar>(Resource.Id.toolbar);
            // Lower-casing first is needed because ToTitleCase leaves all-capital words alone:
            // "SETTINGS" becomes "settings" and then "Settings".
            toolbar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.ViewModelTitle.ToLower());
            toolbar.Subtitle = string.Empty;
            // hide second toolbar
            (Activity as MainActivity).FindViewById(Resource.Id.toolbar2).Visibility = ViewStates.Gone;
        }
    }
}
