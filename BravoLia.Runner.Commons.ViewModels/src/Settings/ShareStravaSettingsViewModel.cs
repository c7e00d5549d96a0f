/*
 * Shows the Strava account linked to the current user: its profile name and picture, a
 * default-sharing switch, and a disconnect command. Init starts LoadProfile in the background and
 * does not wait for it. LoadProfile puts the stored Strava access token on Client.Instance,
 * fetches the profile and copies its name and picture into the bound properties. Any failure
 * leaves them at "---" and null. SharingDefault reads and writes StravaSharingDefault on
 * UserManager's current user settings directly.
 */
using System.Linq;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders;
using BravoLia.Commons.ExternalProviders.Strava;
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

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareStravaSettingsViewModel : BaseViewModel
    {
        #region Private Members

        private readonly IMvxNavigationService _navigationService;

        #endregion

        #region LifeCycle

        public ShareStravaSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        public void Init()
        {
            // Init does not await this, so it returns at once and NameProfile and ImageProfile
            // update when the fetch completes.
            Task.Run(async () =>
            {
                await LoadProfile();
            });
        }

        #endregion

        #region Bindings
        #region Properties

        /// <summary>
        /// The dashes show while loading and remain if no profile arrives.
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
        /// This list is created once and holds one circle crop that FFImageLoading applies to the
        /// bound picture.
        /// </summary>
        private readonly List<FFImageLoading.Work.ITransformation> imageTransformations = new List<FFImageLoading.Work.ITransformation> { new CircleTransformation() };

        public List<FFImageLoading.Work.ITransformation> ImageTransformations
        {
            get { return imageTransformations; }
        }

        public bool SharingDefault
        {
            get
            {
                return UserManager.Instance.User.Settings.StravaSharingDefault;
            }
            set
            {
                // This writes straight into the user's settings object. Both properties are raised
                // because SharingDefault_Text is derived from the same flag, and every set
                // notifies, even when the value is unchanged.
                UserManager.Instance.User.Settings.StravaSharingDefault = value;
                RaisePropertyChanged(() => SharingDefault);
                RaisePropertyChanged(() => SharingDefault_Text);
            }
        }

        public string SharingDefault_Text
        {
            get
            {
                if (UserManager.Instance.User.Settings.StravaSharingDefault)
                {
                    return TextSource.GetText("SharingIsEnabled_text");
                }
                return TextSource.GetText("SharingIsDisabled_text");
            }
        }
        #endregion

        #region Commands

        public MvxCommand DisconnectFromStravaCommand
        {
            get
            {
                // A new command object is built on each read of this property.
                return new MvxCommand(DisconnectFromStravaCommandImplementation);
            }
        }

        private async void DisconnectFromStravaCommandImplementation()
        {
            var answer = await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_StravaDisconnection"), TextSource.GetText("String_Strava"), "OK", "Cancel");
            // Cancelling does nothing. OK removes the Strava link first and only then closes this
            // page.
            if (answer == true)
            {
                await UserManager.Instance.RemoveLinkedAccount("Strava");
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
                // The token goes onto the shared Client.Instance, so it remains set there after
                // this call. A user with no "Strava" login makes FirstOrDefault return null, so
                // reading AccessToken throws and the catch below handles it.
                Client.Instance.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Strava").AccessToken;
                ProfileData profileData = await Client.Instance.LoadProfile();
                // When no profile comes back, the "---" default and the null picture remain.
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
