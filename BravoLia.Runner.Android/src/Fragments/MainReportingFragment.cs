/*
 * Shows the fitness reporting screen: a bound Android layout hosts a Xamarin.Forms
 * MainReportingView that shares the same ReportingViewModel. OnCreateView builds the Forms view,
 * turns it into a support fragment and swaps it into a container through the activity's fragment
 * manager. The fragment also adds an options menu whose periods action toggles advanced tools on
 * that Forms view. For this reason the view is kept in a field and must exist before any menu item
 * is chosen. On every resume the toolbar gets the localized dashboard title, an empty subtitle and
 * a hidden app-name image, after the base class has sent telemetry.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Webkit;
using Android.Widget;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Android.Resources.Drawables;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Models;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MvvmCross.Platforms.Android.Presenters.Attributes;
using System;
using System.Globalization;
using Xamarin.Forms.Platform.Android;
using ListView = Android.Widget.ListView;
using View = Android.Views.View;

using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Commons;
using AndroidX.Fragment.App;

namespace BravoLia.Runner.Android.Fragments
{
    [MvxFragmentPresentation(typeof(MainViewModel), Resource.Id.content_frame)]
    [Register("bravolia.runner.android.fragments.MainReportingFragment")]
	public class MainReportingFragment : TelemetryBaseFragment<ReportingViewModel>
	{
        #region search xamarin view

        /// <summary>
        /// Kept so that OnOptionsItemSelected can reach the Forms view created in OnCreateView.
        /// </summary>
        MainReportingView xamarinView;

        #endregion

        #region lifecycle

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.mainreporting_layout;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.OnCreateView(inflater, container, savedInstanceState);

            // Needed so that Android calls OnCreateOptionsMenu and OnOptionsItemSelected for this
            // fragment.
            base.HasOptionsMenu = true;    
            
            var app = new Commons.App();
            this.xamarinView = new MainReportingView()
            {
                BindingContext = ViewModel
            };
 
            var fragment = this.xamarinView.CreateSupportFragment(this.Context);
            // Replaces whatever is in that container, committed through the activity's fragment
            // manager.
            ContextExtensions.GetActivity(this.Context).GetFragmentManager()
                .BeginTransaction()
                .Replace(2131231505, fragment)
                .Commit();
            
            return v;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.reporting_options, menu);
            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var id = item.ItemId;

            // Only the periods action is handled here; every other item goes to the base class,
            // and returning true marks the item as consumed.
            if (id == Resource.Id.action_periods)
            {
                xamarinView.ToggledvancedTools();
                return true;
            }
            
            return base.OnOptionsItemSelected(item);
        }

        public override void OnResume()
        {
            base.OnResume();
            SetToolBar();
        }

        private void SetToolBar()
        {
            var toolbar = Activity.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            // Lowercasing first lets ToTitleCase capitalize words that arrive in all capitals.
            toolbar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_FitnessDashboard").ToLower());
            toolbar.Subtitle = string.Empty;

            // The host must be a MainActivity, or this cast throws.
            var imgToolbar = ((MainActivity)Activity).FindViewById(Resource.Id.imgAppName);
            imgToolbar.Visibility = ViewStates.Gone;
        }

        #endregion
    }
}
