/*
 * Shows the linked Runkeeper profile and edits the user's Runkeeper sharing default and
 * live-activity setting. Both settings are read from and written straight to
 * UserManager.Instance.User.Settings, with change notifications raised by hand because no backing
 * field exists here. Init loads the profile in the background, placing the stored Runkeeper token
 * on the shared Runkeeper client before fetching. The disconnect command removes the linked
 * account and closes the page after confirmation.
 */
using BravoLia.Commons.ExternalProviders.RunKeeper;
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

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareRunkeeperSettingsViewModel : BaseViewModel
    {
        readonly IMvxNavigationService _navigationService;
        

        private List<ITransformation> imageTransformations= new List<ITransformation>() { new CircleTransformation() };

        private string _imageProfile;

        /// <summary>
        /// Placeholder name kept until a profile load succeeds.
        /// </summary>
        private string _nameProfile = "---";

        public ShareRunkeeperSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        public void Init()
        {
            // Fire-and-forget: Init returns before the profile arrives, and bindings update
            // through the property setters.
            Task.Run(async () => { await LoadProfile(); });
        }

        public string NameProfile
        {
            get => _nameProfile;
            set => SetProperty(ref _nameProfile, value);
        }

        public string ImageProfile
        {
            get => _imageProfile;
            set => SetProperty(ref _imageProfile, value);
        }

        public List<ITransformation> ImageTransformations { get => imageTransformations; }


        #region RUnKeeper

        /// <summary>
        /// The setter also raises SharingDefault_Text, whose wording is derived from this same
        /// flag.
        /// </summary>
        public bool SharingDefault
        {
            get => UserManager.Instance.User.Settings.RunkeeperSharingDefault;

            set
            {
                UserManager.Instance.User.Settings.RunkeeperSharingDefault = value;
                RaisePropertyChanged(() => SharingDefault);
                RaisePropertyChanged(() => SharingDefault_Text);
            }
        }
        /// <summary>
        /// Only changes the in-memory user settings; nothing here saves them.
        /// </summary>
        public bool LiveActivity
        {
            get => UserManager.Instance.User.Settings.LiveActivity_RunKeeper;
            set
            {
                UserManager.Instance.User.Settings.LiveActivity_RunKeeper = value;
                RaisePropertyChanged(() => LiveActivity);
               
            }
        }
        public string SharingDefault_Text
        {
            get
            {
                if (!UserManager.Instance.User.Settings.RunkeeperSharingDefault)
                    return TextSource.GetText("SharingIsDisabled_text");
                else
                    return TextSource.GetText("SharingIsEnabled_text");
            }
        }
        public MvxCommand DisconnectFromRunkeeperCommand => new MvxCommand(DisconnectFromRunkeeperCommandImplementation);
        /// <summary>
        /// The linked account is removed and the page closed only after the user confirms the
        /// dialog.
        /// </summary>
        private async void DisconnectFromRunkeeperCommandImplementation()
        {
            if (await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_RunKeeperDisconnection"), TextSource.GetText("String_RunKeeper"), "OK", "Cancel"))
            {
                await UserManager.Instance.RemoveLinkedAccount("Runkeeper");
                await _navigationService.Close(this);
            }
        }
        private async Task LoadProfile()
        {
            try
            {
                // With no Runkeeper login the lookup yields null and the access throws; that and
                // any fetch failure are swallowed, so the placeholder name and empty image stay.
                Client.Instance.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Runkeeper").AccessToken;
                var data = await Client.Instance.LoadProfile();
                if (data != null)
                {
                    NameProfile = data.Name;
                    ImageProfile = data.Picture;
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
