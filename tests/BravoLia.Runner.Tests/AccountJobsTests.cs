using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Views.InputMethods;
using Android.Widget;
using BravoLia.Runner.Android;
using BravoLia.Commons.Models;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Activities.Settings;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The account and settings jobs, each taken from the app's start (the host example's launch) as a user takes
    /// them: the menu and settings rows of the screen in front, the commands of its view model, the server stand-in.
    /// </summary>
    public class AccountJobsTests : JobSteps
    {
        /// <summary>Taps the settings row with the given code and gives the activity of the type it opens.</summary>
        private static async Task<T> Row<T>(SettingsViewModel settings, int code) where T : Activity => (T)await Row(settings, code, typeof(T));

        private static async Task<Activity> Row(SettingsViewModel settings, int code, Type screen)
        {
            // The page rebuilds its rows on another thread each time it shows.
            GenericItem row = null;
            await Until(() => (row = settings.SettingsItems.ToArray().FirstOrDefault(i => i.Integer1 == code)) != null);
            settings.ClickCommand.Execute(row);
            await Until(() => screen.IsInstanceOfType(Top));
            await Synced();
            return Top;
        }

        /// <summary>The settings screen in front once resumed (its toolbar has its title), when another thread showed it.</summary>
        private static async Task<T> Resumed<T>() where T : AndroidX.AppCompat.App.AppCompatActivity
        {
            await Until(() => Top is T shown && shown.SupportActionBar?.Title != null);
            return (T)Top;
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
            var main = await StartOnHome();
            Menu(main).GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;
            login.Username = email;
            login.Password = password;
            login.SignInCommand.Execute();
            // The command ends once the next screen is shown; the sync it started runs on.
            await Until(() => !login.IsLoading);
            await Synced();
            Assert.IsType<UserSettingsActivity>(Top).OnBackPressed();
            return main;
        }

        [Fact]
        public async Task SignUpChecksTheFormThenRegistersSignsInAndOpensTheProfile()
        {
            var taken = await Registered();
            var main = await StartOnHome();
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
            // Each check of the e-mail asks the server and ends by showing its message.
            var checks = 0;
            signUp.PropertyChanged += (sender, e) => { if (e.PropertyName == nameof(signUp.UsernameErrorMessage)) Interlocked.Increment(ref checks); };
            signUp.Username = taken;
            await Until(() => Volatile.Read(ref checks) == 1);
            Assert.Equal("This e-mail address is already registered.", signUp.UsernameErrorMessage);
            // The form is checked as the button is pressed: a taken e-mail sends nothing, and is checked again.
            signUp.RegisterCommand.Execute();
            Assert.False(signUp.RegistrationButtonIsEnabled);
            Assert.Equal(users, TestApp.Cloud.Store.Users.Count);
            await Until(() => Volatile.Read(ref checks) == 2);

            var email = NewEmail();
            signUp.Username = email;
            await Until(() => signUp.RegistrationButtonIsEnabled);
            signUp.RegisterCommand.Execute();

            await Until(() => !signUp.IsLoading);
            Assert.IsType<UserSettingsActivity>(Top);
            Assert.True(UserManager.Instance.IsAuthenticated);
            Assert.Equal("Grace", TestApp.Cloud.Store.FindUser(email).Profile["FirstName"].ToString());
            Assert.Equal(email, PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER).Email);
        }

        [Fact]
        public async Task SignInWithEmailAndPasswordOrFacebookStartsTheSyncAndUpdatesTheMenuCard()
        {
            var email = await Registered();
            // A run the user recorded on another device.
            var run = new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = BravoLia.Commons.Models.TypeLists.FitnessActivityType.TYPEID_RUNNING, StartDate = DateTimeOffset.Now, TotalSeconds = 1800, TotalDistance = 5000, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow };
            lock (TestApp.Cloud.Store.Gate)
                TestApp.Cloud.Store.FindUser(email).Activities[run.Id] = Newtonsoft.Json.Linq.JObject.FromObject(run);
            var main = await StartOnHome();
            var menu = Menu(main);
            menu.GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;

            login.Username = email;
            login.Password = "password-2";
            login.SignInCommand.Execute();
            await Until(() => !login.IsLoading && login.ErrorMessage == "Wrong e-mail or password.");
            Assert.False(UserManager.Instance.IsAuthenticated);

            login.Password = "password-1";
            login.SignInCommand.Execute();

            await Until(() => !login.IsLoading);
            Assert.IsType<UserSettingsActivity>(Top);
            Assert.Equal(email, UserManager.Instance.User.Email);
            await Until(() => menu.UserEmail == email && menu.UserDisplayName == "Ada");
            await Until(() => BravoLia.Runner.Commons.Models.Database.DataContext.Instance.GetAllFitnessActivities().Any(a => a.Id == run.Id));

            // Facebook's login button: an account linked to nobody gets the code's message, the user's own signs in.
            UserManager.Instance.Disconnect();
            var facebook = "facebook-" + Guid.NewGuid().ToString("N");
            TestApp.Cloud.Store.SignInAtProvider("Facebook", facebook);
            menu = Menu(await StartOnHome());
            menu.GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var screen = Assert.IsType<LoginActivity>(Top);
            var shown = Host.Dialogs.Count;
            screen.FindViewById(Resource.Id.facebookLoginButton).PerformClick();
            await PressOk(shown, "The connection could not be made. Please try again.");
            Assert.False(UserManager.Instance.IsAuthenticated);

            lock (TestApp.Cloud.Store.Gate)
                TestApp.Cloud.Store.Link(TestApp.Cloud.Store.FindUser(email), TestApp.Cloud.Store.ProviderAccountByKey("Facebook", facebook));
            screen.FindViewById(Resource.Id.facebookLoginButton).PerformClick();
            await Until(() => Top is UserSettingsActivity && menu.UserEmail == email && menu.UserDisplayName == "Ada");
            await Synced();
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
            sharing.ViewModel.SocialClickCommand.Execute(sharing.ViewModel.SocialProviders[1]);
            await Resumed<TwitterShareSettingsActivity>();
            UserManager.Instance.Disconnect();

            main = await StartOnHome();
            Menu(main).GoToUserSettingsCommand.Execute();
            Assert.IsType<AskCloudActivity>(Top).ViewModel.SignInCommand.Execute();
            var login = Assert.IsType<LoginActivity>(Top).ViewModel;
            login.SignInTwitterCommand.Execute();

            await Until(() => Top is UserSettingsActivity);
            Assert.Equal(email, UserManager.Instance.User.Email);
        }

        [Fact]
        public async Task TheSettingsMenuOpensEachScreenAndSendsASignedOutUserToSignInFirst()
        {
            var settings = await OpenSettings(await StartOnHome());
            Assert.DoesNotContain(settings.SettingsItems, i => i.Integer1 == 6);
            // "Not now" goes on to the screen the row asked for, if it names one.
            foreach (var (code, notNow, next) in new[] { (1, true, typeof(UserSettingsActivity)), (0, false, typeof(PremiumActivity)), (8, false, typeof(MainActivity)) })
            {
                var ask = (await Row<AskCloudActivity>(settings, code)).ViewModel;
                Assert.Equal(notNow, ask.ShowNotNow);
                ask.NotNowCommand.Execute();
                Assert.IsType(next, Top);
                if (!(Top is MainActivity))
                    Top.OnBackPressed();
            }

            settings = await OpenSettings(await SignIn(await Registered()));
            foreach (var (code, screen) in new[] { (1, typeof(UserSettingsActivity)), (2, typeof(ShareSettingsActivity)), (3, typeof(AudioSettingsActivity)), (5, typeof(WearablesSettingsActivity)), (6, typeof(ChangePasswordActivity)), (7, typeof(DeviceSettingsActivity)) })
            {
                (await Row(settings, code, screen)).OnBackPressed();
                Assert.IsType<MainActivity>(Top);
            }
        }

        [Fact]
        public async Task TheProfileKeepsTheWeightAndBirthdayLocallyAndOnTheServer()
        {
            var email = await Registered();
            var profile = await Row<UserSettingsActivity>(await OpenSettings(await SignIn(email)), 1);

            var weight = profile.FindViewById<EditText>(Resource.Id.txtWeight);
            weight.Text = "81.5";
            weight.OnEditorAction(ImeAction.Done);
            await Synced();
            var shown = Host.Dialogs.Count;
            profile.FindViewById<TextView>(Resource.Id.date_picker_text).PerformClick();
            var picker = Assert.IsType<DatePickerDialog>(Host.Dialogs[shown]);
            picker.DatePicker.UpdateDate(1985, 2, 3);
            picker.PressButton("OK");

            Assert.Equal("81.5", weight.Text);
            var saved = PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER);
            Assert.Equal((81.5, new DateTime(1985, 3, 3)), (saved.Weight, saved.Birthday));
            var onServer = TestApp.Cloud.Store.FindUser(email).Profile;
            await Until(() => (double?)onServer["Weight"] == 81.5 && (DateTime?)onServer["Birthday"] == new DateTime(1985, 3, 3));
        }

        [Fact]
        public async Task ChangePasswordChecksTheFieldsAndChangesItOnTheServer()
        {
            var email = await Registered();
            var screen = await Row<ChangePasswordActivity>(await OpenSettings(await SignIn(email)), 6);
            var form = screen.ViewModel;
            var (old, fresh, confirm) = (screen.FindViewById<EditText>(Resource.Id.changePwd_oldPassword), screen.FindViewById<EditText>(Resource.Id.changePwd_newPassword), screen.FindViewById<EditText>(Resource.Id.changePwd_confirmNewPassword));

            form.NewPassword = "short";
            fresh.RequestFocus();
            confirm.RequestFocus();
            Assert.Equal("The password must be at least 6 characters long and contain a number.", form.NewPasswordErrorMessage);
            form.NewPassword = "password-2";
            form.ConfirmNewPassword = "password-3";
            old.RequestFocus();
            Assert.Equal("The passwords do not match.", form.ConfirmNewPasswordErrorMessage);
            Assert.False(form.ChangePasswordButtonIsEnabled);

            form.OldPassword = "password-9";
            form.ConfirmNewPassword = "password-2";
            var shown = Host.Dialogs.Count;
            form.ChangePasswordCommand.Execute();
            await PressOk(shown, "The password could not be changed. Please try again.");
            Assert.Equal("", form.OldPassword);

            form.OldPassword = "password-1";
            (form.NewPassword, form.ConfirmNewPassword) = ("password-2", "password-2");
            shown = Host.Dialogs.Count;
            form.ChangePasswordCommand.Execute();
            await PressOk(shown, "Your password has been changed.");

            await Until(() => Top is UserSettingsActivity);
            Assert.Equal("password-2", TestApp.Cloud.Store.FindUser(email).Password);
        }

        [Fact]
        public async Task AudioCueAndDeviceSettingsAreSavedAndReadBackAndPremiumCuesStayOffWithoutPremium()
        {
            var email = await Registered();
            var settings = await OpenSettings(await SignIn(email));
            var audio = (await Row<AudioSettingsActivity>(settings, 3)).ViewModel;
            audio.UserSettingsAudioCueDistance = false;
            audio.SelectedAudioCueSpeakInterval = audio.AudioCueSpeakIntervals[2];
            audio.UserSettingsAudioCueHeartRate = true;
            audio.GoToPremiumPageCommand.Execute();
            var premium = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal("activity PremiumActivity (PremiumViewModel)", premium[0]);
            Assert.Contains("PremiumView (PremiumViewModel)", premium);
            Top.OnBackPressed();
            Top.OnBackPressed();
            // The settings page saves the user and the device's settings each time it shows again.
            await Until(() => PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER)?.Settings.Audio_Cue_Distance == false
                && (bool?)TestApp.Cloud.Store.FindUser(email).Profile["Settings"]?["Audio_Cue_Distance"] == false);
            Assert.False(PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER).Settings.Audio_Cue_HeartRate);
            var device = (await Row<DeviceSettingsActivity>(settings, 7)).ViewModel;
            device.PreventLockScreen = true;
            Top.OnBackPressed();
            await Until(() => PortableStorage<LocalSettings>.LoadObject("localsettings")?.PreventLockScreen == true);

            audio = (await Row<AudioSettingsActivity>(settings, 3)).ViewModel;
            Assert.Same(audio.AudioCueSpeakIntervals[2], audio.SelectedAudioCueSpeakInterval);
            Assert.False(audio.UserSettingsAudioCueHeartRate);
            Top.OnBackPressed();
            Assert.True((await Row<DeviceSettingsActivity>(settings, 7)).ViewModel.PreventLockScreen);
            Top.OnBackPressed();
            device.PreventLockScreen = false;
            LocalSettings.SaveLocalSettingsToLocalStorage();
        }

        [Fact]
        public async Task APremiumUsersHeartRateMonitorFromABleScanStepSensorAndZonesAreSavedAndReadBack()
        {
            var email = await Registered();
            TestApp.Cloud.Store.SetPremium(email, true);
            Host.Features.Add(global::Android.Content.PM.PackageManager.FeatureSensorStepCounter);
            Mvx.IoCProvider.Resolve<IStepSensorEnumerator>().Reset();
            var settings = await OpenSettings(await SignIn(email));
            var accessories = (await Row<WearablesSettingsActivity>(settings, 5)).ViewModel;

            var monitor = new Plugin.BluetoothLE.Device("HRM " + Guid.NewGuid(), new Plugin.BluetoothLE.GattCharacteristic(Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb"), Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb")));
            using var inRange = Plugin.BluetoothLE.CrossBleAdapter.Current.Feed(monitor);
            await Until(() => accessories.HRDevices.Any(d => d.String1 == monitor.Name));
            accessories.HeartRateEnabled = true;
            accessories.StepSensorEnabled = true;
            accessories.SelectedStepSensor = accessories.StepSensors.Single(s => s.String2 == "MOBILE");
            accessories.SelectedHRMax = accessories.HRMax_Values.Single(v => v.Integer1 == 180);
            Top.OnBackPressed();
            Host.Features.Remove(global::Android.Content.PM.PackageManager.FeatureSensorStepCounter);

            accessories = (await Row<WearablesSettingsActivity>(settings, 5)).ViewModel;
            Assert.Equal(monitor.Name, accessories.SelectedHeartRateMonitor.String1);
            Assert.True(accessories.HeartRateEnabled && accessories.StepSensorEnabled);
            Assert.Equal("Android's pedometer", accessories.SelectedStepSensor.String1);
            Assert.Equal(180, accessories.SelectedHRMax.Integer1);
            Assert.Equal(new[] { "<108bpm", "108-125bpm", "125-144bpm", ">144bpm" }, new[] { accessories.Zone1Text, accessories.Zone2Text, accessories.Zone3Text, accessories.Zone4Text });
            Top.OnBackPressed();
            (LocalSettings.Instance.HeartRateMonitor, LocalSettings.Instance.StepSensorMonitor) = (false, false);
            LocalSettings.SaveLocalSettingsToLocalStorage();
        }

        [Fact]
        public async Task LinkingStravaOrFacebookShowsItsProfileKeepsTheDefaultSharingAndDisconnectingUnlinksIt()
        {
            var email = await Registered();
            TestApp.Cloud.Store.SignInAtProvider("Strava", "strava-" + Guid.NewGuid().ToString("N"), "Grace Hopper");
            var settings = await OpenSettings(await SignIn(email));
            var sharing = await Row<ShareSettingsActivity>(settings, 2);
            Assert.All(sharing.ViewModel.SocialProviders, p => Assert.Equal("", p.String3));

            sharing.ViewModel.SocialClickCommand.Execute(sharing.ViewModel.SocialProviders[3]);
            var strava = (await Resumed<StravaShareSettingsActivity>()).ViewModel;
            await Until(() => strava.NameProfile.StartsWith("Grace Hopper"));
            Assert.StartsWith(TestApp.Cloud.BaseUrl + "/", strava.ImageProfile);
            strava.SharingDefault = true;
            Assert.True(UserManager.Instance.User.Settings.StravaSharingDefault);
            Assert.Equal("Your activities are shared automatically.", strava.SharingDefault_Text);
            Top.OnBackPressed();
            await Until(() => sharing.ViewModel.SocialProviders[3].String3 == "Connected");
            Top.OnBackPressed();

            sharing = await Row<ShareSettingsActivity>(settings, 2);
            sharing.ViewModel.SocialClickCommand.Execute(sharing.ViewModel.SocialProviders[3]);
            var shown = Host.Dialogs.Count;
            (await Resumed<StravaShareSettingsActivity>()).ViewModel.DisconnectFromStravaCommand.Execute();
            await PressOk(shown, "Do you want to disconnect your Strava account?");

            await Until(() => Top == sharing);
            Assert.Null(TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Strava"));
            Assert.False(UserManager.Instance.StravaIsConnected);

            // Facebook: its screen's login button signs in at Facebook's login dialog and links that account.
            var key = "facebook-" + Guid.NewGuid().ToString("N");
            TestApp.Cloud.Store.SignInAtProvider("Facebook", key, "Ada Lovelace");
            sharing.ViewModel.SocialClickCommand.Execute(sharing.ViewModel.SocialProviders[0]);
            var facebook = await Resumed<FacebookShareSettingsActivity>();
            facebook.FindViewById(Resource.Id.facebookLoginButton).PerformClick();
            await Until(() => facebook.ViewModel.NameProfile == "Ada Lovelace" && facebook.ViewModel.FacebookIsConnected);
            Assert.Equal(key, TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Facebook").Key);
            shown = Host.Dialogs.Count;
            facebook.ViewModel.DisconnectFromFacebookCommand.Execute();
            await PressOk(shown, "Do you want to disconnect your Facebook account?");

            await Until(() => Top == sharing);
            Assert.Null(TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Facebook"));
            Assert.False(UserManager.Instance.FacebookIsConnected);
        }

        [Fact]
        public async Task TheAboutPageShowsTheVersionAndOpensTheWebPagesAndTheGpsGuideShowsThePhonesTips()
        {
            var main = await StartOnHome();
            var menu = Menu(main);
            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "about"));
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainAboutFragment)) != null);
            var screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Contains("MainAboutView (MainAboutViewModel)", screen);
            Assert.Contains(Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentApplicationVersion, screen);
            var about = ((MainAboutFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainAboutFragment))).ViewModel;
            var asked = Host.StartedActivities.Count;
            about.PrinovoWebCommand.Execute();
            about.PrivacyPolicyCommand.Execute();
            Assert.Equal(new[] { "https://www.runapp.example/", "https://www.runapp.example/privacy/" }, Host.StartedActivities.Skip(asked).Where(i => i.Action == global::Android.Content.Intent.ActionView).Select(i => i.Data.ToString()));

            menu.MenuClickCommand.Execute(menu.MenuItems.Single(i => i.String1 == "gps user guide"));
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainGpsUserGuideFragment)) != null);
            var guide = ((MainGpsUserGuideFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainGpsUserGuideFragment))).ViewModel;
            Assert.Equal("Your phone: Google, Android 9", guide.DeviceDescription);
            Assert.True(guide.IsNexusPixelGoogle && guide.IsAndroid9);
            Assert.False(guide.IsSamsung || guide.IsAndroid7);
        }

        [Fact]
        public async Task TheIntroductionShowsOverTheHomePageOnceAMajorVersion()
        {
            var version = Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentMajorVersion;
            LocalSettings.Instance.OnboardingShown = "";

            Program.Launch();
            var screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal("activity OnBoardingActivity (OnBoardingViewModel)", screen[0]);
            Assert.Contains("Track your runs", screen);
            Assert.IsType<OnBoardingActivity>(Top).ViewModel.NextCommand.Execute();
            Assert.IsType<MainActivity>(Top);
            Assert.Equal(version, PortableStorage<LocalSettings>.LoadObject("localsettings").OnboardingShown);

            await StartOnHome();
        }

        /// <summary>Presses OK on the dialog the app showed after the first shown ones, once it is there.</summary>
        private static async Task PressOk(int shown, string message)
        {
            await Until(() => Host.Dialogs.Count > shown);
            var dialog = Assert.IsType<AlertDialog>(Host.Dialogs[shown]);
            Assert.Equal(message, dialog.Message);
            dialog.PressButton("OK");
        }
    }
}
