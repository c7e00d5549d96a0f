/*
 * Backs a setup screen whose pickers edit the next activity's type, equipment, indoor/outdoor mode
 * and music player. The constructor turns the static type catalogs and the players reported by
 * IMusicPlayer into GenericItem lists. Each Selected property finds its item by matching the value
 * stored in LocalSettings.Instance and writes the chosen key back there. Choosing equipment also
 * sets the outdoor flag, which in turn decides the selected mode. SaveCommand writes the settings
 * to local storage and closes the view.
 */
using System.Collections.Generic;
using MvvmCross.Commands;
using System.Linq;
using MvvmCross.Navigation;
using System.Runtime.CompilerServices;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross.Plugin.WebBrowser;
using MvvmCross;
using FluentDateTime;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.ViewModels.Settings
{
    public class SelectActivityEditViewModel : BaseViewModel
    {
        private readonly IMvxNavigationService _navigationService;

        /// <summary>
        /// Field initializers run before the constructor body, so this field and the music player
        /// below are ready for the list-building loops.
        /// </summary>
        IDeviceInformation deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

        private readonly List<GenericItem> _activityTypes = new List<GenericItem>();
        private readonly List<GenericItem> _equipments = new List<GenericItem>();
        private readonly List<GenericItem> _activityModes = new List<GenericItem>();
        private readonly List<GenericItem> _musicPlayersList = new List<GenericItem>();

        private readonly IMusicPlayer _musicplayer = Mvx.IoCProvider.Resolve<IMusicPlayer>();

        public SelectActivityEditViewModel(IMvxNavigationService navigationService) 
            : base("FitnessActivity.json")
        {
            _navigationService = navigationService;

            // Each GenericItem keeps the shown name in String1, the internal name used for
            // matching in String2, an image path under the device's image base path in Image1, and
            // the source entry in ObjectModel.
            foreach (var at in FitnessActivityType.Types)
            {
                // Activity images are named by Id, so base path "img" and Id 3 give
                // "img/Activities/3.png". Equipment and mode images use InternalName instead.
                _activityTypes.Add(new GenericItem()
                {
                    String1 = at.TraslatedName,
                    String2 = at.InternalName,
                    Image1 = string.Format("{0}/Activities/{1}.png", deviceInformation.ImageRepositoryBasePath, at.Id),
                    ObjectModel = at
                });
            }

            foreach (var eq in BravoLia.Commons.Models.TypeLists.EquipmentType.Equipments)
            {
                _equipments.Add(new GenericItem()
                {
                    String1 = eq.TraslatedName,
                    String2 = eq.InternalName,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/Equipments/" + eq.InternalName + ".png",
                    ObjectModel = eq
                });
            }

            foreach (var eq in FitnessActivityMode.Instance)
            {
                _activityModes.Add(new GenericItem()
                {
                    String1 = eq.TraslatedName,
                    String2 = eq.InternalName,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/ActivityModes/" + eq.InternalName + ".png",
                    ObjectModel = eq
                });
            }

            // Each player entry is a pair: the first value is the id saved in MusicPlayerSelected,
            // and the second is the display name. All players share one image.
            foreach (var eq in _musicplayer.EnumeratePlayers())
            {
                _musicPlayersList.Add(new GenericItem()
                {
                    Integer1 = eq.Item1,
                    String1 = eq.Item2,
                    Image1 = deviceInformation.ImageRepositoryBasePath + "/Music/music.png",
                    ObjectModel = eq
                });
            }


        }

        public List<GenericItem> ActivityTypes => _activityTypes;

        /// <summary>
        /// Maps the stored internal name to its activity type, then returns the list item with that
        /// internal name, or null if none matches.
        /// </summary>
        public GenericItem SelectedActivityType
        {
            get
            {
                var selactivitytype = FitnessActivityType.GetTypeByInternalName(LocalSettings.Instance.NewActivity_Type);
                return _activityTypes.Where(a => a.String2 == selactivitytype.InternalName).FirstOrDefault();
            }
            set
            {
                // Stores the item's internal name, the same key the getter looks up.
                LocalSettings.Instance.NewActivity_Type = value.String2;
            }
        }

        public List<GenericItem> Equipments => _equipments;

        public GenericItem SelectedEquipment
        {
            get
            {
                var eq = EquipmentType.GetEquipmentTypeByInternalName(LocalSettings.Instance.NewActivity_Equipment);
                return _equipments.Where(a => a.String2 == eq.InternalName).FirstOrDefault();
            }
            set
            {
                // Equipment "None" marks the activity as outdoor and any other equipment as
                // indoor. The mode getter depends on that flag, so its change is raised here.
                LocalSettings.Instance.NewActivity_Equipment = value.String2;
                if (LocalSettings.Instance.NewActivity_Equipment == "None")
                {
                    LocalSettings.Instance.NewActivity_IsOutdoor = true;
                }
                else
                {
                    LocalSettings.Instance.NewActivity_IsOutdoor = false;
                }
                RaisePropertyChanged(() => SelectedFitnessActivityMode);
            }
        }


        public List<GenericItem> FitnessActivityModeList => _activityModes;

        /// <summary>
        /// Derived entirely from NewActivity_IsOutdoor: false selects the "Indoor" item, and
        /// anything else selects "Outdoor".
        /// </summary>
        public GenericItem SelectedFitnessActivityMode
        {
            get
            {
                if (LocalSettings.Instance.NewActivity_IsOutdoor == false)
                {
                    return _activityModes.Where(a => a.String2 == "Indoor").FirstOrDefault();
                }
                else
                {
                    return _activityModes.Where(a => a.String2 == "Outdoor").FirstOrDefault();
                }
            }
            set
            {
                // Any item whose internal name is not "Outdoor" stores false.
                LocalSettings.Instance.NewActivity_IsOutdoor = value.String2 == "Outdoor" ? true : false;
            }
        }


        public GenericItem SelectedMusicPlayer
        {
            get
            {
                // Matches on the integer player id and returns null when the saved id belongs to
                // no enumerated player.
                return _musicPlayersList.Where(a => a.Integer1 == LocalSettings.Instance.MusicPlayerSelected).FirstOrDefault();
            }
            set
            {
                LocalSettings.Instance.MusicPlayerSelected = value.Integer1;
            }
        }

        public List<GenericItem> MusicPlayersList => _musicPlayersList;

        public string Button_OpenString => SharedTextSource.GetText("String_Open");


        public MvxCommand SaveCommand
        {
            get
            {
                return new MvxCommand(SaveCommandImplementation);
            }
        }

        public MvxCommand OpenMusicPlayerCommand
        {
            get
            {
                return new MvxCommand(OpenMusicPlayerCommandImplementation);
            }
        }

        /// <summary>
        /// The Selected setters have already written into LocalSettings.Instance. This call
        /// persists them to local storage and then closes the view.
        /// </summary>
        public void SaveCommandImplementation()
        {

            LocalSettings.SaveLocalSettingsToLocalStorage();
            _navigationService.Close(this);
        }

        private void OpenMusicPlayerCommandImplementation()
        {
            // Does nothing if no player matches the saved id, since SelectedMusicPlayer is then null.
            var selectedPlayer = SelectedMusicPlayer;
            if (selectedPlayer == null)
            {
                return;
            }
            // Telemetry records the player's display name before the player is started by its id.
            PrinovoTelemetry.SendEvent("button", "open-musicplayer-start-2", selectedPlayer.String1);
            _musicplayer.StartPlayer(selectedPlayer.Integer1);
        }


    }

}
