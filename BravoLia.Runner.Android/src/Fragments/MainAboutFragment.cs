/*
 * Shows the About screen by inflating a bound Android layout and placing a Xamarin.Forms
 * MainAboutView into it. The Forms view uses the same view model as its binding context, so both
 * share its state. The presentation attribute places the fragment in MainViewModel's
 * content_frame. On every resume, the toolbar gets a localized title, an empty subtitle and a
 * hidden app-name image. Telemetry is sent by the base class on resume.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Fragment.App;
using BravoLia.Runner.Abstractions.FitnessAndCoaching;
using BravoLia.Runner.Android.Resources.Drawables;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Models;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Globalization;
using Xamarin.Forms.Platform.Android;


namespace BravoLia.Runner.Android.Fragments
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("bravolia.runner.android.fragments.MainAboutFragment")]
    public class MainAboutFragment : TelemetryBaseFragment<MainAboutViewModel>
    {
        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.mainabout_layout;
            }
        }

        public override void OnResume()
        {
            base.OnResume();
            this.SetToolBar();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.OnCreateView(inflater, container, savedInstanceState);

            var app = new Commons.App();
            var mainAboutView = new MainAboutView()
            {
                BindingContext = ViewModel
            };

            // Turns the Forms page into an Android fragment so the fragment manager can host it.
            var fragment = mainAboutView.CreateSupportFragment(this.Context);

            // Swaps the Forms fragment into the container with that resource id, using the
            // activity's fragment manager rather than this fragment's child manager.
            ContextExtensions.GetActivity(this.Context).GetFragmentManager()
                .BeginTransaction()
                .Replace(2131231505, fragment)
                .Commit();

            return v;
        }

        private void SetToolBar()
        {
            var toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Lowercases first because ToTitleCase leaves all-uppercase words as they are. For
            // example, "ABOUT US" becomes "about us" and then "About Us".
            toolbar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_About").ToLower());
            toolbar.Subtitle = string.Empty;

            // The host must be a MainActivity, or this cast throws.
            var imgToolbar = ((Activities.MainActivity)Activity).FindViewById(Resource.Id.imgAppName);
            imgToolbar.Visibility = ViewStates.Gone;
        }

    }
}
