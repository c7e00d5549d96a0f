using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using Xunit;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The steps the job tests take as a user does: the app's start, the menu, waiting for the screen. Each test
    /// shows its screens through the app's presenter and begins and ends signed out.
    /// </summary>
    public abstract class JobSteps : IAsyncLifetime, IDisposable
    {
        protected JobSteps()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
            UserManager.Instance.Disconnect();
        }

        public Task InitializeAsync() => Task.CompletedTask;

        /// <summary>
        /// The test ends once the background sync it started is done, before signing out: a settings page's save sends
        /// the user and reads it back, and a reply that came after the sign-out stored the user again.
        /// </summary>
        public Task DisposeAsync() => Synced();

        public virtual void Dispose()
        {
            UserManager.Instance.Disconnect();
        }

        public static Activity Top => TestApp.Launched.Activity;

        /// <summary>The view with this id on the screen in front.</summary>
        public static T View<T>(int id) where T : global::Android.Views.View => Assert.IsAssignableFrom<T>(Top.FindViewById(id));

        /// <summary>A user's tap on the view, or on the row or card that holds it.</summary>
        public static void Tap(global::Android.Views.View view)
        {
            for (; view != null; view = view.Parent)
                if (view.PerformClick())
                    return;
            Assert.Fail("nothing to tap");
        }

        /// <summary>The visible text views under a view (itself included), in the layout's order.</summary>
        public static List<TextView> TextViews(global::Android.Views.View view)
        {
            var found = new List<TextView>();
            if (view == null || view.Visibility != ViewStates.Visible)
                return found;
            if (view is TextView text)
                found.Add(text);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    found.AddRange(TextViews(group.GetChildAt(i)));
            return found;
        }

        /// <summary>The visible texts under a view.</summary>
        public static List<string> Texts(global::Android.Views.View view) => TextViews(view).Select(t => t.Text).Where(t => t.Length > 0).ToList();

        /// <summary>The screen in front's views.</summary>
        public static View Content => Top.FindViewById(global::Android.Resource.Id.Content);

        /// <summary>A user's tap on the row or button that shows this text, once it shows.</summary>
        public static async Task TapText(string text)
        {
            TextView shown = null;
            await Until(() => (shown = TextViews(Content).FirstOrDefault(t => t.Text == text)) != null);
            Tap(shown);
        }

        /// <summary>The switch or check box that shows this text.</summary>
        public static CompoundButton Switch(string text) => Assert.IsAssignableFrom<CompoundButton>(Showing(Content, text));

        /// <summary>The texts of a spinner's choices, as its item template shows them.</summary>
        public static List<string> Choices(int spinner)
        {
            var view = View<Spinner>(spinner);
            var items = (ArrayAdapter<object>)view.Adapter;
            return Enumerable.Range(0, items?.Count ?? 0).Select(i => view is MvvmCross.Platforms.Android.Binding.Views.MvxSpinner { ItemTemplateId: not 0 } templated
                ? string.Join(" ", Texts(MvvmCross.Platforms.Android.Binding.MvxBindingInflater.Inflate(view.Context, templated.ItemTemplateId, null, items.GetItem(i))))
                : items.GetItem(i)?.ToString()).ToList();
        }

        public static string Chosen(int spinner) => Choices(spinner)[View<Spinner>(spinner).SelectedItemPosition];

        /// <summary>Picks the spinner's choice that shows this text, once it is there.</summary>
        public static async Task Pick(int spinner, string text, int seconds = 10)
        {
            await Until(() => Choices(spinner).Contains(text), seconds);
            View<Spinner>(spinner).SetSelection(Choices(spinner).IndexOf(text));
        }

        /// <summary>A file the app saved, read once it reads whole (a save in progress rewrites it).</summary>
        public static async Task<T> Saved<T>(string name) where T : class
        {
            T saved = null;
            await Until(() => (saved = PortableStorage<T>.LoadObject(name)) != null);
            return saved;
        }

        /// <summary>The first visible text view under a view that shows this text.</summary>
        public static TextView Showing(global::Android.Views.View view, string text) =>
            TextViews(view).FirstOrDefault(t => t.Text == text) ?? throw new Xunit.Sdk.XunitException($"no view shows {text}: {string.Join(" | ", Texts(view))}");

        /// <summary>Waits until the condition holds, once (a view found may be replaced right after, as a list rebuilds).</summary>
        public static async Task Until(Func<bool> done, int seconds = 10)
        {
            var held = done();
            for (var wait = 0; wait < seconds * 20 && !held; wait++)
            {
                await Task.Delay(50);
                held = done();
            }
            Assert.True(held, "in front: " + Top?.GetType().Name);
        }

        /// <summary>The app started as the host example starts it, settled on the home page.</summary>
        public static async Task<MainActivity> StartOnHome()
        {
            Program.Launch();
            await Program.Screen();
            return Assert.IsType<MainActivity>(Top);
        }

        public static HamburgerMenuViewModel Menu(MainActivity main) =>
            ((HamburgerMenuFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(HamburgerMenuFragment))).ViewModel;

        /// <summary>The settings page, opened from the menu.</summary>
        public static async Task<SettingsViewModel> OpenSettings(MainActivity main)
        {
            var menu = Menu(main);
            var shown = main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment));
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "settings"));
            await SettingsShown(main, shown);
            return ((MainSettingsFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment))).ViewModel;
        }

        /// <summary>
        /// Waits for the settings page that the menu shows in place of the one shown before, until it is resumed. The menu
        /// shows it from another thread, and the page sets its title only once it has pushed its save of the user: a save
        /// pushed after a test's wait for the sync would read the user back over a change made meanwhile.
        /// </summary>
        public static Task SettingsShown(MainActivity main, AndroidX.Fragment.App.Fragment shown) =>
            Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment)) is MainSettingsFragment page && page != shown
                && main.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(BravoLia.Runner.Android.Resource.Id.toolbar).Title == "Settings");

        /// <summary>
        /// Empties the device's database through the app's own deletes, which lock the connection that a screen's
        /// background load may be reading (the first commit's ResetDb closes it under such a reader).
        /// </summary>
        public static void EmptyDatabase()
        {
            var data = DataContext.Instance;
            foreach (var activity in data.GetAllFitnessActivities().Concat(data.GetAllDeletedFitnessActivities()).Append(data.GetCurrentFitnessActivity()).Where(a => a != null))
                data.DeleteFitnessActivity(activity);
        }

        /// <summary>Waits for the background sync the app started.</summary>
        public static async Task Synced()
        {
            while (!await BackgroundSyncManager.Instance.Execute())
                await Task.Delay(50);
        }

        /// <summary>A user registered on the server stand-in and signed in on the device, made premium there or not.</summary>
        public static async Task<string> SignedIn(bool premium = false)
        {
            var email = "runner-" + Guid.NewGuid().ToString("N") + "@example.org";
            Assert.True(await Proxy.RegisterUserViaApp(email, "Ada", "Runner", new DateTime(1990, 5, 1), "", "en-US", email, "password-1"));
            TestApp.Cloud.Store.SetPremium(email, premium);
            Assert.True(await Proxy.Authenticate(email, "password-1"));
            Assert.Equal(premium, (await UserManager.Instance.RefreshUserInfo()).IsPremium);
            return email;
        }
    }
}
