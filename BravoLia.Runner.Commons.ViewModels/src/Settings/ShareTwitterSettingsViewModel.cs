/*
 * Shows the Twitter account linked to the current user: its profile name and picture, a
 * default-sharing switch, a live-activity switch and a disconnect command. Init runs LoadProfile
 * on a pool thread without awaiting it. Unlike the token-only services, LoadProfile reads both the
 * access token and the token secret of the Twitter login and turns them into an authorization
 * header before fetching the profile. Both switches read and write flags on UserManager's current
 * user settings directly.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.ExternalProviders;
using BravoLia.Commons.ExternalProviders.Twitter;
using BravoLia.Commons.ExternalProviders.Twitter.Helpers;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.ViewModels.Messages;
using BravoLia.Runner.Commons.Models.Proxies;
using FFImageLoading.Transformations;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using MvvmCross.Plugin.Messenger;
using System.Collections.Generic;


namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareTwitterSettingsViewModel : BaseViewModel
    {
        #region Private Members

        private readonly IMvxNavigationService _navigationService;

        #endregion

        #region LifeCycle

        public ShareTwitterSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        public void Init()
        {
            // This is not awaited, so Init returns immediately and the profile fields update once
            // the fetch ends.
            Task.Run(async () =>
            {
                await LoadProfile();
            });
        }

        #endregion

        #region Bindings
        #region Properties

        /// <summary>
        /// This value stays "---" until a profile loads, and for good if loading fails.
        /// </summary>
        private string _nameProfile = "---";

        public string NameProfile
        {
            get { return _nameProfile; }
            set { SetProperty(ref _nameProfile, value); }
        }

        private string _imageProfile;

        public string ImageProfile
        {
            get { return _imageProfile; }
            set { SetProperty(ref _imageProfile, value); }
        }

        /// <summary>
        /// The one CircleTransformation makes FFImageLoading crop the bound profile image to a
        /// circle.
        /// </summary>
        private List<FFImageLoading.Work.ITransformation> imageTransformations = new List<FFImageLoading.Work.ITransformation> { new CircleTransformation() };

        public List<FFImageLoading.Work.ITransformation> ImageTransformations
        {
            get { return imageTransformations; }
        }

        public bool SharingDefault
        {
            get
            {
                return UserManager.Instance.User.Settings.TwitterSharingDefault;
            }
            set
            {
                // Both notifications are raised because SharingDefault_Text depends on this same
                // flag, and every assignment notifies, even one that repeats the value.
                UserManager.Instance.User.Settings.TwitterSharingDefault = value;
                RaisePropertyChanged(() => SharingDefault);
                RaisePropertyChanged(() => SharingDefault_Text);
            }
        }

        public string SharingDefault_Text
        {
            get
            {
                if (UserManager.Instance.User.Settings.TwitterSharingDefault)
                {
                    return TextSource.GetText("SharingIsEnabled_text");
                }
                return TextSource.GetText("SharingIsDisabled_text");
            }
        }


        public bool LiveActivity
        {
            // Like SharingDefault, this has no backing field and goes straight to
            // LiveActivityTwitter on the user's settings.
            get { return UserManager.Instance.User.Settings.LiveActivityTwitter; }
            set
            {
                UserManager.Instance.User.Settings.LiveActivityTwitter = value;
                RaisePropertyChanged(() => LiveActivity);
            }
        }
        #endregion

        #region Commands

        public MvxCommand DisconnectFromTwitterCommand
        {
            get
            {
                // Each read creates a new MvxCommand that wraps the same handler.
                return new MvxCommand(DisconnectFromTwitterCommandImplementation);
            }
        }

        private async void DisconnectFromTwitterCommandImplementation()
        {
            var answer = await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_TwitterDisconnection"), TextSource.GetText("String_Twitter"), "OK", "Cancel");
            // Only a confirmed answer unlinks Twitter, and the page closes after
            // RemoveLinkedAccount has completed.
            if (answer == true)
            {
                await UserManager.Instance.RemoveLinkedAccount("Twitter");
                await _navigationService.Close(this);
            }
        }
        #endregion
        #endregion

        #region Tools

        private async Task LoadProfile()
        {
            try
            {
                // The token and the secret come from two separate lookups of the same "Twitter"
                // login entry. If that entry is missing, the first lookup throws at AccessToken
                // and the catch below absorbs it.
                string oauth_token = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Twitter").AccessToken;
                string oauth_token_secret = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Twitter").AccessTokenSecret;
                
                // What Client.Instance receives here is the full header that Utils builds from the
                // token, the secret and the ICryptographySecurity service resolved from the IoC
                // container, not the raw token. It stays on the shared Client.Instance after this
                // call.
                Client.Instance.authorizationToken =  Utils.GetAccountSettingsAuthorizationHeader(oauth_token, oauth_token_secret, Mvx.IoCProvider.Resolve<ICryptographySecurity>());
                ProfileData profileData = await Client.Instance.LoadProfile();

                // A null profile leaves NameProfile at "---" and ImageProfile unset.
                if (profileData != null)
                {
                    NameProfile = profileData.Name;
                    ImageProfile = profileData.Picture;
                }
            }
            catch
            {
                //swallow 
            }
            
        }
        #endregion

    }
}
