using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Android.Gms.Maps;
using Android.Locations;
using Android.Views;
using Android.Widget;
using AndroidX.ViewPager.Widget;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android;
using BravoLia.Runner.Android.Activities;
using Activities = BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Activities.Settings;
using BravoLia.Runner.Android.Activities.TrainingPlans;
using BravoLia.Runner.Android.Controls;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Running;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Commons.Models;
using MvvmCross.Platforms.Android.Binding.Views;
using MvvmCross.Platforms.Android.Views;
using Plugin.BluetoothLE;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The jobs of recording a run, each taken from the app's start (the host example's launch) as a user takes them:
    /// the home page's start button, the start screen's panels and editors, the running screen's pages, the device fed
    /// through Android.Host.Device and the Bluetooth LE stand-in over time.
    /// </summary>
    public class RunJobsTests : JobSteps
    {
        public RunJobsTests()
        {
            Choices();
        }

        public override void Dispose()
        {
            base.Dispose();
            UserManager.Instance.MyInternvalTrainingsReset();
            LocalSettings.Instance.HeartRateMonitor = false;
            Choices();
        }

        /// <summary>The start screen, opened by the home page's start button.</summary>
        private static async Task<StartActivity> OpenStart()
        {
            Assert.False(RunningDataContext.Instance.IsRunning);
            var main = await StartOnHome();
            ((MainPageFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainPageFragment))).ViewModel.StartCommand.Execute();
            await Until(() => Top is StartActivity);
            return (StartActivity)Top;
        }

        /// <summary>The view with this id on the pager's page at the position, as swiping to the page shows it.</summary>
        private static T Swiped<T>(int pager, int position, int id) where T : View
        {
            View<ViewPager>(pager).CurrentItem = position;
            return View<T>(id);
        }

        /// <summary>The start screen's panel at the position.</summary>
        private static View Panel(int position, int id) => Swiped<View>(Resource.Id.StartActivityViewPager, position, id);

        /// <summary>A button of the running screen's keyboard page.</summary>
        private static Button Key(int id) => Swiped<Button>(Resource.Id.viewpager_running, 2, id);

        /// <summary>The value that the running dashboard's cell shows.</summary>
        private static string Cell(int id) => View<RunningGaugeView>(id).BodyText;

        [Fact]
        public async Task TheStartScreenPanelsShowTheActivityAndPlanChosenInTheirEditors()
        {
            var start = await OpenStart();
            Tap(Panel(0, Resource.Id.StartSelectActivityPanel));
            var edit = Assert.IsType<SelectActivityEdit>(Top).ViewModel;
            await Pick(Resource.Id.spinner_activitytype, "Cycling");
            await Pick(Resource.Id.spinner_equipment, edit.Equipments.Last().String1);
            await Pick(Resource.Id.spinner_musicplayer, edit.MusicPlayersList.Last().String1);
            Top.OnBackPressed();
            await Until(() => Top is StartActivity);

            Assert.Equal(FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_CYCLING).InternalName, (await Saved<LocalSettings>("localsettings")).NewActivity_Type);
            Assert.Equal(new[] { "Cycling", edit.Equipments.Last().String1, "Indoor", edit.MusicPlayersList.Last().String1 }, Texts(View<View>(Resource.Id.StartSelectActivityPanel)));

            // A distance target, raised by one step; then the training plan, with no plan started, sends the user to the plan list.
            var plan = Panel(1, Resource.Id.StartSelectPlanPanel);
            Tap(plan);
            Assert.IsType<SelectPlanEdit>(Top);
            await Pick(Resource.Id.spinner_workouttype, "Target distance");
            var target = LocalSettings.Instance.NewActivity_TargetDistance_InUnits + 0.1;
            Tap(View<Button>(Resource.Id.button_distance_up));
            Top.OnBackPressed();
            await Until(() => Top is StartActivity);
            Assert.Equal(new[] { $"Target: {target:0.00} Km" }, Texts(plan));
            Tap(plan);
            await Pick(Resource.Id.spinner_workouttype, "Training plan");
            await Until(() => Top is TrainingPlanListActivity);
            Assert.True(start.IsFinishing);
        }

        [Fact]
        public async Task ANonPremiumUserIsSentToThePremiumPageForLiveTrackingPremiumTargetsAndTakeMeHome()
        {
            var start = await OpenStart();
            var live = View<Switch>(Resource.Id.StartActivityStartSwitch);
            live.Checked = true;
            await Until(() => (Top as IMvxAndroidView)?.ViewModel is PremiumViewModel);
            Assert.False(UserManager.Instance.User.Settings.LiveActivity || live.Checked);
            Top.OnBackPressed();
            Tap(Panel(1, Resource.Id.StartSelectPlanPanel));
            Assert.IsType<SelectPlanEdit>(Top);
            await Pick(Resource.Id.spinner_workouttype, "Target time");
            await Until(() => (Top as IMvxAndroidView)?.ViewModel is PremiumViewModel);
            Assert.Equal(WorkoutTypeList.WORKOUTTYPE_FREE, LocalSettings.Instance.NewActivity_WorkoutType);
            Top.OnBackPressed();
            Top.OnBackPressed();
            Assert.Same(start, Top);

            using var walk = new Walk(0);
            Tap(View<Button>(Resource.Id.StartActivityBeginButton));
            var running = Assert.IsType<RunningActivity>(Top);
            Tap(Key(Resource.Id.keyboardTakeMeHomePremium));
            await Until(() => (Top as IMvxAndroidView)?.ViewModel is PremiumViewModel);
            var passes = TuningPasses(running);
            Top.OnBackPressed();
            // Leaving while the GPS tunes closes the running screen. The screen's resume runs half a second after it shows
            // again; three passes of the tuning loop (half a second each) after it, none is pending to start tuning anew.
            await Until(() => passes() >= 3);
            Tap(View<Button>(Resource.Id.runningCancelTuning));
            await Until(() => running.IsFinishing && Top is MainActivity);
            Assert.False(RunningDataContext.Instance.IsRunning);
            // The closed screen's dashboard page leaves the scheduler.
            var fast = typeof(RunningScheduler).GetField(nameof(RunningScheduler.OnUpdateUIFast), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            await Until(() => !(((Delegate)fast.GetValue(RunningScheduler.Instance))?.GetInvocationList() ?? new Delegate[0]).Any(handler => handler.Target is RunningDashboardViewModel));
        }

        /// <summary>The running map page's map, as the map fragment hands it over.</summary>
        private sealed class MapReady : Java.Lang.Object, IOnMapReadyCallback
        {
            public GoogleMap Map;

            public void OnMapReady(GoogleMap googleMap) => Map = googleMap;
        }

        /// <summary>
        /// The device's GPS over time: a fix every half second, moving north by the given meters a second (0 stands still) and climbing a tenth of that;
        /// with a heart-rate sensor, a reading of the given beats a minute at each fix.
        /// </summary>
        private sealed class Walk : IDisposable
        {
            private readonly CancellationTokenSource _stop = new CancellationTokenSource();
            public double Latitude = 45, Altitude = 100;
            public double MetersPerSecond;
            public GattCharacteristic HeartRate;
            public byte Beats;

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
                        HeartRate?.Notify(new byte[] { 0x00, Beats });
                        await Task.Delay(500);
                    }
                });
            }

            public void Dispose() => _stop.Cancel();
        }

        /// <summary>Counts the passes of the running screen's GPS tuning loop from now on.</summary>
        private static Func<int> TuningPasses(RunningActivity running)
        {
            var passes = 0;
            running.ViewModel.OnUpdateUIForGPSTuning += position => Interlocked.Increment(ref passes);
            return () => Volatile.Read(ref passes);
        }

        /// <summary>What the device has spoken, copied under the lock the speech stand-in adds under.</summary>
        private static string[] Spoken()
        {
            lock (Host.Spoken)
                return Host.Spoken.ToArray();
        }

        /// <summary>The choices a user saved before: a free outdoor run (also left for the next tests).</summary>
        private static void Choices()
        {
            LocalSettings.Instance.NewActivity_Type = FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_RUNNING).InternalName;
            LocalSettings.Instance.NewActivity_Equipment = "None";
            LocalSettings.Instance.NewActivity_IsOutdoor = true;
            LocalSettings.Instance.NewActivity_WorkoutType = WorkoutTypeList.WORKOUTTYPE_FREE;
        }

        /// <summary>The user's own settings: cues every half kilometer, a three-second countdown, a weight.</summary>
        private static void Settings()
        {
            var settings = UserManager.Instance.User.Settings;
            (settings.SelectedCountDown, settings.Audio_Cue, settings.AutoPauseRunKeeper, settings.Audio_Cue_SelectedFrequencyTypeId, settings.Audio_Cue_SelectedFrequencyDisplayValue) = (3, true, false, 1, 0.5);
            UserManager.Instance.User.Weight = 70;
        }

        [Fact]
        public async Task ARunRecordsTheFedPositionsPausesAndStopsIntoItsDetail()
        {
            Settings();
            var start = await OpenStart();
            var spoken = Host.Spoken.Count;
            using var walk = new Walk(0);
            Tap(View<Button>(Resource.Id.StartActivityBeginButton));
            var running = Assert.IsType<RunningActivity>(Top);
            // Standing still the GPS keeps tuning; moving ends it, then the countdown speaks and the run starts.
            var passes = TuningPasses(running);
            await Until(() => passes() >= 3);
            Assert.True(running.ViewModel.IsGPSTuningEnabled);
            walk.MetersPerSecond = 40;
            await Until(() => running.ViewModel.Activity_Running && Host.Spoken.Count >= spoken + 4, 10);
            Assert.Equal(new[] { "3", "2", "1", "Activity started" }, Spoken().Skip(spoken).Take(4));

            // Half a kilometer on, the cue speaks the distance and time; the dashboard shows the run as it goes on, and the map its path in the style chosen.
            await Until(() => Host.Spoken.Count >= spoken + 5, 30);
            Assert.StartsWith(" distance 0.5 kilometers . Time ", Spoken()[spoken + 4]);
            await Until(() => double.Parse(Cell(Resource.Id.cellDistance)) >= 0.5);
            var (time, distance) = (Cell(Resource.Id.cellTime), Cell(Resource.Id.cellDistance));
            Assert.Matches(@"^\d+:\d\d:\d\d$", time);
            Assert.Matches(@"^\d+:\d\d$", Cell(Resource.Id.cellPace));
            Assert.True(double.Parse(Cell(Resource.Id.cellSpeed)) > 0 && int.Parse(Cell(Resource.Id.cellCalories)) > 0 && int.Parse(Cell(Resource.Id.cellClimb)) > 0);
            await Until(() => Cell(Resource.Id.cellTime) != time && Cell(Resource.Id.cellDistance) != distance);
            var map = new MapReady();
            ((SupportMapFragment)running.SupportFragmentManager.FindFragmentByTag("map")).GetMapAsync(map);
            await Until(() => map.Map?.Polylines.Sum(line => line.Points.Count) >= 4);
            Tap(Showing(Swiped<View>(Resource.Id.viewpager_running, 1, Resource.Id.viewMapTexts), "Map style"));
            Assert.Equal(GoogleMap.MapTypeNormal, map.Map.MapType);

            // Pause and resume by hand, then mute and switch on autopause on the keyboard: standing still pauses, moving resumes, silently.
            Tap(Key(Resource.Id.keyboardPause));
            await Until(() => Key(Resource.Id.keyboardResume).Visibility == ViewStates.Visible && Spoken().Last() == "Activity suspended");
            Tap(Key(Resource.Id.keyboardResume));
            await Until(() => running.ViewModel.Activity_Running && Spoken().Last() == "Activity resumed" && RunningDataContext.Instance.LocalFitnessActivityPoints.Last().PointType == 0, 10);
            Swiped<Switch>(Resource.Id.viewpager_running, 2, Resource.Id.keyboardMute).Checked = true;
            View<Switch>(Resource.Id.keyboardAutopause).Checked = true;
            walk.MetersPerSecond = 0;
            await Until(() => running.ViewModel.Activity_AutoPaused, 20);
            walk.MetersPerSecond = 40;
            await Until(() => running.ViewModel.Activity_Running && RunningDataContext.Instance.LocalFitnessActivityPoints.Last().PointType == 0, 15);
            Assert.Equal(spoken + 7, Host.Spoken.Count);

            var id = RunningDataContext.Instance.FitnessActivity.LocalId;
            var (context, stopped) = (RunningDataContext.Instance, Host.StoppedServices.Count);
            Tap(Key(Resource.Id.keyboardStop));
            // The keyboard's stop ends the running service and opens the activity's detail; the run ends at the scheduler's next tick, which clears its running mark.
            await Until(() => Top is Activities.FitnessActivity && DataContext.Instance.GetCurrentFitnessActivity() == null && !context.IsRunning, 10);
            Assert.Equal((id, true), (ActivityDetailManager.Instance.activity.LocalId, Host.StoppedServices.Count > stopped));
            var points = DataContext.Instance.GetAllLocalFitnessActivityPoint(id).Select(p => p.PointType).ToList();
            Assert.Equal(new[] { 1, 3, 4, 3, 4, 2 }, points.Where(t => t != 0));
            Assert.True(DataContext.Instance.GetFitnessActivity(id).TotalDistance > 500);
        }

        [Fact]
        public async Task APremiumRunSkipsTheCountdownGoesLiveShowsTheHeartRateAndStepsThroughTheIntervalTraining()
        {
            var email = await SignedIn(true);
            Settings();
            UserManager.Instance.User.Settings.SelectedCountDown = 10;
            // The user's second interval training is picked (the spinner reports the first one as chosen).
            UserManager.Instance.MyInternvalTrainings = new System.Collections.Generic.List<Workout> { new Workout { Id = 6, Name = "Easy", Segments = new System.Collections.Generic.List<WorkoutSegment>() }, new Workout { Id = 7, Name = "Two fast laps", Segments = new System.Collections.Generic.List<WorkoutSegment> { new WorkoutSegment { Mode = WorkoutSegment.MODE_DISTANCE, Type = WorkoutSegment.TYPE_FAST, TotalMeters = 200 }, new WorkoutSegment { Mode = WorkoutSegment.MODE_DISTANCE, Type = WorkoutSegment.TYPE_SLOW, TotalMeters = 200 } } } };
            var heartRate = new GattCharacteristic(Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb"), Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb"));
            var sensor = new Plugin.BluetoothLE.Device("HRM " + Guid.NewGuid(), heartRate);
            using var inRange = CrossBleAdapter.Current.Feed(sensor);

            var start = await OpenStart();
            View<Switch>(Resource.Id.StartActivityStartSwitch).Checked = true;
            Assert.True(UserManager.Instance.User.Settings.LiveActivity);
            var plan = Panel(1, Resource.Id.StartSelectPlanPanel);
            Tap(plan);
            Assert.IsType<SelectPlanEdit>(Top);
            await Pick(Resource.Id.spinner_workouttype, "Interval training");
            await Pick(Resource.Id.spinner_interval, "Two fast laps");
            Top.OnBackPressed();
            await Until(() => Top is StartActivity);
            Assert.Equal(new[] { "Two fast laps" }, Texts(plan));
            // The wearables panel opens the accessories settings, where the heart-rate sensor in range is chosen.
            var wearables = Panel(2, Resource.Id.StartSelectWearablesPanel);
            Tap(wearables);
            Assert.IsType<WearablesSettingsActivity>(Top);
            // The scan's report can come before the screen's list is made (no UI thread here); the scan starts again every 10 s.
            await Pick(Resource.Id.accessories_monitor, sensor.Name, 25);
            Tap(Switch("Heart rate monitor"));
            Top.OnBackPressed();
            Assert.Equal(new[] { sensor.Name }, Texts(wearables));

            var spoken = Host.Spoken.Count;
            using var walk = new Walk(40) { HeartRate = heartRate, Beats = 150 };
            Tap(View<Button>(Resource.Id.StartActivityBeginButton));
            var running = Assert.IsType<RunningActivity>(Top);
            // The ten-second countdown is skipped after its first second.
            await Until(() => int.TryParse(View<TextView>(Resource.Id.runningCountdown).Text, out var second) && second < 10, 10);
            Tap(View<Button>(Resource.Id.runningForceStart));
            await Until(() => running.ViewModel.Activity_Running, 2);
            // The sensor connects from the scan's thread; the dashboard shows the rate, then its zone.
            await Until(() => sensor.IsConnected && Cell(Resource.Id.cellHeart) == "150" && View<RunningGaugeView>(Resource.Id.cellHeart).FooterText == "Zone 4 - Hard", 10);
            // The dashboard shows the segment's pace and the distance left in it.
            await Until(() => Texts(View<View>(Resource.Id.chartIntervalTrainingPanel)).LastOrDefault()?.EndsWith("Km>") == true);
            // Each 200 m segment is announced as it begins (and again near its end), then the workout completes.
            await Until(() => RunningDataContext.Instance.CurrentIntervalTraining == null, 40);
            Assert.Equal(new[] { "10", "Activity started", "Next Interval 0.20 kilometers fast pace. ", "Next Interval 0.20 kilometers slow pace. ", "Workout completed" }, Spoken().Skip(spoken).Where(text => !text.EndsWith(". ") || text.StartsWith("Next")));
            var cloud = TestApp.Cloud.Store.FindUser(email);
            await Until(() => cloud.Live?.Updates.Count > 0, 15);
            Assert.Equal(RunningDataContext.Instance.FitnessActivity.LocalId, (Guid)cloud.Live.Begin["FitnessActivityId"]);

            // The running screen's own stop asks first, then ends the run and opens the share hub.
            var context = RunningDataContext.Instance;
            Tap(View<Button>(Resource.Id.runningAskStop));
            Tap(View<Button>(Resource.Id.runningStop));
            await Until(() => Top is ShareActivityV2 && cloud.Live.Ended && !context.IsRunning, 10);
            Assert.True((double)cloud.Live.Updates.Last()["TotalDistance"] > 0);
            // Back home, the diary's pull to refresh syncs the activity to the server.
            Top.OnBackPressed();
            // The pull waits for the diary's own load as it shows, as a user sees the list first.
            var main = Assert.IsType<MainActivity>(Top);
            await TapText("diary");
            MainListViewModel diary = null;
            await Until(() => (diary = (main.SupportFragmentManager.FindFragmentByTag(nameof(MainListFragment)) as MainListFragment)?.ViewModel) != null && diary.Activities.Count > 0 && !diary.SynchronizingData);
            diary.ReloadDataCommand.Execute();
            await Until(() => cloud.Activities.Values.Any(a => (double)a["TotalDistance"] > 400), 10);
        }
    }
}
