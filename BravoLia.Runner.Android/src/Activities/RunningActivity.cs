using Android.App;
using Android.Content.PM;
using Android.OS;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Platforms.Android.Views.ViewPager;
using MvvmCross.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using static AndroidX.ViewPager.Widget.ViewPager;

namespace BravoLia.Runner.Android.Activities
{
    /// <summary>
    /// The running screen: dashboard, map and controls as swipeable pages (and a debug page in
    /// debug mode), kept in step with the view model's Page.
    /// </summary>
    [Activity(Label = "running", Name = "bravoLia.Runner.Android.Activities.RunningActivity", LaunchMode = LaunchMode.SingleTop, Theme = "@style/AppTheme")]
    public class RunningActivity : BaseActivity<RunningViewModel>, IOnPageChangeListener
    {
        private AndroidX.ViewPager.Widget.ViewPager _viewPager;

        /// <summary>
        /// Set by the map page while its gestures are all on; back then turns them off instead of
        /// leaving.
        /// </summary>
        public bool MapAllGesturesEnabled = false;

        /// <summary>
        /// Raised by back to ask the map to drop its gestures.
        /// </summary>
        public event EventHandler DisableMapGestures;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.activity_running);

            // Page order follows the view model's Page: 0 dashboard, 1 map, 2 controls.
            var pages = new List<MvxViewPagerFragmentInfo>
            {
                new MvxViewPagerFragmentInfo("dashboard", "dashboard", typeof(RunningDashboardFragment), new MvxViewModelRequest(typeof(RunningDashboardViewModel))),
                new MvxViewPagerFragmentInfo("map", "map", typeof(RunningMapFragment), new MvxViewModelRequest(typeof(RunningMapViewModel))),
                new MvxViewPagerFragmentInfo("keyboard", "keyboard", typeof(RunningKeyboardFragment), new MvxViewModelRequest(typeof(RunningKeyboardViewModel))),
            };
            if (Commons.Models.LocalSettings.Instance.DebugMode)
            {
                pages.Add(new MvxViewPagerFragmentInfo("DBG", "debug", typeof(RunningDebugFragment), new MvxViewModelRequest(typeof(RunningDebugViewModel))));
            }

            _viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager_running);
            _viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, SupportFragmentManager, pages);
            _viewPager.AddOnPageChangeListener(this);

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The show-page commands only set Page; the pager follows.
            if (e.PropertyName == nameof(ViewModel.Page))
            {
                _viewPager.CurrentItem = ViewModel.Page;
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // Starts GPS tuning, countdown and the run once the screen has appeared.
            ViewModel.ResumeCommandUI.Execute(500);
        }

        public override void OnBackPressed()
        {
            // With the map's gestures on, back only turns them off; a second back leaves.
            if (MapAllGesturesEnabled)
            {
                DisableMapGestures?.Invoke(this, null);
            }
            else
            {
                base.OnBackPressed();
            }
        }

        #region IOnPageChangeListener implementation

        public void OnPageScrollStateChanged(int state) { }

        public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }

        public void OnPageSelected(int position)
        {
            ViewModel.Page = position;
        }
        #endregion
    }
}
