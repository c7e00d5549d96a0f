/*
 * Shows one recorded fitness activity as swipeable tabbed pages. Each page is an MvvmCross
 * fragment with its own view model, and a debug page is added when debug mode is on. The pager
 * reports every page change into ViewModel.Page. The back handling reads that page together with
 * MapAllGesturesEnabled: on the first page with map gestures enabled, back raises
 * DisableMapGestures instead of leaving. The toolbar up button goes through the same back logic,
 * and the toolbar title is set again on every resume.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.Resources;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using Google.Android.Material.Tabs;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.Globalization;
using static AndroidX.ViewPager.Widget.ViewPager;
using BravoLia.Runner.Android.Fragments.ModalPages;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "editactivity", Name = "bravoLia.Runner.Android.Activities.FitnessActivity", LaunchMode = LaunchMode.SingleInstance, Theme = "@style/AppTheme")]
	public class FitnessActivity : BaseActivity<FitnessActivityViewModel>, IOnPageChangeListener
	{
		/// <summary>
		/// Pager holding the detail pages; it stays null if the layout has no such view, and then
		/// no tabs, adapter or page listener are set up.
		/// </summary>
		private AndroidX.ViewPager.Widget.ViewPager _viewPager;

		/// <summary>
		/// When true and page 0 is shown, back raises DisableMapGestures instead of leaving; this
		/// class never sets it to true and clears it only on a real back navigation.
		/// </summary>
		public bool MapAllGesturesEnabled = false;

		/// <summary>
		/// Raised by OnBackPressed in place of navigating back, with null event args.
		/// </summary>
		public event EventHandler DisableMapGestures;

		public FitnessActivity()
		{

		}


		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.activityPage);



			AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
			SetSupportActionBar(toolbar);
			SupportActionBar.SetDisplayHomeAsUpEnabled(true); // Set up an up button
			SupportActionBar.SetDisplayShowHomeEnabled(true);

			_viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager_fitnessActivityDetail);

			if (_viewPager is not null)
			{
				// List order is page order: index 0 is the information page that OnBackPressed
				// treats specially, then splits, then insight, with titles taken from the
				// localized text source.
				var fragmList = new List<MvxViewPagerFragmentInfo>
				{
						new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("String_Information"), viewModelTag: "info",
							fragmentType: typeof(FitnessActivityDashboardFragment), request: new MvxViewModelRequest(typeof(FitnessActivityDashboardViewModel))),

                        new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("String_Splits"), viewModelTag: "split",
                            fragmentType: typeof(FitnessActivitySplitsFragment), request: new MvxViewModelRequest(typeof(FitnessActivitySplitsViewModel))),

                        new MvxViewPagerFragmentInfo(ViewModel.TextSource.GetText("String_Insight"), viewModelTag: "insight",
                            fragmentType: typeof(FitnessActivityInsightFragment), request: new MvxViewModelRequest(typeof(FitnessActivityInsightViewModel))),
				};

				// The debug page is appended only in debug mode, so the pager holds three pages or
				// four.
				if (Commons.Models.LocalSettings.Instance.DebugMode)
				{
					fragmList.Add(new MvxViewPagerFragmentInfo(
						"DBG",
						viewModelTag: "debug",
						fragmentType: typeof(FitnessActivityDebugFragment), request: new MvxViewModelRequest(typeof(FitnessActivityDebugViewModel)))
					);
				}

                _viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, SupportFragmentManager, fragmList);

                TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.tabLayout_fitnessActivityDetail);
                // Tab titles come from the info list above; passing true lets the tabs refresh if
                // the adapter's data changes.
                tabLayout.SetupWithViewPager(_viewPager, true);
				
				// Without this listener ViewModel.Page would never follow the pager, and the back
				// rule below would keep seeing its initial value.
				_viewPager.AddOnPageChangeListener(this);


            }
            
		}

		public override void OnBackPressed()
		{
            // Example: on page 0 with the flag true, back only raises the event and the activity
            // stays; on page 1, or with the flag false, the flag is cleared and the activity goes
            // back.
            if (ViewModel.Page == 0 && MapAllGesturesEnabled)
            {
                // The flag is not cleared here, so repeated back presses keep raising the event
                // until something else sets it false.
                DisableMapGestures?.Invoke(this, null);

            }
            else
            {
                MapAllGesturesEnabled = false;
                base.OnBackPressed();

            }
        }



        protected override void OnResume()
		{
			base.OnResume();
			ViewModel.OnResume();
			SetToolBar();
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			if (item.ItemId == global::Android.Resource.Id.Home)
			{
				// The up button behaves exactly like the back key, including the map gesture rule.
				OnBackPressed();
				return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		private void SetToolBar()
		{
			// The text is lowercased before title casing so any source casing ends up uniform,
			// e.g. 'RUN DETAIL' becomes 'Run Detail'.
			SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_ActivityDetail").ToLower());
			SupportActionBar.Subtitle = string.Empty;
			TextView textViewDurationInfo = FindViewById<TextView>(Resource.Id.toolbarTextView_DurationInfo);
			// Hides the duration label of the shared toolbar layout, which this screen does not
			// use.
			textViewDurationInfo.Visibility = global::Android.Views.ViewStates.Gone;
		}


		#region IOnPageChangeListener implementation

		public void OnPageScrollStateChanged(int state) { }

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

		public void OnPageSelected(int position)
		{
			// Keeps the view model's page index in step with the pager; the other two listener
			// callbacks do nothing.
			ViewModel.Page = position;
		}
		#endregion
	}
}
