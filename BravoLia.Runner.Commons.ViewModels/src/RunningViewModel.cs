/*
 * Drives the screen shown while an activity is being recorded, using the singletons
 * RunningDataContext, RunningScheduler and UserManager. It exposes their state as bindable
 * properties and moves the user through three stages: waiting for a usable GPS fix, an optional
 * spoken countdown, and then starting the activity and its schedulers. The flow starts in
 * OnResume, directly or through ResumeCommandUI. Prepare must run first if the countdown is to be
 * suppressed. Cancel, skip and force-start commands only set flags, which the polling loops of the
 * tuning and countdown stages read on their next pass. The stop command ends the recording, closes
 * this screen and opens either the share screen or the edit screen.
 */
using System;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading.Tasks;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Running;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Commons.ViewModels
{
    public class RunningViewModel : BaseViewModel<bool>
    {
        public bool IsOutdoorActivity => LocalSettings.Instance.NewActivity_IsOutdoor;

        /// <summary>
        /// Raised on every pass of the GPS tuning loop with the position just read, which may be
        /// null, so views can redraw outside of data binding.
        /// </summary>
        public delegate void UpdateUIWithourBinding(GpsPosition position);
        public event UpdateUIWithourBinding OnUpdateUIForGPSTuning;

        /// <summary>
        /// Starts true, so ShowIsAskingStopCommand does nothing until _jumpToRun clears it or the
        /// countdown is cancelled.
        /// </summary>
        private bool _isContdownRunning = true;

        private bool _isGPSTuningEnabled = true;

        /// <summary>
        /// Set by Prepare. When true, OnResume goes straight to _jumpToRun after GPS tuning, with
        /// no countdown.
        /// </summary>
        private bool _forceNoCountdown;

        private readonly IBackgroundService backgroundService = null;
        private readonly IBatteryManager batteryManager = null;

        private readonly IMvxNavigationService _navigationService = null;

        public RunningViewModel(IMvxNavigationService navigationService)
            : base("Running.json")
        {
            _navigationService = navigationService;
            // Resolved once and kept here, but StopCommandImplementation and _jumpToRun resolve
            // IBackgroundService again from the container instead of using this field.
            backgroundService = Mvx.IoCProvider.Resolve<IBackgroundService>();
            batteryManager = Mvx.IoCProvider.Resolve<IBatteryManager>();
            IsAskingStop = false;
        }

        /// <summary>
        /// MvvmCross calls Prepare with the navigation parameter before the view model is shown, so
        /// the flag is in place before OnResume runs.
        /// </summary>
        public override void Prepare(bool ForceNoCountdown)
        {
            _forceNoCountdown = ForceNoCountdown;
        }

        private GpsPosition _lastGPSTuningPosition = null;

        public GpsPosition LastGPSTuningPosition
        {
            get
            {
                return _lastGPSTuningPosition;
            }
            set
            {
                // There is no equality check, so every assignment, including of the same position
                // or of null, re-raises all ten level properties that are computed from this
                // position.
                _lastGPSTuningPosition = value;
                RaisePropertyChanged(() => Gps_Level1_Tuning);
                RaisePropertyChanged(() => Gps_Level2_Tuning);
                RaisePropertyChanged(() => Gps_Level3_Tuning);
                RaisePropertyChanged(() => Gps_Level4_Tuning);
                RaisePropertyChanged(() => Gps_Level5_Tuning);

                RaisePropertyChanged(() => Gps_Level1);
                RaisePropertyChanged(() => Gps_Level2);
                RaisePropertyChanged(() => Gps_Level3);
                RaisePropertyChanged(() => Gps_Level4);
                RaisePropertyChanged(() => Gps_Level5);
            }
        }
        /// <summary>
        /// These plain names return the same values as the matching _Tuning properties, so bindings
        /// to either name show identical bars.
        /// </summary>
        public bool Gps_Level1 => Gps_Level1_Tuning;
        public bool Gps_Level2 => Gps_Level2_Tuning;
        public bool Gps_Level3 => Gps_Level3_Tuning;
        public bool Gps_Level4 => Gps_Level4_Tuning;
        public bool Gps_Level5 => Gps_Level5_Tuning;

        /// <summary>
        /// The thresholds are cumulative, and a smaller Accuracy lights more bars. For example,
        /// Accuracy 12 gives levels 1 to 3 true (12 &lt;= 50, 30, 15) and levels 4 and 5 false. A
        /// null position turns every level off.
        /// </summary>
        public bool Gps_Level1_Tuning => LastGPSTuningPosition != null && LastGPSTuningPosition.Accuracy <= 50;
        public bool Gps_Level2_Tuning => LastGPSTuningPosition != null && LastGPSTuningPosition.Accuracy <= 30;
        public bool Gps_Level3_Tuning => LastGPSTuningPosition != null && LastGPSTuningPosition.Accuracy <= 15;
        public bool Gps_Level4_Tuning => LastGPSTuningPosition != null && LastGPSTuningPosition.Accuracy <= 10;
        public bool Gps_Level5_Tuning => LastGPSTuningPosition != null && LastGPSTuningPosition.Accuracy <= 4;

        /// <summary>
        /// Paused covers both a manual pause and a suspension, while AutoPaused is true only for
        /// the suspended status.
        /// </summary>
        public bool Activity_Paused => RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_PAUSED || RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_SUSPENDED;
        public bool Activity_AutoPaused => RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_SUSPENDED;
        public bool Activity_Running => RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_RUNNING;
        public bool Activity_Live => UserManager.Instance.User.Settings.LiveActivity;
        public bool IsSpeaking => RunningDataContext.Instance.IsSpeaking;
        public bool PedometerDetected => RunningDataContext.Instance.CurrentPedometer != null;
        /// <summary>
        /// This is a constant false, so any smartwatch indicator bound to it stays hidden.
        /// </summary>
        public bool SmartwatchDetected => false;
        public bool BarometerDetected => RunningDataContext.Instance.CurrentGpsDevice != null && RunningDataContext.Instance.CurrentGpsDevice.IsBarometerSupported();
        public bool HeartRateDetected => RunningDataContext.Instance.CurrentHeartRate.HasValue;

        public string HeartRateBatteryLevel
        {
            get
            {
                // Returns an empty string when no battery level is known. A level of 85 gives
                // "85%".
                string hrbl = "";
                if (RunningDataContext.Instance.CurrentHeartRateBatteryLevel.HasValue)
                    hrbl += RunningDataContext.Instance.CurrentHeartRateBatteryLevel.ToString() + "%";

                return hrbl;
            }
        }
        public int Page { get; set; }

        public bool IsAskingStop { get; set; }
        /// <summary>
        /// A suspended activity shows Pause rather than Resume, because only STATUS_PAUSED enables
        /// ShowResume.
        /// </summary>
        public bool ShowResume => RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_PAUSED;
        public bool ShowPause => RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_RUNNING || RunningDataContext.Instance.RunningStatus == RunningStatus.STATUS_SUSPENDED;
        /// <summary>
        /// Each of these yields 1.0 for the selected page and 0.1 for the others. Page 0 is set by
        /// the dashboard command, 1 by the map command and 2 by the buttons command.
        /// </summary>
        public double IsPage1Selected => Page == 0 ? 1.0 : 0.1;
        public double IsPage2Selected => Page == 1 ? 1.0 : 0.1;
        public double IsPage3Selected => Page == 2 ? 1.0 : 0.1;
        public bool IsContdownRunning
        {
            get => _isContdownRunning;
            set
            {
                _isContdownRunning = value;
                RaisePropertyChanged(() => IsContdownRunning);
            }
        }

        public bool IsGPSTuningEnabled
        {
            get => _isGPSTuningEnabled;
            set
            {
                _isGPSTuningEnabled = value;
                RaisePropertyChanged(() => IsGPSTuningEnabled);
            }
        }

        public bool IsGPSTuningSkipped { get; set; }

        public int ActualCountdownNumber { get; set; }
        /// <summary>
        /// The countdown loop ticks 20 times per counted number at 50 ms each, so
        /// ActualCountdownNumber grows toward this target. A setting of 5 gives a target of 100.
        /// </summary>
        public int TargetCountdownNumber => UserManager.Instance.User.Settings.SelectedCountDown * 20;

        public int CountdownNumber { get; set; }
        /// <summary>
        /// Zero or a negative value displays as an empty string, which is what the view shows
        /// during the last second of the countdown.
        /// </summary>
        public string CountdownString => CountdownNumber > 0 ? CountdownNumber.ToString() : "";

        /// <summary>
        /// CountDownForceStart, CountDownCancel and GPSTuningCancel are only read by the polling
        /// loops in _countdown and runGPSTuningStep. Setting them has no effect outside those
        /// stages.
        /// </summary>
        public bool CountDownForceStart { get; set; }
        public bool CountDownCancel { get; set; }

        public bool GPSTuningCancel { get; set; }

        /// <summary>
        /// Each property get builds a new command instance. Nothing here caches them.
        /// </summary>
        public MvxCommand ShowDashboardCommand => new MvxCommand(ShowDashboardCommandImplementation);
        public MvxCommand ShowMapCommand => new MvxCommand(ShowMapCommandImplementation);
        public MvxCommand ShowButtonsCommand => new MvxCommand(ShowButtonsCommandImplementation);
        public MvxCommand ShowIsAskingStopCommand => new MvxCommand(ShowIsAskingStopCommandImplementation);

        public MvxCommand StopCommand => new MvxCommand(StopCommandImplementation);
        public MvxCommand ResumeCommand => new MvxCommand(ResumeCommandImplementation);
        public MvxCommand PauseCommand => new MvxCommand(PauseCommandImplementation);

        public MvxCommand ForceStartCommand => new MvxCommand(ForceStartCommandImplementation);
        public MvxCommand CancelCountDownCommand => new MvxCommand(CancelCountdownCommandImplementation);
        public MvxCommand CancelGPSTuningCommand => new MvxCommand(CancelGPSTuningCommandImplementation);
        public MvxCommand ResetCountDownCommand => new MvxCommand(ResetCountDownCommandImplementation);

        public MvxCommand<int> ResumeCommandUI => new MvxCommand<int>(ResumeCommandImplementationUI);

        public MvxCommand GPSTuningSkipCommand => new MvxCommand(GPSTuningSkipCommandImplementation);

        /// <summary>
        /// Waits for the data context to change status before clearing the stop prompt, so the
        /// refreshed Pause and Resume buttons reflect the new status.
        /// </summary>
        private async void PauseCommandImplementation()
        {
            await RunningDataContext.Instance.Pause();
            IsAskingStop = false;
            _updateUIButtons();
        }

        private async void ResumeCommandImplementation()
        {
            await RunningDataContext.Instance.Resume();
            IsAskingStop = false;
            _updateUIButtons();
        }

        /// <summary>
        /// The activity id is read first because it is needed for navigation after the background
        /// service and the scheduler are stopped. A NullReferenceException anywhere in the block,
        /// for example when FitnessActivity is null, is reported to telemetry as a repeated stop
        /// and not rethrown.
        /// </summary>
        private async void StopCommandImplementation()
        {
            try
            {
                Guid activityId = RunningDataContext.Instance.FitnessActivity.LocalId;

                Mvx.IoCProvider.Resolve<IBackgroundService>().StopActivity();

                RunningScheduler.Instance.Stop();

                // The screen is closed before sync requests are queued and the follow-up screen
                // opens. Signed-in users go to sharing; other users go to editing with NewActivity
                // false.
                await _navigationService.Close(this);

                BackgroundSyncManager.Instance.Push(new RequestUpdateUserData());
                BackgroundSyncManager.Instance.Push(new RequestSyncActivity());

                if (UserManager.Instance.IsAuthenticated)
                {
                    await this._navigationService.Navigate<ShareFitnessActivityViewModelV2, ShareFitnessActivityViewModelParameters>
                        (
                            new ShareFitnessActivityViewModelParameters()
                            {
                                ItemId = activityId,
                                FromRecordedActivity = true
                            }
                        );
                }
                else
                {
                    await this._navigationService.Navigate<FitnessActivityEditActivityViewModel, FitnessActivityEditActivityViewModelParameters>
                        (
                            new FitnessActivityEditActivityViewModelParameters()
                            {
                                ItemId = activityId,
                                NewActivity = false
                            }
                        );
                }

                PrinovoTelemetry.SendEvent("Activity", "endactivity", "STOP Command");
            }
            catch (NullReferenceException)
            {
                PrinovoTelemetry.SendEvent("Activity", "endactivity", "AGAIN STOP Command");
                PrinovoTelemetry.SendException(new Exception("*PROBABLY* Activity already Stopped"));
            }
        }

        /// <summary>
        /// Ignored while the countdown flag is set. Otherwise it toggles the stop prompt and
        /// refreshes the pause and resume buttons with it.
        /// </summary>
        private void ShowIsAskingStopCommandImplementation()
        {
            if (IsContdownRunning)
                return;

            IsAskingStop = !IsAskingStop;
            RaisePropertyChanged(() => IsAskingStop);
            _updateUIButtons();
        }

        private void ShowDashboardCommandImplementation()
        {
            Page = 0;
            RaisePropertyChanged(() => Page);
        }

        private void ShowMapCommandImplementation()
        {
            Page = 1;
            RaisePropertyChanged(() => Page);
        }

        private void ShowButtonsCommandImplementation()
        {
            Page = 2;
            RaisePropertyChanged(() => Page);
        }

        private void ForceStartCommandImplementation()
        {
            CountDownForceStart = true;
        }

        /// <summary>
        /// Clearing IsRunning as well lets a later OnResume pass its guard and start the whole
        /// sequence again.
        /// </summary>
        private void CancelCountdownCommandImplementation()
        {
            CountDownCancel = true;
            RunningDataContext.Instance.IsRunning = false;
        }

        private void CancelGPSTuningCommandImplementation()
        {
            GPSTuningCancel = true;
            RunningDataContext.Instance.IsRunning = false;
        }

        /// <summary>
        /// Restores the configured start number and zeroes the tick counter. Only
        /// ActualCountdownNumber and TargetCountdownNumber are announced to bindings.
        /// </summary>
        private void ResetCountDownCommandImplementation()
        {
            CountdownNumber = UserManager.Instance.User.Settings.SelectedCountDown;
            ActualCountdownNumber = 0;
            RaisePropertyChanged(() => ActualCountdownNumber);
            RaisePropertyChanged(() => TargetCountdownNumber);
        }

        /// <summary>
        /// The optional delay is in milliseconds. With the default of 0, OnResume runs at once.
        /// </summary>
        private async void ResumeCommandImplementationUI(int taskdelay = 0)
        {
            await Task.Delay(taskdelay);
            OnResume();
        }

        private void GPSTuningSkipCommandImplementation()
        {
            IsGPSTuningSkipped = true;
        }

        /// <summary>
        /// The IsRunning guard makes repeated calls do nothing until a cancel resets it. The
        /// scheduler events are subscribed before GPS tuning, and each cancel path unsubscribes
        /// them again.
        /// </summary>
        public async void OnResume()
        {
            if (!RunningDataContext.Instance.IsRunning)
            {
                RunningDataContext.Instance.IsRunning = true;

                PrinovoTelemetry.SendModelTelemetryInformation();

                // Free workouts open on panel 0 and every other workout type opens on panel 2.
                LocalSettings.Instance.Running_ShowPanel = LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_FREE ? 0 : 2;

                Mvx.IoCProvider.Resolve<IWakelockManager>().BeginWakeLock();

                RunningDataContext.Instance.InitDevices();

                RunningScheduler.Instance.OnUpdateUIFast += _runningScheduler_Running_UpdateUIFast;
                RunningScheduler.Instance.OnEnd += Instance_OnEnd;

                bool isOk = await runGPSTuningStep();

                if (!isOk) return; // Cancel Activity Has Been Done

                // The countdown runs only when a countdown is configured, Prepare did not suppress
                // it, and no fitness activity is already current. An existing activity is resumed
                // immediately.
                if (UserManager.Instance.User.Settings.SelectedCountDown > 0 && !_forceNoCountdown && DataContext.Instance.GetCurrentFitnessActivity() == null)
                {
                    await Task.Delay(500);
                    await _countdown();
                }
                else
                {
                    await _jumpToRun();
                }
            }
        }

        /// <summary>
        /// Returns false only when tuning was cancelled and the screen is closing. Tuning runs only
        /// for a new outdoor activity; in every other case it just disables the tuning display and
        /// returns true.
        /// </summary>
        private async Task<bool> runGPSTuningStep()
        {
            int GPSTuningPointsCount = 1;

            int loops = 0;
            int reset_after = 4;

            if (DataContext.Instance.GetCurrentFitnessActivity() == null && IsOutdoorActivity)
            {
                IsGPSTuningEnabled = true;
                await RaisePropertyChanged(() => IsGPSTuningEnabled);

                LastGPSTuningPosition = RunningDataContext.Instance.ActualGpsPosition;

                // Polls every 500 ms until the position is non-null, its Accuracy is 30 or better,
                // and the position has moved at least once (the count starts at 1), or until the
                // user skips tuning.
                while ((LastGPSTuningPosition == null || LastGPSTuningPosition.Accuracy > 30 || GPSTuningPointsCount < 2) && !IsGPSTuningSkipped)
                {
                    // The count rises only when a new reading lies at a nonzero distance from the
                    // previous one, so a stale repeated fix does not satisfy the loop.
                    if (LastGPSTuningPosition != null && RunningDataContext.Instance.ActualGpsPosition != null && LastGPSTuningPosition.DistanceFrom(RunningDataContext.Instance.ActualGpsPosition) != 0)
                    {
                        GPSTuningPointsCount++;
                    }

                    LastGPSTuningPosition = RunningDataContext.Instance.ActualGpsPosition;
                    OnUpdateUIForGPSTuning?.Invoke(LastGPSTuningPosition);

                    // Cancel is checked after the UI update, and it undoes what OnResume set up:
                    // the scheduler subscriptions and the wake lock.
                    if (GPSTuningCancel)
                    {
                        RunningScheduler.Instance.OnUpdateUIFast -= _runningScheduler_Running_UpdateUIFast;
                        RunningScheduler.Instance.OnEnd -= Instance_OnEnd;
                        Mvx.IoCProvider.Resolve<IWakelockManager>().EndWakeLock();
                        await _navigationService.Close(this);
                        return false;
                    }

                    // The GPS device is restarted when loops reaches reset_after, and reset_after
                    // then grows by 4. Tracing the counter, the first restart happens on the fifth
                    // pass, the next after 7 normal passes, and the next after 11, so restarts
                    // become less frequent.
                    if (loops < reset_after)
                    {
                        await Task.Delay(500);
                    }
                    else
                    {
                        RunningDataContext.Instance.CurrentGpsDevice?.Stop();

                        await Task.Delay(500);

                        RunningDataContext.Instance.CurrentGpsDevice?.Start();

                        await Task.Delay(500);

                        loops = 0;
                        reset_after += 4;
                    }

                    loops++;
                }

                // The vibration signals that tuning ended, whether by a good fix or by a skip.
                Mvx.IoCProvider.Resolve<IDeviceVibrate>()?.Vibrate(200);
                IsGPSTuningEnabled = false;
                await RaisePropertyChanged(() => IsGPSTuningEnabled);
            }
            else
            {
                IsGPSTuningEnabled = false;
                await RaisePropertyChanged(() => IsGPSTuningEnabled);
            }

            return true;
        }

        /// <summary>
        /// Skipped entirely when the battery manager reports the device is not interactive. When it
        /// runs, it refreshes the status and page bindings, the GPS bars, and the duration and
        /// distance text held by the background service.
        /// </summary>
        private void _runningScheduler_Running_UpdateUIFast()
        {
            if (batteryManager.IsInteractive)
            {

                RaisePropertyChanged(() => Activity_Paused);
                RaisePropertyChanged(() => Activity_AutoPaused);
                RaisePropertyChanged(() => Activity_Running);
                RaisePropertyChanged(() => Activity_Live);
                RaisePropertyChanged(() => PedometerDetected);
                RaisePropertyChanged(() => SmartwatchDetected);
                RaisePropertyChanged(() => IsSpeaking);
                RaisePropertyChanged(() => HeartRateDetected);
                RaisePropertyChanged(() => HeartRateBatteryLevel);
                RaisePropertyChanged(() => IsPage1Selected);
                RaisePropertyChanged(() => IsPage2Selected);
                RaisePropertyChanged(() => IsPage3Selected);

                LastGPSTuningPosition = RunningDataContext.Instance.ActualGpsPosition;

                // The distance is converted to the user's unit setting and followed by that unit's
                // label, joined with a space.
                backgroundService.UpdateActivityStrings(
                    Converters.Time_ToString_Short(RunningDataContext.Instance.CurrentDuration),
                    $"{ (Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, RunningDataContext.Instance.FitnessActivity.TotalDistance))} { (Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units))}"
                    );
            }
            
        }

        private void _updateUIButtons()
        {
            RaisePropertyChanged(() => ShowResume);
            RaisePropertyChanged(() => ShowPause);
            RaisePropertyChanged(() => IsAskingStop);
        }

        /// <summary>
        /// Called when the scheduler ends the activity. The close is not awaited, so the wake lock
        /// is released right away.
        /// </summary>
        private void Instance_OnEnd()
        {
            _navigationService.Close(this);
            Mvx.IoCProvider.Resolve<IWakelockManager>().EndWakeLock();
        }

        /// <summary>
        /// Counts down one number per 20 ticks of 50 ms. With a setting of 3, i runs from 20 to 80
        /// (61 ticks), showing 3, 2 and 1 at ticks 20, 40 and 60. At tick 80 the number is already
        /// 0, so that branch is skipped.
        /// </summary>
        private async Task<bool> _countdown()
        {
            IText2Speech t2s = Mvx.IoCProvider.Resolve<IText2Speech>();
            t2s.SetLanguage(UserManager.Instance.User.Settings.SelectedSpeechLanguage);

            CountDownCancel = false;
            CountDownForceStart = false;
            CountdownNumber = UserManager.Instance.User.Settings.SelectedCountDown;
            ActualCountdownNumber = 0;

            await RaisePropertyChanged(() => IsContdownRunning);
            await RaisePropertyChanged(() => CountdownNumber);
            await RaisePropertyChanged(() => CountdownString);

            for (int j = CountdownNumber, i = 20; i <= (20 * j) + 20; i++)
            {
                // Force start is checked on every tick, so it takes effect within 50 ms and goes
                // on to _jumpToRun.
                if (CountDownForceStart)
                {
                    break;
                }

                if ((i % 20) == 0 && CountdownNumber > 0)
                {
                    // With audio cues on, multiples of 10 and the numbers 3, 2 and 1 are spoken.
                    // The loop awaits the speech, which stretches that second.
                    if (UserManager.Instance.User.Settings.Audio_Cue)
                    {
                        if (CountdownNumber != 0 && CountdownNumber % 10 == 0)
                        {
                            await t2s.Speak(false, CountdownNumber.ToString());
                        }
                        else if (CountdownNumber <= 3)
                        {
                            await t2s.Speak(false, CountdownNumber.ToString());
                        }
                    }

                    // Cancel is checked only at number boundaries while the number is above zero,
                    // so it can take up to about one second, and it is not seen during the final
                    // 20 ticks.
                    if (CountDownCancel)
                    {
                        IsContdownRunning = false;
                        await RaisePropertyChanged(() => IsContdownRunning);
                        RunningScheduler.Instance.OnUpdateUIFast -= _runningScheduler_Running_UpdateUIFast;
                        RunningScheduler.Instance.OnEnd -= Instance_OnEnd;
                        Mvx.IoCProvider.Resolve<IWakelockManager>().EndWakeLock();
                        await _navigationService.Close(this);
                        return false;
                    }

                    await RaisePropertyChanged(() => IsContdownRunning);
                    await RaisePropertyChanged(() => CountdownNumber);
                    await RaisePropertyChanged(() => CountdownString);

                    if (IsOutdoorActivity)
                    {
                        LastGPSTuningPosition = RunningDataContext.Instance.ActualGpsPosition;
                    }

                    CountdownNumber--;
                }

                ActualCountdownNumber++;
                await RaisePropertyChanged(() => ActualCountdownNumber);

                await Task.Delay(50);
            }

            await _jumpToRun();
            return true;
        }
        /// <summary>
        /// The countdown display is cleared first, then the activity is started in the data
        /// context. The background service is started with the translated name of the activity
        /// type. Both schedulers are then launched on the thread pool and not awaited, so this
        /// method returns while they keep running.
        /// </summary>
        private async Task _jumpToRun()
        {
            IsContdownRunning = false;
            await RaisePropertyChanged(() => IsContdownRunning);

            await RunningDataContext.Instance.StartActivity();

            Mvx.IoCProvider.Resolve<IBackgroundService>().StartActivity(
                FitnessActivityType.GetTypeById((int)RunningDataContext.Instance.FitnessActivity.FitnessActivityTypeId).TraslatedName);

            Task.Run(async () =>
            {
                await RunningScheduler.Instance.StartFastScheduler();
            });

            Task.Run(async () =>
            {
                await RunningScheduler.Instance.StartSlowScheduler();
            });
        }
    }
}
