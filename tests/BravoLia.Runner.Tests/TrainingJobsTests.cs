using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Activities.IntervalTraining;
using BravoLia.Runner.Android.Activities.TrainingPlans;
using BravoLia.Runner.Android.Controls;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross.Platforms.Android.Binding.Views;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The interval training, training plan and premium jobs, each taken from the app's start (the host example's
    /// launch) as a user takes them: the menu and settings rows, the screens they open, their views and
    /// commands, the server stand-in and the billing stand-in.
    /// </summary>
    public class TrainingJobsTests : JobSteps
    {
        /// <summary>Taps the settings row with the given code (the page rebuilds its rows on another thread).</summary>
        private static async Task Row(SettingsViewModel settings, int code)
        {
            GenericItem row = null;
            await Until(() => (row = settings.SettingsItems.ToArray().FirstOrDefault(i => i.Integer1 == code)) != null);
            settings.ClickCommand.Execute(row);
        }

        /// <summary>The dialog shown after the given count, answered with the button.</summary>
        private static async Task<AlertDialog> Answer(int shown, string button)
        {
            await Until(() => Host.Dialogs.Count > shown);
            var dialog = Assert.IsType<AlertDialog>(Host.Dialogs[shown]);
            dialog.PressButton(button);
            return dialog;
        }

        /// <summary>The titles of the list's rows, top down.</summary>
        private static string[] Titles(IntervalTrainingListActivity list)
        {
            var rows = list.FindViewById<RecyclerView>(Resource.Id.interval_training_listview);
            return Enumerable.Range(0, rows.ChildCount).Select(i => rows.GetChildAt(i).FindViewById<TextView>(Resource.Id.trainingListItemTitle).Text).ToArray();
        }

        /// <summary>The rows of the list view with this id on the screen in front, once the screen has shown it.</summary>
        private static async Task<global::Android.Views.View[]> Rows(int list, int count)
        {
            await Until(() => Top.FindViewById(list) is global::Android.Views.ViewGroup rows && rows.ChildCount == count);
            var shown = View<global::Android.Views.ViewGroup>(list);
            return Enumerable.Range(0, count).Select(shown.GetChildAt).ToArray();
        }

        [Fact]
        public async Task IntervalTrainingsAreBuiltEditedAndDeletedForAPremiumUserAndKept()
        {
            UserManager.Instance.MyInternvalTrainingsReset();
            var email = await SignedIn(false);
            var settings = await OpenSettings(await StartOnHome());
            // Premium only: a free user's row opens the premium page.
            await Row(settings, 8);
            Assert.IsType<PremiumActivity>(Top).OnBackPressed();
            // The settings page saves the user as it shows again; that sync reads the user back before premium is set.
            await Synced();
            TestApp.Cloud.Store.SetPremium(email, true);
            await UserManager.Instance.RefreshUserInfo();
            await Row(settings, 8);
            var list = Assert.IsType<IntervalTrainingListActivity>(Top);
            var samples = IntervalTrainingsDefaultsList.Samples.Select(w => w.Name).ToArray();
            Assert.Equal(samples, Titles(list));

            Tap(View<Button>(Resource.Id.interval_training_add));
            var edit = Assert.IsType<IntervalTrainingEditActivity>(Top);
            var shown = Host.Dialogs.Count;
            Tap(View<Button>(Resource.Id.button_save_interval_training));
            Assert.Equal("Please enter a name and at least one segment.", Host.Dialogs.Skip(shown).OfType<AlertDialog>().Single().Message);
            View<EditText>(Resource.Id.edittext_name).Text = "Pyramid";
            Tap(View<Switch>(Resource.Id.switch_warmup));

            // Two times 2 min fast then 1 min slow, picked on the type and duration spinners.
            Tap(View<Button>(Resource.Id.button_add_segment));
            Tap(View<Button>(Resource.Id.button_build_sequence));
            Assert.Equal(new[] { "Time", "Time", "4 times" }, new[] { Resource.Id.spinner_mode1, Resource.Id.spinner_mode2, Resource.Id.spinner_repeat }.Select(id => Texts(View<MvxSpinner>(id)).Single()));
            View<MvxSpinner>(Resource.Id.spinner_type1).SetSelection(WorkoutSegment.TYPE_FAST);
            View<TimespanView>(Resource.Id.timespanview_duration1).FindViewById<Spinner>(Resource.Id.spinnerMinutes).SetSelection(2);
            View<MvxSpinner>(Resource.Id.spinner_type2).SetSelection(WorkoutSegment.TYPE_SLOW);
            await Pick(Resource.Id.spinner_repeat, "2 times");
            Tap(View<Button>(Resource.Id.button_save_segment));
            await Until(() => Top == edit);
            var segments = await Rows(Resource.Id.interval_training_recyclerview_intervals, 4);

            // The second row, shown at 1 min, becomes 45 s; the third is swiped off after asking, and stays gone once the last row, the
            // one tapped, has been opened.
            Tap(TextViews(segments[1])[0]);
            var duration = View<TimespanView>(Resource.Id.timespanview_duration1);
            Assert.Equal(60, duration.TotalSeconds);
            duration.FindViewById<Spinner>(Resource.Id.spinnerMinutes).SetSelection(0);
            duration.FindViewById<Spinner>(Resource.Id.spinnerSeconds).SetSelection(45);
            Tap(View<Button>(Resource.Id.button_save_segment));
            await Until(() => Top == edit);
            shown = Host.Dialogs.Count;
            View<RecyclerView>(Resource.Id.interval_training_recyclerview_intervals).Swipe(2);
            await Answer(shown, "OK");
            segments = await Rows(Resource.Id.interval_training_recyclerview_intervals, 3);
            Tap(TextViews(segments[2])[0]);
            Assert.IsType<IntervalTrainingEditSegmentActivity>(Top);
            Assert.Equal((WorkoutSegment.TYPE_SLOW, 60.0), (View<MvxSpinner>(Resource.Id.spinner_type1).SelectedItemPosition, View<TimespanView>(Resource.Id.timespanview_duration1).TotalSeconds));
            // Distance, picked by its name, shows the distance field for the duration; Back leaves the segment as it was.
            await Pick(Resource.Id.spinner_mode1, "Distance");
            Assert.Equal((global::Android.Views.ViewStates.Gone, global::Android.Views.ViewStates.Visible), (View<TimespanView>(Resource.Id.timespanview_duration1).Visibility, View<EditText>(Resource.Id.entry_distance1).Visibility));
            Top.OnBackPressed();
            await Until(() => Top == edit);
            Assert.Equal(new[] { "Fast", "02:00", "Slow", "00:45", "Slow", "01:00" }, (await Rows(Resource.Id.interval_training_recyclerview_intervals, 3)).SelectMany(Texts));
            Tap(View<Button>(Resource.Id.button_save_interval_training));
            await Until(() => Top == list);
            Assert.Equal(new[] { "Pyramid" }.Concat(samples), Titles(list));
            // A tapped row opens its training in the editor.
            list.FindViewById<RecyclerView>(Resource.Id.interval_training_listview).GetChildAt(0).PerformClick();
            Assert.IsType<IntervalTrainingEditActivity>(Top);
            Assert.Equal("Pyramid", View<EditText>(Resource.Id.edittext_name).Text);
            Top.OnBackPressed();
            await Until(() => Top == list);

            // A swiped row goes after asking; back saves the list.
            shown = Host.Dialogs.Count;
            list.FindViewById<RecyclerView>(Resource.Id.interval_training_listview).Swipe(1);
            Assert.Equal("Delete", (await Answer(shown, "OK")).Title);
            await Until(() => Titles(list).Length == samples.Length);
            list.OnBackPressed();

            // Kept across a restart: what the storage holds.
            var kept = await Saved<System.Collections.Generic.List<Workout>>(UserManager.SETTINGS_PRINOVO_MYINTERVALTRAINING);
            Assert.Equal(new[] { "Pyramid" }.Concat(samples.Skip(1)), kept.Select(w => w.Name));
            var rows = new[] { (WorkoutSegment.TYPE_WARMUP, 180), (WorkoutSegment.TYPE_FAST, 120), (WorkoutSegment.TYPE_SLOW, 45), (WorkoutSegment.TYPE_SLOW, 60) };
            Assert.Equal(rows, kept[0].Segments.Select(s => (s.Type, s.TotalSeconds)));
            UserManager.Instance.MyInternvalTrainingsReset();
        }

        [Fact]
        public async Task ATrainingPlanFromTheServerIsStartedFollowedDayByDayAndAbandoned()
        {
            UserManager.Instance.CurrentTrainingPlan = null;
            var language = Java.Util.Locale.Default;
            Java.Util.Locale.Default = new Java.Util.Locale("de");
            try
            {
                await SignedIn(false);
                var main = await StartOnHome();
                Tap(Showing(main.FindViewById(Resource.Id.menu_list), "training plan"));
                await Until(() => Top is TrainingPlanListActivity);
                var list = Top;
                var plans = await Rows(Resource.Id.trainingPlanList, 3);
                Assert.Equal("de", TestApp.Cloud.Store.PlanLanguages.Last());
                Assert.Equal(new[] { "Start running", "Walk and run to lose weight", "Run 10 km" }, plans.Select(p => Texts(p)[0]));

                // A premium plan sends a free user to the premium page.
                Tap(plans[2]);
                Assert.IsType<PremiumActivity>(Top).OnBackPressed();
                Assert.Same(list, Top);

                // Started to end on a date picked on the start screen: the last workout falls on it.
                Tap(plans[0]);
                Assert.IsType<TrainingPlanStartActivity>(Top);
                Assert.True(list.IsFinishing);
                View<MvxSpinner>(Resource.Id.startOptions).SetSelection(1);
                var shown = Host.Dialogs.Count;
                Tap(View<TextView>(Resource.Id.datePickerText));
                var picker = Assert.IsType<DatePickerDialog>(Host.Dialogs[shown]);
                var end = DateTime.Today.AddDays(20);
                picker.DatePicker.UpdateDate(end.Year, end.Month - 1, end.Day);
                picker.PressButton("OK");
                Assert.Equal(end.ToString("d"), View<TextView>(Resource.Id.datePickerText).Text);
                Tap(View<Button>(Resource.Id.startTrainingPlan));
                await Until(() => Top is TrainingPlanCalendarActivity);
                var calendar = (TrainingPlanCalendarActivity)Top;
                Assert.Equal("de", TestApp.Cloud.Store.PlanLanguages.Last());
                var workouts = await Rows(Resource.Id.trainingPlanWorkouts, 4);
                Assert.Equal(new[] { end.AddDays(-9), end.AddDays(-7), end.AddDays(-2), end }.Select(d => d.ToString("dd")), workouts.Select(w => Texts(w)[0]));
                Assert.All(calendar.ViewModel.Workouts, w => Assert.True(w.WorkoutPlanned));

                // A day's workout shows its intervals and is marked done; back keeps it.
                Tap(workouts[0]);
                var day = Assert.IsType<TrainingPlanDayActivity>(Top);
                await Rows(Resource.Id.trainingDayIntervals, 14);
                Tap(View<Switch>(Resource.Id.trainingDayDone));
                day.OnBackPressed();
                Assert.Same(calendar, Top);
                Assert.True(TextViews((await Rows(Resource.Id.trainingPlanWorkouts, 4))[0]).OfType<CheckBox>().Single().Checked);
                Assert.Equal(Workout.STATUS_DONE, (await Saved<TrainingPlan>(UserManager.SETTINGS_PRINOVO_CURRENTTRAININGPLAN)).Workouts.First().UserStatus);

                // The next day's workout starts a run with it selected.
                Tap((await Rows(Resource.Id.trainingPlanWorkouts, 4))[1]);
                Tap(View<Button>(Resource.Id.trainingDayStart));
                Assert.IsType<StartActivity>(Top).OnBackPressed();
                Assert.Equal((WorkoutTypeList.WORKOUTTYPE_PLAN, calendar.ViewModel.Workouts[1].WorkoutId), (LocalSettings.Instance.NewActivity_WorkoutType, LocalSettings.Instance.NewActivity_SelectedPlan));
                Top.OnBackPressed();

                // Abandoned after asking: no plan, a free run next.
                shown = Host.Dialogs.Count;
                Tap(View<Button>(Resource.Id.stopTrainingPlan));
                await Answer(shown, "OK");
                await Until(() => Top is MainActivity);
                Assert.Null(UserManager.Instance.CurrentTrainingPlan);
                Assert.Equal(WorkoutTypeList.WORKOUTTYPE_FREE, LocalSettings.Instance.NewActivity_WorkoutType);

                // Started from today, the start date offered.
                Tap(Showing(main.FindViewById(Resource.Id.menu_list), "training plan"));
                await Until(() => Top is TrainingPlanListActivity);
                Tap((await Rows(Resource.Id.trainingPlanList, 3))[1]);
                Tap(View<Button>(Resource.Id.startTrainingPlan));
                await Until(() => Top is TrainingPlanCalendarActivity);
                Assert.Equal(new[] { 0, 3, 7 }.Select(d => DateTime.Today.AddDays(d).ToString("dd")), (await Rows(Resource.Id.trainingPlanWorkouts, 3)).Select(w => Texts(w)[0]));
                Top.OnBackPressed();
            }
            finally
            {
                Java.Util.Locale.Default = language;
                UserManager.Instance.CurrentTrainingPlan = null;
            }
        }

        [Fact]
        public async Task PremiumIsOfferedAndNeitherAnUnpaidStoreNorARefusedReceiptGrantsIt()
        {
            var email = await SignedIn(false);
            var menu = Menu(await StartOnHome());
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "premium"));
            await Until(() => Top is PremiumActivity premium && !premium.ViewModel.IsLoading);
            var page = (PremiumActivity)Top;
            // The offer: the rotator's first page, the subscribe button with the store's price, not now.
            var screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal(new[] { "PremiumView (PremiumViewModel)", "Live tracking: let your friends follow your run", "Subscribe", "€9.99 a year, renewed every year until you cancel it.", "Not now" }, screen.Skip(2));

            // The store answers unpaid: nothing is sent, the user stays free.
            var receipts = TestApp.Cloud.Store.Receipts.Count;
            page.ViewModel.BuyCommand.Execute();
            await Until(() => !page.ViewModel.IsLoading);
            Assert.Equal(receipts, TestApp.Cloud.Store.Receipts.Count);
            Assert.False(page.ViewModel.IsPremium);

            // A purchase the test sets in the store: its receipt goes to the server, which refuses it.
            var purchase = new Plugin.InAppBilling.InAppBillingPurchase { ProductId = "premium_annual", PurchaseToken = "token-" + Guid.NewGuid(), Payload = "test" };
            Plugin.InAppBilling.CrossInAppBilling.Current.AddPurchase(Plugin.InAppBilling.ItemType.Subscription, purchase);
            try
            {
                var shown = Host.Dialogs.Count;
                page.ViewModel.BuyCommand.Execute();
                Assert.Equal("The purchase could not be confirmed. Please try again later or contact support.", (await Answer(shown, "OK")).Message);
                await Until(() => !page.ViewModel.IsLoading);
                Assert.Contains(purchase.PurchaseToken, TestApp.Cloud.Store.Receipts.Last());
                Assert.False(page.ViewModel.IsPremium);
                Assert.False((await UserManager.Instance.RefreshUserInfo()).IsPremium);
                Assert.False(TestApp.Cloud.Store.FindUser(email).IsPremium);
            }
            finally
            {
                await Plugin.InAppBilling.CrossInAppBilling.Current.ConsumePurchaseAsync(purchase.ProductId, Plugin.InAppBilling.ItemType.Subscription, purchase.Payload);
            }
            page.ViewModel.NotNowCommand.Execute();
            await Until(() => Top is MainActivity);
        }
    }
}
