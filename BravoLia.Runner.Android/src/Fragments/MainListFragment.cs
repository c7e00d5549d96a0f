/*
 * Shows the diary list by wrapping a Xamarin.Forms page in a support fragment inside this
 * MvvmCross fragment. The Forms view shares the fragment's view model as its binding context. The
 * toolbar is set when the native view is created. A toolbar menu action is forwarded to the Forms
 * view to toggle its advanced tools.
 */
using Android.Content;
using Android.Views;
using Android.OS;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using BravoLia.Runner.Commons.ViewModels;
using AndroidX.AppCompat.Widget;
using Android.App;
using System.Globalization;
using Xamarin.Forms.Platform.Android;
using AndroidX.Fragment.App;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Commons;
using MvvmCross.Base;
using System;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Shares the main content frame with the main page fragment, replacing it rather than stacking
    /// on it.
    /// </summary>
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false)]
    public class MainListFragment : TelemetryBaseFragment<MainListViewModel>
    {
        private MainListView xamarinView;

        protected override int FragmentId => Resource.Layout.fragment_main_list;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            SetToolBar();

            return view;
        }

        /// <summary>
        /// The Forms view is built here, and OnOptionsItemSelected depends on xamarinView already
        /// being set.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // Without this flag, OnCreateOptionsMenu is not called for this fragment.
            HasOptionsMenu = true;

            var app = new Commons.App();
            xamarinView = new MainListView()
            {
                BindingContext = ViewModel
            };

            var contentFragment = xamarinView.CreateSupportFragment(this.Context);

            // Replace swaps out whatever fragment the activity already holds in mainContainer.
            Context.GetActivity()
                   .GetFragmentManager()
                   .BeginTransaction()
                   .Replace(Resource.Id.mainContainer, contentFragment)
                   .Commit();
        }

        private void SetToolBar()
        {
            var toolbar = ((Activity)Activity).FindViewById<Toolbar>(Resource.Id.toolbar);
            // The localized diary text is lowercased and then title-cased with the current
            // culture, so "MY DIARY" becomes "My Diary".
            toolbar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText(nameof(Strings.String_Diary)).ToLower());
            toolbar.Subtitle = string.Empty;

            ((MainActivity)Activity).FindViewById(Resource.Id.refreshHeaderProgress).Visibility = ViewStates.Gone;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.main_list_toolbar, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // Returns true to mark the toggle item as handled; any other item falls through to the
            // base handler.
            if (item.ItemId == Resource.Id.action_toogle_advanced_tools)
            {
                xamarinView.ToggledvancedTools();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
