/*
 * Builds the list of sharing services on the settings screen and sends a tap on one either to that
 * service's page or through a web sign-in that links the service to the current user. The
 * constructor fills the list from the connection flags UserManager already holds, and Init
 * refreshes the user info in the background and then rebuilds the list. A tap is routed by the
 * item's Integer1, which PopulateProviders sets from SocialProviderPages. Every service but
 * Facebook goes through ConnectToSocialProviderThenGo, after which the row's flag is announced
 * again and a UserMessage is published. Users who are not signed in are sent to the sign-in page
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.ViewModels.Messages;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using BravoLia.Runner.Commons.ViewModels.Utilities;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareSettingsViewModel : BaseViewModel
    {
        #region Private Members

        private readonly IMvxNavigationService _navigationService;
        private readonly IMvxMessenger _messenger;
        private readonly IDeviceInformation _deviceInformation;

        #endregion

        #region LifeCycle

        public ShareSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            // These two services come from the IoC container at construction, so both must be
            // registered before this view model is created.
            _messenger = Mvx.IoCProvider.Resolve<IMvxMessenger>();
            _deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

            // Fills the rows at once from the cached flags, so the screen has content before
            // Init's refresh ends.
            PopulateProviders();
        }

        public void Init()
        {
            // ContinueWith with no options runs whether RefreshUserInfo completed, faulted or was
            // cancelled, so the list is rebuilt from whatever flags UserManager then holds. The
            // rebuild runs on a pool thread, and the Synchronized attribute on PopulateProviders
            // keeps it from overlapping another rebuild on this instance.
            Task.Run(async () => { return await UserManager.Instance.RefreshUserInfo(); }).ContinueWith((prevTask) =>
            {
                //Notification de l'état des connexions
                PopulateProviders();
            });
        }

        #endregion

        #region Bindings

        #region Commands

        public MvxCommand<GenericItem> SocialClickCommand
        {
            get
            {
                // Each read of this property builds a new MvxCommand that wraps the same handler.
                return new MvxCommand<GenericItem>(SocialClickCommandImplementation);
            }
        }

        /// <summary>
        /// As an async void method, any exception thrown after an await does not reach whoever ran
        /// the command.
        /// </summary>
        private async void SocialClickCommandImplementation(GenericItem selected)
        {
            if (UserManager.Instance.IsAuthenticated)
            {
                // Integer1 holds the SocialProviderPages value that PopulateProviders wrote, so a
                // value outside 0 to 5 matches no case and the tap does nothing.
                switch (selected.Integer1)
                {
                    case (int)SocialProviderPages.SHARE_FACEBOOK:
                        // Facebook opens its page directly, with no connection check, no property
                        // notification and no published message.
                        await _navigationService.Navigate<ShareFacebookSettingsViewModel>();
                        break;
                    case (int)SocialProviderPages.SHARE_TWITTER:
                        // The flag is read now and passed by value, while the sign-in flow may
                        // change it inside UserManager. The next line raises the property so that
                        // bindings read it again. For example, if Twitter is not linked and the
                        // web sign-in returns an access token, RefreshUserInfo runs and
                        // TwitterIsConnected reads true afterwards.
                        await ConnectToSocialProviderThenGo(TwitterIsConnected, "Twitter", typeof(ShareTwitterSettingsViewModel));
                        await RaisePropertyChanged(() => TwitterIsConnected);
                        // The message is published after each of the five flows, whatever result
                        // the flow returned.
                        _messenger.Publish(new UserMessage(this, true, false));
                        break;
                    case (int)SocialProviderPages.SHARE_RUNKEEPER:
                        await ConnectToSocialProviderThenGo(RunkeeperIsConnected, "Runkeeper", typeof(ShareRunkeeperSettingsViewModel));
                        await RaisePropertyChanged(() => RunkeeperIsConnected);
                        _messenger.Publish(new UserMessage(this, true, false));
                        break;
                    case (int)SocialProviderPages.SHARE_STRAVA:
                        await ConnectToSocialProviderThenGo(StravaIsConnected, "Strava", typeof(ShareStravaSettingsViewModel));
                        await RaisePropertyChanged(() => StravaIsConnected);
                        _messenger.Publish(new UserMessage(this, true, false));
                        break;
                    case (int)SocialProviderPages.SHARE_SMASHRUN:
                        await ConnectToSocialProviderThenGo(SmashrunIsConnected, "Smashrun", typeof(ShareSmashrunSettingsViewModel));
                        await RaisePropertyChanged(() => SmashrunIsConnected);
                        _messenger.Publish(new UserMessage(this, true, false));
                        break;
                    case (int)SocialProviderPages.SHARE_SENSORIA:
                        await ConnectToSocialProviderThenGo(SensoriaIsConnected, "Sensoria", typeof(ShareSensoriaSettingsViewModel));
                        await RaisePropertyChanged(() => SensoriaIsConnected);
                        _messenger.Publish(new UserMessage(this, true, false));
                        break;
                }
                return;
            }
            else
            {
                // Sign-in is opened with ShowNotNow false and with this view model's full type
                // name as NextViewModelTypeName.
                await _navigationService.Navigate<AskCloudViewModel, SignInParameters>(new SignInParameters { ShowNotNow = false, NextViewModelTypeName = typeof(ShareSettingsViewModel).FullName });
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each of these getters reads UserManager on every access, so their values change as soon
        /// as UserManager's state does.
        /// </summary>
        private bool FacebookIsConnected
        {
            get { return UserManager.Instance.FacebookIsConnected; }
        }

        private bool TwitterIsConnected
        {
            get { return UserManager.Instance.TwitterIsConnected; }
        }

        private bool RunkeeperIsConnected
        {
            get { return UserManager.Instance.RunkeeperIsConnected; }
        }

        private bool StravaIsConnected
        {
            get { return UserManager.Instance.StravaIsConnected; }
        }

        private bool SmashrunIsConnected
        {
            get { return UserManager.Instance.SmashrunIsConnected; }
        }

        private bool SensoriaIsConnected
        {
            get { return UserManager.Instance.SensoriaIsConnected; }
        }

        private List<GenericItem> _socialProviders;

        public List<GenericItem> SocialProviders
        {
            get { return _socialProviders; }
            set { SetProperty(ref _socialProviders, value); }
        }

        #endregion

        #endregion

        #region Tools

        /// <summary>
        /// Replaces the list rather than editing it, so bindings see a new instance; the second
        /// notification covers views that bound to the empty list before it was filled. Two loads at once
        /// (Init on pool threads, by convention and again on resume) run one after the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private void PopulateProviders()
        {
            SocialProviders = new List<GenericItem>();
            RaisePropertyChanged(() => SocialProviders);
            // The order of the Adds fixes the row order: Facebook, Twitter, Runkeeper, Strava,
            // Smashrun, Sensoria, which matches the enum values 0 to 5. String3 carries the
            // connected label only for services that are linked. Image1 is the device's image base
            // path plus a fixed relative file path.
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_FACEBOOK,
                String1 = TextSource.GetText("String_SocialNetworkFacebook").ToLower(),
                String2 = TextSource.GetText("String_SocialNetworkFacebook_Subtitle"),
                String3 = FacebookIsConnected ? TextSource.GetText("String_Connected") : "",
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/Facebook_128.png"
            });
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_TWITTER,
                String1 = TextSource.GetText("String_SocialNetworkTwitter").ToLower(),
                String2 = TextSource.GetText("String_SocialNetworkTwitter_Subtitle"),
                String3 = TwitterIsConnected ? TextSource.GetText("String_Connected") : "", 
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/Twitter_128.png"
            });
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_RUNKEEPER,
                String1 = TextSource.GetText("String_RunKeeper").ToLower(),
                String2 = TextSource.GetText("String_RunKeeper_subtitle"),
                String3 = RunkeeperIsConnected ? TextSource.GetText("String_Connected") : "",
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/RunKeeper_128.png"
            });
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_STRAVA,
                String1 = TextSource.GetText("String_Strava").ToLower(),
                String2 = TextSource.GetText("String_Strava_Subtitle"),
                String3 = StravaIsConnected ? TextSource.GetText("String_Connected") : "",
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/Strava_128.png"
            });
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_SMASHRUN,
                String1 = TextSource.GetText("String_Smashrun").ToLower(),
                String2 = TextSource.GetText("String_Strava_Subtitle"),
                String3 = SmashrunIsConnected ? TextSource.GetText("String_Connected") : "",
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/Smashrun_128.png"
            });
            SocialProviders.Add(new GenericItem()
            {
                Integer1 = (int)SocialProviderPages.SHARE_SENSORIA,
                String1 = TextSource.GetText("String_Sensoria").ToLower(),
                String2 = TextSource.GetText("String_Strava_Subtitle"),
                String3 = SensoriaIsConnected ? TextSource.GetText("String_Connected") : "",
                Image1 = _deviceInformation.ImageRepositoryBasePath + "/Settings/Connections/Sensoria_128.png"
            });
            RaisePropertyChanged(() => SocialProviders);
        }

        /// <summary>
        /// Returns how the attempt ended. ProviderIsConnected is the caller's flag value,
        /// ProviderName goes into the login query, and TargetPage is the view model type opened on
        /// success.
        /// </summary>
        private async Task<ConnectToSocialProviderThenGoResult> ConnectToSocialProviderThenGo(bool ProviderIsConnected, string ProviderName, Type TargetPage)
        {
            if (ProviderIsConnected)
            {
                // A service that is already linked skips the web flow and opens its page straight
                // away.
                await _navigationService.Navigate(TargetPage);
                return ConnectToSocialProviderThenGoResult.SOCIAL_PROVIDER_ALREADYCONNECTED;
            }
            else
            {
                Guid association_user;
                string association_userOTP;
                try
                {
                    // Both lookups share one try block, so a failure in either one, such as a
                    // missing User or a failing CreateOtp, makes the catch set fixed values, and
                    // the web flow still starts.
                    association_user = UserManager.Instance.User.Id;
                    association_userOTP = await Proxy.CreateOtp();
                }
                catch
                {
                    association_user = Guid.Empty;
                    association_userOTP = "error";
                }

                // For example, ProviderName "Strava" gives the query
                // "?provider=Strava&response_type=token&client_id=web&association_userId="
                // followed by the user id, then "&association_userToken=" followed by the one-time
                // token.
                var startUrlParameter = new Uri(ApiUrls.ExternalLoginUri + "?provider=" + ProviderName + "&response_type=token&client_id=web&association_userId=" + association_user + "&association_userToken=" + association_userOTP);
                var endUrl = new Uri(ApiUrls.OauthRedirectUri + "#");

                // The broker's returned string is then searched for one of three markers.
                var response = await Mvx.IoCProvider.Resolve<IWebAuthenticationBroker>().AuthenticateAsync(startUrlParameter, endUrl);
                // An empty or whitespace response, or one that holds none of the three markers,
                // falls through to SOCIAL_PROVIDER_UNKNOWRESPONSE without navigating.
                if (!string.IsNullOrWhiteSpace(response))
                {
                    if (response.Contains("#access_token="))
                    {
                        // The refresh runs before navigating, so the target page and the caller's
                        // re-raised flag both see the new link.
                        await UserManager.Instance.RefreshUserInfo();
                        await _navigationService.Navigate(TargetPage);
                        return ConnectToSocialProviderThenGoResult.SOCIAL_PROVIDER_CONNECTED;
                    }
                    else if (response.Contains("#error=002"))
                    {
                        // This shows the String_AlreadyConnected text and returns without opening
                        // the target page.
                        await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_AlreadyConnected"), "", "OK");
                        return ConnectToSocialProviderThenGoResult.SOCIAL_PROVIDER_ALREADYCONNECTED;
                    }
                    else if (response.Contains("#error=001"))
                    {
                        // This shows the String_NotConnected text and returns without opening the
                        // target page.
                        await Mvx.IoCProvider.Resolve<IUserInteraction>().AlertAsync(TextSource.GetText("String_NotConnected"), "", "OK");
                        return ConnectToSocialProviderThenGoResult.SOCIAL_PROVIDER_NOTCONNECTED;
                    }
                }
            }
            return ConnectToSocialProviderThenGoResult.SOCIAL_PROVIDER_UNKNOWRESPONSE;
        }

        /// <summary>
        /// These values must match the Integer1 values written by PopulateProviders, because
        /// SocialClickCommandImplementation switches on them.
        /// </summary>
        private enum SocialProviderPages
        {
            SHARE_FACEBOOK = 0,
            SHARE_TWITTER = 1,
            SHARE_RUNKEEPER = 2,
            SHARE_STRAVA = 3,
            SHARE_SMASHRUN = 4,
            SHARE_SENSORIA = 5,
        }

        /// <summary>
        /// These are the outcomes of ConnectToSocialProviderThenGo, one for each branch that
        /// returns.
        /// </summary>
        private enum ConnectToSocialProviderThenGoResult
        {
            SOCIAL_PROVIDER_ALREADYCONNECTED = 0,
            SOCIAL_PROVIDER_CONNECTED = 1,
            SOCIAL_PROVIDER_NOTCONNECTED = 2,
            SOCIAL_PROVIDER_UNKNOWRESPONSE = 3,
        }

        #endregion
    }
}
