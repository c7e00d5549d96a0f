using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Commons.Views.Controls;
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
            EmptyDatabase();
        }

        /// <summary>Taps the menu entry with the given text and gives the fragment it shows in the main activity.</summary>
        private static async Task<T> FromMenu<T>(MainActivity main, string entry) where T : AndroidX.Fragment.App.Fragment
        {
            var menu = ((HamburgerMenuFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(HamburgerMenuFragment))).ViewModel;
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == entry));
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(typeof(T).Name) != null);
            return (T)main.SupportFragmentManager.FindFragmentByTag(typeof(T).Name);
        }

        /// <summary>An activity of the type in the device's database: the meters in half an hour, a tenth of them in kcal.</summary>
        private static Guid Made(int type, DateTime start, double meters)
        {
            return DataContext.Instance.CreateFitnessActivity(new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = (short)type, StartDate = start, TotalSeconds = 1800, TotalDistance = meters, TotalCalories = (int)meters / 10, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow });
        }

        /// <summary>The alert dialog shown last; pressing the button answers it.</summary>
        private static async Task<AlertDialog> Dialog(int before)
        {
            await Until(() => Host.Dialogs.Count > before);
            return Assert.IsType<AlertDialog>(Host.Dialogs.Last());
        }

        /// <summary>Runs a command of the share hub once the hub is in front, and gives the screen it opens.</summary>
        private static async Task<Activity> Shown(MvvmCross.Commands.MvxCommand open)
        {
            await Until(() => Top is ShareActivityV2);
            open.Execute();
            await Until(() => !(Top is ShareActivityV2));
            return Top;
        }

        /// <summary>Taps the share button of a picture's screen: the chooser gets the picture saved last to the media store.</summary>
        private static async Task SharedPicture(Activity screen, int button)
        {
            var started = Host.StartedActivities.Count;
            screen.FindViewById(button).PerformClick();
            await Until(() => Host.StartedActivities.Count > started);
            var chooser = Host.StartedActivities.Last();
            Assert.Equal(global::Android.Content.Intent.ActionChooser, chooser.Action);
            var send = Assert.IsType<global::Android.Content.Intent>(chooser.Extras.Get(global::Android.Content.Intent.ExtraIntent));
            Assert.Equal("content://media/external/images/media/" + Host.Images.Count, send.Extras.Get(global::Android.Content.Intent.ExtraStream).ToString());
            screen.OnBackPressed();
        }

        [Fact]
        public async Task TheHomePageChartsTheWeeksOfItsWindowAndWarnsOfWhatCanStopTheRecording()
        {
            // The charts' window starts on the first of the month two months back, mostly within a week that began before it.
            Made(FitnessActivityType.TYPEID_RUNNING, DateTime.Today.AddHours(7), 5000);
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddMonths(-2).AddHours(7), 3000);
            var granted = Host.GrantedPermissions.ToArray();
            Host.GrantedPermissions.Clear();
            try
            {
                var main = await StartOnHome();
                var home = ((MainPageFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainPageFragment))).ViewModel;

                await Until(() => home.Charts != null && home.CaloriesChartList != null);
                Assert.Equal(new double[] { 8, 2, 800 }, new[] { home.Charts[0].Data.Sum(d => d.Double1), home.Charts[1].Data.Sum(d => d.Double1), home.CaloriesChartList.Sum(d => d.Double1) });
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
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            await Synced();
            EmptyDatabase();
            var ride = DateTime.Today.AddYears(-1).AddMonths(-1).AddHours(7);
            Made(FitnessActivityType.TYPEID_CYCLING, ride, 20000);
            var diary = (await FromMenu<MainListFragment>(await StartOnHome(), "diary")).ViewModel;
            await Until(() => !diary.SynchronizingData && diary.Activities.Count == 1);

            diary.ReloadDataCommand.Execute();
            await Synced();
            diary.ReloadDataCommand.Execute();
            await Synced();

            await Until(() => !diary.SynchronizingData && diary.Activities.Count == 2);
            Assert.Equal(2, TestApp.Cloud.Store.FindUser(email).Activities.Count);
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
            Assert.Equal((ride.Year, ride.Month, FitnessActivityType.TYPEID_CYCLING), (diary.SelectedYear.Integer1, diary.SelectedMonth.Integer1, row.Integer1));

            var dialogs = Host.Dialogs.Count;
            diary.DeleteDataCommand.Execute(row);
            var ask = await Dialog(dialogs);
            Assert.Equal("Do you want to delete this activity?", ask.Message);
            ask.PressButton("OK");
            await Until(() => diary.Activities.Count == 0);
            await Synced();
            Assert.Equal(5000, (double)TestApp.Cloud.Store.FindUser(email).Activities.Values.Single()["TotalDistance"]);
        }
        /// <summary>The manual activity screen, opened from the menu.</summary>
        private static async Task<FitnessActivityEditActivityViewModel> AddByHand(MainActivity main)
        {
            var menu = ((HamburgerMenuFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(HamburgerMenuFragment))).ViewModel;
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "manual activity"));
            await Until(() => Top is FitnessActivityEditActivity);
            return ((FitnessActivityEditActivity)Top).ViewModel;
        }

        [Fact]
        public async Task AnActivityAddedByHandIsSavedAndSyncedUndoKeepsNothingDeleteAsksFirst()
        {
            var email = await SignedIn();
            var main = await StartOnHome();
            var edit = await AddByHand(main);

            edit.SelectedActivityType = edit.ActivityTypes.Single(t => t.ShortInt1 == FitnessActivityType.TYPEID_CYCLING);
            edit.SelectedEquipment = edit.Equipments.Last();
            edit.StartDate = DateTime.Today.AddDays(-1);
            edit.StartTime = new TimeSpan(7, 30, 0);
            edit.Duration = new TimeSpan(1, 5, 0);
            edit.Distance = "21,5";
            edit.TotalCalories = -650;
            edit.AverageHeartRate = 140;
            edit.Notes = "Lakeside ride";
            edit.SaveActivityCommand.Execute();
            await Until(() => Top is MainActivity);
            await Synced();

            var saved = DataContext.Instance.GetAllFitnessActivities().Single();
            Assert.Equal(((short)FitnessActivityType.TYPEID_CYCLING, (short?)edit.Equipments.Last().ShortInt1, DateTime.Today.AddDays(-1).AddHours(7.5), 3900, 21500.0, 650, (int?)140, "Lakeside ride"),
                (saved.FitnessActivityTypeId, saved.FitnessEquipmentTypeId, saved.StartDate.DateTime, saved.TotalSeconds, saved.TotalDistance, saved.TotalCalories, saved.AverageHeartRate, saved.Notes));
            Assert.Equal(21500, (double)TestApp.Cloud.Store.FindUser(email).Activities.Values.Single()["TotalDistance"]);

            edit = await AddByHand(main);
            edit.Distance = "3";
            edit.UndoDataCommand.Execute();
            await Until(() => Top is MainActivity);
            edit = await AddByHand(main);
            var dialogs = Host.Dialogs.Count;
            edit.DeleteActivityCommand.Execute();
            var ask = await Dialog(dialogs);
            Assert.Equal("Do you want to delete this activity?", ask.Message);
            // The answer reaches the command at once, as the button is pressed.
            ask.PressButton("Cancel");
            Assert.IsType<FitnessActivityEditActivity>(Top);
            edit.DeleteActivityCommand.Execute();
            (await Dialog(dialogs + 1)).PressButton("OK");
            await Until(() => Top is MainActivity);
            Assert.Single(DataContext.Instance.GetAllFitnessActivities());
        }

        /// <summary>The detail tab's view model at the position, as swiping to it shows it.</summary>
        private static T Tab<T>(BravoLia.Runner.Android.Activities.FitnessActivity detail, int position)
        {
            var pager = detail.FindViewById<AndroidX.ViewPager.Widget.ViewPager>(BravoLia.Runner.Android.Resource.Id.viewpager_fitnessActivityDetail);
            return (T)((MvvmCross.Platforms.Android.Views.Fragments.MvxFragment)pager.Adapter.InstantiateItem(pager, position)).ViewModel;
        }

        [Fact]
        public async Task TheDetailOfADiaryRowShowsItsDashboardMapSplitsAndTheInsightPlaceholder()
        {
            // 5.4 km in 27 minutes, a point every minute, climbing a meter a minute.
            var points = Enumerable.Range(0, 28).Select(m => new FitnessActivityPoint { ActivityTimestamp = m * 60, DistanceCovered = m * 200, Latitude = 45 + m * 200 / 111195.0, Longitude = 9, Altitude = 100 + m, PointType = m == 0 ? FitnessActivityPoint.POINTTYPE_START : FitnessActivityPoint.POINTTYPE_GPS }).ToList();
            DataContext.Instance.CreateFitnessActivity(new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING, StartDate = DateTime.Today.AddHours(7), TotalSeconds = 1620, TotalDistance = 5400, TotalCalories = 400, Notes = "Hills", FitnessActivityPoints = points, TotalFitnessActivityPoints = 28, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow });
            BravoLia.Runner.Commons.Models.LocalSettings.Instance.DebugMode = true;
            try
            {
                var diary = (await FromMenu<MainListFragment>(await StartOnHome(), "diary")).ViewModel;
                await Until(() => !diary.SynchronizingData && diary.Activities.Count == 1);

                diary.GoToDataDetailCommand.Execute(diary.Activities.Single());

                var detail = Assert.IsType<BravoLia.Runner.Android.Activities.FitnessActivity>(Top);
                var dashboard = Tab<FitnessActivityDashboardViewModel>(detail, 0);
                await Until(() => dashboard.MapList?.Count == 28);
                Assert.Equal(("Running", "0:27:00", "400", "Hills"), (dashboard.ActivityType, dashboard.Duration, dashboard.TotalCalories, dashboard.Notes));
                Assert.Equal(points.Last().Latitude, dashboard.MapList.Last().Double2);
                var splits = Tab<FitnessActivitySplitsViewModel>(detail, 1);
                Assert.Equal(5, splits.SplitsChartList.Count);
                Assert.Equal(("0:15:00", "0:25:00", "/"), (splits.KnownSplit_Km3, splits.KnownSplit_Km5, splits.KnownSplit_Km7));
                var insight = Tab<FitnessActivityInsightViewModel>(detail, 2);
                Assert.Equal(new[] { Tuple.Create(1, 10f) }, insight.AltitudeChartList);
                Assert.NotEmpty(insight.SpeedChartList);
                Assert.IsType<FitnessActivityDebugViewModel>(Tab<object>(detail, 3));
            }
            finally
            {
                BravoLia.Runner.Commons.Models.LocalSettings.Instance.DebugMode = false;
            }
        }

        private static System.Collections.Generic.IEnumerable<Xamarin.Forms.Element> Tree(Xamarin.Forms.Element element)
        {
            return new[] { element }.Concat(((Xamarin.Forms.IElementController)element).LogicalChildren.SelectMany(Tree));
        }

        [Fact]
        public async Task StatisticsSumAndChartTheChosenFiltersAndGroupingAndATrialForAFreeUser()
        {
            var year = DateTime.Today.Year - 1;
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(year, 3, 2, 7, 0, 0), 5000);
            Made(FitnessActivityType.TYPEID_RUNNING, new DateTime(year, 3, 20, 7, 0, 0), 10000);
            Made(FitnessActivityType.TYPEID_CYCLING, new DateTime(year, 7, 5, 7, 0, 0), 30000);
            var fragment = await FromMenu<MainReportingFragment>(await StartOnHome(), "statistics");
            var report = fragment.ViewModel;
            await Until(() => report.TotalActivities == "3");
            Assert.Equal(("45.0", "4500"), (report.TotalDistance, report.TotalCalories));

            report.SelectedYear = report.Years.Single(y => y.Integer1 == year);
            report.YearsSelectionChanged.Execute();
            report.YearsSelectionClicked.Execute();
            await Until(() => report.Months.Count == 2);
            report.SelectedMonth = report.Months.Single(m => m.Integer1 == 3);
            report.MonthsSelectionChanged.Execute();
            report.MonthsSelectionClicked.Execute();
            await Until(() => report.TotalActivities == "2");
            report.SelectedGroupBy = report.GroupBy.Select(g => (int)g.BindingContext).ToList().IndexOf(7);
            report.GroupBySelectionChanged.Execute();

            await Until(() => report.ActivitiesDistanceOverTime.Where(p => p.Double1 > 0).Select(p => p.Double1).SequenceEqual(new[] { 10.0, 5.0 }));
            Assert.Equal(15, report.TrailDurationChartList.Max(p => p.Double1));
            Assert.Equal(1500, report.CaloriesChartList.Sum(p => p.Double1));
            var page = fragment.Activity.SupportFragmentManager.Fragments.OfType<Xamarin.Forms.Platform.Android.PageFragment>().Select(f => f.Page).OfType<MainReportingView>().Single();
            Assert.All(Tree(page).OfType<HorizontalHistogramControl>(), chart => Assert.True(chart.TrialMode));
            Assert.NotEmpty(Tree(page).OfType<HorizontalHistogramControl>());
        }
        [Fact]
        public async Task ARunIsSharedOnItsCardOnEachLinkedProviderAndItsLiveLinkOnFacebookAndWhatsApp()
        {
            var email = await SignedIn(true);
            var store = TestApp.Cloud.Store;
            var providers = new[] { "Runkeeper", "Strava", "Smashrun", "Sensoria" };
            var accounts = providers.ToDictionary(p => p, p => p + "-" + Guid.NewGuid().ToString("N"));
            lock (store.Gate)
                foreach (var provider in providers)
                    store.Link(store.FindUser(email), store.NewProviderAccount(provider, accounts[provider], "Ada"));
            Assert.True((await UserManager.Instance.RefreshUserInfo()).IsPremium);
            BravoLia.Runner.Commons.Models.LocalSettings.Instance.NewActivity_Type = FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_RUNNING).InternalName;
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
                await Until(() => Xamarin.Facebook.Share.Widget.ShareDialog.Shown.Count > 0 && Host.StartedActivities.Count > started);
                var link = Assert.IsType<Xamarin.Facebook.Share.Model.ShareLinkContent>(Xamarin.Facebook.Share.Widget.ShareDialog.Shown.Last());
                Assert.StartsWith(await Proxy.GetLiveUrl(), link.ContentUrl.ToString());
                var whatsapp = Host.StartedActivities.Last();
                Assert.Equal("com.whatsapp", whatsapp.Package);
                Assert.EndsWith(" " + await Proxy.GetShortLiveUrl(), whatsapp.GetStringExtra(global::Android.Content.Intent.ExtraText));

                // A run started and stopped at once (tuning skipped, no countdown) opens the share hub.
                UserManager.Instance.User.Settings.SelectedCountDown = 0;
                start.ViewModel.BeginCommand.Execute();
                var running = Assert.IsType<RunningActivity>(Top);
                var ticked = false;
                running.ViewModel.GPSTuningSkipCommand.Execute();
                await Until(() => running.ViewModel.Activity_Running && DataContext.Instance.GetCurrentFitnessActivity() != null, 10);
                // Stopped after the run's first tick, as a user can at the soonest; the schedulers start after the running mark.
                BravoLia.Runner.Commons.Models.Running.RunningScheduler.Instance.OnUpdateUIFast += () => ticked = true;
                await Until(() => ticked);
                var context = BravoLia.Runner.Commons.Models.Running.RunningDataContext.Instance;
                running.ViewModel.StopCommand.Execute();
                // The run ends at the scheduler's next tick, which clears its running mark.
                await Until(() => Top is ShareActivityV2);
                await Until(() => !context.IsRunning);
                var hub = ((ShareActivityV2)Top).ViewModel;

                // The pictures go to the share chooser once the storage permission is granted; refused, nothing is shared.
                var card = Assert.IsType<ShareActivityCustom>(await Shown(hub.ShareCustomImageCommand));
                Assert.Equal(("Running", "0.00Km"), (card.ViewModel.ActivityType, card.ViewModel.Distance));
                var (requested, images, chosen) = (Host.RequestedPermissions.Count, Host.Images.Count, Host.StartedActivities.Count);
                card.FindViewById(BravoLia.Runner.Android.Resource.Id.SharePrinovoButtonShare).PerformClick();
                await Until(() => Host.RequestedPermissions.Count > requested);
                Assert.Equal((storage, images, chosen), (Host.RequestedPermissions.Last(), Host.Images.Count, Host.StartedActivities.Count));
                Host.GrantedPermissions.Add(storage);
                await SharedPicture(card, BravoLia.Runner.Android.Resource.Id.SharePrinovoButtonShare);
                await SharedPicture(await Shown(hub.ShareInspirationalImageCommand), BravoLia.Runner.Android.Resource.Id.ShareInspirationImageButtonShare);
                Host.CameraPhoto = new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 };
                var photo = Assert.IsType<ShareActivityMediaFile>(await Shown(hub.TakeSelfieCommand));
                Assert.Equal(Host.CameraPhoto, File.ReadAllBytes(photo.ViewModel.PhotoPath));
                File.Delete(photo.ViewModel.PhotoPath);
                await SharedPicture(photo, BravoLia.Runner.Android.Resource.Id.ShareInspirationImageButtonShare);
                // A photo picked from the library opens the same screen with a copy of it.
                Plugin.Media.CrossMedia.Current.Library.Add(Host.CameraPhoto);
                var picked = Assert.IsType<ShareActivityMediaFile>(await Shown(hub.PickPhotoCommand));
                Plugin.Media.CrossMedia.Current.Library.Remove(Host.CameraPhoto);
                Assert.Equal(Host.CameraPhoto, File.ReadAllBytes(picked.ViewModel.PhotoPath));
                File.Delete(picked.ViewModel.PhotoPath);
                picked.OnBackPressed();

                foreach (var (provider, option) in providers.Select((p, i) => (p, (i + 1).ToString())))
                {
                    await Until(() => Top is ShareActivityV2);
                    hub.ShareOthersImageCommand.Execute();
                    var others = Assert.IsType<ShareActivityOthers>(Top).ViewModel;
                    others.SelectOptionCommand.Execute(option);
                    others.SharingCommand.Execute();
                    await Until(() => Top is ShareActivityV2);
                    await Synced();
                    Assert.Single(store.ProviderActivities(provider), a => a.AccountKey == accounts[provider]);
                }
            }
            finally
            {
                Host.InstalledPackages.ExceptWith(new[] { "com.facebook.katana", "com.whatsapp" });
                Host.GrantedPermissions.Remove(storage);
                Host.CameraPhoto = null;
            }
        }
    }
}
