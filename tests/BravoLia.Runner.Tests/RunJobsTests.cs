using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Android.App;
using Android.Locations;
using AndroidX.ViewPager.Widget;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Running;
using BravoLia.Runner.Commons.Models.Utilities;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Platforms.Android.Views.Fragments;
using MvvmCross.Presenters;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The jobs of recording a run, each taken from the app's start (the host example's launch) as a user takes them:
    /// the home page's start button, the start screen's panels and editors, the running screen's pages, the device fed
    /// through Android.Host.Device and the Bluetooth LE stand-in over time.
    /// </summary>
    public class RunJobsTests : IDisposable
    {
        public RunJobsTests()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
            UserManager.Instance.Disconnect();
        }

        public void Dispose()
        {
            UserManager.Instance.Disconnect();
        }

        private static Activity Top => TestApp.Launched.Activity;

        private static async Task Until(Func<bool> done, int seconds = 5)
        {
            for (var wait = 0; wait < seconds * 20 && !done(); wait++)
                await Task.Delay(50);
            Assert.True(done());
        }

        /// <summary>The start screen, opened by the home page's start button.</summary>
        private static async Task<StartActivity> OpenStart()
        {
            Program.Launch();
            await Program.Screen();
            var main = Assert.IsType<MainActivity>(Top);
            ((MainPageFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainPageFragment))).ViewModel.StartCommand.Execute();
            await Until(() => Top is StartActivity);
            return (StartActivity)Top;
        }

        /// <summary>The view model of the start screen's page, as swiping to it shows it.</summary>
        private static T Page<T>(StartActivity start, int position)
        {
            var pager = start.FindViewById<ViewPager>(Resource.Id.StartActivityViewPager);
            return (T)((MvxFragment)pager.Adapter.InstantiateItem(pager, position)).ViewModel;
        }

        [Fact]
        public async Task TheStartScreenPanelsShowTheActivityAndPlanChosenInTheirEditors()
        {
            var start = await OpenStart();
            var activity = Page<StartSelectActivityViewModel>(start, 0);
            activity.EditCommand.Execute();
            var edit = Assert.IsType<SelectActivityEdit>(Top).ViewModel;
            edit.SelectedActivityType = edit.ActivityTypes.Single(t => t.String2 == FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_CYCLING).InternalName);
            edit.SelectedEquipment = edit.Equipments.Last();
            edit.SelectedMusicPlayer = edit.MusicPlayersList.Last();
            edit.SaveCommand.Execute();
            await Until(() => Top is StartActivity);

            Assert.Equal(FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_CYCLING).InternalName, PortableStorage<LocalSettings>.LoadObject("localsettings").NewActivity_Type);
            Assert.Equal(("Cycling", edit.Equipments.Last().String1, "Indoor", edit.MusicPlayersList.Last().String1, true), (activity.SelectedActivityTypeText, activity.SelectedEquipmentText, activity.SelectedFitnessActivityModeText, activity.SelectedMusicPlayerText, activity.ShowEquipment));
        }

        /// <summary>
        /// The device's GPS over time: a fix every half second, moving north by the given meters a second (0 stands still) and climbing a tenth of that.
        /// </summary>
        private sealed class Walk : IDisposable
        {
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();
            public double Latitude = 45, Altitude = 100;
            public double MetersPerSecond;

            public Walk(double metersPerSecond)
            {
                MetersPerSecond = metersPerSecond;
                if (!Host.EnabledProviders.Contains("gps"))
                    Host.EnabledProviders.Add("gps");
                Task.Run(async () =>
                {
                    while (!_stop.IsCancellationRequested)
                    {
                        Latitude += MetersPerSecond / 2 / 111195.0;
                        Altitude += MetersPerSecond / 20;
                        Host.FeedLocation(new Location("gps") { Latitude = Latitude, Longitude = 9, Accuracy = 5, Altitude = Altitude });
                        await Task.Delay(500);
                    }
                });
            }

            public void Dispose() => _stop.Cancel();
        }

        /// <summary>The running screen's page at the position, as swiping to it shows it.</summary>
        private static T RunningPage<T>(RunningActivity running, int position)
        {
            var pager = running.FindViewById<ViewPager>(Resource.Id.viewpager_running);
            return (T)((MvxFragment)pager.Adapter.InstantiateItem(pager, position)).ViewModel;
        }

        /// <summary>The choices a user saved before: a free outdoor run, cues every half kilometer, a three-second countdown.</summary>
        private static void Choices()
        {
            LocalSettings.Instance.NewActivity_Type = FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_RUNNING).InternalName;
            LocalSettings.Instance.NewActivity_Equipment = "None";
            LocalSettings.Instance.NewActivity_IsOutdoor = true;
            LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_FREE;
            var settings = UserManager.Instance.User.Settings;
            (settings.SelectedCountDown, settings.Audio_Cue, settings.AutoPauseRunKeeper, settings.Audio_Cue_SelectedFrequencyTypeId, settings.Audio_Cue_SelectedFrequencyDisplayValue) = (3, true, false, 1, 0.5);
            UserManager.Instance.User.Weight = 70;
        }

        [Fact]
        public async Task ARunRecordsTheFedPositionsPausesAndStopsIntoTheEditScreen()
        {
            Choices();
            var start = await OpenStart();
            var spoken = Host.Spoken.Count;
            using var walk = new Walk(0);
            start.ViewModel.BeginCommand.Execute();
            var running = Assert.IsType<RunningActivity>(Top);
            // Standing still the GPS keeps tuning; moving ends it, then the countdown speaks and the run starts.
            await Task.Delay(1500);
            Assert.True(running.ViewModel.IsGPSTuningEnabled);
            walk.MetersPerSecond = 40;
            await Until(() => running.ViewModel.Activity_Running && Host.Spoken.Count == spoken + 4, 10);
            Assert.Equal(new[] { "3", "2", "1", "Activity started" }, Host.Spoken.Skip(spoken));

            // Half a kilometer on, the cue speaks the distance and time; the dashboard and the map show the run.
            await Until(() => Host.Spoken.Count == spoken + 5, 30);
            Assert.StartsWith(" distance 0.5 kilometers . Time  0 minutes ", Host.Spoken.Last());
            var dashboard = RunningPage<RunningDashboardViewModel>(running, 0);
            Assert.InRange(double.Parse(dashboard.Cell_Distance_Body), 0.5, 1);
            Assert.StartsWith("0:00:", dashboard.Cell_Time_Body);
            Assert.InRange(double.Parse(dashboard.Cell_Speed_Body), 100, 160);
            Assert.StartsWith("0:", dashboard.Cell_Pace_Body);
            Assert.True(int.Parse(dashboard.Cell_Calories_Body) > 0 && int.Parse(dashboard.Cell_TotalClimb_Body) > 0);
            Assert.True(RunningPage<RunningMapViewModel>(running, 1).Path.Count >= 4);

            // Pause and resume by hand, then mute and switch on autopause on the keyboard: standing still pauses, moving resumes, silently.
            var keyboard = RunningPage<RunningKeyboardViewModel>(running, 2);
            keyboard.PauseCommand.Execute();
            await Until(() => running.ViewModel.ShowResume && Host.Spoken.Last() == "Activity suspended");
            keyboard.ResumeCommand.Execute();
            await Until(() => running.ViewModel.Activity_Running && Host.Spoken.Last() == "Activity resumed" && RunningDataContext.Instance.LocalFitnessActivityPoints.Last().PointType == 0, 10);
            keyboard.Mute = true;
            keyboard.Autopause = true;
            walk.MetersPerSecond = 0;
            await Until(() => running.ViewModel.Activity_AutoPaused, 20);
            walk.MetersPerSecond = 40;
            await Until(() => running.ViewModel.Activity_Running && RunningDataContext.Instance.LocalFitnessActivityPoints.Last().PointType == 0, 15);
            Assert.Equal(spoken + 7, Host.Spoken.Count);

            var id = RunningDataContext.Instance.FitnessActivity.LocalId;
            running.ViewModel.StopCommand.Execute();
            await Until(() => Top is not RunningActivity && DataContext.Instance.GetCurrentFitnessActivity() == null, 10);
            var points = DataContext.Instance.GetAllLocalFitnessActivityPoint(id).Select(p => p.PointType).ToList();
            Assert.Equal(new[] { 1, 3, 4, 3, 4, 2 }, points.Where(t => t != 0));
            Assert.True(DataContext.Instance.GetFitnessActivity(id).TotalDistance > 500);
        }
    }
}
