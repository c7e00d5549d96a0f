using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The view models that navigation names (home, onboarding, premium, profile, plan choice, activity detail,
    /// share hub), reached as the program reaches them: App.Initialize, the replacement's navigation shown on a
    /// TestPresenter, the real 007 classes and 004's services as Setup registers them, on the device stand-in.
    /// </summary>
    public class NewViewModelsTests
    {
        private readonly TestPresenter _screen = new TestPresenter();
        private readonly IMvxNavigationService _navigation;

        public NewViewModelsTests()
        {
            TestApp.Start();
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_screen);
            new App().Initialize();
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            UserManager.Instance.User.IsPremium = false;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        /// <summary>Two runs today, 5 and 3 km, in an empty database; returns the first.</summary>
        private static Guid MakeRunsOfToday()
        {
            DataContext.Instance.ResetDb();
            return new[] { 5000.0, 3000.0 }.Select(meters => DataContext.Instance.CreateFitnessActivity(new FitnessActivity
            {
                FitnessActivityTypeId = (short)FitnessActivityType.TYPEID_RUNNING,
                StartDate = DateTime.Today.AddHours(1),
                TotalDistance = meters,
                TotalSeconds = 1800,
                TotalCalories = 300,
                CreatedDateTime = DateTime.Today,
                LastModifiedDateTime = DateTime.Today
            })).ToArray()[0];
        }

        [Theory]
        [InlineData(false, true, "The app may not use your location: allow it to record your runs with GPS.")]
        [InlineData(false, false, "The app may not use your location: allow it to record your runs with GPS.")]
        [InlineData(true, false, "Battery optimization can stop the recording of a run: turn it off for this app.")]
        [InlineData(true, true, "")]
        public async Task TheHomePageWarnsOfWhatCanStopTheRecording(bool locationAllowed, bool batterySpared, string warning)
        {
            if (locationAllowed)
                Host.GrantedPermissions.UnionWith(new[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessBackgroundLocation });
            if (batterySpared)
                Host.IgnoringBatteryOptimizations.Add(TestApp.Launched.Activity.PackageName);
            await _navigation.Navigate<MainPageViewModel>();
            var home = _screen.Top<MainPageViewModel>();

            home.RefreshGPSandBatteryMessageCommand.Execute();
            Host.GrantedPermissions.Clear();
            Host.IgnoringBatteryOptimizations.Clear();

            Assert.Equal(warning, home.GPSandBatteryMessage);
            Assert.Equal(warning != "", home.ShowGPSandBatteryMessage);
        }

        [Fact]
        public async Task AnUnpaidStoreGrantsNoPremium()
        {
            UserManager.Instance.ApiAccessToken = "signed-in";
            try
            {
                // The marketing page opens the premium page with the purchase started.
                await _navigation.Navigate<MarketingViewModel>();
                _screen.Top<MarketingViewModel>().PurchaseCommand.Execute();
                var premium = _screen.Top<PremiumViewModel>();

                Assert.Equal("€9.99 a year, renewed every year until you cancel it.", premium.BillingInfo);
                Assert.False(premium.IsPremium);
                Assert.False(UserManager.Instance.User.IsPremium);
                Assert.False(premium.IsLoading);

                premium.BuyCommand.Execute();
                Assert.False(premium.IsPremium);
            }
            finally
            {
                UserManager.Instance.ApiAccessToken = null;
            }
        }

        [Theory]
        [InlineData("80", 80.0)]
        [InlineData("lots", 70.0)]
        public async Task TheProfileKeepsTheWeightTypedWhenItIsANumber(string typed, double kilograms)
        {
            UserManager.Instance.User.UnitsWeight = (int)UnitTypeWeight.UnitWeightTypeEnum.UNITS_KG;
            UserManager.Instance.User.Weight = 70;
            await _navigation.Navigate<UserSettingsViewModel>();
            var profile = _screen.Top<UserSettingsViewModel>();

            profile.Weight = typed;
            profile.Birthday = new DateTime(1990, 3, 2);

            Assert.Equal(kilograms, UserManager.Instance.User.Weight);
            Assert.Equal(kilograms.ToString("0.#"), profile.Weight);
            Assert.Equal(new DateTime(1990, 3, 2), UserManager.Instance.User.Birthday);
        }

        [Fact]
        public async Task ThePlanEditorSavesATargetForTheNextRun()
        {
            LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_FREE;
            LocalSettings.Instance.NewActivity_TargetDistance_InUnits = 5;
            await _navigation.Navigate<StartSelectPlanVewModel>();
            _screen.Top<StartSelectPlanVewModel>().EditCommand.Execute();
            var editor = _screen.Top<SelectPlanEditViewModel>();

            editor.SelectedWorkoutType = editor.WorkoutTypes.Single(t => t.Id == WorkoutTypeList.WORKOUTTYPE_TARGET_DISTANCE);
            editor.IncrementDistanceCommand.Execute();
            editor.IncrementDistanceCommand.Execute();
            editor.SaveCommand.Execute();

            Assert.IsType<StartSelectPlanVewModel>(_screen.Shown.Last());
            Assert.Equal(WorkoutTypeList.WORKOUTTYPE_TARGET_DISTANCE, LocalSettings.Instance.NewActivity_WorkoutType);
            Assert.Equal(5.2, LocalSettings.Instance.NewActivity_TargetDistance_InUnits, 3);
        }

        [Fact]
        public async Task APremiumOnlyTargetSendsAFreeUserToThePremiumPage()
        {
            LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_FREE;
            await _navigation.Navigate<SelectPlanEditViewModel>();
            var editor = _screen.Top<SelectPlanEditViewModel>();

            editor.SelectedWorkoutType = editor.WorkoutTypes.Single(t => t.Id == WorkoutTypeList.WORKOUTTYPE_TARGET_TIME);

            _screen.Top<PremiumViewModel>();
            Assert.Equal(WorkoutTypeList.WORKOUTTYPE_FREE, LocalSettings.Instance.NewActivity_WorkoutType);
        }

        [Fact]
        public async Task TheDiaryOpensTheDetailOfTheActivityTapped()
        {
            var id = MakeRunsOfToday();
            await _navigation.Navigate<MainListViewModel>();

            _screen.Top<MainListViewModel>().GoToDataDetailCommand.Execute(new GenericItem { ItemKey = id });

            _screen.Top<FitnessActivityViewModel>();
            Assert.Equal(id, ActivityDetailManager.Instance.activity.LocalId);
            Assert.Equal(5000, ActivityDetailManager.Instance.activity.TotalDistance);
        }

        [Fact]
        public async Task TheShareHubOpensTheShareScreensOfTheActivity()
        {
            var id = MakeRunsOfToday();
            await _navigation.Navigate<ShareFitnessActivityViewModelV2, ShareFitnessActivityViewModelParameters>(new ShareFitnessActivityViewModelParameters { ItemId = id, FromRecordedActivity = true });
            var hub = _screen.Top<ShareFitnessActivityViewModelV2>();
            var selected = false;
            hub.OnImageSelected += () => selected = true;

            hub.ShareCustomImageCommand.Execute();
            Assert.Equal("5.00Km", _screen.Top<ShareFitnessActivityCustomViewModel>().Distance);

            var jpeg = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
            Plugin.Media.CrossMedia.Current.Library.Add(jpeg);
            hub.PickPhotoCommand.Execute();
            for (var wait = 0; wait < 50 && !(_screen.Shown.Last() is ShareFitnessActivityMediaFileViewModel); wait++)
                await Task.Delay(100);
            var photo = _screen.Top<ShareFitnessActivityMediaFileViewModel>();
            Plugin.Media.CrossMedia.Current.Library.Remove(jpeg);
            Assert.True(selected);
            Assert.Equal(jpeg, File.ReadAllBytes(photo.PhotoPath));
            Assert.Equal("5.00Km", photo.Distance);
            File.Delete(photo.PhotoPath);
        }
    }
}
