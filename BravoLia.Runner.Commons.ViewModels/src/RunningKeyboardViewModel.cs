/*
 * Backs the in-run control panel: button visibility flags derived from RunningDataContext's
 * running status and speaking state, toggles stored in user and local settings, the selected music
 * player, and commands for pause, resume, stop, speak-now, music and the premium page. The
 * constructor hooks _updateButtons to RunningScheduler's OnUpdateUIFast event, so each scheduler
 * tick re-raises the visibility flags while the device is interactive. ViewDestroy detaches the
 * handler once the view finishes. Pause and resume refresh the flags straight after the data
 * context call completes rather than waiting for the next tick.
 */
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Running;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System;
using System.Linq;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class RunningKeyboardViewModel : BaseViewModel
    {
        #region Members

        /// <summary>
        /// Read on every tick; IsInteractive decides whether bindings are refreshed at all.
        /// </summary>
        IBatteryManager batteryManager;
        private readonly IMvxNavigationService _navigationService;
        /// <summary>
        /// Resolved as a field initializer, so it is set before the constructor body runs.
        /// </summary>
        private IMusicPlayer _musicplayer = Mvx.IoCProvider.Resolve<IMusicPlayer>();

        #endregion

                
        #region Constructor

        public RunningKeyboardViewModel(IMvxNavigationService navigationService) : base("Running.json")
        {
            _navigationService = navigationService;
            batteryManager = Mvx.IoCProvider.Resolve<IBatteryManager>();
            // Subscribes to the scheduler singleton; the handler is removed in ViewDestroy when
            // the view finishes.
            RunningScheduler.Instance.OnUpdateUIFast += _updateButtons;
        }

        public override void ViewDestroy(bool viewFinishing = true)
        {
            // A destroy that is not finishing keeps the handler attached, so this instance goes on
            // receiving ticks.
            if (viewFinishing)
            {
                RunningScheduler.Instance.OnUpdateUIFast -= _updateButtons;
            }

            base.ViewDestroy(viewFinishing);
        }

        /// <summary>
        /// Only these five properties are re-raised; Autopause, Mute and MusicplayerName are not,
        /// so changes made outside their own setters reach the view only when it rebinds.
        /// </summary>
        private void _updateButtons()
        {
            if (this.batteryManager.IsInteractive)
            {
                RaisePropertyChanged(() => this.ShowResume);
                RaisePropertyChanged(() => this.ShowPause);
                RaisePropertyChanged(() => this.ShowSpeakNow);
                RaisePropertyChanged(() => this.IsPremium);
                RaisePropertyChanged(() => this.TakeMeHome);
            }
        }

        #endregion

       
        #region Properties

        /// <summary>
        /// Resume and Pause overlap on the suspended status: paused shows Resume only, running
        /// shows Pause only, and suspended shows both.
        /// </summary>
        public bool ShowResume
        {
            get
            {
                return (RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_PAUSED || RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_SUSPENDED);
            }
        }

        public bool ShowPause
        {
            get
            {
                return (RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_RUNNING || RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_SUSPENDED);
            }
        }

        public bool ShowSpeakNow
        {
            get
            {
                return !(RunningDataContext.Instance.IsSpeaking);
            }
        }

        public bool Autopause
        {
            get { return UserManager.Instance.User.Settings.AutoPauseRunKeeper; }
            set
            {
                UserManager.Instance.User.Settings.AutoPauseRunKeeper = value;
            }
        }

        public bool Mute
        {
            get { return !(UserManager.Instance.User.Settings.Audio_Cue); }
            // Stored inverted: setting Mute to true writes false to Audio_Cue.
            set
            {
                UserManager.Instance.User.Settings.Audio_Cue = !value;
            }
        }

        public bool TakeMeHome
        {
            get { return LocalSettings.Instance.TakeMeHome; }
            set
            {
                LocalSettings.Instance.TakeMeHome = value;
            }
        }

        public bool IsPremium => UserManager.Instance.User.IsPremium;

        /// <summary>
        /// Looks up the player whose Item1 matches MusicPlayerSelected and falls back to the first
        /// entry, so EnumeratePlayers must return at least one player. Players are enumerated again
        /// on every read.
        /// </summary>
        public Tuple<int, string> Musicplayer
        {
            get
            {                
                var list = _musicplayer.EnumeratePlayers();
                var current = list.Where(a => a.Item1 == LocalSettings.Instance.MusicPlayerSelected).FirstOrDefault();

                if (current == null)
                {
                    current = list[0];
                }

                return current;
            }
        }

        /// <summary>
        /// Joins the localized String_Open text and the player name with one space, reading
        /// Musicplayer once more.
        /// </summary>
        public string MusicplayerName => SharedTextSource.GetText("String_Open") + " " + this.Musicplayer.Item2;
        
        #endregion



        #region Commands

        /// <summary>
        /// Each read builds a new command object around the same private method.
        /// </summary>
        public MvxCommand PauseCommand
        {
            get { return new MvxCommand(new Action(PauseCommandImplementation)); }
        }

        public MvxCommand ResumeCommand
        {
            get { return new MvxCommand(new Action(ResumeCommandImplementation)); }
        }

        public MvxCommand StopCommand
        {
            get { return new MvxCommand(new Action(StopCommandImplementation)); }
        }

        public MvxCommand SpeakNowCommand
        {
            get { return new MvxCommand(new Action(SpeakNowCommandImplementation)); }
        }

        public MvxCommand OpenMusicplayerCommand => new MvxCommand(new Action(OpenMusicplayerCommandImplementation));

        public MvxCommand GoToPremiumPageCommand => new MvxCommand(new Action(GoToPremiumPageCommandImplementation));

        #endregion


        #region Implementation Commands

        /// <summary>
        /// async void lets the command call it; the button refresh runs only after Pause completes.
        /// </summary>
        private async void PauseCommandImplementation()
        {
            await RunningDataContext.Instance.Pause();
            this._updateButtons();
        }

        private async void ResumeCommandImplementation()
        {
            await RunningDataContext.Instance.Resume();
            this._updateButtons();
        }

        /// <summary>
        /// Stops the scheduler and background activity before leaving, then closes this screen and
        /// opens FitnessActivityViewModel with the current activity's LocalId, read after the stop.
        /// </summary>
        private void StopCommandImplementation()
        {
            RunningScheduler.Instance.Stop();
            Mvx.IoCProvider.Resolve<IBackgroundService>().StopActivity();
            this._navigationService.Close(this);
            this._navigationService.Navigate <FitnessActivityViewModel, Guid>(RunningDataContext.Instance.FitnessActivity.LocalId);
        }

        /// <summary>
        /// No immediate refresh here, so ShowSpeakNow changes on the next interactive tick.
        /// </summary>
        private async void SpeakNowCommandImplementation()
        {
            await RunningDataContext.Instance.SpeakNow();
        }

        private void OpenMusicplayerCommandImplementation()
        {
            // The telemetry event carries the player's name; the player itself is started by its
            // Item1 id.
            PrinovoTelemetry.SendEvent("button", "open-musicplayer-running", this.Musicplayer.Item2);
            _musicplayer.StartPlayer(this.Musicplayer.Item1);
        }
        private void GoToPremiumPageCommandImplementation()
        {
            this._navigationService.Navigate<PremiumViewModel>();
        }
        

        #endregion
    }
}
