/*
 * Shows the linked Sensoria account name and edits the user's Sensoria sharing default, with a
 * confirmed disconnect that removes the linked account and closes the page. Init starts
 * LoadProfile in the background; it puts the stored Sensoria token on the shared Sensoria client
 * and copies the returned name into NameProfile. Unlike the Facebook and Runkeeper pages, no
 * picture is loaded.
 */
using BravoLia.Commons.ExternalProviders.Sensoria;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels.Services;
using FFImageLoading.Transformations;
using FFImageLoading.Work;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class ShareSensoriaSettingsViewModel : BaseViewModel
    {
        readonly IMvxNavigationService _navigationService;
        
        /// <summary>
        /// Placeholder kept until a profile load returns data.
        /// </summary>
        private string _nameProfile= "---";

        public ShareSensoriaSettingsViewModel(IMvxNavigationService navigationService) : base("Settings.json")
        {
            _navigationService = navigationService;
        }

        public void Init()
        {
            Task.Run(async () => { await LoadProfile(); });
        }

        public string NameProfile
        {
            get => _nameProfile;
            set => SetProperty(ref _nameProfile, value);
        }
        #region Sensoria

        /// <summary>
        /// Reads and writes the in-memory user settings directly; the setter re-raises
        /// SharingDefault_Text because that text is derived from the same flag.
        /// </summary>
        public bool SharingDefault
        {
            get => UserManager.Instance.User.Settings.SensoriaSharingDefault;

            set
            {
                UserManager.Instance.User.Settings.SensoriaSharingDefault = value;
                RaisePropertyChanged(() => SharingDefault);
                RaisePropertyChanged(() => SharingDefault_Text);
            }
        }
        public string SharingDefault_Text
        {
            get
            {
                if (!UserManager.Instance.User.Settings.SensoriaSharingDefault)
                    return TextSource.GetText("SharingIsDisabled_text");
                else
                    return TextSource.GetText("SharingIsEnabled_text");
            }
        }
        public MvxCommand DisconnectFromSensoriaCommand => new MvxCommand(DisconnectFromSensoriaCommandImplementation);
        private async void DisconnectFromSensoriaCommandImplementation()
        {
            // Cancelling the dialog leaves the linked account and the page untouched.
            if (await Mvx.IoCProvider.Resolve<IUserInteraction>().ConfirmAsync(TextSource.GetText("String_SensoriaDisconnection"), TextSource.GetText("String_Sensoria"), "OK", "Cancel"))
            {
                await UserManager.Instance.RemoveLinkedAccount("Sensoria");
                await _navigationService.Close(this);
            }
        }
        private async Task LoadProfile()
        {
            try
            {
                // The token must be on the shared client before the fetch; a missing Sensoria
                // login or a failed call ends in the empty catch, keeping the placeholder name.
                Client.Instance.authorizationToken = UserManager.Instance.User.UserSocialLogins.FirstOrDefault(p => p.LoginProvider == "Sensoria").AccessToken;
                var data = await Client.Instance.LoadProfile();
                if (data != null)
                {
                    NameProfile = data.Name;
                }
            }
            catch
            {
            }
        }
        #endregion
    }
}
