/*
 * Walks whole user journeys on the host device through the Android activities, fragments and
 * dialogs. It asserts on the view models, the local DataContext and the cloud store reached
 * through TestApp. Each test starts from the empty database the constructor leaves, seeds
 * activities with Made and opens the home screen with StartOnHome. It then moves between screens
 * with FromMenu, AddByHand, Tab and Shown, polling with Until because screens and syncs finish on
 * other threads. Dialogs are found by counting Host.Dialogs just before the action that opens
 * them. Tests that change host permissions, packages, photos or settings put them back in finally
 * blocks.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Commons.Views.Controls;
using MvvmCross.Platforms.Android.Binding.Views;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The jobs around recorded activities, each taken from the app's start (the host example's launch) as a user takes
    /// them: the home page, the menu's diary, manual activity and statistics entries, the screens they open and their
    /// view models' commands, the dialogs on the device stand-in and the server stand-in.
    /// </summary>
    public class DiaryJobsTests : JobSteps
    {
        public DiaryJobsTests()
        {
            // xUnit builds a new instance for each test, so every test begins on an empty local
            // database.
            EmptyDatabase();
        }

        /// <summary>Taps the menu entry with the given text and gives the fragment it shows in the main activity.</summary>
        private static async Task<T> FromMenu<T>(MainActivity main, string entry) where T : AndroidX.Fragment.App.Fragment
        {
            // FindFragmentByTag stays null until the fragment for the tapped entry is added under
            // its type's name, hence the wait before the cast.
            Tap(Showing(main.FindViewById(Resource.Id.menu_list), entry));
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(typeof(T).Name) != null);
            return (T)main.SupportFragmentManager.FindFragmentByTag(typeof(T).Name);
        }

        /// <summary>An activity of the type in the device's database: the meters in half an hour, a tenth of them in kcal.</summary>
        private static Guid Made(int type, DateTime start, double meters)
        {
            // Half an hour is 1800 s. Calories are the truncated meters divided by 10, so 5000 m
            // gives 500 kcal and 3000 m gives 300.
            return DataContext.Instance.CreateFitnessActivity(new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = (short)type, StartDate = start, TotalSeconds = 1800, TotalDistance = meters, TotalCalories = (int)meters / 10, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow });
        }

        /// <summary>The alert dialog shown last; pressing the button answers it.</summary>
        private static async Task<AlertDialog> Dialog(int before)
        {
            // The caller reads the count just before the action that opens the dialog, so the
            // dialog returned is the newest one, not one left over from earlier.
            await Until(() => Host.Dialogs.Count > before);
            return Assert.IsType<AlertDialog>(Host.Dialogs.Last());
        }

        /// <summary>Runs a command of the share hub once the hub is in front, and gives the screen it opens.</summary>
        private static async Task<Activity> Shown(MvvmCross.Commands.MvxCommand open)
        {
            // Commands are run only from the hub. The second wait ends when the screen the command
            // opens replaces the hub on top.
            await Until(() => Top is ShareActivityV2);
            open.Execute();
            await Until(() => !(Top is ShareActivityV2));
            return Top;
        }

        /// <summary>Taps the share button of a picture's screen: the chooser gets the picture saved last to the media store.</summary>
        private static async Task SharedPicture(Activity screen, int button)
        {
            // The chooser is detected by the started-activity count growing past its value before
            // the click.
            var started = Host.StartedActivities.Count;
            screen.FindViewById(button).PerformClick();
            await Until(() => Host.StartedActivities.Count > started);
            var chooser = Host.StartedActivities.Last();
            Assert.Equal(global::Android.Content.Intent.ActionChooser, chooser.Action);
            var send = Assert.IsType<global::Android.Content.Intent>(chooser.Extras.Get(global::Android.Content.Intent.ExtraIntent));
            // The stream's URI ends in the number of saved images, which the assertion takes as
            // the id of the picture saved last. With three images saved, it must end in /3.
            Assert.Equal("content://media/external/images/media/" + Host.Images.Count, send.Extras.Get(global::Android.Content.Intent.ExtraStream).ToString());
            // Going back leaves this screen, so the next Shown call can wait for the hub again.
            screen.OnBackPressed();
        }

        [Fact]
        public async Task TheHomePageChartsTheWeeksOfItsWindowAndWarnsOfWhatCanStopTheRecording()
        {
            // The charts' window starts on the first of the month two months back, mostly within a week that began before it.
            Made(FitnessActivityType.TYPEID_RUNNING, DateTime.Today.AddHours(7), 5000);
            // The older run falls on the first of the month two months back, at 07:00, at the
            // start of the charts' window.
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2).AddHours(7), 3000);
            var granted = Host.GrantedPermissions.ToArray();
            // With every permission revoked, the home page shows the location warning asserted
            // below. The saved set is restored in finally.
            Host.GrantedPermissions.Clear();
            try
            {
                var main = await StartOnHome();
                var home = ((MainPageFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainPageFragment))).ViewModel;

                // Charts and calories load after the page appears, so the test waits for both.
                await Until(() => home.Charts != null && home.CaloriesChartList != null);
                // Distance sums to 5 + 3 = 8 km, the second chart counts the 2 activities, and
                // calories add up to 500 + 300 = 800.
                Assert.Equal(new double[] { 8, 2, 800 }, new[] { home.Charts[0].Data.Sum(d => d.Double1), home.Charts[1].Data.Sum(d => d.Double1), home.CaloriesChartList.Sum(d => d.Double1) });
                // The last bar holds only today's 5 km run.
                Assert.Equal(5, home.Charts[0].Data.Last().Double1);
                Assert.False(home.Charts[0].IsPremium);
                Assert.Equal("The app may not use your location: allow it to record your runs with GPS.", home.GPSandBatteryMessage);
            }
            finally
            {
                Host.GrantedPermissions.UnionWith(granted);
            }
        }

        [Fact]
        public async Task TheDiaryReloadsBothWaysFiltersAndDeletesAfterAsking()
        {
            var email = await SignedIn();
            Made(FitnessActivityType.TYPEID_RUNNING, DateTime.Today.AddHours(7), 5000);
            // A pushed and awaited sync puts the 5 km run on the server before EmptyDatabase
            // removes it locally, so each side ends up with an activity the other lacks.
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            await Synced();
            EmptyDatabase();
            // The ride is a year and a month back, so its year and month can't match today's run.
            var ride = DateTime.Today.AddYears(-1).AddMonths(-1).AddHours(7);
            Made(FitnessActivityType.TYPEID_CYCLING, ride, 20000);
            var diary = (await FromMenu<MainListFragment>(await StartOnHome(), "diary")).ViewModel;
            // The diary first lists only the local ride.
            await Until(() => !diary.SynchronizingData && diary.Activities.Count == 1);

            // Each reload is followed by a finished sync. After both, the diary lists both
            // activities and the server holds both.
            diary.ReloadDataCommand.Execute();
            await Synced();
            diary.ReloadDataCommand.Execute();
            await Synced();

            await Until(() => !diary.SynchronizingData && diary.Activities.Count == 2);
            Assert.Equal(2, TestApp.Cloud.Store.FindUser(email).Activities.Count);
            // Filtering to cycling leaves the ride and the single year it falls in, which narrows
            // the months to one.
            diary.SelectedActivityType = diary.ActivityTypes.Single(t => t.Integer1 == FitnessActivityType.TYPEID_CYCLING);
            diary.TypesSelectionChanged.Execute();
            diary.TypesSelectionClicked.Execute();
            await Until(() => diary.Activities.Count == 1 && diary.Years.Count == 1);
            diary.SelectedYear = diary.Years.Single();
            diary.YearsSelectionChanged.Execute();
            diary.YearsSelectionClicked.Execute();
            await Until(() => diary.Months.Count == 1);
            diary.SelectedMonth = diary.Months.Single();
            diary.MonthsSelectionChanged.Execute();
            diary.MonthsSelectionClicked.Execute();
            await Until(() => !diary.SynchronizingData && diary.Activities.Count == 1);
            var row = diary.Activities.Single();
            // The ride's year and month end up selected, and the only row left is the ride.
            Assert.Equal((ride.Year, ride.Month, FitnessActivityType.TYPEID_CYCLING), (diary.SelectedYear.Integer1, diary.SelectedMonth.Integer1, row.Integer1));

            // The count is taken before the delete command, so Dialog waits for the confirmation
            // it opens.
            var dialogs = Host.Dialogs.Count;
            diary.DeleteDataCommand.Execute(row);
            var ask = await Dialog(dialogs);
            Assert.Equal("Do you want to delete this activity?", ask.Message);
            // OK confirms, and the list empties once the row is deleted.
            ask.PressButton("OK");
            await Until(() => diary.Activities.Count == 0);
            // The type filter tapped again lists every type: the ride stays gone.
            diary.TypesSelectionClicked.Execute();
            Assert.Equal(new[] { FitnessActivityType.TYPEID_RUNNING }, diary.Activities.Select(a => a.Integer1));
            // After the next sync, the server keeps only the 5 km run.
            await Synced();
            Assert.Equal(5000, (double)TestApp.Cloud.Store.FindUser(email).Activities.Values.Single()["TotalDistance"]);
        }
        /// <summary>The manual activity screen, opened from the menu.</summary>
        private static async Task AddByHand(MainActivity main)
        {
            Tap(Showing(main.FindViewById(Resource.Id.menu_list), "manual activity"));
            // The wait needs the save button as well, so fields can be filled in as soon as it
            // returns.
            await Until(() => Top is FitnessActivityEditActivity && Top.FindViewById(Resource.Id.edit_save) != null);
        }

        [Fact]
        public async Task AnActivityAddedByHandIsSavedAndSyncedUndoKeepsNothingDeleteAsksFirst()
        {
            var email = await SignedIn();
            var main = await StartOnHome();
            await AddByHand(main);

            var type = View<MvxSpinner>(Resource.Id.edit_activity_type);
            // The type is chosen by the text its adapter item shows, not by position.
            type.SetSelection(Enumerable.Range(0, type.Adapter.Count).Single(i => ((ArrayAdapter<object>)type.Adapter).GetItem(i).ToString() == "Cycling"));
            var equipment = View<MvxSpinner>(Resource.Id.edit_equipment);
            equipment.SetSelection(equipment.Adapter.Count - 1);
            // The fields are typed as a user would. The duration 1:05:00 is saved as 3900 s, the
            // distance 21,5 as 21500 m, 07:30 as 7.5 hours after yesterday's midnight, and -650
            // calories as 650.
            var fields = new[] { (Resource.Id.edit_date, DateTime.Today.AddDays(-1).ToString("d")), (Resource.Id.edit_time, "07:30"), (Resource.Id.edit_duration, "1:05:00"), (Resource.Id.edit_distance, "21,5"), (Resource.Id.edit_calories, "-650"), (Resource.Id.edit_heart_rate, "140"), (Resource.Id.edit_notes, "Lakeside ride") };
            foreach (var (field, typed) in fields)
                View<EditText>(field).Text = typed;
            Tap(View<Button>(Resource.Id.edit_save));
            // Saving returns to the main activity, and the sync that follows sends the new
            // activity to the server.
            await Until(() => Top is MainActivity);
            await Synced();

            var saved = DataContext.Instance.GetAllFitnessActivities().Single();
            Assert.Equal(((short)FitnessActivityType.TYPEID_CYCLING, (short?)EquipmentType.Equipments.Last().Id, DateTime.Today.AddDays(-1).AddHours(7.5), 3900, 21500.0, 650, (int?)140, "Lakeside ride"),
                (saved.FitnessActivityTypeId, saved.FitnessEquipmentTypeId, saved.StartDate.DateTime, saved.TotalSeconds, saved.TotalDistance, saved.TotalCalories, saved.AverageHeartRate, saved.Notes));
            // The server holds the activity with the same 21500 m distance.
            Assert.Equal(21500, (double)TestApp.Cloud.Store.FindUser(email).Activities.Values.Single()["TotalDistance"]);

            await AddByHand(main);
            // A distance typed and then undone leaves nothing saved, as the single-activity check
            // at the end shows.
            View<EditText>(Resource.Id.edit_distance).Text = "3";
            Tap(View<Button>(Resource.Id.edit_undo));
            await Until(() => Top is MainActivity);
            await AddByHand(main);
            var dialogs = Host.Dialogs.Count;
            Tap(View<Button>(Resource.Id.edit_delete));
            var ask = await Dialog(dialogs);
            Assert.Equal("Do you want to delete this activity?", ask.Message);
            // The answer reaches the command at once, as the button is pressed.
            ask.PressButton("Cancel");
            Assert.IsType<FitnessActivityEditActivity>(Top);
            Tap(View<Button>(Resource.Id.edit_delete));
            (await Dialog(dialogs + 1)).PressButton("OK");
            await Until(() => Top is MainActivity);
            // Only the cycling ride saved earlier remains.
            Assert.Single(DataContext.Instance.GetAllFitnessActivities());
        }

        /// <summary>The detail's tab at the position, swiped to.</summary>
        private static MvvmCross.Platforms.Android.Views.Fragments.MvxFragment Tab(int position)
        {
            var pager = View<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.viewpager_fitnessActivityDetail);
            // Setting CurrentItem swipes to the tab. InstantiateItem then returns the adapter's
            // fragment for that position.
            pager.CurrentItem = position;
            return (MvvmCross.Platforms.Android.Views.Fragments.MvxFragment)pager.Adapter.InstantiateItem(pager, position);
        }

        [Fact]
        public async Task TheDetailOfADiaryRowShowsItsDashboardMapSplitsAndTheInsightPlaceholder()
        {
            // 5.4 km in 27 minutes, a point every minute, climbing a meter a minute.
            var points = Enumerable.Range(0, 28).Select(m => new FitnessActivityPoint { ActivityTimestamp = m * 60, DistanceCovered = m * 200, Latitude = 45 + m * 200 / 111195.0, Longitude = 9, Altitude = 100 + m, PointType = m == 0 ? FitnessActivityPoint.POINTTYPE_START : FitnessActivityPoint.POINTTYPE_GPS }).ToList();
            // Latitude steps of 200 / 111195 degrees put each point 200 m north of the one before,
            // since a degree of latitude is about 111195 m. Over 27 steps that makes 5400 m in
            // 1620 s.
            DataContext.Instance.CreateFitnessActivity(new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING, StartDate = DateTime.Today.AddHours(7), TotalSeconds = 1620, TotalDistance = 5400, TotalCalories = 400, Notes = "Hills", FitnessActivityPoints = points, TotalFitnessActivityPoints = 28, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow });
            // Debug mode adds a fourth tab to the detail, and finally turns it off again.
            BravoLia.Runner.Commons.Models.LocalSettings.Instance.DebugMode = true;
            try
            {
                var diary = (await FromMenu<MainListFragment>(await StartOnHome(), "diary")).ViewModel;
                await Until(() => !diary.SynchronizingData && diary.Activities.Count == 1);

                // The row, tapped by the date it shows, opens its detail.
                Assert.True(await BravoLia.Runner.Android.Host.Program.Tap(DateTime.Today.ToString("d")));

                Assert.IsType<BravoLia.Runner.Android.Activities.FitnessActivity>(Top);
                var dashboard = Tab(0);
                // The map fills in after the screen appears, with one entry per point and the
                // point's latitude as Double2.
                await Until(() => ((FitnessActivityDashboardViewModel)dashboard.ViewModel).MapList?.Count == 28);
                Assert.Equal(points.Last().Latitude, ((FitnessActivityDashboardViewModel)dashboard.ViewModel).MapList.Last().Double2);
                // The texts are read in layout order from the type label: 1620 s shows as 0:27:00
                // and 5400 m as 5.40 Km, each value followed by its caption.
                Assert.Equal(new[] { "Running", DateTime.Today.ToString("d"), "07:00", "0:27:00", "Duration", "5.40 Km", "Distance", "400", "Calories" }, Texts(dashboard.View).SkipWhile(t => t != "Running").Take(9));
                Assert.Equal("Hills", Texts(dashboard.View).Last());
                var splits = Tab(1);
                Assert.Equal(5, ((FitnessActivitySplitsViewModel)splits.ViewModel).SplitsChartList.Count);
                // At 5:00 per km, 0:15:00 is the 3 km mark and 0:25:00 the 5 km mark.
                Assert.Equal(new[] { "0:15:00", "3 km", "0:25:00", "5 km", "/", "7 km" }, Texts(splits.View).SkipWhile(t => t != "0:15:00").Take(6));
                var insight = Tab(2);
                Assert.Equal(new[] { Tuple.Create(1, 10f) }, ((FitnessActivityInsightViewModel)insight.ViewModel).AltitudeChartList);
                Assert.NotEmpty(((FitnessActivityInsightViewModel)insight.ViewModel).SpeedChartList);
                // The average pace is 1620 s over 5.4 km = 300 s per km, shown as 5:00.
                Assert.Equal(new[] { "5:00", "Average pace" }, Texts(insight.View).Take(2));
                Showing(insight.View, "PREMIUM");
                Assert.IsType<FitnessActivityDebugViewModel>(Tab(3).ViewModel);
            }
            finally
            {
                BravoLia.Runner.Commons.Models.LocalSettings.Instance.DebugMode = false;
            }
        }

        private static System.Collections.Generic.IEnumerable<Xamarin.Forms.Element> Tree(Xamarin.Forms.Element element)
        {
            // The walk is pre-order: the element first, then each logical child's subtree in turn.
            // This lets the whole page be filtered by control type.
            return new[] { element }.Concat(((Xamarin.Forms.IElementController)element).LogicalChildren.SelectMany(Tree));
        }

        [Fact]
        public async Task StatisticsSumAndChartTheChosenFiltersAndGroupingAndATrialForAFreeUser()
        {
            // Using last year keeps all three activities in one past year: two runs in March (5
            // and 10 km) and a 30 km ride in July.
            var year = DateTime.Today.Year - 1;
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(year, 3, 2, 7, 0, 0), 5000);
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(year, 3, 20, 7, 0, 0), 10000);
            Made(FitnessActivityType.TYPEID_CYCLING, new DateTime(year, 7, 5, 7, 0, 0), 30000);
            var fragment = await FromMenu<MainReportingFragment>(await StartOnHome(), "statistics");
            var report = fragment.ViewModel;
            // The page's first load sets the totals, then the charts, the average last.
            await Until(() => report.TotalActivities == "3" && report.AvgDistancePerActivity != null);
            // The totals cover all three: 5 + 10 + 30 = 45 km and 500 + 1000 + 3000 = 4500 kcal.
            Assert.Equal(("45.0", "4500"), (report.TotalDistance, report.TotalCalories));

            report.SelectedYear = report.Years.Single(y => y.Integer1 == year);
            report.YearsSelectionChanged.Execute();
            report.YearsSelectionClicked.Execute();
            // That year has activities only in March and July, so two months are offered.
            await Until(() => report.Months.Count == 2);
            report.SelectedMonth = report.Months.Single(m => m.Integer1 == 3);
            report.MonthsSelectionChanged.Execute();
            report.MonthsSelectionClicked.Execute();
            // March alone holds the two runs.
            await Until(() => report.TotalActivities == "2");
            // The grouping is selected by position: the index of the GroupBy item whose
            // BindingContext is 7.
            report.SelectedGroupBy = report.GroupBy.Select(g => (int)g.BindingContext).ToList().IndexOf(7);
            report.GroupBySelectionChanged.Execute();

            // With this grouping, the nonzero distance points are the 10 km and 5 km runs, in that
            // order. March's calories are 1000 + 500 = 1500.
            await Until(() => report.ActivitiesDistanceOverTime.Where(p => p.Double1 > 0).Select(p => p.Double1).SequenceEqual(new[] { 10.0, 5.0 }));
            Assert.Equal(15, report.TrailDurationChartList.Max(p => p.Double1));
            Assert.Equal(1500, report.CaloriesChartList.Sum(p => p.Double1));
            // The statistics page is a Xamarin.Forms page hosted in one of the activity's
            // PageFragments, and its element tree is searched for histograms.
            var page = fragment.Activity.SupportFragmentManager.Fragments.OfType<Xamarin.Forms.Platform.Android.PageFragment>().Select(f => f.Page).OfType<MainReportingView>().Single();
            Assert.All(Tree(page).OfType<HorizontalHistogramControl>(), chart => Assert.True(chart.TrialMode));
            // Assert.All passes on an empty sequence, so this checks that the page has histograms
            // at all.
            Assert.NotEmpty(Tree(page).OfType<HorizontalHistogramControl>());
        }
        [Fact]
        public async Task ARunIsSharedOnItsCardOnEachLinkedProviderAndItsLiveLinkOnFacebookAndWhatsApp()
        {
            var email = await SignedIn(true);
            var store = TestApp.Cloud.Store;
            var providers = new[] { "Runkeeper", "Strava", "Smashrun", "Sensoria" };
            var accounts = providers.ToDictionary(p => p, p => p + "-" + Guid.NewGuid().ToString("N"));
            // The links are made under the store's Gate lock. Each provider gets an account with a
            // unique key that the final loop looks up.
            lock (store.Gate)
                foreach (var provider in providers)
                    store.Link(store.FindUser(email), store.NewProviderAccount(provider, accounts[provider], "Ada"));
            // The premium flag is read back from the server after the links are made.
            Assert.True((await UserManager.Instance.RefreshUserInfo()).IsPremium);
            BravoLia.Runner.Commons.Models.LocalSettings.Instance.NewActivity_Type = FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_RUNNING).InternalName;
            // Both packages are reported installed for the share steps and removed again in
            // finally.
            Host.InstalledPackages.UnionWith(new[] { "com.facebook.katana", "com.whatsapp" });
            var storage = global::Android.Manifest.Permission.WriteExternalStorage;
            try
            {
                var main = await StartOnHome();
                ((MainPageFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainPageFragment))).ViewModel.StartCommand.Execute();
                await Until(() => Top is StartActivity);
                var start = (StartActivity)Top;

                // The live switch of a premium user offers the live link on Facebook and WhatsApp.
                var dialogs = Host.Dialogs.Count;
                start.FindViewById<global::Android.Widget.Switch>(BravoLia.Runner.Android.Resource.Id.StartActivityStartSwitch).Checked = true;
                await Until(() => Host.Dialogs.Count > dialogs);
                var sheet = Assert.IsType<Google.Android.Material.BottomSheet.BottomSheetDialog>(Host.Dialogs.Last()).ContentView;
                var started = Host.StartedActivities.Count;
                sheet.FindViewById(BravoLia.Runner.Android.Resource.Id.ShareOnFacebookLayout).PerformClick();
                sheet.FindViewById(BravoLia.Runner.Android.Resource.Id.ShareOnWhatsapLayout).PerformClick();
                // Facebook shares through ShareDialog and WhatsApp through a started activity, so
                // the wait needs both.
                await Until(() => Xamarin.Facebook.Share.Widget.ShareDialog.Shown.Count > 0 && Host.StartedActivities.Count > started);
                var link = Assert.IsType<Xamarin.Facebook.Share.Model.ShareLinkContent>(Xamarin.Facebook.Share.Widget.ShareDialog.Shown.Last());
                Assert.StartsWith(await Proxy.GetLiveUrl(), link.ContentUrl.ToString());
                var whatsapp = Host.StartedActivities.Last();
                Assert.Equal("com.whatsapp", whatsapp.Package);
                // WhatsApp's text ends with a space and the short live URL.
                Assert.EndsWith(" " + await Proxy.GetShortLiveUrl(), whatsapp.GetStringExtra(global::Android.Content.Intent.ExtraText));

                // A run started and stopped at once (tuning skipped, no countdown) opens the share hub.
                UserManager.Instance.User.Settings.SelectedCountDown = 0;
                // With no countdown, Begin puts RunningActivity on top at once, as the next line
                // asserts without waiting.
                Tap(View<Button>(Resource.Id.StartActivityBeginButton));
                var running = Assert.IsType<RunningActivity>(Top);
                var ticked = false;
                Tap(View<Button>(Resource.Id.runningSkipTuning));
                await Until(() => running.ViewModel.Activity_Running && DataContext.Instance.GetCurrentFitnessActivity() != null, 10);
                // Stopped after the run's first tick, as a user can at the soonest; the schedulers start after the running mark.
                BravoLia.Runner.Commons.Models.Running.RunningScheduler.Instance.OnUpdateUIFast += () => ticked = true;
                await Until(() => ticked);
                var context = BravoLia.Runner.Commons.Models.Running.RunningDataContext.Instance;
                // Stopping takes two taps: ask, then confirm.
                Tap(View<Button>(Resource.Id.runningAskStop));
                Tap(View<Button>(Resource.Id.runningStop));
                // The run ends at the scheduler's next tick, which clears its running mark.
                await Until(() => Top is ShareActivityV2);
                await Until(() => !context.IsRunning);
                var hub = ((ShareActivityV2)Top).ViewModel;

                // The pictures go to the share chooser once the storage permission is granted; refused, nothing is shared.
                var card = Assert.IsType<ShareActivityCustom>(await Shown(hub.ShareCustomImageCommand));
                // A run stopped right after its first tick has covered 0.00 km.
                Assert.Equal(new[] { "Running", "0.00Km" }, Texts(View<View>(Resource.Id.share_card)).Take(2));
                // The option chosen puts its figure on the card.
                Tap(Showing(View<View>(Resource.Id.share_options), "Duration"));
                Assert.Equal(new[] { "Running", "0min" }, Texts(View<View>(Resource.Id.share_card)).Take(2));
                var (requested, images, chosen) = (Host.RequestedPermissions.Count, Host.Images.Count, Host.StartedActivities.Count);
                // Without the storage permission, the first tap only requests it: no image is
                // saved and no chooser starts.
                card.FindViewById(BravoLia.Runner.Android.Resource.Id.SharePrinovoButtonShare).PerformClick();
                await Until(() => Host.RequestedPermissions.Count > requested);
                Assert.Equal((storage, images, chosen), (Host.RequestedPermissions.Last(), Host.Images.Count, Host.StartedActivities.Count));
                // Once granted, the same button saves the card and starts the chooser.
                Host.GrantedPermissions.Add(storage);
                await SharedPicture(card, BravoLia.Runner.Android.Resource.Id.SharePrinovoButtonShare);
                await SharedPicture(await Shown(hub.ShareInspirationalImageCommand), BravoLia.Runner.Android.Resource.Id.ShareInspirationImageButtonShare);
                Host.CameraPhoto = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
                var photo = Assert.IsType<ShareActivityMediaFile>(await Shown(hub.TakeSelfieCommand));
                // The selfie screen's file holds the camera's bytes as they were captured.
                Assert.Equal(Host.CameraPhoto, File.ReadAllBytes(photo.ViewModel.PhotoPath));
                File.Delete(photo.ViewModel.PhotoPath);
                await SharedPicture(photo, BravoLia.Runner.Android.Resource.Id.ShareInspirationImageButtonShare);
                // A photo picked from the library opens the same screen with a copy of it.
                Plugin.Media.CrossMedia.Current.Library.Add(Host.CameraPhoto);
                var picked = Assert.IsType<ShareActivityMediaFile>(await Shown(hub.PickPhotoCommand));
                // The photo leaves the library once the screen holds its own copy.
                Plugin.Media.CrossMedia.Current.Library.Remove(Host.CameraPhoto);
                Assert.Equal(Host.CameraPhoto, File.ReadAllBytes(picked.ViewModel.PhotoPath));
                File.Delete(picked.ViewModel.PhotoPath);
                picked.OnBackPressed();

                // Each linked provider is picked by its label on the other-services screen, shared
                // to, and checked on the server after a sync. The check expects exactly one
                // activity under that provider's account key.
                foreach (var provider in providers)
                {
                    await Until(() => Top is ShareActivityV2);
                    hub.ShareOthersImageCommand.Execute();
                    var share = View<Button>(Resource.Id.ShareOtherServiceButtonShare);
                    Tap(Showing(share.Parent, provider));
                    Tap(share);
                    await Until(() => Top is ShareActivityV2);
                    await Synced();
                    Assert.Single(store.ProviderActivities(provider), a => a.AccountKey == accounts[provider]);
                }
            }
            finally
            {
                // Undo the host changes this test made, even when an assertion failed.
                Host.InstalledPackages.ExceptWith(new[] { "com.facebook.katana", "com.whatsapp" });
                Host.GrantedPermissions.Remove(storage);
                Host.CameraPhoto = null;
            }
        }
    }
}
