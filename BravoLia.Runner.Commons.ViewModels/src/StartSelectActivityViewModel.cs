/*
 * Shows the activity setup chosen for the next workout. Each property reads the current selection
 * from LocalSettings on every get and maps it to a translated label or to an image path under the
 * device's image base path. Nothing is cached, so the view sees changed settings only after
 * RefreshUI raises the notifications. EditCommand opens the screen where those selections are
 * edited.
 */
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using System;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class StartSelectActivityViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Both services are resolved from the IoC container during field initialization, before
        /// the constructor body runs.
        /// </summary>
        private IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();
        private IMusicPlayer _musicplayer = Mvx.IoCProvider.Resolve<IMusicPlayer>();

        public StartSelectActivityViewModel(IMvxNavigationService navigationService) : base( "MainPage.json")
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Tells the view to re-read every displayed property. Each getter recomputes its value
        /// from the settings at that moment.
        /// </summary>
        public void RefreshUI()
        {
            RaisePropertyChanged(() => SelectedActivityTypeImage);
            RaisePropertyChanged(() => SelectedEquipmentImage);
            RaisePropertyChanged(() => SelectedFitnessActivityModeImage);
            RaisePropertyChanged(() => SelectedActivityTypeText);
            RaisePropertyChanged(() => SelectedEquipmentText);
            RaisePropertyChanged(() => SelectedFitnessActivityModeText);
            RaisePropertyChanged(() => ShowEquipment);
            RaisePropertyChanged(() => SelectedMusicPlayerText);
            RaisePropertyChanged(() => SelectedMusicPlayerImage);
        }


        public string SelectedActivityTypeImage
        {
            get
            {
                // The file is named after the activity type's Id, found by the internal name
                // stored in settings, giving "{base}/Activities/{Id}.png".
                return $"{deviceInformation.ImageRepositoryBasePath}/Activities/{FitnessActivityType.GetTypeByInternalName(LocalSettings.Instance.NewActivity_Type).Id}.png";
            }
        }

        public string SelectedActivityTypeText
        {
            get
            {
                return FitnessActivityType.GetTypeByInternalName(LocalSettings.Instance.NewActivity_Type).TraslatedName;
            }
        }

        public string SelectedEquipmentImage
        {
            get
            {
                // Unlike the activity image, this uses the stored internal name itself as the file
                // name.
                return deviceInformation.ImageRepositoryBasePath + "/Equipments/" + LocalSettings.Instance.NewActivity_Equipment + ".png";
            }
        }

        public string SelectedEquipmentText
        {
            get
            {
                return EquipmentType.GetEquipmentTypeByInternalName(LocalSettings.Instance.NewActivity_Equipment).TraslatedName;
            }
        }

        public string SelectedFitnessActivityModeImage
        {
            get
            {
                // The mode is chosen from the stored outdoor flag, and the file is named after
                // that mode's internal name.
                return deviceInformation.ImageRepositoryBasePath + "/ActivityModes/" + FitnessActivityMode.GetByIsOutdoor(LocalSettings.Instance.NewActivity_IsOutdoor).InternalName + ".png";
            }
        }
        public string SelectedFitnessActivityModeText
        {
            get
            {
                return FitnessActivityMode.GetByIsOutdoor(LocalSettings.Instance.NewActivity_IsOutdoor).TraslatedName;
            }
        }

        public bool ShowEquipment
        {
            get
            {
                // Equipment is hidden when no equipment is stored, when "None" is stored, or when
                // the translated name is empty.
                return
                    !string.IsNullOrEmpty(SelectedEquipmentImage)
                    && !string.IsNullOrEmpty(SelectedEquipmentText)
                    && LocalSettings.Instance.NewActivity_Equipment != null
                    && LocalSettings.Instance.NewActivity_Equipment != "None";
            }
        }

        public string SelectedMusicPlayerText
        {
            get { return SelectedMusicPlayer.Item2; }
        }
        /// <summary>
        /// Players are (id, name) pairs, matched by id against the stored choice. When nothing
        /// matches, it falls back to the first entry, so the list must hold at least one player.
        /// </summary>
        private Tuple<int, string> SelectedMusicPlayer
        {
            get
            {
                var availablePlayers = _musicplayer.EnumeratePlayers();
                var selectedPlayer = availablePlayers.Where(a => a.Item1 == LocalSettings.Instance.MusicPlayerSelected).FirstOrDefault();
                if (selectedPlayer == null)
                    selectedPlayer = availablePlayers[0];
                return selectedPlayer;
            }
        }
        public string SelectedMusicPlayerImage
        {
            get
            {
                // The same image is used whatever player is selected.
                return deviceInformation.ImageRepositoryBasePath + "/Music/music.png";
            }
        }
        public MvxCommand EditCommand => new MvxCommand(EditCommandImplementation);

        private void EditCommandImplementation()
        {
            // Navigation is started without being awaited.
            _navigationService.Navigate<SelectActivityEditViewModel>();
        }
    }
}
