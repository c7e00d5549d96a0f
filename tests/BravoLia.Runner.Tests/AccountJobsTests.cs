using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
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
using FFImageLoading.Cross;
using MvvmCross;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The account and settings jobs, each taken from the app's start (the host example's launch) as a user takes
    /// them through the views of the screen in front (rows, buttons, fields, switches, spinners), with the server stand-in.
    /// </summary>
    public class AccountJobsTests : JobSteps
    {
        /// <summary>
        /// Taps the row or button showing this text and gives the settings screen it opens, once resumed and once the
        /// user's save that the settings page sent as it showed is done (its reload of the user would undo a change).
        /// </summary>
        private static async Task<T> Open<T>(string text) where T : AndroidX.AppCompat.App.AppCompatActivity
        {
            await TapText(text);
            // A tap that opens some other screen keeps Resumed waiting rather than failing at once
            // on the type.
            var screen = await Resumed<T>();
            await Synced();
            return screen;
        }

        /// <summary>The settings screen in front once resumed (its toolbar has its title), when another thread showed it.</summary>
        private static async Task<T> Resumed<T>() where T : AndroidX.AppCompat.App.AppCompatActivity
        {
            // Top can already be a T before its toolbar is set up. The null-conditional stops a
            // missing action bar from throwing while the wait goes on.
            await Until(() => Top is T shown && shown.SupportActionBar?.Title != null);
            return (T)Top;
        }

        /// <summary>The settings page, opened from the menu's row.</summary>
        private static async Task Settings(MainActivity main)
        {
            // Read before the tap, so SettingsShown is given the fragment as it was before the
            // page was asked for; it is null if the settings page never showed.
            var shown = main.SupportFragmentManager.FindFragmentByTag(nameof(MainSettingsFragment));
            await TapText("settings");
            await SettingsShown(main, shown);
        }

        /// <summary>A user's typing: the field takes the focus (the field left loses it), then the text.</summary>
        private static void Type(int field, string text)
        {
            // The forms check a field when it loses the focus. For example, after Type(fresh, …) a
            // call to Type(confirm, …) is what runs the check on fresh.
            View<EditText>(field).RequestFocus();
            View<EditText>(field).Text = text;
        }

        /// <summary>Picks a date in the date picker that a tap on the birthday opens.</summary>
        private static void PickBirthday(int year, int month, int day)
        {
            // The count taken before the tap is the index the date picker gets in Host.Dialogs, so
            // a dialog shown earlier is never picked by mistake.
            var shown = Host.Dialogs.Count;
            Tap(View<TextView>(Resource.Id.date_picker_text));
            var picker = Assert.IsType<DatePickerDialog>(Host.Dialogs[shown]);
            // DatePicker months are zero-based, so the one-based month is lowered:
            // PickBirthday(1985, 3, 3) passes 2 for March.
            picker.DatePicker.UpdateDate(year, month - 1, day);
            picker.PressButton("OK");
        }

        /// <summary>
        /// A new GUID in each address keeps this test's account apart from any already in the
        /// server store.
        /// </summary>
        private static string NewEmail() => "runner-" + Guid.NewGuid().ToString("N") + "@example.org";

        /// <summary>A user registered on the server stand-in (not signed in on the device).</summary>
        private static async Task<string> Registered()
        {
            var email = NewEmail();
            // Registers through the proxy straight on the server, so nothing signs in on the
            // device. "password-1" is the password SignIn types, and "Ada" is the first name the
            // menu card shows later.
            Assert.True(await Proxy.RegisterUserViaApp(email, "Ada", "", new DateTime(1990, 5, 1), "", "en-US", email, "password-1"));
            return email;
        }

        /// <summary>The sign-in screen, from the sign-in prompt that the menu's profile card opens.</summary>
        private static async Task<MainActivity> Login()
        {
            var main = await StartOnHome();
            // Signed out, the profile card opens the sign-in prompt (AskCloudActivity); its Sign
            // in button leads to LoginActivity.
            Tap(View<View>(Resource.Id.menu_profile_card));
            await TapText("Sign in");
            Assert.IsType<LoginActivity>(Top);
            return main;
        }

        /// <summary>Signs in on the sign-in screen, then leaves the profile it opens.</summary>
        private static async Task<MainActivity> SignIn(string email)
        {
            var main = await Login();
            View<EditText>(Resource.Id.login_email).Text = email;
            View<EditText>(Resource.Id.login_password).Text = "password-1";
            await TapText("Sign in");
            // The profile screen only opens after a successful sign-in, so waiting for it resumed
            // is what confirms the sign-in.
            await Resumed<UserSettingsActivity>();
            // The sync the sign-in started runs on.
            await Synced();
            // Back closes the profile, so the caller goes on from the main activity that is
            // returned.
            Top.OnBackPressed();
            return main;
        }

        [Fact]
        public async Task SignUpChecksTheFormThenRegistersSignsInAndOpensTheProfile()
        {
            // This address is already taken; it is typed later so the server's e-mail check
            // rejects the form.
            var taken = await Registered();
            await StartOnHome();
            Tap(View<View>(Resource.Id.menu_profile_card));
            Assert.IsType<AskCloudActivity>(Top);
            Assert.Equal(new[] { "Sign in", "Sign up", "Not now" }, Texts(Content));
            await TapText("Sign up");
            Assert.IsType<SignUpActivity>(Top);
            var users = TestApp.Cloud.Store.Users.Count;
            // The Sign up button is looked up once, and its Enabled state is followed through all
            // the steps below.
            var register = Showing(Content, "Sign up");

            // The password goes first and the e-mail second, so typing the e-mail moves the focus
            // off the password and both fields get checked.
            Type(Resource.Id.signup_password, "secret");
            Type(Resource.Id.signup_email, "runner.example.org");
            // In order: the required star, the e-mail, its message, the password, and its message.
            // "secret" fails its rule: it has six characters but no number.
            Assert.Equal(new[] { "*", "runner.example.org", "Please enter a valid e-mail address.", "secret", "The password must be at least 6 characters long and contain a number." }, Texts(Content).Take(5));
            Assert.False(register.Enabled);
            Type(Resource.Id.signup_name, "Grace");
            Type(Resource.Id.signup_password, "secret-1");
            // The e-mail is checked on the server as it is typed.
            Type(Resource.Id.signup_email, taken);
            // The taken address is only rejected once the server answers, so the message is
            // awaited rather than read at once.
            await Until(() => Texts(Content).Contains("This e-mail address is already registered."));
            Assert.False(register.Enabled);
            // The rejected form added no user to the store.
            Assert.Equal(users, TestApp.Cloud.Store.Users.Count);
            PickBirthday(1985, 3, 3);
            // The field shows the picked date in the current culture's short date format.
            Assert.Equal(new DateTime(1985, 3, 3).ToShortDateString(), View<TextView>(Resource.Id.date_picker_text).Text);

            // The address as a keyboard leaves it, with a space after it: the account is the address itself.
            var email = NewEmail();
            Type(Resource.Id.signup_email, email + " ");
            // The new address is also checked on the server, so the button turns on only once the
            // answer arrives.
            await Until(() => register.Enabled);
            Tap(register);

            await Resumed<UserSettingsActivity>();
            Assert.True(UserManager.Instance.IsAuthenticated);
            // The name and birthday are read from the server store, so this shows what the form
            // actually sent.
            var profile = TestApp.Cloud.Store.FindUser(email).Profile;
            Assert.Equal(("Grace", new DateTime(1985, 3, 3)), (profile["FirstName"].ToString(), (DateTime)profile["Birthday"]));
            // The app's locally saved user carries the new address.
            Assert.Equal(email, (await Saved<User>(UserManager.SETTINGS_PRINOVO_USER)).Email);
        }

        [Fact]
        public async Task SignInWithEmailAndPasswordOrFacebookStartsTheSyncAndUpdatesTheMenuCard()
        {
            var email = await Registered();
            // A run the user recorded on another device.
            var run = new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = BravoLia.Commons.Models.TypeLists.FitnessActivityType.TYPEID_RUNNING, StartDate = DateTimeOffset.Now, TotalSeconds = 1800, TotalDistance = 5000, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow };
            // The run is written straight into the user's server activities under the store's Gate
            // lock, because the app's sync can read the store from another thread.
            lock (TestApp.Cloud.Store.Gate)
                TestApp.Cloud.Store.FindUser(email).Activities[run.Id] = Newtonsoft.Json.Linq.JObject.FromObject(run);
            var main = await Login();

            View<EditText>(Resource.Id.login_email).Text = email;
            // Registered set "password-1", so this one is wrong.
            View<EditText>(Resource.Id.login_password).Text = "password-2";
            await TapText("Sign in");
            await Until(() => Texts(Content).Contains("Wrong e-mail or password."));
            Assert.False(UserManager.Instance.IsAuthenticated);

            View<EditText>(Resource.Id.login_password).Text = "password-1";
            // Changing the password removes the error at once, with no wait.
            Assert.DoesNotContain("Wrong e-mail or password.", Texts(Content));
            await TapText("Sign in");

            await Resumed<UserSettingsActivity>();
            Top.OnBackPressed();
            // Once the sign-in reaches the main screen, the card's first two texts are the
            // registered first name and the e-mail.
            await Until(() => Top == main && Texts(View<View>(Resource.Id.menu_profile_card)).Take(2).SequenceEqual(new[] { "Ada", email }));
            // The run placed on the server arrives in the local database only through the sync
            // that the sign-in started.
            await Until(() => BravoLia.Runner.Commons.Models.Database.DataContext.Instance.GetAllFitnessActivities().Any(a => a.Id == run.Id));

            // Facebook's login button: an account linked to nobody gets the code's message, the user's own signs in.
            UserManager.Instance.Disconnect();
            var facebook = "facebook-" + Guid.NewGuid().ToString("N");
            // The Facebook login dialog will now redirect with this account's token, but no user
            // is linked to that account yet.
            TestApp.Cloud.Store.SignInAtProvider("Facebook", facebook);
            await Login();
            var shown = Host.Dialogs.Count;
            Tap(View<View>(Resource.Id.facebookLoginButton));
            // The app answers an account linked to nobody with this connection message, and the
            // user stays signed out.
            await PressOk(shown, "The connection could not be made. Please try again.");
            Assert.False(UserManager.Instance.IsAuthenticated);

            lock (TestApp.Cloud.Store.Gate)
                TestApp.Cloud.Store.Link(TestApp.Cloud.Store.FindUser(email), TestApp.Cloud.Store.ProviderAccountByKey("Facebook", facebook));
            Tap(View<View>(Resource.Id.facebookLoginButton));
            await Resumed<UserSettingsActivity>();
            Assert.Equal(email, UserManager.Instance.User.Email);
            // Waits out the sync that this sign-in started.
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
            await Settings(main);
            await Open<ShareSettingsActivity>("Sharing");
            await TapText("twitter");
            await Resumed<TwitterShareSettingsActivity>();
            // Signs the device out; the Twitter link stays on the server for the sign-in below.
            UserManager.Instance.Disconnect();
            // A run recorded on another device meanwhile comes down with the sync that the sign-in starts.
            var run = new BravoLia.Commons.Models.FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = BravoLia.Commons.Models.TypeLists.FitnessActivityType.TYPEID_RUNNING, StartDate = DateTimeOffset.Now, TotalSeconds = 1800, TotalDistance = 5000, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow };
            lock (TestApp.Cloud.Store.Gate)
                TestApp.Cloud.Store.FindUser(email).Activities[run.Id] = Newtonsoft.Json.Linq.JObject.FromObject(run);

            await Login();
            // The provider's sign-in page finds the account linked above, so this signs in as its
            // owner.
            await TapText("Sign in with Twitter");

            await Resumed<UserSettingsActivity>();
            Assert.Equal(email, UserManager.Instance.User.Email);
            // The run added on the server while signed out arrives with the sync this sign-in
            // starts.
            await Until(() => BravoLia.Runner.Commons.Models.Database.DataContext.Instance.GetAllFitnessActivities().Any(a => a.Id == run.Id));
        }

        [Fact]
        public async Task TheSettingsMenuOpensEachScreenAndSendsASignedOutUserToSignInFirst()
        {
            var main = await StartOnHome();
            await Settings(main);
            await Until(() => Texts(Content).Contains("Device"));
            // This row is absent while signed out; after sign-in the second loop finds it.
            Assert.DoesNotContain("Change password", Texts(Content));
            // "Not now", where the prompt offers it, goes on to the screen the row asked for.
            foreach (var (row, next) in new[] { ("User", typeof(UserSettingsActivity)), ("Subscription", null), ("Interval trainings", null) })
            {
                await TapText(row);
                Assert.IsType<AskCloudActivity>(Top);
                Assert.Equal(next != null, Texts(Content).Contains("Not now"));
                if (next != null)
                {
                    await TapText("Not now");
                    Assert.IsType(next, Top);
                }
                // Back from the prompt, or from the screen "Not now" opened, returns straight to
                // the main activity.
                Top.OnBackPressed();
                Assert.IsType<MainActivity>(Top);
            }

            // Signed in, each row opens its own screen with no prompt in between.
            main = await SignIn(await Registered());
            await Settings(main);
            foreach (var (row, screen) in new[] { ("User", typeof(UserSettingsActivity)), ("Sharing", typeof(ShareSettingsActivity)), ("Audio cues", typeof(AudioSettingsActivity)), ("Heart rate and sensors", typeof(WearablesSettingsActivity)), ("Change password", typeof(ChangePasswordActivity)), ("Device", typeof(DeviceSettingsActivity)) })
            {
                await TapText(row);
                Assert.IsType(screen, Top);
                Top.OnBackPressed();
                Assert.IsType<MainActivity>(Top);
            }
        }

        [Fact]
        public async Task TheProfileKeepsTheWeightAndBirthdayLocallyAndOnTheServer()
        {
            var email = await Registered();
            var main = await SignIn(email);
            await Settings(main);
            await Open<UserSettingsActivity>("User");

            Type(Resource.Id.txtWeight, "81.5");
            // The weight is committed with the keyboard's Done action. Synced then waits for the
            // save this starts, so the birthday is picked only after that save is done.
            View<EditText>(Resource.Id.txtWeight).OnEditorAction(ImeAction.Done);
            await Synced();
            PickBirthday(1985, 3, 3);

            Assert.Equal("81.5", View<EditText>(Resource.Id.txtWeight).Text);
            Assert.Equal(new DateTime(1985, 3, 3).ToShortDateString(), View<TextView>(Resource.Id.date_picker_text).Text);
            var saved = await Saved<User>(UserManager.SETTINGS_PRINOVO_USER);
            Assert.Equal((81.5, new DateTime(1985, 3, 3)), (saved.Weight, saved.Birthday));
            var onServer = TestApp.Cloud.Store.FindUser(email).Profile;
            // The server profile gets the values asynchronously, so the test polls until both
            // weight and birthday have arrived.
            await Until(() => (double?)onServer["Weight"] == 81.5 && (DateTime?)onServer["Birthday"] == new DateTime(1985, 3, 3));
        }

        [Fact]
        public async Task ChangePasswordChecksTheFieldsAndChangesItOnTheServer()
        {
            var email = await Registered();
            await Settings(await SignIn(email));
            await Open<ChangePasswordActivity>("Change password");
            var (old, fresh, confirm) = (Resource.Id.changePwd_oldPassword, Resource.Id.changePwd_newPassword, Resource.Id.changePwd_confirmNewPassword);
            var change = Showing(Content, "Change password");

            // Each field is checked as the user leaves it.
            Type(fresh, "short");
            // Moving the focus to the confirm field runs the check on "short": it has five
            // characters and no number.
            View<EditText>(confirm).RequestFocus();
            Assert.Contains("The password must be at least 6 characters long and contain a number.", Texts(Content));
            Type(fresh, "password-2");
            Type(confirm, "password-3");
            Type(old, "password-9");
            // Typing the old password moves the focus off confirm, so "password-3" is compared
            // with "password-2" and the mismatch shows.
            Assert.Contains("The passwords do not match.", Texts(Content));
            Assert.False(change.Enabled);

            Type(confirm, "password-2");
            Type(fresh, "password-2");
            View<EditText>(old).RequestFocus();
            // Both new fields match and the old one is filled. With the focus moved to old, the
            // last field is checked too, and the button turns on.
            Assert.True(change.Enabled);
            var shown = Host.Dialogs.Count;
            Tap(change);
            // The old password "password-9" is not the registered one, so the server refuses the
            // change.
            await PressOk(shown, "The password could not be changed. Please try again.");
            // The command goes on once the message is answered: it empties the fields, then turns the button off.
            await Until(() => View<EditText>(old).Text == "" && !change.Enabled);

            Type(old, "password-1");
            Type(fresh, "password-2");
            Type(confirm, "password-2");
            View<EditText>(old).RequestFocus();
            shown = Host.Dialogs.Count;
            Tap(change);
            // With the right old password the change goes through, and after the message the app
            // returns to the profile.
            await PressOk(shown, "Your password has been changed.");

            await Resumed<UserSettingsActivity>();
            // The server store now holds the new password.
            Assert.Equal("password-2", TestApp.Cloud.Store.FindUser(email).Password);
        }

        [Fact]
        public async Task AudioCueAndDeviceSettingsAreSavedAndReadBackAndPremiumCuesStayOffWithoutPremium()
        {
            var email = await Registered();
            await Settings(await SignIn(email));
            await Open<AudioSettingsActivity>("Audio cues");
            // Distance starts on, so this tap turns it off; the saved settings checked later show
            // it off.
            Tap(Switch("Distance"));
            // The third interval's text is kept to compare once the screen is opened again.
            var interval = Choices(Resource.Id.audio_interval)[2];
            View<Spinner>(Resource.Id.audio_interval).SetSelection(2);
            Tap(Switch("Heart rate"));
            // Heart rate is a premium cue: for this user without premium the tap leaves it off.
            Assert.False(Switch("Heart rate").Checked);
            await TapText("Premium");
            // Program.Screen lists the screen as text lines; the first line names the activity and
            // its view model.
            var premium = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal("activity PremiumActivity (PremiumViewModel)", premium[0]);
            Assert.Contains("PremiumView (PremiumViewModel)", premium);
            Top.OnBackPressed();
            // The first Back leaves the premium screen and the second leaves the audio settings,
            // so the settings page shows again.
            Top.OnBackPressed();
            // The settings page saves the user and the device's settings each time it shows again.
            // One read of the saved file (a save in progress rewrites it).
            await Until(() => PortableStorage<User>.LoadObject(UserManager.SETTINGS_PRINOVO_USER) is User saved && !saved.Settings.Audio_Cue_Distance && !saved.Settings.Audio_Cue_HeartRate
                && (bool?)TestApp.Cloud.Store.FindUser(email).Profile["Settings"]?["Audio_Cue_Distance"] == false);
            await Open<DeviceSettingsActivity>("Device");
            Tap(Switch("Keep the screen on while running"));
            Top.OnBackPressed();
            // The device setting is kept in the local settings file, not in the user.
            await Until(() => PortableStorage<LocalSettings>.LoadObject("localsettings")?.PreventLockScreen == true);

            await Open<AudioSettingsActivity>("Audio cues");
            Assert.Equal(interval, Chosen(Resource.Id.audio_interval));
            // Reopened, the screen reads back the chosen interval and both cues off.
            Assert.False(Switch("Distance").Checked || Switch("Heart rate").Checked);
            Top.OnBackPressed();
            await Open<DeviceSettingsActivity>("Device");
            Tap(Switch("Keep the screen on while running"));
            Top.OnBackPressed();
            // Tapping the switch again turns the setting back off and saves that too.
            await Until(() => PortableStorage<LocalSettings>.LoadObject("localsettings")?.PreventLockScreen == false);
        }

        [Fact]
        public async Task APremiumUsersHeartRateMonitorFromABleScanStepSensorAndZonesAreSavedAndReadBack()
        {
            var email = await Registered();
            // Premium is set on the server before sign-in, so the signed-in user arrives with it.
            TestApp.Cloud.Store.SetPremium(email, true);
            Host.Features.Add(global::Android.Content.PM.PackageManager.FeatureSensorStepCounter);
            // Called after the feature is added, so the enumerator starts from the device as it is
            // now.
            Mvx.IoCProvider.Resolve<IStepSensorEnumerator>().Reset();
            await Settings(await SignIn(email));
            await Open<WearablesSettingsActivity>("Heart rate and sensors");

            // The Bluetooth heart-rate service (0x180D) and heart-rate measurement characteristic
            // (0x2A37) make this device a monitor. The GUID in its name keeps it apart from any
            // other device.
            var monitor = new Plugin.BluetoothLE.Device("HRM " + Guid.NewGuid(), new Plugin.BluetoothLE.GattCharacteristic(Guid.Parse("0000180d-0000-1000-8000-00805f9b34fb"), Guid.Parse("00002a37-0000-1000-8000-00805f9b34fb")));
            // Feeding the adapter puts the monitor in range until the handle is disposed; using
            // also ends it if the test fails.
            using var inRange = Plugin.BluetoothLE.CrossBleAdapter.Current.Feed(monitor);
            try
            {
                // The scan's report can come before the screen's list is made (no UI thread here); the scan starts again every 10 s.
                await Pick(Resource.Id.accessories_monitor, monitor.Name, 25);
                Tap(Switch("Heart rate monitor"));
                Tap(Switch("Step sensor"));
                await Pick(Resource.Id.accessories_hrmax, "180bpm");
                Top.OnBackPressed();
                // The step counter is removed before the screen reopens, so the pedometer shown
                // next can only come from what was saved.
                Host.Features.Remove(global::Android.Content.PM.PackageManager.FeatureSensorStepCounter);
                // Out of range, the monitor is shown from what was saved alone, not from a scan's report that adds to the list
                // on its own thread while the screen builds it.
                inRange.Dispose();

                await Open<WearablesSettingsActivity>("Heart rate and sensors");
                Assert.Equal(monitor.Name, Chosen(Resource.Id.accessories_monitor));
                Assert.True(Switch("Heart rate monitor").Checked && Switch("Step sensor").Checked);
                Assert.Equal("Android's pedometer", Chosen(Resource.Id.accessories_step_sensor));
                // The spinner's only choice, shown as chosen, is the one saved.
                await Until(() => PortableStorage<LocalSettings>.LoadObject("localsettings")?.StepSensorMonitorName == "Android's pedometer");
                Assert.Equal("180bpm", Chosen(Resource.Id.accessories_hrmax));
                // The four zone labels follow from the 180 bpm maximum picked above.
                Assert.Equal(new[] { "<108bpm", "108-125bpm", "125-144bpm", ">144bpm" }, Texts(Content).Where(t => t.EndsWith("bpm")));
                Top.OnBackPressed();
            }
            finally
            {
                Host.Features.Remove(global::Android.Content.PM.PackageManager.FeatureSensorStepCounter);
                (LocalSettings.Instance.HeartRateMonitor, LocalSettings.Instance.StepSensorMonitor, LocalSettings.Instance.StepSensorMonitorType, LocalSettings.Instance.StepSensorMonitorName) = (false, false, null, null);
                LocalSettings.SaveLocalSettingsToLocalStorage();
            }
        }

        [Fact]
        public async Task LinkingStravaOrFacebookShowsItsProfileKeepsTheDefaultSharingAndDisconnectingUnlinksIt()
        {
            var email = await Registered();
            TestApp.Cloud.Store.SignInAtProvider("Strava", "strava-" + Guid.NewGuid().ToString("N"), "Grace Hopper");
            await Settings(await SignIn(email));
            var sharing = await Open<ShareSettingsActivity>("Sharing");
            // The service list has loaded once its "sensoria" row shows; until then the Connected
            // check below would prove nothing.
            await Until(() => Texts(Content).Contains("sensoria"));
            Assert.DoesNotContain("Connected", Texts(Content));

            await TapText("strava");
            await Resumed<StravaShareSettingsActivity>();
            // The profile name and picture arrive from the server asynchronously, so both are
            // awaited.
            await Until(() => Texts(Content).Any(t => t.StartsWith("Grace Hopper")) && View<MvxCachedImageView>(Resource.Id.share_profile_picture).ImagePath != null);
            Assert.StartsWith(TestApp.Cloud.BaseUrl + "/", View<MvxCachedImageView>(Resource.Id.share_profile_picture).ImagePath);
            // Switch finds a switch by its current label, which changes with its state, so after
            // the tap the same switch is looked up by its other text.
            Tap(Switch("Your activities are not shared automatically."));
            Assert.True(Switch("Your activities are shared automatically.").Checked);
            Assert.True(UserManager.Instance.User.Settings.StravaSharingDefault);
            Top.OnBackPressed();
            // In the list of texts, the one right after "strava" is that service's status.
            await Until(() => Top == sharing && Texts(Content).SkipWhile(t => t != "strava").Skip(1).FirstOrDefault() == "Connected");

            await TapText("strava");
            await Resumed<StravaShareSettingsActivity>();
            var shown = Host.Dialogs.Count;
            await TapText("Disconnect");
            // Disconnecting waits for the user to confirm; OK unlinks Strava on the server and
            // returns to the sharing list.
            await PressOk(shown, "Do you want to disconnect your Strava account?");

            await Until(() => Top == sharing);
            Assert.Null(TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Strava"));
            Assert.False(UserManager.Instance.StravaIsConnected);

            // Facebook: its screen's login button signs in at Facebook's login dialog and links that account.
            var key = "facebook-" + Guid.NewGuid().ToString("N");
            TestApp.Cloud.Store.SignInAtProvider("Facebook", key, "Ada Lovelace");
            await TapText("facebook");
            await Resumed<FacebookShareSettingsActivity>();
            Tap(View<View>(Resource.Id.facebookLoginButton));
            // The login button goes through Facebook's login dialog; the account is linked once
            // its name and a Disconnect button show.
            await Until(() => Texts(Content).Contains("Ada Lovelace") && Texts(Content).Contains("Disconnect"));
            Assert.Equal(key, TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Facebook").Key);
            shown = Host.Dialogs.Count;
            await TapText("Disconnect");
            await PressOk(shown, "Do you want to disconnect your Facebook account?");

            await Until(() => Top == sharing);
            Assert.Null(TestApp.Cloud.Store.LinkedAccount(TestApp.Cloud.Store.FindUser(email), "Facebook"));
            // As with Strava, OK unlinks the account on the server and clears the app's flag.
            Assert.False(UserManager.Instance.FacebookIsConnected);
        }

        [Fact]
        public async Task TheAboutPageShowsTheVersionAndOpensTheWebPagesAndTheGpsGuideShowsThePhonesTips()
        {
            var main = await StartOnHome();
            await TapText("about");
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainAboutFragment)) != null);
            var screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Contains("MainAboutView (MainAboutViewModel)", screen);
            Assert.Contains(Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentApplicationVersion, screen);
            var about = ((MainAboutFragment)main.SupportFragmentManager.FindFragmentByTag(nameof(MainAboutFragment))).ViewModel;
            // The count of started activities is taken first, so only intents from the two
            // commands below are compared.
            var asked = Host.StartedActivities.Count;
            about.PrinovoWebCommand.Execute();
            about.PrivacyPolicyCommand.Execute();
            // Only view intents are kept, so the two addresses must come in the order the commands
            // ran.
            Assert.Equal(new[] { "https://www.runapp.example/", "https://www.runapp.example/privacy/" }, Host.StartedActivities.Skip(asked).Where(i => i.Action == global::Android.Content.Intent.ActionView).Select(i => i.Data.ToString()));

            await TapText("gps user guide");
            // The page's view is read only once the fragment has created it.
            await Until(() => main.SupportFragmentManager.FindFragmentByTag(nameof(MainGpsUserGuideFragment))?.View != null);
            var tips = Texts(main.SupportFragmentManager.FindFragmentByTag(nameof(MainGpsUserGuideFragment)).View);
            Assert.Equal("Your phone: Google, Android 9", tips[0]);
            // Each tip is cut just after its first colon. A tip without a colon gives an empty
            // string, since IndexOf returns -1 and the cut length becomes 0.
            Assert.Equal(new[] { "Android 9:", "Android 8 and 9:", "Android 6 to 9:", "Android 7 to 9:", "Google:" }, tips.Skip(1).Select(t => t.Substring(0, t.IndexOf(':') + 1)));
        }

        [Fact]
        public async Task TheIntroductionShowsOverTheHomePageOnceAMajorVersion()
        {
            var version = Mvx.IoCProvider.Resolve<IDeviceInformation>().CurrentMajorVersion;
            // An empty value means no introduction has been shown, so the launch below shows it.
            LocalSettings.Instance.OnboardingShown = "";

            Program.Launch();
            var screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal("activity OnBoardingActivity (OnBoardingViewModel)", screen[0]);
            Assert.Contains("Track your runs", screen);
            Assert.IsType<OnBoardingActivity>(Top).ViewModel.NextCommand.Execute();
            Assert.IsType<MainActivity>(Top);
            // Moving on saves the current major version, which stops the introduction from showing
            // again until that version changes.
            Assert.Equal(version, (await Saved<LocalSettings>("localsettings")).OnboardingShown);

            // Starting again with the version saved is expected to open on the home page.
            await StartOnHome();
        }

        /// <summary>Presses OK on the dialog the app showed after the first shown ones, once it is there.</summary>
        private static async Task PressOk(int shown, string message)
        {
            await Until(() => Host.Dialogs.Count > shown);
            // The entry at index shown is the first dialog added after the count was taken; a
            // dialog of another kind or with another message fails the test before OK is pressed.
            var dialog = Assert.IsType<AlertDialog>(Host.Dialogs[shown]);
            Assert.Equal(message, dialog.Message);
            dialog.PressButton("OK");
        }
    }
}
