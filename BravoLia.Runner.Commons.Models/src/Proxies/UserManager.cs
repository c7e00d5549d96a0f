using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.ExternalProviders.Twitter.Helpers;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using FacebookClient = BravoLia.Commons.ExternalProviders.Facebook.Client;
using RunKeeperClient = BravoLia.Commons.ExternalProviders.RunKeeper.Client;
using SensoriaClient = BravoLia.Commons.ExternalProviders.Sensoria.Client;
using StravaClient = BravoLia.Commons.ExternalProviders.Strava.Client;
using TwitterClient = BravoLia.Commons.ExternalProviders.Twitter.Client;

namespace BravoLia.Runner.Commons.Models.Proxies
{
    /// <summary>
    /// Class UserManager.
    /// This class is Singleton
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// The settings prinovo accesstoken
        /// </summary>
        public const string SETTINGS_PRINOVO_ACCESSTOKEN = "settingsprinovoaccesstoken";
        /// <summary>
        /// The settings prinovo CURRENTTRAININGPLAN
        /// </summary>
        public const string SETTINGS_PRINOVO_CURRENTTRAININGPLAN = "settingsprinovocurrenttrainingplan";
        /// <summary>
        /// The settings prinovo user
        /// </summary>
        public const string SETTINGS_PRINOVO_USER = "settingsprinovouser";
        /// <summary>
        /// The settings prinovo MYINTERVALTRAINING
        /// </summary>
        public const string SETTINGS_PRINOVO_MYINTERVALTRAINING = "myintervaltraining";

        /// <summary>
        /// The _instance
        /// </summary>
        private static UserManager _instance;

        /// <summary>
        /// The _api access token
        /// </summary>
        private string _apiAccessToken;
        /// <summary>
        /// The _current training plan
        /// </summary>
        private TrainingPlan _currentTrainingPlan;
        /// <summary>
        /// The _my interval trainings
        /// </summary>
        private List<Workout> _myIntervalTrainings;
        /// <summary>
        /// The _user
        /// </summary>
        private User _user;

        /// <summary>
        /// Delegate RefreshUserInfoCompletedDelegate
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="User"/> instance containing the event data.</param>
        public delegate void RefreshUserInfoCompletedDelegate(object sender, User e);

        /// <summary>
        /// Occurs when the user information has been refreshed.
        /// </summary>
        public event RefreshUserInfoCompletedDelegate RefreshUserInfoEvent;

        /// <summary>
        /// Prevents a default instance of the <see cref="UserManager"/> class from being created.
        /// </summary>
        private UserManager()
        {
            // EditingWorkout starts as an empty Workout, so callers can read it before anything
            // assigns one.
            EditingWorkout = new Workout();
        }

        /// <summary>
        /// Gets a value indicating whether [facebook is connected].
        /// </summary>
        /// <value><c>true</c> if [facebook is connected]; otherwise, <c>false</c>.</value>
        public bool FacebookIsConnected
        {
            get
            {
                // Instance.User never returns null: it loads from storage or builds a default
                // User. Only the login list needs a null check.
                if (Instance.User != null
                    && Instance.User.UserSocialLogins != null)
                {
                    // The provider name must match exactly, including case. RemoveLinkedAccount
                    // compares without regard to case.
                    var facebook = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Facebook");
                    // A Facebook entry whose token is "<require-renewal>" counts as not connected,
                    // even though the entry still exists.
                    if (facebook != null && facebook.AccessToken != "<require-renewal>")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [twitter is connected].
        /// </summary>
        /// <value><c>true</c> if [twitter is connected]; otherwise, <c>false</c>.</value>
        public bool TwitterIsConnected
        {
            get
            {
                if (Instance.User != null
                     && Instance.User.UserSocialLogins != null)
                {
                    var twitter = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Twitter");
                    // The same "<require-renewal>" rule applies to Twitter. Strava, Sensoria,
                    // Smashrun and Runkeeper count any matching entry as connected.
                    if (twitter != null && twitter.AccessToken != "<require-renewal>")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [strava is connected].
        /// </summary>
        /// <value><c>true</c> if [strava is connected]; otherwise, <c>false</c>.</value>
        public bool StravaIsConnected
        {
            get
            {
                if (Instance.User != null
                    && Instance.User.UserSocialLogins != null)
                {
                    var strava = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Strava");
                    // No token check here. The mere presence of a Strava entry means connected.
                    return strava != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [sensoria is connected].
        /// </summary>
        /// <value><c>true</c> if [sensoria is connected]; otherwise, <c>false</c>.</value>
        public bool SensoriaIsConnected
        {
            get
            {
                if (Instance.User != null
                    && Instance.User.UserSocialLogins != null)
                {
                    var sensoria = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Sensoria");
                    return sensoria != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [smashrun is connected].
        /// </summary>
        /// <value><c>true</c> if [smashrun is connected]; otherwise, <c>false</c>.</value>
        public bool SmashrunIsConnected
        {
            get
            {
                if (Instance.User != null
                    && Instance.User.UserSocialLogins != null)
                {
                    var smashrun = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Smashrun");
                    return smashrun != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [runkeeper is connected].
        /// </summary>
        /// <value><c>true</c> if [runkeeper is connected]; otherwise, <c>false</c>.</value>
        public bool RunkeeperIsConnected
        {
            get
            {
                if (Instance.User != null
                     && Instance.User.UserSocialLogins != null)
                {
                    var runkeeper = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Runkeeper");
                    return runkeeper != null;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets the social login by name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>SocialLogin.</returns>
        public SocialLogin GetSocialLoginByName(string name)
        {
            // User is never null here, so only the list is checked. A null list gives null, the
            // same as a missing provider.
            if (Instance.User.UserSocialLogins == null)
            {
                return null;
            }

            return Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == name);
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static UserManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserManager();
                }

                return _instance;
            }
        }

        /// <summary>
        /// Gets or sets the api access token.
        /// </summary>
        /// <value>The api access token.</value>
        public string ApiAccessToken
        {
            get
            {
                // Only a null cache triggers a storage read. While storage returns null, every get
                // reads storage again.
                if (_apiAccessToken == null)
                {
                    _apiAccessToken = PortableStorage.LoadString(SETTINGS_PRINOVO_ACCESSTOKEN);
                }

                return _apiAccessToken;
            }

            set
            {
                _apiAccessToken = value;
                // The value is written to storage right away, including null from Disconnect.
                // IsAuthenticated reads this property.
                PortableStorage.SaveString(SETTINGS_PRINOVO_ACCESSTOKEN, _apiAccessToken);
            }
        }

        /// <summary>
        /// Gets or sets the current training plan.
        /// </summary>
        /// <value>The current training plan.</value>
        public TrainingPlan CurrentTrainingPlan
        {
            get
            {
                // A null plan is not cached, so each get goes back to storage until a plan is
                // found.
                if (_currentTrainingPlan == null)
                {
                    _currentTrainingPlan = PortableStorage<TrainingPlan>.LoadObject(SETTINGS_PRINOVO_CURRENTTRAININGPLAN);
                }

                return _currentTrainingPlan;
            }

            set
            {
                _currentTrainingPlan = value;
                // Every assignment persists at once, including null.
                SaveCurrentTrainingPlan();
            }
        }

        /// <summary>
        /// Gets or sets my internval trainings.
        /// </summary>
        /// <value>My internval trainings.</value>
        /// <remarks>All Workout Types = custom, swimmable, runnable, indoor, outdoor, unknown</remarks>
        public List<Workout> MyInternvalTrainings
        {
            get
            {
                if (_myIntervalTrainings == null)
                {
                    // The first get loads from storage with an empty list as the default.
                    LoadMyIntervalTrainings();
                    // An empty saved list is treated like no list and replaced by the defaults. A
                    // list the user emptied therefore comes back as the samples on the next fresh
                    // load.
                    if (_myIntervalTrainings.Count() == 0)
                    {
                        MyInternvalTrainingsReset();
                    }
                }

                return _myIntervalTrainings;
            }
            set
            {
                _myIntervalTrainings = value;
                SaveMyIntervalTrainings();
            }
        }

        /// <summary>
        /// Gets or sets the editing workout.
        /// </summary>
        /// <value>The editing workout.</value>
        public Workout EditingWorkout { get; set; }

        /// <summary>
        /// Reset the interval as to default list
        /// </summary>
        public void MyInternvalTrainingsReset()
        {
            // The samples are saved first and then read back. The field ends up holding what
            // storage returns, just as after a normal load.
            _myIntervalTrainings = IntervalTrainingsDefaultsList.Samples;
            SaveMyIntervalTrainings();
            _myIntervalTrainings = null;
            LoadMyIntervalTrainings();
        }

        /// <summary>
        /// Saves my interval trainings.
        /// </summary>
        public void SaveMyIntervalTrainings()
        {
            // The field is saved as it is. Changes made to the returned list only reach storage
            // when this is called.
            PortableStorage<IEnumerable<Workout>>.SaveObject(SETTINGS_PRINOVO_MYINTERVALTRAINING, _myIntervalTrainings);
        }

        /// <summary>
        /// Loads my interval trainings.
        /// </summary>
        private void LoadMyIntervalTrainings()
        {
            // If nothing is stored, an empty list is returned, which the getter then replaces with
            // the samples.
            _myIntervalTrainings = PortableStorage<List<Workout>>.LoadObject(SETTINGS_PRINOVO_MYINTERVALTRAINING, new List<Workout>());
        }

        /// <summary>
        /// Saves the current training plan.
        /// </summary>
        public void SaveCurrentTrainingPlan()
        {
            PortableStorage<TrainingPlan>.SaveObject(SETTINGS_PRINOVO_CURRENTTRAININGPLAN, _currentTrainingPlan);
        }

        /// <summary>
        /// Gets the current profile picture.
        /// </summary>
        /// <returns>Task&lt;System.String&gt;.</returns>
        public async Task<string> GetCurrentProfilePicture()
        {
            try
            {
                // Only one source is tried, in this order: Facebook, Twitter, Runkeeper, Strava,
                // Sensoria. If it fails or returns no profile, the result is null and the next
                // provider is not tried. Smashrun is never used.
                if (FacebookIsConnected)
                {
                    // FirstOrDefault cannot be null here, because FacebookIsConnected has just
                    // found the entry.
                    var token = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Facebook").AccessToken;
                    // This sets the token on the shared client instance. Other users of
                    // FacebookClient.Instance see it too.
                    FacebookClient.Instance.authorizationToken = token;

                    var profile = await FacebookClient.Instance.LoadProfile();
                    return profile != null ? profile.Picture : null;
                }
                else if (TwitterIsConnected)
                {
                    var token = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Twitter").AccessToken;
                    var secret = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Twitter").AccessTokenSecret;
                    // Twitter needs a signed header built from both token and secret, not the bare
                    // token.
                    TwitterClient.Instance.authorizationToken = Utils.GetAccountSettingsAuthorizationHeader(token, secret, Mvx.IoCProvider.Resolve<ICryptographySecurity>());

                    var profile = await TwitterClient.Instance.LoadProfile();
                    return profile != null ? profile.Picture : null;
                }
                else if (RunkeeperIsConnected)
                {
                    var accessToken = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Runkeeper").AccessToken;
                    RunKeeperClient.Instance.authorizationToken = accessToken;
                    var runkeeperInfo = await RunKeeperClient.Instance.LoadProfile();
                    return runkeeperInfo != null ? runkeeperInfo.Picture : null;
                }
                else if (StravaIsConnected)
                {
                    var token = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Strava").AccessToken;
                    StravaClient.Instance.authorizationToken = token;
                    var profile = await StravaClient.Instance.LoadProfile();
                    return profile != null ? profile.Picture : null;
                }
                else if (SensoriaIsConnected)
                {
                    var token = Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Sensoria").AccessToken;
                    SensoriaClient.Instance.authorizationToken = token;
                    var profile = await SensoriaClient.Instance.LoadProfile();
                    return profile != null ? profile.Picture : null;
                }
            }
            catch (Exception e)
            {
                // Every failure is logged and turned into a null result, so callers cannot tell an
                // error from having no picture.
                PrinovoLogger<UserManager>.Trace(e.Message);
            }

            return null;
        }

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <value>The user.</value>
        public User User
        {
            get
            {
                if (_user == null)
                {
                    // A stored user takes priority. A new User is built only when storage has
                    // none.
                    _user = PortableStorage<User>.LoadObject(SETTINGS_PRINOVO_USER);
                    if (_user == null)
                    {
                        // The default user's locale comes from the text-to-speech service, which
                        // must already be registered in the IoC container.
                        var locale =  Mvx.IoCProvider.Resolve<IText2Speech>().GetCurrentLanguage();
                        _user = new User(locale);
                    }
                }

                return _user;
            }

            set
            {
                _user = value;
                // Setting the user always persists it, including null from Disconnect.
                SaveUserToLocalStorage();
            }
        }

        /// <summary>
        /// Saves the user to local storage.
        /// </summary>
        public static void SaveUserToLocalStorage()
        {
            // This reads the field, not the property. If no user has been loaded, it stores null
            // instead of creating a default user.
            PortableStorage<User>.SaveObject(SETTINGS_PRINOVO_USER, Instance._user);
        }

        /// <summary>
        /// Saves the user.
        /// </summary>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> SaveUser()
        {
            // This goes through the property, so a default user is sent if none is stored.
            return await Proxy.ModifyUserInfoViaApp(User);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is authenticated.
        /// </summary>
        /// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
        public bool IsAuthenticated { get { return !string.IsNullOrEmpty(ApiAccessToken); } }

        /// <summary>
        /// Removes the linked account.
        /// </summary>
        /// <param name="accounttype">The accounttype.</param>
        /// <returns>Task&lt;System.Boolean&gt;.</returns>
        public async Task<bool> RemoveLinkedAccount(string accounttype)
        {
            // The local list is filtered even when the server call fails. The server result is
            // only passed back to the caller.
            var result = await Proxy.RemoveLogin(accounttype);
            var u = User;
            // The match ignores case, so "strava" removes a "Strava" entry.
            u.UserSocialLogins = u.UserSocialLogins.Where(p => p.LoginProvider.ToLower() != accounttype.ToLower()).ToList();
            // Assigning back through the setter persists the filtered list.
            User = u;

            return result;
        }

        /// <summary>
        /// Disconnects this instance.
        /// </summary>
        public void Disconnect()
        {
            // Each assignment goes through its setter, so all three values are also written to
            // storage.
            User = null;
            CurrentTrainingPlan = null;
            ApiAccessToken = null;
        }

        /// <summary>
        /// Refreshes the user information.
        /// </summary>
        /// <returns>Task&lt;User&gt;.</returns>
        public async Task<User> RefreshUserInfo()
        {
            try
            {
                var me = await Proxy.Me();
                if (me != null)
                {
                    // The user is replaced only when the server returns one. A null response keeps
                    // the current user.
                    User = me;

                    // The event fires after the new user is saved, so handlers that read
                    // Instance.User see the refreshed data.
                    if (RefreshUserInfoEvent != null)
                    {
                        RefreshUserInfoEvent(this, me);
                    }
                }

                return me;
            }
            catch (Exception ex)
            {
                // A failure returns null, the same result as a null server response.
                PrinovoLogger<UserManager>.Trace("RefreshUserInfo: " + ex.Message);
            }

            return null;
        }
    }
}
