using System.Collections.Generic;
using MvvmCross.Commands;
using MvvmCross.Navigation;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// The first share screen: one switch a figure of the activity (time, distance, heart rate,
    /// cadence, power) chooses whether it goes into the share; the switches carry the field names
    /// in their tags.
    /// </summary>
    public class ShareFitnessActivityViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        private readonly List<string> _sharedFields = new List<string>();

        public ShareFitnessActivityViewModel(IMvxNavigationService navigationService) : base("FitnessActivity.json")
        {
            _navigationService = navigationService;
        }

        public MvxCommand<string> EnableSharingCommand => new MvxCommand<string>(EnableSharingCommandImplementation);

        public MvxCommand<string> DisableSharingCommand => new MvxCommand<string>(DisableSharingCommandImplementation);

        public MvxCommand NotNowCommand => new MvxCommand(NotNowCommandImplementation);

        private void EnableSharingCommandImplementation(string field)
        {
            if (!_sharedFields.Contains(field))
                _sharedFields.Add(field);
        }

        private void DisableSharingCommandImplementation(string field)
        {
            _sharedFields.Remove(field);
        }

        private void NotNowCommandImplementation()
        {
            _navigationService.Close(this);
        }
    }
}
