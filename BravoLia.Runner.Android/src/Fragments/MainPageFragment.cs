/*
 * Hosts the main page as a Xamarin.Forms view embedded in this MvvmCross fragment and bound to the
 * same view model. Each resume refreshes the GPS and battery message, runs the resume command,
 * clears the toolbar texts, shows the refresh header progress and asks the activity's view model
 * to run onboarding.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.OS;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.ViewModels;
using AndroidX.Fragment.App;
using AndroidX.AppCompat.Widget;
using Android.Util;
using Android.Gms.Maps.Model;
using Xamarin.Forms.Platform.Android;

namespace BravoLia.Runner.Android.Fragments
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame, addToBackStack: false)]
    public class MainPageFragment : TelemetryBaseFragment<MainPageViewModel>
    {
        protected override int FragmentId => Resource.Layout.fragment_main_page;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.OnCreateView(inflater, container, savedInstanceState);

            var app = new Commons.App();
            var mainPage = new MainPageView()
            {
                BindingContext = ViewModel
            };

            // The Forms page becomes a support fragment and is swapped into mainContainer through
            // the activity's fragment manager.
            var contentFragment = mainPage.CreateSupportFragment(this.Context);

            Context.GetActivity()
                   .GetFragmentManager()
                   .BeginTransaction()
                   .Replace(Resource.Id.mainContainer, contentFragment)
                   .Commit();

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();

            ViewModel.RefreshGPSandBatteryMessageCommand.Execute();
            ViewModel.ResumeCommand.Execute(500);

            // The toolbar belongs to the activity and the list fragment also sets it, so it is
            // reset on every resume, not only on creation.
            SetToolBar();
            ((MainActivity)Activity).ViewModel.Onboarding();
        }

        /// <summary>
        /// Unlike the list screen, this leaves the title empty and shows the refresh header
        /// progress instead of hiding it.
        /// </summary>
        private void SetToolBar()
        {
            var toolbar = ((Activity)Activity).FindViewById<Toolbar>(Resource.Id.toolbar);
            toolbar.Title = string.Empty;
            toolbar.Subtitle = string.Empty;

            ((MainActivity)Activity).FindViewById(Resource.Id.refreshHeaderProgress).Visibility = ViewStates.Visible;
        }
    }
}
