using System;
using System.Globalization;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    /// <summary>
    /// The user's profile. Each change is stored with the user at once and queued for the cloud,
    /// since the screen closes without a save step.
    /// </summary>
    public class UserSettingsViewModel : BaseViewModel
    {
        public UserSettingsViewModel() : base("Settings.json")
        {
        }

        /// <summary>
        /// The weight in the user's weight unit; text that is not a positive number leaves the
        /// stored weight as it is, and the field then shows it again.
        /// </summary>
        public string Weight
        {
            get
            {
                var user = UserManager.Instance.User;
                if (!user.Weight.HasValue)
                    return string.Empty;
                return Converters.Weight_ToUnits((UnitTypeWeight.UnitWeightTypeEnum)user.UnitsWeight, user.Weight).ToString("0.#", CultureInfo.CurrentCulture);
            }
            set
            {
                if (float.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out float weight) && weight > 0)
                {
                    var user = UserManager.Instance.User;
                    user.Weight = Converters.Weight_FromUnit((UnitTypeWeight.UnitWeightTypeEnum)user.UnitsWeight, weight);
                    SaveUser();
                }
                RaisePropertyChanged(() => Weight);
            }
        }

        public DateTime? Birthday
        {
            get => UserManager.Instance.User.Birthday;
            set
            {
                UserManager.Instance.User.Birthday = value;
                SaveUser();
                RaisePropertyChanged(() => Birthday);
            }
        }

        private void SaveUser()
        {
            UserManager.SaveUserToLocalStorage();
            BackgroundSyncManager.Instance.Push(new RequestUpdateUserData());
            BackgroundSyncManager.Instance.ExecuteAsync();
        }
    }
}
