/*
 * Shows the linked Facebook profile's name and picture and lets the user disconnect the account.
 * LoadProfile copies the stored Facebook access token from the current user's social logins onto
 * the shared Facebook client and fetches the profile. Init runs it in the background, and
 * ConnectFacebook runs it after a successful link and user refresh. FacebookIsConnected needs both
 * a linked account and a loaded picture, so the name and image setters re-raise it.
 */
using BravoLia.Commons.ExternalProviders.Facebook;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Services;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareFacebookSettingsViewModel : BaseViewModel
    {
        readonly IMvxNavigationService _navigationService;
        

        private List<ITransformation> imageTransformations= new List<ITransformation>() { new CircleTransformation() };

        private string _imageProfile;

        /// <summary>
        /// Placeholder shown until a profile load sets the real name.
        /// </summary>
        private string _nameProfile = "---";

        public ShareFacebookSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
            
        }

        public void Init()
        {
            // Starts the load on the thread pool and returns at once; its result is discarded.
            Task.Run(async () => { return await LoadProfile(); });
        }

        public string NameProfile
        {
            get => _nameProfile;
            set
            {
                SetProperty(ref _nameProfile, value);
                RaisePropertyChanged(() => FacebookIsConnected);
            }
        }

        public string ImageProfile
        {
            get => _imageProfile;
            set
            {
                SetProperty(ref _imageProfile, value);
                RaisePropertyChanged(() => FacebookIsConnected);
            }
        }

        public List<ITransformation> ImageTransformations { get => imageTransformations; }
        public bool FacebookIsConnected { get => UserManager.Instance.FacebookIsConnected && !string.IsNullOrEmpty(ImageProfile); }

        #region Facebook

        public MvxCommand DisconnectFromFacebookCommand => new MvxCommand(DisconnectFromFacebookCommandImplementation);
        /// <summary>
        /// The user info refresh must finish before LoadProfile, which reads the Facebook token
        /// from the refreshed social logins; a failed connect leaves the page unchanged.
        /// </summary>
        public async void ConnectFacebook(string accessToken, string refreshToken)
        {
            bool connected = await Proxy.ConnectWithFacebook(accessToken, refreshToken);
            if(connected)
            {
                await UserManager.Instance.RefreshUserInfo();
                await LoadProfile();
            }
        }

        private async void DisconnectFromFacebookCommandImplementation()
        {
            // Nothing is removed or closed unless the user confirms.
            if (await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_FacebookDisconnection"), TextSource.GetText("String_Facebook"), "OK", "Cancel"))
            {
                await UserManager.Instance.RemoveLinkedAccount("Facebook");
                await _navigationService.Close(this);
            }
        }

        private async Task<bool> LoadProfile()
        {
            try
            {
                // The token must be set on the shared client before LoadProfile; with no Facebook
                // login the lookup returns null and the access throws, which the catch turns into
                // false.
                Client.Instance.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Facebook").AccessToken;
                var data = await Client.Instance.LoadProfile();
                if (data != null)
                {
                    NameProfile = data.Name;
                    ImageProfile = data.Picture;
                    return true;
                }
            }
            catch
            {
            }
            // Reached on a null profile or any exception, leaving name and image as they were.
            return false;
        }


        #endregion
    }
}
