using System;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Activities.IntervalTraining;
using BravoLia.Runner.Android.Activities.Settings;
using BravoLia.Runner.Android.Activities.TrainingPlans;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using BravoLia.Runner.Commons.ViewModels.Settings;
using BravoLia.Runner.Commons.ViewModels.TrainingPlans;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The Android app (003) as the fixture launched it (the application class registers Setup, the splash screen
    /// runs it and the app start): the presenter shows each view model's activity or fragment from 003's classes.
    /// </summary>
    public class AndroidAppTests
    {
        public AndroidAppTests()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
        }

        /// <summary>Each view is created with its layout, so every view its code looks up is found there.</summary>
        [Theory]
        [InlineData(typeof(SettingsViewModel), typeof(MainSettingsFragment))]
        [InlineData(typeof(MainListViewModel), typeof(MainListFragment))]
        [InlineData(typeof(ReportingViewModel), typeof(MainReportingFragment))]
        [InlineData(typeof(MainAboutViewModel), typeof(MainAboutFragment))]
        [InlineData(typeof(MainGpsUserGuideViewModel), typeof(MainGpsUserGuideFragment))]
        [InlineData(typeof(SelectActivityEditViewModel), typeof(SelectActivityEdit))]
        [InlineData(typeof(SelectPlanEditViewModel), typeof(SelectPlanEdit))]
        [InlineData(typeof(AudioSettingsViewModel), typeof(AudioSettingsActivity))]
        [InlineData(typeof(ChangePasswordViewModel), typeof(ChangePasswordActivity))]
        [InlineData(typeof(DeviceSettingsViewModel), typeof(DeviceSettingsActivity))]
        [InlineData(typeof(MusicSettingsViewModel), typeof(MusicSettingsActivity))]
        [InlineData(typeof(AccessoriesSettingsViewModel), typeof(WearablesSettingsActivity))]
        [InlineData(typeof(ShareSettingsViewModel), typeof(ShareSettingsActivity))]
        [InlineData(typeof(ShareFacebookSettingsViewModel), typeof(FacebookShareSettingsActivity))]
        [InlineData(typeof(ShareRunkeeperSettingsViewModel), typeof(RunkeeperShareSettingsActivity))]
        [InlineData(typeof(ShareSensoriaSettingsViewModel), typeof(SensoriaShareSettingsActivity))]
        [InlineData(typeof(ShareSmashrunSettingsViewModel), typeof(SmashrunShareSettingsActivity))]
        [InlineData(typeof(ShareStravaSettingsViewModel), typeof(StravaShareSettingsActivity))]
        [InlineData(typeof(ShareTwitterSettingsViewModel), typeof(TwitterShareSettingsActivity))]
        [InlineData(typeof(UserSettingsViewModel), typeof(UserSettingsActivity))]
        [InlineData(typeof(TrainingPlanListViewModel), typeof(TrainingPlanListActivity))]
        [InlineData(typeof(ShareFitnessActivityViewModel), typeof(ShareActivity))]
        [InlineData(typeof(ShareFitnessActivityIspirationalImageViewModel), typeof(ShareActivityIspirationalImage))]
        [InlineData(typeof(ShareFitnessActivityMediaFileViewModel), typeof(ShareActivityMediaFile))]
        public async Task NavigatingShowsTheViewItsAttributeNamesWithThatViewModel(Type viewModelType, Type viewType)
        {
            Assert.True(await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate(viewModelType));

            var view = typeof(Activity).IsAssignableFrom(viewType) ? Top : (object)Assert.IsType<MainActivity>(Top).SupportFragmentManager.FindFragmentByTag(viewType.Name);
            Assert.IsType(viewType, view);
            Assert.NotNull(view is Fragment fragment ? fragment.View : view);
            Assert.IsType(viewModelType, ((IMvxAndroidView)view).ViewModel);
        }

        [Fact]
        public async Task BackClosesTheScreenAndBringsBackTheOneBelow()
        {
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
            var main = Top;
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<MusicSettingsViewModel>();
            var music = Assert.IsType<MusicSettingsActivity>(Top);

            music.OnBackPressed();

            Assert.True(music.IsFinishing);
            Assert.Same(main, Top);
        }

        [Fact]
        public async Task TappingAnIntervalTrainingRowOpensItsEditor()
        {
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<IntervalTrainingListViewModel>();
            var list = Assert.IsType<IntervalTrainingListActivity>(Top);
            var row = list.FindViewById<RecyclerView>(Resource.Id.interval_training_listview).GetChildAt(0);
            Assert.Equal(list.ViewModel.Intervals[0].String1, row.FindViewById<TextView>(Resource.Id.trainingListItemTitle).Text);

            row.PerformClick();

            Assert.Equal(list.ViewModel.Intervals[0].String1, Assert.IsType<IntervalTrainingEditActivity>(Top).ViewModel.Name);
        }

        [Fact]
        public async Task TheStartScreenShowsItsActivityPlanAndWearablesPages()
        {
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<StartViewModel>();

            var start = Assert.IsType<StartActivity>(Top);
            AssertPages(start.FindViewById<ViewPager>(Resource.Id.StartActivityViewPager), typeof(StartSelectActivityFragment), typeof(StartSelectPlanFragment), typeof(StartSelectWearablesFragment));
        }

        [Fact]
        public async Task AnActivityDetailShowsItsInformationSplitsAndInsightTabs()
        {
            var id = DataContext.Instance.CreateFitnessActivity(new BravoLia.Commons.Models.FitnessActivity { FitnessActivityTypeId = (short)FitnessActivityType.TYPEID_RUNNING, StartDate = DateTime.Today, TotalDistance = 5000, TotalSeconds = 1800 });

            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Navigate<FitnessActivityViewModel, Guid>(id);

            var detail = Assert.IsType<BravoLia.Runner.Android.Activities.FitnessActivity>(Top);
            AssertPages(detail.FindViewById<ViewPager>(Resource.Id.viewpager_fitnessActivityDetail), typeof(FitnessActivityDashboardFragment), typeof(FitnessActivitySplitsFragment), typeof(FitnessActivityInsightFragment));
        }

        /// <summary>Each page of the pager, as swiping to it makes it: its fragment, created with its layout and view model.</summary>
        private static void AssertPages(ViewPager pager, params Type[] fragmentTypes)
        {
            Assert.Equal(fragmentTypes.Length, pager.Adapter.Count);
            for (var i = 0; i < fragmentTypes.Length; i++)
            {
                var page = Assert.IsAssignableFrom<MvxFragment>(pager.Adapter.InstantiateItem(pager, i));
                Assert.IsType(fragmentTypes[i], page);
                Assert.NotNull(page.View);
                Assert.NotNull(page.ViewModel);
            }
        }
    }
}
