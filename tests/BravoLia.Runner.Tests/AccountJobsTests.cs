using System;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using BravoLia.Commons.Models;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Activities.Settings;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The account and settings jobs, each taken from the app's start (the host example's launch) as a user takes
    /// them: the menu and settings rows of the screen in front, the commands of its view model, the server stand-in.
    /// </summary>
    public class AccountJobsTests : IDisposable
    {
        public AccountJobsTests()
        {
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
            UserManager.Instance.Disconnect();
        }

        public void Dispose()
        {
            UserManager.Instance.Disconnect();
        }

        private static Activity Top => TestApp.Launched.Activity;

        /// <summary>The app started as the host example starts it, settled on the home page.</summary>
        private static async Task<MainActivity> Start()
        {
            Program.Launch();
            await Program.Screen();
            return Assert.IsType<MainActivity>(Top);
        }

        private static HamburgerMenuViewModel Menu(MainActivity main)
        {
            return ((HamburgerMenuFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(HamburgerMenuFragment))).ViewModel;
        }

        /// <summary>The settings page, opened from the menu.</summary>
        private static async Task<SettingsViewModel> OpenSettings(MainActivity main)
        {
            var menu = Menu(main);
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "settings"));
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment)) != null);
            return ((MainSettingsFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment))).ViewModel;
        }

        /// <summary>Taps the settings row with the given code and gives the activity it opens.</summary>
        private static async Task<T> Row<T>(SettingsViewModel settings, int code) where T : Activity
        {
            settings.ClickCommand.Execute(settings.SettingsItems.Single(i => i.Integer1 == code));
            await Until(() => Top is T);
            return (T)Top;
        }

        private static async Task Until(Func<bool> done)
        {
            for (var wait = 0; wait < 100 && !done(); wait++)
                await Task.Delay(50);
            Assert.True(done());
        }

        private static string NewEmail() => "runner-" + Guid.NewGuid().ToString("N") + "@example.org";

        /// <summary>A user registered on the server stand-in (not signed in on the device).</summary>
        private static async Task<string> Registered(string password = "password-1")
        {
            var email = NewEmail();
            Assert.True(await Proxy.RegisterUserViaApp(email, "Ada", "", new DateTime(1990, 5, 1), "", "en-US", email, password));
            return email;
        }

        /// <summary>Signs in on the sign-in screen that the menu's profile card opens.</summary>
        private static async Task<MainActivity> SignIn(string email, string password = "password-1")
        {
            var main = await Start();
            Menu(main).GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;
            login.Username = email;
            login.Password = password;
            login.SignInCommand.Execute();
            await Until(() => UserManager.Instance.User.Email == email && Top is UserSettingsActivity);
            Top.OnBackPressed();
            return main;
        }

        [Fact]
        public async Task SignUpChecksTheFormThenRegistersSignsInAndOpensTheProfile()
        {
            var taken = await Registered();
            var main = await Start();
            Menu(main).GoToUserSettingsCommand.Execute();
            var ask = Assert.IsType<AskCloudActivity>(Top).ViewModel;
            Assert.True(ask.ShowNotNow);
            ask.SignUpCommand.Execute();
            var signUp = Assert.IsType<SignUpActivity>(Top).ViewModel;
            var users = TestApp.Cloud.Store.Users.Count;

            signUp.Password = "secret";
            signUp.Username = "runner.example.org";
            signUp.RegisterCommand.Execute();
            Assert.Equal(("*", "Please enter a valid e-mail address.", "The password must be at least 6 characters long and contain a number."), (signUp.NameErrorMessage, signUp.UsernameErrorMessage, signUp.PasswordErrorMessage));
            signUp.FirstName = "Grace";
            signUp.Password = "secret-1";
            signUp.Username = taken;
            await Until(() => signUp.UsernameErrorMessage == "This e-mail address is already registered.");
            signUp.RegisterCommand.Execute();
            await Task.Delay(500);
            Assert.False(signUp.RegistrationButtonIsEnabled);
            Assert.Equal(users, TestApp.Cloud.Store.Users.Count);

            var email = NewEmail();
            signUp.Username = email;
            await Until(() => signUp.RegistrationButtonIsEnabled);
            signUp.RegisterCommand.Execute();

            await Until(() => Top is UserSettingsActivity);
            Assert.True(UserManager.Instance.IsAuthenticated);
            Assert.Equal("Grace", TestApp.Cloud.Store.FindUser(email).Profile["FirstName"].ToString());
            Assert.Equal(email, PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER).Email);
        }

        [Fact]
        public async Task SignInWithEmailAndPasswordStartsTheSyncAndUpdatesTheMenuCard()
        {
            var email = await Registered();
            var main = await Start();
            var menu = Menu(main);
            menu.GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;

            login.Username = email;
            login.Password = "password-2";
            login.SignInCommand.Execute();
            await Until(() => login.ErrorMessage == "Wrong e-mail or password.");
            Assert.False(UserManager.Instance.IsAuthenticated);

            login.Password = "password-1";
            login.SignInCommand.Execute();

            await Until(() => Top is UserSettingsActivity);
            Assert.Equal(email, UserManager.Instance.User.Email);
            await Until(() => menu.UserEmail == email && menu.UserDisplayName == "Ada");
        }

        [Fact]
        public async Task SignInWithTwitterThroughTheProvidersSignInPage()
        {
            var email = await Registered();
            var main = await SignIn(email);
            var key = "twitter-" + Guid.NewGuid().ToString("N");
            TestApp.Cloud.Store.SignInAtProvider("Twitter", key);
            // Linked from the sharing settings, so the Twitter account belongs to this user.
            var sharing = await Row<ShareSettingsActivity>(await OpenSettings(main), 2);
            var asked = Host.StartedActivities.Count;
            sharing.ViewModel.SocialClickCommand.Execute(sharing.ViewModel.SocialProviders[1]);
            await StartTheActivityAskedFor(asked);
            await Until(() => Top is TwitterShareSettingsActivity);
            UserManager.Instance.Disconnect();

            main = await Start();
            Menu(main).GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;
            asked = Host.StartedActivities.Count;
            login.SignInTwitterCommand.Execute();
            await StartTheActivityAskedFor(asked);

            await Until(() => Top is UserSettingsActivity);
            Assert.Equal(email, UserManager.Instance.User.Email);
        }

        /// <summary>
        /// Android's part when the app asks for an activity (the sign-in browser of 004's WebAuthenticationBroker): the
        /// activity the newest intent names is created with it and taken through OnCreate.
        /// </summary>
        private static async Task StartTheActivityAskedFor(int asked)
        {
            await Until(() => Host.StartedActivities.Count > asked);
            var intent = Host.StartedActivities.Last();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            activity.PerformCreate(null);
        }
    }
}
