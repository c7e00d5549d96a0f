/*
 * Runs one live workout through a lazily created singleton. The singleton holds the sensor
 * devices, the activity record being written, a capped in-memory cache of track and heart-rate
 * points, and double-precision running totals. StartActivity must run first: it creates or
 * restores the activity, its goal object and the audio and live managers. After that a caller
 * drives FastIteration (auto pause and resume, point commits, goal updates, scheduled cues) and
 * SlowIteration (live manager). Pause, Resume and EndActivity write marker points and switch
 * RunningStatus, and the computed properties read the cache and totals to report duration, pace,
 * speed, cadence and steps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Utilities;
using BravoLia.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.Models.Running
{
    /// <summary>
    /// Every method reads and writes the same totals, lists and RunningStatus with no locking, so
    /// the iterations and the public commands share one mutable state.
    /// </summary>
    public class RunningDataContext
    {
        /// <summary>
        /// Backing field for Instance. EndActivity sets it to null, so the next Instance access
        /// builds a fresh context with no devices, points, totals or managers.
        /// </summary>
        private static RunningDataContext _runningDataContext;

        /// <summary>
        /// Device fields are public and set by InitDevices, and any of them may be null. The
        /// outdoor point, auto-resume and position paths call CurrentGpsDevice without a null
        /// check, so outdoor use needs a resolved GPS device.
        /// </summary>
        public IGps CurrentGpsDevice;
        public IStepSensor CurrentPedometer;
        public IHeartRate CurrentHeartRateMonitor;
        public IText2Speech CurrentSpeechDevice;

        /// <summary>
        /// Both managers are built in StartActivity with a reference back to this context.
        /// FastIteration, Pause, Resume and EndActivity use them without null checks, which is why
        /// StartActivity has to run before any of those.
        /// </summary>
        private RunningLiveManager _runningLiveManager;
        private RunningAudioCueManager _runningAudioCueManager;

        /// <summary>
        /// Upper bound for the in-memory point and heart-rate lists. Each add removes the oldest
        /// entries beyond 200. The database keeps every row, and
        /// FitnessActivity.TotalFitnessActivityPoints counts all of them, not just the cached ones.
        /// </summary>
        readonly int CACHE_SIZE = 200;
        /// <summary>
        /// Wall-clock moment of the latest start or resume, truncated to whole seconds with a zero
        /// offset. Paired with lastResumeDurationHD, it stamps points with activity time that
        /// leaves out paused periods.
        /// </summary>
        private DateTimeOffset lastResumeDateTime;

        /// <summary>
        /// Moment the last heart-rate point was stored; _addHeartRatePoint keeps readings at most
        /// once every two seconds.
        /// </summary>
        private DateTimeOffset lastHeartRateDateTime;
        /// <summary>
        /// Reference altitude for climb detection. It is null until a point with a nonzero altitude
        /// arrives, and StartActivity resets it to null.
        /// </summary>
        private double? lastGoodAltitudeForClimb;
        /// <summary>
        /// Activity seconds already done at the last start or resume. Example: resumed with 600 s
        /// done, a point taken 45 s later is stamped 645.
        /// </summary>
        private double lastResumeDurationHD;
        /// <summary>
        /// Calories and climb are accumulated as doubles so fractions are not lost between points.
        /// FitnessActivity only receives truncated integer copies after each commit.
        /// </summary>
        private double totalCaloriesHD;
        private double totalClimbHD;
        /// <summary>
        /// Activity seconds at the last committed point. CurrentDuration adds live time on top of
        /// it while running.
        /// </summary>
        private double totalSecondsHD;
        /// <summary>
        /// Pedometer count at the last read. The value 0 means no baseline yet, so the next read
        /// only seeds it and adds no steps.
        /// </summary>
        private int lastTotalStepValueRead;
        /// <summary>
        /// Goal object for interval, plan and target workouts. The update methods set it to null
        /// when a goal completes, and afterwards they return false without touching the display
        /// texts.
        /// </summary>
        public RunningWorkout CurrentIntervalTraining;

        /// <summary>
        /// Counts FastIteration calls while debug mode is on, to space out the test vibration.
        /// </summary>
        int _debugVibrateCounter = 0;

        /// <summary>
        /// Private so that the Instance property is the only way to get an object.
        /// </summary>
        private RunningDataContext()
        {
        }

        /// <summary>
        /// One tick of the live loop; it always returns true. Auto pause and resume run before
        /// point creation, so a resume writes its type-4 point before any regular point. The goal
        /// updates run after the point commit, so they see the newly stored distance, time and
        /// calories. A heart-rate point is attempted in both branches whatever the running status.
        /// </summary>
        public async Task<bool> FastIteration()
        {
            _debugVibrate();

            // FITNESS ACTIVITY POINT CREATION
            if (LocalSettings.Instance.NewActivity_IsOutdoor)
            {
                // check for auto pause
                await _checkAutoPause_Outdoor();
                await _checkAutoResume_Outdoor();
                // Adds a regular type-0 point only when _updatePosition_Outdoor accepts the newest
                // fix and the status is running.
                this._addFitnessActivityPoint_Outdoor();

                // add a heart rate reading
                this._addHeartRatePoint();
            }
            else
            {
                // Indoor auto pause and resume use the pedometer's last event time instead of GPS
                // update gaps.
                await _checkAutoPause_Indoor();
                await _checkAutoResume_Indoor();
                // Indoor points are driven by steps: a point is written once more than 10 steps
                // have accumulated since the last baseline.
                this._addFitnessActivityPoint_Indoor();
                this._addHeartRatePoint();
            }

            // INTERVAL TRAINING/DISTANCE
            await _updateIntervalTrainingStatus();
            // Each goal update checks the workout type itself and returns false with no side
            // effects when the type is not its own, so calling all of them in a row is harmless.
            await _updateTargetDistanceStatus();
            await _updateTargetTimeStatus();
            await _updateTargetCaloriesStatus();
            _updateTargetPaceStatus();
            _updateTargetSpeedStatus();

            // ItsTimeForSpeak, called with both flags false, decides whether a scheduled cue is
            // due on this tick.
            if (this._runningAudioCueManager.ItsTimeForSpeak(false, false))
            {
                this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_SCHEDULED); // speak scheduled event
            }
            

            return true;
        } 

        /// <summary>
        /// Test aid that vibrates for 50 (the value passed to Vibrate) when debug mode is on. Any
        /// exception, including a failed container resolve, is swallowed so the tick is not
        /// affected.
        /// </summary>
        private void _debugVibrate()
        {
            try
            {
                if (LocalSettings.Instance.DebugMode)
                {
                    // The counter starts at 0 and is incremented after the check. Vibration
                    // therefore fires on the third call, then on every second call after the reset
                    // to 0 and the increment to 1.
                    if (_debugVibrateCounter >= 2)
                    {
                        var vibrator = Mvx.IoCProvider.Resolve<IDeviceVibrate>();
                        vibrator.Vibrate(50);
                        _debugVibrateCounter = 0;
                    }
                    _debugVibrateCounter++;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Lower-frequency tick that only forwards to the live manager. Before StartActivity has
        /// created that manager it does nothing and returns true.
        /// </summary>
        public async Task<bool> SlowIteration()
        {
            // LIVE
            if (this._runningLiveManager != null)
            {
                await this._runningLiveManager.Iteration();
            }

            return true;
        }

        /// <summary>
        /// Creates the singleton on first access and returns the same object until EndActivity
        /// clears the field.
        /// </summary>
        public static RunningDataContext Instance
        {
            get
            {
                if (RunningDataContext._runningDataContext == null)
                {
                    RunningDataContext._runningDataContext = new RunningDataContext();
                }
                return RunningDataContext._runningDataContext;
            }
        }

        /// <summary>
        /// Prepares devices and state, then either creates a new activity row or rebuilds an
        /// unfinished one returned by GetCurrentFitnessActivity. A new activity gets its start cue,
        /// is marked as running and sends telemetry. A restored one reloads its points and takes
        /// its time base from the last resume point. Both paths then seed the totals, build the
        /// goal for the selected workout type, restore saved segment progress and announce the
        /// segment.
        /// </summary>
        public async Task<bool> StartActivity()
        {
            
            // Localization
            var cultureList = new AudioCuesList();
            // Loads the cue text set for the user's speech language; every Get...Message method
            // formats its text from culture.
            culture = cultureList.GetAudioCue(UserManager.Instance.User.Settings.SelectedSpeechLanguage);

            // Initialize stuff
            CurrentGpsDevice?.ClearCache();
            // The pedometer is reinitialized and started. Together with the later reset of
            // lastTotalStepValueRead to 0, the first step read only sets the baseline.
            this.CurrentPedometer?.Initialize();
            this.CurrentPedometer?.Start();
            CurrentSpeechDevice?.SetLanguage(UserManager.Instance.User.Settings.SelectedSpeechLanguage);
            CurrentHeartRateMonitor?.Start();
            // Caches and the start point are cleared here; the restore branch replaces them with
            // the stored rows.
            StartingLocalFitnessActivityPoint = null;
            LocalFitnessActivityPoints = new List<LocalFitnessActivityPoint>();
            LocalHeartActivityPoints = new List<LocalHeartActivityPoint>();
            _runningLiveManager = new RunningLiveManager(this);
            _runningAudioCueManager = new RunningAudioCueManager(this);
            lastHeartRateDateTime = DateTimeOffset.Now;


            // Check if the there was a killed activity
            FitnessActivity = DataContext.Instance.GetCurrentFitnessActivity();

            if (FitnessActivity == null)
            {
                // Create Fitness activity
                FitnessActivity = new FitnessActivity();
                FitnessActivity.FitnessActivityTypeId = FitnessActivityType.GetTypeByInternalName(LocalSettings.Instance.NewActivity_Type).Id;
                FitnessActivity.FitnessEquipmentTypeId = EquipmentType.GetEquipmentTypeByInternalName(LocalSettings.Instance.NewActivity_Equipment).Id;
                FitnessActivity.FitnessActivityTypeOtherName = LocalSettings.Instance.NewActivity_Other;
                // The start time is the local clock truncated to whole seconds with a zero offset.
                // Resume and the point timestamps build their times the same way, so the
                // subtractions between them line up.
                FitnessActivity.StartDate = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, new TimeSpan());
                FitnessActivity.CreatedDateTime = DateTime.Now;
                FitnessActivity.LastModifiedDateTime = DateTime.Now;
                FitnessActivity.TotalSeconds = 0;
                // The returned local id links every later point, heart-rate reading and
                // training-data update to this activity.
                FitnessActivity.LocalId = DataContext.Instance.CreateFitnessActivity(FitnessActivity);
                // For a new activity the time base is the start date, with zero accumulated
                // seconds.
                lastResumeDateTime = FitnessActivity.StartDate;
                lastResumeDurationHD = FitnessActivity.TotalSeconds;

                // Manage starting status values
                RunningStatus = RunningStatus.STATUS_RUNNING;

                // AUDIO HERE (SPEAK)
                await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_STARTED);

                // mark the database
                DataContext.Instance.MarkAsRunningActivity(FitnessActivity);

                // Telemetry
                var trainingType = "start-";
                // Maps the workout type number to a telemetry label; any number not listed counts
                // as a free workout.
                switch (LocalSettings.Instance.NewActivity_WorkoutType)
                { 
                    case 0:
                    default:
                        trainingType += "Free-Workout";
                        break;
                    case 1:
                        trainingType += "interval-training";
                        break;
                    case 2:
                        trainingType += "training-plan";
                        break;
                    case 3:
                        trainingType += "target-distance";
                        break;
                    case 4:
                        trainingType += "target-time";
                        break;
                    case 5:
                        trainingType += "target-calories";
                        break;
                    case 6:
                        trainingType += "target-pace";
                        break;
                    case 7:
                        trainingType += "target-speed";
                        break;
                }
                // The telemetry event carries the workout kind label and whether the activity is
                // outdoor or indoor.
                PrinovoTelemetry.SendEvent("activity", trainingType, LocalSettings.Instance.NewActivity_IsOutdoor ? "outdoor" : "indoor");
             
            }
            else
            {
                FitnessActivity.LastModifiedDateTime = DateTime.Now;
                // Restore path: all stored points are loaded. The list can hold more than
                // CACHE_SIZE entries until the next commit trims it.
                LocalFitnessActivityPoints = DataContext.Instance.GetAllLocalFitnessActivityPoint(FitnessActivity.LocalId).ToList();
                LocalHeartActivityPoints = DataContext.Instance.GetAllLocalHeartActivityPoint(FitnessActivity.LocalId).ToList();
                // The point counters are recomputed from the stored rows. A nonzero count keeps
                // the next point from being forced to a start point.
                FitnessActivity.TotalFitnessActivityPoints = LocalFitnessActivityPoints.Count();
                FitnessActivity.TotalHeartActivityPoints = LocalHeartActivityPoints.Count();

                // Default time base for a restore with no resume points: the start date with zero
                // accumulated seconds.
                lastResumeDateTime = FitnessActivity.StartDate;
                lastResumeDurationHD = 0;

                // set the starting gps point
                if (LocalFitnessActivityPoints.Count > 0)
                {
                    this.StartingLocalFitnessActivityPoint = LocalFitnessActivityPoints[0];
                }

                // restore the running status to running
                RunningStatus = RunningStatus.STATUS_RUNNING;
                // Scans every stored point, and the last resume point (type 4) wins. Example: a
                // resume stored at 1200 s on an activity that started at 08:00:00 gives
                // lastResumeDateTime 08:20:00 and lastResumeDurationHD 1200.
                foreach (var localFitnessActivityPoint in LocalFitnessActivityPoints)
                {
                    if (localFitnessActivityPoint.PointType == 4)    //RESUME
                    {
                        RunningStatus = RunningStatus.STATUS_RUNNING;
                        lastResumeDurationHD = localFitnessActivityPoint.ActivityTimestamp;
                        lastResumeDateTime = FitnessActivity.StartDate.AddSeconds(lastResumeDurationHD);
                    }
                }
            }

            // Running totals are seeded from the stored activity, so a restored run continues from
            // its saved calories, climb and seconds.
            totalCaloriesHD = FitnessActivity.TotalCalories;
            totalClimbHD = FitnessActivity.TotalClimb;
            // With the climb reference cleared, the first point after a start or restore only sets
            // the baseline altitude.
            lastGoodAltitudeForClimb = null;

            // Create current metrics objects
            totalSecondsHD = FitnessActivity.TotalSeconds;
            lastTotalStepValueRead = 0;

            // create Interval Training
            CurrentIntervalTraining = null;
            // Builds the goal object from the workout type. Types 1 and 2 copy a stored workout,
            // types 3 to 5 build a two-segment target workout, and other numbers leave no goal.
            switch (LocalSettings.Instance.NewActivity_WorkoutType)
            {
                case 0: 
                    CurrentIntervalTraining = null;
                    break;
                case 1:
                    {
                        // Premium users pick from their own interval trainings and others from the
                        // built-in samples. An id that matches nothing leaves no goal.
                        var workouts = (UserManager.Instance.User.IsPremium) ?
                            UserManager.Instance.MyInternvalTrainings :
                            IntervalTrainingsDefaultsList.Samples;
                        var sel = workouts.Where(a => a.Id == LocalSettings.Instance.NewActivity_SelectedIntervalTraining).FirstOrDefault();

                        if (sel != null)
                            CurrentIntervalTraining = new RunningWorkout(sel);

                        break;
                    }
                   
                case 2:
                    {
                        // The null-conditional chain turns a missing plan, a missing workouts list
                        // or an unmatched id into no goal.
                        var sel = UserManager.Instance.CurrentTrainingPlan?.Workouts?.Where(a => a.Id == LocalSettings.Instance.NewActivity_SelectedPlan)?.FirstOrDefault();

                        if (sel != null)
                            CurrentIntervalTraining = new RunningWorkout(sel);

                        break;        
                    }
                case 3:
                    CurrentIntervalTraining = this._createTargetDistanceWorkout();
                    break;
                case 4:
                    CurrentIntervalTraining = this._createTargetTimeWorkout();
                    break;
                case 5:
                    CurrentIntervalTraining = this._createTargetCaloriesWorkout();
                    break;
                case 6:
                case 7:
                    CurrentIntervalTraining = this._createTargetSpeedOrPaceWorkout();
                    break;
                default:
                    CurrentIntervalTraining = null;
                    break;
            }
            
            // Start interval training if there's one
            if (CurrentIntervalTraining != null)
            {
                // SET INTERVAL TRAINING DATA IF RESUMING
                if (FitnessActivity.StartDate != FitnessActivity.LastModifiedDateTime)
                {
                    // Restores the segment index, progress and segment start value that
                    // UpdateFitnessActivityTrainingData saved during earlier commits.
                    var tmp = DataContext.Instance.GetCurrentFitnessActivity_TrainingData(FitnessActivity);
                    CurrentIntervalTraining.CurrentSegment = tmp.Item1;
                    CurrentIntervalTraining.CurrentValue = tmp.Item2;
                    CurrentIntervalTraining.CurrentStartValue = tmp.Item3;
                }

                // AUDIO HERE (SPEAK)
                CurrentIntervalTraining.Segment_30_100_Message = false;
                // The near-end warning flag was just cleared, so the first or restored segment can
                // warn again; then the segment start is announced.
                await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_BEGIN);
            }

            // END OF INTERVAL TRAINING/DISTANCE CODE
            return true;
        }

        /// <summary>
        /// Builds a distance target as a two-segment workout. The first segment starts with the
        /// full target distance and the second (Type 4) with 0, and _updateTargetDistanceStatus
        /// rewrites both each tick as remaining and done. The setting is converted from the user's
        /// units to meters for the segment and for the workout total.
        /// </summary>
        private RunningWorkout _createTargetDistanceWorkout()
        {
            Workout workout = new Workout();
            List<WorkoutSegment> wsList = new List<WorkoutSegment>();

            wsList.Add(new WorkoutSegment
            {
                Type = 1,
                Mode = 1,
                TotalMeters = Converters.Distance_FromUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, LocalSettings.Instance.NewActivity_TargetDistance_InUnits)
            });

            wsList.Add(new WorkoutSegment
            {
                Type = 4,
                Mode = 1,
                TotalMeters = 0
            });
            workout.Segments = wsList;
            workout.TotalMeters = (int?)Converters.Distance_FromUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, LocalSettings.Instance.NewActivity_TargetDistance_InUnits);

            return new RunningWorkout(workout);
        }

        /// <summary>
        /// Same two-segment pattern for a time target in seconds. The setting is truncated to int
        /// for both the segment and the total.
        /// </summary>
        private RunningWorkout _createTargetTimeWorkout()
        {
            Workout workout = new Workout();
            List<WorkoutSegment> wsList = new List<WorkoutSegment>();

            wsList.Add(new WorkoutSegment
            {
                Type = 2,
                Mode = 2,
                TotalSeconds = (int)LocalSettings.Instance.NewActivity_TargetTime
            });

            wsList.Add(new WorkoutSegment
            {
                Type = 4,
                Mode = 2,
                TotalSeconds = 0
            });
            workout.Segments = wsList;
            workout.TotalSeconds = (int?)LocalSettings.Instance.NewActivity_TargetTime;

            return new RunningWorkout(workout);
        }

        /// <summary>
        /// Same two-segment pattern for a calorie target, using Mode 3 and the setting truncated to
        /// whole calories.
        /// </summary>
        private RunningWorkout _createTargetCaloriesWorkout()
        {
            Workout workout = new Workout();
            List<WorkoutSegment> wsList = new List<WorkoutSegment>();

            wsList.Add(new WorkoutSegment
            {
                Type = 2,
                Mode = 3,
                TotalCalories = (int)LocalSettings.Instance.NewActivity_TargetCalories
            });

            wsList.Add(new WorkoutSegment
            {
                Type = 4,
                Mode = 3,
                TotalCalories = 0
            });
            workout.Segments = wsList;
            workout.TotalCalories = (int?)LocalSettings.Instance.NewActivity_TargetCalories;

            return new RunningWorkout(workout);
        }

        /// <summary>
        /// Returns null, so the pace and speed types start without a goal object. Their spoken
        /// messages compare AveragePace and AverageSpeed with the settings directly.
        /// </summary>
        private RunningWorkout _createTargetSpeedOrPaceWorkout()
        {
            return null;
        }

        /// <summary>
        /// Toggles the run: from running it pauses, and from any other status, including paused and
        /// suspended, it resumes.
        /// </summary>
        private async void CurrentSmartWatch_Button1Click(object sender, EventArgs e)
        {
            if (RunningStatus == RunningStatus.STATUS_RUNNING)
            {
                await Pause();
            }
            else
            {
                await Resume();
            }
        }

        /// <summary>
        /// On-demand cue; it always returns true once the speech call finishes.
        /// </summary>
        public async Task<bool> SpeakNow()
        {
            await _runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ONDEMAND);
            return true;
        }

        /// <summary>
        /// Restarts the clock from now, with the accumulated seconds as the new base, so the gap
        /// since the pause is not counted. Example: paused at 900 s and resumed ten minutes later,
        /// the resume point is stamped 900, not 1500. The step baseline is set to the current count
        /// before the point is written, so the resume point adds no steps.
        /// </summary>
        public async Task<bool> Resume()
        {
            lastResumeDateTime = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, new TimeSpan());
            FitnessActivity.LastModifiedDateTime = DateTime.Now;
            lastResumeDurationHD = totalSecondsHD;
            lastTotalStepValueRead = this.CurrentPedometer?.CurrentStepCount ?? 0;


            if (LocalSettings.Instance.NewActivity_IsOutdoor)
            {
                this._addFitnessActivityPointInternal_Outdoor(4);
                // The GPS cache is cleared only after the resume point has read the last position.
                CurrentGpsDevice.ClearCache();
            }
            else
            {
                this._addFitnessActivityPointInternal_Indoor(4);
            }

            RunningStatus = RunningStatus.STATUS_RUNNING;
            this.CurrentPedometer?.Initialize();
            this.CurrentPedometer?.Start();
            this.CurrentHeartRateMonitor?.Start();

            // AUDIO HERE (SPEAK)
            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_RESUMED);
            return true;
        }

        /// <summary>
        /// Manual pause. A pause point (type 3) is written unless auto pause already wrote one and
        /// set SUSPENDED. The status always becomes PAUSED, which auto resume ignores, so only
        /// Resume continues the run. Sensors stop after the cue.
        /// </summary>
        public async Task<bool> Pause()
        {
            if (RunningStatus != RunningStatus.STATUS_SUSPENDED)
            {
                if (LocalSettings.Instance.NewActivity_IsOutdoor)
                {
                    this._commitPointToDB_Outdoor(3);
                }
                else
                {
                    this._commitPointToDB_Indoor(3);
                }
            }

            RunningStatus = RunningStatus.STATUS_PAUSED;

            // AUDIO HERE (SPEAK)
            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_SUSPENDED);

            CurrentPedometer?.Stop();
            CurrentHeartRateMonitor?.Stop();

            return true;
        }

        /// <summary>
        /// Finishes the run: stores the final duration, stops the sensors, closes the track, marks
        /// the activity completed, ends the live session, speaks, sends telemetry and drops the
        /// singleton. CurrentDuration is read while the status is still RUNNING, so the live
        /// seconds since the last point are included.
        /// </summary>
        public async Task<bool> EndActivity()
        {
            // Internal Vars
            FitnessActivity.TotalSeconds = (int)this.CurrentDuration;

            // Internal Status
            RunningStatus = RunningStatus.STATUS_COMPLETED;

            CurrentGpsDevice?.Stop();
            CurrentPedometer?.Stop();
            CurrentHeartRateMonitor?.Stop();
         
            var lastPoint = LocalFitnessActivityPoints.LastOrDefault();
            // When the track already ends on a pause point, that row is retyped as the end point
            // (2). Otherwise an end point is committed, and the commit skips it when the cache is
            // empty.
            if (lastPoint != null && lastPoint.PointType == 3)
            {
                DataContext.Instance.SetPointType(lastPoint, 2);
            }
            else
            {
                if (LocalSettings.Instance.NewActivity_IsOutdoor)
                {
                    this._commitPointToDB_Outdoor(2);
                }
                else
                {
                    this._commitPointToDB_Indoor(2);
                }
            }
          

            DataContext.Instance.MarkAsCompletedFitnessActivity(FitnessActivity);

            await _runningLiveManager.EndLiveActivity();

            // AUDIO HERE (SPEAK)
            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_TERMINATED);

            //sent telemetry
            PrinovoTelemetry.SendActivityTelemetry();

            // From here on, Instance returns a new context. The IsRunning assignment below applies
            // to this finished object, which callers may still hold.
            _runningDataContext = null;
            IsRunning = false;

            // OK
            return true;
        }

        // Interval training stuff

        private async Task<bool> _updateIntervalTrainingStatus()
        {
            // Interval and plan workouts measure progress in the current segment from its start
            // value. The method moves to the next segment once progress passes the segment length;
            // otherwise it updates the balloon texts and fires the near-end warning once per
            // segment.
            if ((LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_INTERVAL) ||
                (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_PLAN))
            {
                if (CurrentIntervalTraining == null)
                {
                    return false;
                }

                var duration = CurrentDuration;
                var distHD = FitnessActivity.TotalDistance;

                // Mode 1 is distance in meters. Any mode other than 2 also takes the distance
                // branch through the default label.
                switch ( CurrentIntervalTraining.CurrentSegmentData.Mode )
                {
                    default:
                    case 1:
                        {
                            // Example: a segment that started at 2000 m, with 2350 m covered now
                            // and a length of 400, has progress 350 and 50 m left. That is under
                            // 100 m, so the warning fires unless it was already given.
                            var currentValue = distHD - CurrentIntervalTraining.CurrentStartValue;
                            if ( currentValue > CurrentIntervalTraining.CurrentSegmentData.Lenght)
                            {
                                // Once progress passes the length the next segment is loaded, and
                                // this tick skips the display update.
                                await this.SetInternalTrainingStartValue(); // load next segment
                                return true;
                            }
                            CurrentIntervalTraining.CurrentValue = currentValue;
                            // The right balloon shows the distance left in user units with the
                            // unit suffix and a trailing > character.
                            CurrentIntervalTraining.BaloonRightText = $"{Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units,CurrentIntervalTraining.CurrentSegmentData.Lenght - (currentValue))}{Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units)}>";
                            if ((CurrentIntervalTraining.CurrentSegmentData.Lenght - (currentValue)) < 100.0 && !CurrentIntervalTraining.Segment_30_100_Message)
                            {
                                // AUDIO HERE (SPEAK)
                                await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                                CurrentIntervalTraining.Segment_30_100_Message = true;
                            }
                            
                            break;
                        }
                    case 2:
                        {
                            // Example: a segment that started at 300 s, with the duration now at
                            // 580 s and a length of 300, has progress 280 and 20 s left. That is
                            // under 30 s, so the warning fires once.
                            var currentValue = duration - CurrentIntervalTraining.CurrentStartValue;
                            if (currentValue > CurrentIntervalTraining.CurrentSegmentData.Lenght)
                            {
                                await this.SetInternalTrainingStartValue(); // load next segment
                                return true;
                            }
                            CurrentIntervalTraining.CurrentValue = currentValue;
                            CurrentIntervalTraining.BaloonRightText = $"{Converters.Time_ToString_Short(CurrentIntervalTraining.CurrentSegmentData.Lenght - (currentValue))}";
                            if (((CurrentIntervalTraining.CurrentSegmentData.Lenght - (currentValue)) < 30.0) &&
                                (!CurrentIntervalTraining.Segment_30_100_Message))
                            {
                                // AUDIO HERE (SPEAK)
                                await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                                CurrentIntervalTraining.Segment_30_100_Message = true;
                            }
                            break;
                        }
                }

                // The left balloon text is looked up in WorkoutSpeedTypeList by the segment's
                // Type.
                CurrentIntervalTraining.BaloonLeftText = WorkoutSpeedTypeList.instance[CurrentIntervalTraining.CurrentSegmentData.Type];

                return true;
            }

            return false;
        }

        private async Task<bool> _updateTargetDistanceStatus()
        {
            // Once the covered distance passes the target, the completion cue plays and the goal
            // is set to null, so later ticks return false. Otherwise the first segment gets the
            // remaining meters and the last segment the meters done. Example: a 5000 m target with
            // 4920 m covered gives 80 remaining and 4920 done, and the under-100 m warning fires
            // once.
            if (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_DISTANCE)
            {
                if (CurrentIntervalTraining == null)
                {
                    return false;
                }

                double distHD = FitnessActivity.TotalDistance;
                var distanceRemaining = CurrentIntervalTraining.TotalMeters.Value - distHD;
                if (distHD > CurrentIntervalTraining.TotalMeters.Value)
                {
                    await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_COMPLETED);
                    CurrentIntervalTraining.Segment_30_100_Message = true;
                    CurrentIntervalTraining = null;
                    return true;
                }
                else
                {
                    CurrentIntervalTraining.Segments.First().TotalMeters = distanceRemaining;
                    CurrentIntervalTraining.Segments.Last().TotalMeters = CurrentIntervalTraining.TotalMeters.Value - distanceRemaining;
                    CurrentIntervalTraining.BaloonRightText = $"{Converters.Distance_ToUnits_ToString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, distanceRemaining)}{Converters.Unit_ToDistanceString((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units)}";
                    if ((distanceRemaining) < 100.0 && !CurrentIntervalTraining.Segment_30_100_Message)
                    {
                        // AUDIO HERE (SPEAK)
                        await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                        CurrentIntervalTraining.Segment_30_100_Message = true;
                    }
                }

                // The left balloon uses the first word of the display name of entry 3 in
                // WorkoutTypeList.
                CurrentIntervalTraining.BaloonLeftText = WorkoutTypeList.instance[3].DisplayName.Split(' ')[0];

                return true;
            }

            return false;
        }

        private async Task<bool> _updateTargetTimeStatus()
        {
            // Uses CurrentDuration, which includes live seconds since the last point. Example: a
            // 1800 s target at 1785.4 s gives 14.6 remaining, so the first segment gets 14 and the
            // last 1786, and the under-30 s warning fires once.
            if (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_TIME)
            {
                if (CurrentIntervalTraining == null)
                {
                    return false;
                }

                // NO END ARBITRARY
                double duration = CurrentDuration;
                var durationRemaining = CurrentIntervalTraining.TotalSeconds.Value - duration;
                if (duration > CurrentIntervalTraining.TotalSeconds.Value)
                {
                    await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_COMPLETED);
                    CurrentIntervalTraining.Segment_30_100_Message = true;
                    CurrentIntervalTraining = null;
                    return true;
                }
                else
                {
                    CurrentIntervalTraining.Segments.First().TotalSeconds = (int)durationRemaining;
                    CurrentIntervalTraining.Segments.Last().TotalSeconds = CurrentIntervalTraining.TotalSeconds.Value - (int)durationRemaining;
                    CurrentIntervalTraining.BaloonRightText = $"{Converters.Time_ToString_Short(durationRemaining)}{""}";

                    if ((durationRemaining) < 30.0 && !CurrentIntervalTraining.Segment_30_100_Message)
                    {
                        // AUDIO HERE (SPEAK)
                        await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                        CurrentIntervalTraining.Segment_30_100_Message = true;
                    }
                }

                CurrentIntervalTraining.BaloonLeftText = WorkoutTypeList.instance[4].DisplayName.Split(' ')[0];

                return true;
            }

            return false;
        }

        private async Task<bool> _updateTargetCaloriesStatus()
        {
            // Uses totalCaloriesHD, which only grows when a point is committed. Example: a 500
            // kcal target with 478.6 burned gives 21.4 remaining, the first segment gets 21 and
            // the last 479, and the under-30 warning fires once.
            if (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_CALORIES)
            {
                if (CurrentIntervalTraining == null)
                {
                    return false;
                }

                // NO END ARBITRARY
                double calories = totalCaloriesHD;
                var caloriesRemaining = CurrentIntervalTraining.TotalCalories.Value - calories;
                if (calories > CurrentIntervalTraining.TotalCalories.Value)
                {
                    await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_COMPLETED);
                    CurrentIntervalTraining.Segment_30_100_Message = true;
                    CurrentIntervalTraining = null;

                    return true;
                }
                else
                {
                    CurrentIntervalTraining.Segments.First().TotalCalories = (int)caloriesRemaining;
                    CurrentIntervalTraining.Segments.Last().TotalCalories = CurrentIntervalTraining.TotalCalories.Value - (int)caloriesRemaining;
                    // Convert.ToInt64 rounds to the nearest whole number, so 21.4 is shown as
                    // 21kcal.
                    CurrentIntervalTraining.BaloonRightText = $"{Convert.ToInt64(caloriesRemaining)}{"kcal"}";
                    if ((caloriesRemaining) < 30.0 && !CurrentIntervalTraining.Segment_30_100_Message)
                    {
                        // AUDIO HERE (SPEAK)
                        await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                        CurrentIntervalTraining.Segment_30_100_Message = true;
                    }
                }

                CurrentIntervalTraining.BaloonLeftText = WorkoutTypeList.instance[5].DisplayName.Split(' ')[0];

                return true;
            }

            return false;
        }

        private bool _updateTargetPaceStatus()
        {
            return true;
        }


        private bool _updateTargetSpeedStatus()
        {
            return true;
        }


        // more Interval Training stuff
        public async Task<bool> SetInternalTrainingStartValue(int? forceValue = null)
        {
            // Moves to segment forceValue when one is given, otherwise to the next segment, and
            // resets progress to 0. The new segment's start value is the current total distance
            // for mode 1 and CurrentDuration for any other mode. Past the last segment, the
            // completion cue plays and the goal becomes null.
            double duration = this.CurrentDuration;
            double distHD = this.FitnessActivity.TotalDistance;

            this.CurrentIntervalTraining.CurrentValue = 0.0;

            if (forceValue != null)
            {
                CurrentIntervalTraining.CurrentSegment = forceValue.Value;
            }
            else
            {
                CurrentIntervalTraining.CurrentSegment += 1;
            }
            
            // Example: with 5 segments, advancing from index 4 gives 5, which is not below the
            // count, so the workout completes.
            if (CurrentIntervalTraining.CurrentSegment >= this.CurrentIntervalTraining.Segments.Count())
            {
                await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_COMPLETED);
                this.CurrentIntervalTraining.Segment_30_100_Message = true;
                this.CurrentIntervalTraining = null;
                return true;
            }

            switch (this.CurrentIntervalTraining.CurrentSegmentData.Mode)
            {
                case 1:
                    this.CurrentIntervalTraining.CurrentStartValue = distHD;
                    // Re-arms the one-time near-end warning for the new segment.
                    this.CurrentIntervalTraining.Segment_30_100_Message = false;
                    break;
                case 2:
                default:
                    this.CurrentIntervalTraining.CurrentStartValue = duration;
                    this.CurrentIntervalTraining.Segment_30_100_Message = false;
                    break;
            }

            // AUDIO HERE (SPEAK)
            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_BEGIN);

            return true;
        }

        /// <summary>
        /// Builds the spoken interval text. SPEAK_INTERVAL_BEGIN announces the segment length and
        /// its speed label, and any other event states what is left. Other workout types or a
        /// missing goal give an empty string. An exception is logged and returns the text built so
        /// far, without the trailing period.
        /// </summary>
        public string GetIntervalTrainingMessage(RunningAudioCueManager.SpeakEvent _event)
        {
            if ((LocalSettings.Instance.NewActivity_WorkoutType != WorkoutTypeList.WORKOUTTYPE_INTERVAL) && (LocalSettings.Instance.NewActivity_WorkoutType != WorkoutTypeList.WORKOUTTYPE_PLAN))
            {
                return "";
            }

            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if (CurrentIntervalTraining == null)
                { 
                    return ""; 
                }

                var duration = this.CurrentDuration;


                // DISTANCE = MODE 1
                var distHD = this.FitnessActivity.TotalDistance;
                if ( CurrentIntervalTraining.CurrentSegmentData.Mode == 1 ) 
                {
                    var currentValue = distHD - this.CurrentIntervalTraining.CurrentStartValue;
                    if ( _event == RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_BEGIN )
                    {
                        // 15:30 10 lette in Italy -> Si inizia, dieci km lento
                        string distance_km_mi = Converters.Distance_ToString(Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, CurrentIntervalTraining.CurrentSegmentData.Lenght));
                        retval += string.Format(culture.Speak_IntervalTraining_DistanceBegin, distance_km_mi, culture.WAV_speed[CurrentIntervalTraining.CurrentSegmentData.Type]);
                    }
                    else
                    {
                        // 15:45 30 metri ai 2 km, 30 metri hard -> Mancano X all'x km, per y minuti x ct intervallo
                        double dist_remaining = CurrentIntervalTraining.CurrentSegmentData.Lenght - (currentValue);
                        var UserDistance_remaining = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, dist_remaining);
                        // Nothing is said below 0.01 user units. From 0.01 up to 0.5 the remainder
                        // is spoken as a whole number of small units via Meter_ToUnits, and from
                        // 0.5 up as large units. Example in metric units: 300 m left converts to
                        // 0.3, which is below 0.5, so the meters are spoken as a whole number.
                        if (UserDistance_remaining >= 0.01) // min 1 cm
                        {
                            string converted;
                            if (UserDistance_remaining < 0.5) // meter o yards
                            {
                                converted = Convert.ToInt32(Converters.Meter_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, dist_remaining)).ToString(); 
                                retval += string.Format(culture.Speak_IntervalTraining_DistanceToGo, converted, culture.Speak_MetersYards, culture.WAV_speed[CurrentIntervalTraining.CurrentSegmentData.Type]);
                            }
                            else // km o miles
                            {
                                converted = Converters.Distance_ToString(UserDistance_remaining);
                                retval += string.Format(culture.Speak_IntervalTraining_DistanceToGo, converted, culture.Speak_KmMi, culture.WAV_speed[CurrentIntervalTraining.CurrentSegmentData.Type]);
                            }
                        }
                    }
                }

                // DURATION = MODE 2
                if (CurrentIntervalTraining.CurrentSegmentData.Mode == 2)
                {
                    double currentValue = duration - this.CurrentIntervalTraining.CurrentStartValue;
                    if (_event == RunningAudioCueManager.SpeakEvent.SPEAK_INTERVAL_BEGIN)
                    {
                        // 15:15 10 minuti in Italy -> Si inizia, dieci minuti lento
                        var baloon = new TimeSpan(0, 0, (int)CurrentIntervalTraining.CurrentSegmentData.Lenght);
                        // The hours text is put in front of the minutes text only when minutes are
                        // nonzero, and the and-word goes before seconds only when minutes are
                        // nonzero. Example: a 90 s segment gives 1 minute and then the and-word
                        // with 30 seconds.
                        string hours = "", mins = "", secs = "";

                        if (baloon.Hours != 0)
                        {
                            hours = string.Format(culture.Speak_Time_Hours, baloon.Hours);
                            hours += " ";
                        }
                        if (baloon.Minutes != 0)
                        {
                            mins = hours + string.Format(culture.Speak_Minutes, baloon.Minutes);
                        }
                        if (baloon.Seconds != 0)
                        {
                            secs = $"{(baloon.Minutes != 0 ? culture.Speak_And : "")} {string.Format(culture.Speak_Seconds, baloon.Seconds)}";
                        }


                        if (baloon.Minutes != 0 || baloon.Seconds != 0)
                            retval += string.Format(culture.Speak_IntervalTraining_TimeBegin, mins, secs, culture.WAV_speed[CurrentIntervalTraining.CurrentSegmentData.Type]);
                    }
                    else
                    {
                        // 15:45 4 minuti ai 2 minuti, 4 minuti hard -> Mancano X minuti all'x minuto, per y minuti x ct intervallo
                        double time_remaining = 0.5 + (CurrentIntervalTraining.CurrentSegmentData.Lenght - currentValue);
                        // Half a second was added before truncating to whole seconds, which rounds
                        // the remainder to the nearest second. Example: 29.6 s left becomes 30.1
                        // and is spoken as 30 seconds.
                        var baloon = new TimeSpan(0, 0, (int)time_remaining);
                        string mins = "", secs = "";

                        if (baloon.Minutes != 0)
                        {
                            mins = string.Format(culture.Speak_Minutes, baloon.Minutes);
                        }
                        if (baloon.Seconds != 0)
                        {
                            secs = $"{(baloon.Minutes != 0 ? culture.Speak_And : "")} {string.Format(culture.Speak_Seconds, baloon.Seconds)}";
                        }

                        if (baloon.Minutes != 0 || baloon.Seconds != 0)
                            retval += string.Format(culture.Speak_IntervalTraining_TimeToGo, mins, secs, culture.WAV_speed[CurrentIntervalTraining.CurrentSegmentData.Type]);
                    }
                }

                // The sentence break is appended even when no text was produced, so a caller may
                // receive only the period.
                retval += ". ";
            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetIntervalTrainingMessage {e.Message}");
            }

            return retval;
        }

        /// <summary>
        /// Speaks the current segment's length, using the same 0.01 and 0.5 unit thresholds as the
        /// interval message. It returns an empty string for other workout types, when there is no
        /// goal, or below 0.01 units.
        /// </summary>
        public string GetTargetDistanceMessage()
        {
            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if ((LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_DISTANCE) && (CurrentIntervalTraining != null) )
                {
                    // 15:45 raggiunto un distanza da percorrere di X/Metri/km, Raggiunto obiettivo distanza
                    string converted;
                    double dist_remaining = CurrentIntervalTraining.CurrentSegmentData.Lenght;
                    var UserDistance_remaining = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, dist_remaining);
                    if (UserDistance_remaining >= 0.01) // min 1 cm
                    {
                        if (UserDistance_remaining < 0.5) // meter o yards
                        {
                            converted = Convert.ToInt32(Converters.Meter_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, dist_remaining)).ToString();
                            retval += string.Format(culture.Speak_TargetDistanceToGo, converted, culture.Speak_MetersYards) + ". ";
                        }
                        else // km o miles
                        {
                            converted = Converters.Distance_ToString(UserDistance_remaining);
                            retval += string.Format(culture.Speak_TargetDistanceToGo, converted, culture.Speak_KmMi) + ". ";
                        }
                    }
                }

            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetTargetDistanceMessage {e.Message}");
            }

            return retval;
        }

        /// <summary>
        /// Splits the current segment's length in seconds into hours, minutes and seconds. The
        /// hours and seconds texts are included only when positive, while minutes are always passed
        /// as a number. Example: 3725 s gives 1 hour, 2, and 5 seconds. The cue texts are read
        /// through the static field, that is, from the current singleton.
        /// </summary>
        public string GetTargetTimeMessage()
        {
            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if ((LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_TIME) && (CurrentIntervalTraining != null))
                {
                    // traduco il tempo
                    var baloon = new TimeSpan(0, 0, 0, (int)CurrentIntervalTraining.CurrentSegmentData.Lenght, 0);
                    var texthours = (baloon.Hours > 0) ? string.Format(_runningDataContext.culture.Speak_Time_Hours, baloon.Hours) : string.Empty;
                    var textseconds = (baloon.Seconds > 0) ? string.Format(_runningDataContext.culture.Speak_Time_Seconds, baloon.Seconds) : string.Empty;

                    // 10:40 Arancione -> raggiunto il tempo prestabilito di 1 ora-0 minuti-0 secondi. il tempo è terminato. l'intervallo è terminato.
                    retval += string.Format(_runningDataContext.culture.Speak_TargetTimeToGo, texthours, baloon.Minutes, textseconds) + ". ";

                }

            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetTargetTimeMessage {e.Message}");
            }

            return retval;
        }

        /// <summary>
        /// Speaks the current segment's length as whole kilocalories, rounded by Convert.ToInt64,
        /// for calorie targets that still have a goal.
        /// </summary>
        internal string GetTargetCaloriesMessage()
        {
            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if ((LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_CALORIES) && (CurrentIntervalTraining != null))
                {
                    var calories = CurrentIntervalTraining.CurrentSegmentData.Lenght;

                    // 10:40 Giallo -> il tempo prestabilito di X kcal. il tempo è terminato. l'intervallo è terminato.
                    retval += string.Format(_runningDataContext.culture.Speak_TargetCaloriesToGo, Convert.ToInt64(calories)) + ". ";

                }

            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetTargetCaloriesMessage {e.Message}");
            }


            return retval;
        }

        /// <summary>
        /// Compares the average pace, converted to the user's units, with the target pace setting
        /// and needs no goal object. A gap within ten either way adds the OK text. Beyond that, the
        /// gap is split into minutes and seconds and reported as too fast when negative or too slow
        /// when positive. Example: an average of 330 against a target of 300 gives +30, spoken as
        /// too slow, 0 minutes 30 seconds.
        /// </summary>
        internal string GetTargetPaceMessage()
        {
            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_PACE)
                {
                    double average_pace = Converters.Pace_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, this.AveragePace);
                    double current_pace = average_pace - LocalSettings.Instance.NewActivity_TargetPace_InUnits;

                    if (Math.Abs(current_pace) <= 10.0)
                    {
                        retval += _runningDataContext.culture.Speak_TargetPaceOK;
                    }
                    if ( current_pace < -10.0)
                    {
                        var timespan = new TimeSpan(0, 0, 0, (int)(-current_pace));

                        // 10:40 Stai andando troppo veloce! passo attuale: minus 1 minuto e 32 secondi;
                        retval += string.Format(_runningDataContext.culture.Speak_TargetPaceTooFast, timespan.Minutes, timespan.Seconds) + ". ";
                    }
                    if (current_pace > 10.0)
                    {
                        var timespan = new TimeSpan(0, 0, 0, (int)current_pace);

                        // 10:40 Stai andando troppo lento. passo attuale: più 1 minuto e 32 secondi;
                        retval += string.Format(_runningDataContext.culture.Speak_TargetPaceTooSlow, timespan.Minutes, timespan.Seconds) + ". ";
                    }
                }

            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetTargetPaceMessage {e.Message}");
            }

            return retval;
        }

        /// <summary>
        /// Same scheme as the pace message with a band of 3 speed units. More than 3 above the
        /// target is too fast and more than 3 below is too slow, and the gap is spoken with one
        /// decimal. Example: an average of 13.4 against a target of 10 gives 3.4, spoken as too
        /// fast.
        /// </summary>
        internal string GetTargetSpeedMessage()
        {
            var retval = "";


            // but lets calculate it sooner, to use it consistent over the process
            try
            {
                // CHECKS
                if (LocalSettings.Instance.NewActivity_WorkoutType == WorkoutTypeList.WORKOUTTYPE_TARGET_SPEED)
                {
                    double average_speed = Converters.Speed_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, this.AverageSpeed);
                    double current_speed = average_speed - LocalSettings.Instance.NewActivity_TargetSpeed_InUnits;

                    if (Math.Abs(current_speed) <= 3.0)
                    {
                        retval += _runningDataContext.culture.Speak_TargetSpeedOK;
                    }
                    if (current_speed > 3.0)
                    {
                        // 10:40 Stai andando troppo veloce! velocità attuale: meno 1.3 km/h;
                        retval += string.Format(_runningDataContext.culture.Speak_TargetSpeedTooFast, current_speed.ToString("F1")) + ". ";
                    }
                    if (current_speed < -3.0)
                    {
                        // 10:40 Stai andando troppo lento. velocità attuale: più 1.3 km/h;
                        retval += string.Format(_runningDataContext.culture.Speak_TargetSpeedTooSlow, (-current_speed).ToString("F1")) + ". ";
                    }
                }

            }
            catch (Exception e)
            {
                PrinovoLogger<RunningDataContext>.Trace($"GetTargetPaceMessage {e.Message}");
            }

            return retval;
        }



        // ADD POINT
        private void _addHeartRatePoint()
        {
            // 10 Smartwatch -> Aggiungo la coordinata. nota: questo va eseguito a prescindere dalla pausa
            var hrd = this.CurrentHeartRateMonitor?.GetCurrentHeartRateValue();
            // A reading is stored only when it is under 30 s old and the previous stored reading
            // is more than 2 s back. Both checks use the local clock.
            if (hrd != null)
            {
                if ((DateTime.Now - hrd.Timestamp).TotalSeconds < 30.0)
                {
                    if (((DateTimeOffset)DateTime.Now - this.lastHeartRateDateTime).TotalSeconds > 2.0)
                    {
                        this._addHeartRatePoint_Internal(hrd);
                        lastHeartRateDateTime = DateTime.Now;
                    }
                }
            }
        }

        /// <summary>
        /// Stamps the reading with activity seconds the same way as track points, writes it to the
        /// database, then appends it to the cache, which keeps only the newest CACHE_SIZE readings.
        /// The time base does not move during a pause, so readings taken then keep counting from
        /// the last resume.
        /// </summary>
        private void _addHeartRatePoint_Internal(HeartRateData hrd)
        {
            DateTimeOffset startdate = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, new TimeSpan());
            LocalHeartActivityPoint heartActivityPoint = new LocalHeartActivityPoint();

            // strutture
            heartActivityPoint.Id = System.Guid.NewGuid();
            heartActivityPoint.FitnessActivityId = FitnessActivity.LocalId;
            heartActivityPoint.ActivityTimestamp = this.lastResumeDurationHD + (startdate - this.lastResumeDateTime).TotalSeconds;

            // dati
            heartActivityPoint.Value = hrd.Value;
            
            DataContext.Instance.AddLocalHeartRatePoint(heartActivityPoint);
            this.LocalHeartActivityPoints.Add(heartActivityPoint);

            while (this.LocalHeartActivityPoints.Count() > CACHE_SIZE)
            {
                this.LocalHeartActivityPoints.RemoveAt(0);
            }
        }


        /// <summary>
        /// Returns the steps since the previous read and moves the baseline. Example: with a
        /// baseline of 1200 and the pedometer at 1235, it returns 35 and the baseline becomes 1235.
        /// With a baseline of 0, the call returns 0 and only seeds it. Without a pedometer it
        /// returns 0.
        /// </summary>
        private int _getStepsToAdd()
        {
            int retval = 0;
            if (CurrentPedometer != null)
            {
                var estimatedValue = CurrentPedometer.CurrentStepCount;

                if (lastTotalStepValueRead != 0) // check if we can use the first one
                {
                    retval = estimatedValue - this.lastTotalStepValueRead;
                }
                lastTotalStepValueRead = estimatedValue;
            }

            return retval;
        }

        /// <summary>
        /// Climb gained by the newest cached point, compared against the reference altitude. Points
        /// with no altitude or an altitude of exactly 0 are ignored.
        /// </summary>
        private double _calculateAdditionalClimb()
        {
            int Threshold = 30;
            // Thresholds are in meters: 30 by default, and 2 when the GPS device reports barometer
            // support.
            if ( CurrentGpsDevice.IsBarometerSupported())
            {
                Threshold = 2; // meters
            }

            if (this.LocalFitnessActivityPoints.Count() > 0)
            {
                var item = LocalFitnessActivityPoints[LocalFitnessActivityPoints.Count - 1];
                if (item != null)
                {
                    if (item.Altitude.HasValue == true)
                    {
                        if (item.Altitude.Value != 0.0)
                        {
                            if (lastGoodAltitudeForClimb.HasValue)
                            {
                                //010 check for climb
                                var climb = item.Altitude.Value - lastGoodAltitudeForClimb.Value;
                                // A rise counts only once it exceeds the threshold, and then it
                                // becomes the new reference. A descent lowers the reference, and a
                                // smaller rise changes nothing. Example with a threshold of 30:
                                // reference 100, then 120 changes nothing, 95 moves the reference
                                // to 95, and 126 returns 31 and sets the reference to 126.
                                if (climb > Threshold)
                                {
                                    lastGoodAltitudeForClimb = item.Altitude.Value;
                                    return climb;
                                }
                                else if (climb < 0.0)
                                {
                                    lastGoodAltitudeForClimb = item.Altitude;
                                }
                            }
                            else
                            {
                                lastGoodAltitudeForClimb = item.Altitude;
                            }
                        }
                    }
                }
            }

            return 0.0;
        }


        /// <summary>
        /// While running with auto pause enabled and at least one cached point, a GPS update gap
        /// above 10 writes a pause point and sets SUSPENDED instead of PAUSED. SUSPENDED is the
        /// status auto resume watches for, and it makes a later Pause skip a second pause point.
        /// </summary>
        internal async Task<bool> _checkAutoPause_Outdoor()
        {
            // 010 - GPS è fermo da 10 secondi
            if (this.RunningStatus == RunningStatus.STATUS_RUNNING)
            {
                if (UserManager.Instance.User.Settings.AutoPauseRunKeeper)
                {
                    if (this.LocalFitnessActivityPoints.Count() > 0) // qualcosina c'è stata
                    {
                        if (this.CurrentGpsDevice?.GetLastTimeinterval() > 10) // 10 secondi da un aggiornamento
                        {
                            this._commitPointToDB_Outdoor(3); // PUNTINO NERO PAUSA (FORZATO)
                            RunningStatus = RunningStatus.STATUS_SUSPENDED; // :/ senza il punto con AUTOPAUSE = TRUE

                            // AUDIO HERE (SPEAK)
                            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_SUSPENDED);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The position filter runs on every tick even when not running, so LastPointSkipped can
        /// change during a pause; a point is added only while running.
        /// </summary>
        private void _addFitnessActivityPoint_Outdoor()
        {
            if (this.CurrentGpsDevice != null)
            {
                if (this._updatePosition_Outdoor() == true)
                {
                    // AUTORESUME MANCANTE
                    if (Instance.RunningStatus == RunningStatus.STATUS_RUNNING)
                    {
                        this._addFitnessActivityPointInternal_Outdoor(0);
                    }
                }
            }
        }

        /// <summary>
        /// Resumes once the latest GPS position is farther from the last cached point than twice
        /// that point's accuracy. Example: an accuracy of 8 m needs more than 16 m. A point without
        /// accuracy gives a null threshold and never triggers a resume.
        /// </summary>
        private async Task<bool> _checkAutoResume_Outdoor()
        {
            // 010 - GPS è fermo da 10 secondi
            if (this.RunningStatus == RunningStatus.STATUS_SUSPENDED)
            {
                var gpsPos = this.CurrentGpsDevice.GetLastPosition();
                var lastActivityPoint = this.LocalFitnessActivityPoints.LastOrDefault();
                if ( (gpsPos != null) && ( lastActivityPoint != null ) )
                {
                    //  010 - good path calculation
                    var gpsProposedDistance = lastActivityPoint.DistanceFrom(gpsPos.Longitude, gpsPos.Latitude);

                    double? estimatedDist;
                    estimatedDist = lastActivityPoint.Accuracy * 2;
                
                    if ( (gpsProposedDistance > estimatedDist) && (estimatedDist.HasValue) )
                    {
                        await this.Resume();
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Decides whether the newest fix becomes a track point, once the device reports an update.
        /// The fix must be more than 2 s newer than the last point, farther away than the mean of
        /// both accuracies, at least 5 m away, later than the start, and within five times the gap
        /// between the last two points. A fix rejected as a spike sets LastPointSkipped, and the
        /// next reported update then passes without these checks.
        /// </summary>
        private bool _updatePosition_Outdoor()
        {
            var retval = this.CurrentGpsDevice.UpdatePosition();
            if (retval)
            {
                var gpsPos = this.CurrentGpsDevice.GetLastPosition();
                var lastActivityPoint = this.LocalFitnessActivityPoints.LastOrDefault();

                var gps_accuracy = lastActivityPoint != null ? lastActivityPoint.Accuracy : 0.0;
                    

                // Without a previous point, the distance defaults to 9999 and the last point time
                // to a fixed early date, so the first fix passes the time and distance tests.
                var gps_distance = lastActivityPoint?.DistanceFrom(gpsPos.Longitude, gpsPos.Latitude) ?? 9999.0;
                var lastActivityPoint_DateTimeOffset = lastActivityPoint != null ? FitnessActivity.StartDate.AddSeconds(lastActivityPoint.ActivityTimestamp) : new DateTime(1972, 2, 29);
                double maxSpeed = double.MaxValue;
                var start = this.FitnessActivity.StartDate;

                // VELOCITA' DALL'ULTIMA RELEVAZIONE
                if (this.LocalFitnessActivityPoints.Count >= 2)
                {
                    var m = this.LocalFitnessActivityPoints[LocalFitnessActivityPoints.Count - 2];
                    // maxSpeed holds the distance in meters between the last two points. With
                    // fewer than two points it stays at double.MaxValue and no fix counts as a
                    // spike.
                    maxSpeed = lastActivityPoint.DistanceFrom(m);
                }

                // FIX 1 the Gps has to be newer then last point
                //       get a measure of last spike if last point accuracy == spike an d new gps would have been discarted untli GPS spikes are over
                //       add last point time to 
                if (LastPointSkipped)
                {
                    // A fix that follows a skipped spike is accepted without the time, accuracy,
                    // distance and spike checks, and the flag is cleared.
                    retval = true; // the point is always is needed for second time selection by accuracy
                    LastPointSkipped = false;
                }
                else
                {
                    // FIX 1
                    if ( (gpsPos.Time - lastActivityPoint_DateTimeOffset).TotalMilliseconds > 2000)
                    {
                        // FIX 2
                        if ((gpsPos.Accuracy + gps_accuracy) / 2 < gps_distance)
                        {
                            // Example: accuracies of 6 and 10 m give a mean of 8, so the fix must
                            // be more than 8 m away and, by this test, at least 5 m away.
                            if ((gps_distance >= 5.0) && (start < gpsPos.Time)) // primi 5 metri
                            {
                                // FIXx SPIKES
                                if (lastActivityPoint != null)
                                {
                                    // Example: with the last two points 12 m apart, a fix more
                                    // than 60 m from the last point is discarded as a spike.
                                    if (gps_distance > (5.0f * maxSpeed))
                                    {
                                        // if it is the first spike discard the point but
                                        if (UserManager.Instance.User.Id != Guid.Empty)
                                        {
                                            // Spike telemetry is sent only when the user id is not
                                            // Guid.Empty.
                                            PrinovoTelemetry.SendEvent("activity", "SpikeDetected", $"User-{UserManager.Instance.User.Id}");
                                        }

                                        // remember the point we are skipping by time
                                        this.LastPointSkipped = true;

                                        // discard
                                        retval = false;
                                    }
                                    else
                                    {
                                        this.LastPointSkipped = false;
                                        retval = true;
                                    }
                                }
                                else
                                {
                                    this.LastPointSkipped = false;
                                    retval = true;
                                }
                            }
                            else
                            {
                                retval = false;
                            }
                        }
                        else
                        {
                            retval = false;
                        }
                    }
                    else
                    {
                        retval = false;
                    }
                }
            }

            return retval;
        }


        /// <summary>
        /// While the activity has no stored points at all, the point is forced to a start point
        /// (type 1). The check uses TotalFitnessActivityPoints, not the cache.
        /// </summary>
        private void _addFitnessActivityPointInternal_Outdoor(int type)
        {
            if (this.FitnessActivity.TotalFitnessActivityPoints == 0)
            {
                this._commitPointToDB_Outdoor(1); // start
            }
            else
            {
                this._commitPointToDB_Outdoor(type);
            }
        }

        /// <summary>
        /// Writes one track point and updates every running total. End, pause and resume types (2,
        /// 3, 4) need a cached point. Regular types 0 and 5 become a start point on an empty cache,
        /// or a resume point when the last point is a pause. Nothing is written without a GPS
        /// position.
        /// </summary>
        private void _commitPointToDB_Outdoor(int pointType)
        {
            if ((pointType == 2) || (pointType == 3) || (pointType == 4))
            {
                if (this.LocalFitnessActivityPoints.Count == 0)
                {
                    return;
                }
            }

            if ((pointType == 5) || (pointType == 0)) // check for stop/start if this is the first point/click force it to a start
            {
                if (this.LocalFitnessActivityPoints.Count == 0)
                {
                    pointType = 1;
                }
                if (this.LocalFitnessActivityPoints.Count > 0)
                {
                    if (this.LocalFitnessActivityPoints.Last().PointType == 3 && pointType != 4)
                    {
                        pointType = 4;
                    }
                }
            }

            var position = this.CurrentGpsDevice.GetLastPosition();
            if (position != null)
            {
                LocalFitnessActivityPoint localFitnessActivityPoint = new LocalFitnessActivityPoint();
                localFitnessActivityPoint.FitnessActivityId = FitnessActivity.LocalId;
                localFitnessActivityPoint.PointType = pointType;

                // Update head data
                var estimatedValue = this._getStepsToAdd();


                DateTimeOffset now = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, new TimeSpan());


                var distanceToAdd = 0.0;
                // Activity seconds for this point. Example: resumed with 600 s done at 10:10:00
                // and committed at 10:10:45, the point is stamped 645.
                var timeSpanToAdd = (this.lastResumeDurationHD + (now - this.lastResumeDateTime).TotalSeconds);
                var addToAverages = 0.0;


                // Only regular points add distance and elapsed time. Start, end, pause and resume
                // points repeat the previous total distance, and their calories are computed from
                // zero distance and zero time.
                if ( (pointType == 5) || (pointType == 0) ) // point or generic refresh
                {
                    addToAverages = timeSpanToAdd - this.LocalFitnessActivityPoints.LastOrDefault().ActivityTimestamp;
                    distanceToAdd = this.LocalFitnessActivityPoints.LastOrDefault().DistanceFrom(position.Longitude, position.Latitude);
                }

                // Add distance data
                localFitnessActivityPoint.ActivityTimestamp = timeSpanToAdd;
                // DistanceCovered is cumulative: the previous activity total plus this leg.
                localFitnessActivityPoint.DistanceCovered = FitnessActivity.TotalDistance + distanceToAdd;
                localFitnessActivityPoint.Altitude = this.CurrentGpsDevice.GetLastAltitude();
                localFitnessActivityPoint.Latitude = position.Latitude;
                localFitnessActivityPoint.Longitude = position.Longitude;
                localFitnessActivityPoint.Accuracy = position.Accuracy;

                localFitnessActivityPoint.StepCount = FitnessActivity.TotalSteps + estimatedValue;
                // Calories for this leg come from its distance and seconds, the user's weight and
                // age, the activity type and the latest heart-rate value when a monitor has one.
                localFitnessActivityPoint.CaloriesBurned =
                    FitnessActivityPoint.BurnedCalories(
                        distanceToAdd,
                        addToAverages,
                        UserManager.Instance.User.Weight, 
                        FitnessActivity.FitnessActivityTypeId,
                        true,
                        UserManager.Instance.User.Age,
                        this.CurrentHeartRateMonitor?.GetCurrentHeartRateValue()?.Value);

                localFitnessActivityPoint.SentToPrinovo = false;
                localFitnessActivityPoint.SentToRunKeeper = false;

                // store on database
                DataContext.Instance.AddLocalFitnessActivityPoint(localFitnessActivityPoint);

                // store on memory
                this.LocalFitnessActivityPoints.Add(localFitnessActivityPoint);
                while (this.LocalFitnessActivityPoints.Count() > CACHE_SIZE)
                {
                    this.LocalFitnessActivityPoints.RemoveAt(0);
                }

                // set start point if needed
                if (this.LocalFitnessActivityPoints.Count() == 1)
                {
                    // The first point in a fresh cache becomes the reference for distance and
                    // bearing from the start.
                    this.StartingLocalFitnessActivityPoint = this.LocalFitnessActivityPoints[0];
                }

                // update parents
                this.totalSecondsHD = localFitnessActivityPoint.ActivityTimestamp;
                // totalSecondsHD follows the point stamp, while calories and climb accumulate. The
                // activity row then gets integer copies and is saved on every point.
                this.totalCaloriesHD += localFitnessActivityPoint.CaloriesBurned;
                // Climb is measured from the point just appended to the cache.
                this.totalClimbHD += this._calculateAdditionalClimb();

                // update head data
                FitnessActivity.LastModifiedDateTime = DateTime.Now;
                FitnessActivity.TotalDistance = localFitnessActivityPoint.DistanceCovered;
                FitnessActivity.TotalSeconds = (int)totalSecondsHD;
                FitnessActivity.TotalSteps = localFitnessActivityPoint.StepCount;
                FitnessActivity.TotalCalories = (int)totalCaloriesHD;
                FitnessActivity.TotalClimb = (int)totalClimbHD;
                FitnessActivity.TotalFitnessActivityPoints++;
                DataContext.Instance.UpdateFitnessActivity(FitnessActivity);

                // update interval data
                if (this.CurrentIntervalTraining != null)
                {
                    // Saves the segment index, start value and progress so a restart can restore
                    // the goal through GetCurrentFitnessActivity_TrainingData.
                    DataContext.Instance.UpdateFitnessActivityTrainingData(
                        FitnessActivity,
                        this.CurrentIntervalTraining.CurrentSegment, 
                        this.CurrentIntervalTraining.CurrentStartValue, 
                        this.CurrentIntervalTraining.CurrentValue);
                }
            }
        }

        // INDOOR

        private void _addFitnessActivityPoint_Indoor()
        {
            if (this.CurrentPedometer != null)
            {
                if (this._updatePosition_Indoor() == true)
                {
                    if (Instance.RunningStatus == RunningStatus.STATUS_RUNNING)
                    {
                        this._addFitnessActivityPointInternal_Indoor(0);
                    }
                }
            }
        }


        private void _addFitnessActivityPointInternal_Indoor(int type)
        {
            if (this.FitnessActivity.TotalFitnessActivityPoints == 0)
            {
                this._commitPointToDB_Indoor(1); // start
            }
            else
            {
                this._commitPointToDB_Indoor(type);
            }
        }

        /// <summary>
        /// Indoor variant that needs no position: the location fields are null and the distance
        /// comes from steps. Unlike the outdoor version, any type other than 4 that follows a pause
        /// point is rewritten to a resume point.
        /// </summary>
        private void _commitPointToDB_Indoor(int pointType)
        {
            if ((pointType == 2) || (pointType == 3) || (pointType == 4))
            {
                if (this.LocalFitnessActivityPoints.Count == 0)
                {
                    return;
                }
            }

            if ((pointType == 5) || (pointType == 0)) // check for stop/start if this is the first point/click force it to a start
            {
                if (this.LocalFitnessActivityPoints.Count == 0)
                {
                    pointType = 1;
                }
            }

            if (this.LocalFitnessActivityPoints.Count > 0)
            {
                if (this.LocalFitnessActivityPoints.Last().PointType == 3 && pointType != 4)
                {
                    pointType = 4;
                }
            }
            LocalFitnessActivityPoint localFitnessActivityPoint = new LocalFitnessActivityPoint();
            localFitnessActivityPoint.FitnessActivityId = FitnessActivity.LocalId;
            localFitnessActivityPoint.PointType = pointType;

            // Update head data
            var estimatedValue = this._getStepsToAdd();
            // Example: 35 steps × 0.78 m × 1.3 = 35.49 m, which works out to 1.014 m per step.
            var distanceStepBased = estimatedValue * 0.78; // meters per step
            distanceStepBased *= 1.3; // 30% increase

           
            DateTimeOffset now = new DateTimeOffset(DateTimeOffset.Now.Year, DateTimeOffset.Now.Month, DateTimeOffset.Now.Day, DateTimeOffset.Now.Hour, DateTimeOffset.Now.Minute, DateTimeOffset.Now.Second, 0, new TimeSpan());


            var timeSpanToAdd = (this.lastResumeDurationHD + (now - this.lastResumeDateTime).TotalSeconds);
            var addToAverages = 0.0;


            if ((pointType == 5) || (pointType == 0)) // point or generic refresh
            {
                // Elapsed seconds since the previous cached point, used only for regular points in
                // the calorie calculation.
                addToAverages = (timeSpanToAdd - this.LocalFitnessActivityPoints.LastOrDefault().ActivityTimestamp);
            }

            // Add distance data
            localFitnessActivityPoint.ActivityTimestamp = timeSpanToAdd;
            localFitnessActivityPoint.DistanceCovered = FitnessActivity.TotalDistance + distanceStepBased;
            localFitnessActivityPoint.Altitude = null;
            localFitnessActivityPoint.Latitude = null;
            localFitnessActivityPoint.Longitude = null;
            localFitnessActivityPoint.Accuracy = null;

            localFitnessActivityPoint.StepCount = FitnessActivity.TotalSteps + estimatedValue;
            localFitnessActivityPoint.CaloriesBurned =
                FitnessActivityPoint.BurnedCalories(
                    distanceStepBased,
                    addToAverages,
                    UserManager.Instance.User.Weight,
                    FitnessActivity.FitnessActivityTypeId,
                    true,
                    UserManager.Instance.User.Age,
                    this.CurrentHeartRateMonitor?.GetCurrentHeartRateValue()?.Value);
            localFitnessActivityPoint.SentToPrinovo = false;
            localFitnessActivityPoint.SentToRunKeeper = false;

            
            // store on database
            DataContext.Instance.AddLocalFitnessActivityPoint(localFitnessActivityPoint);

            // store on memory
            this.LocalFitnessActivityPoints.Add(localFitnessActivityPoint);
            while (this.LocalFitnessActivityPoints.Count() > CACHE_SIZE)
            {
                this.LocalFitnessActivityPoints.RemoveAt(0);
            }

            // update parents
            this.totalSecondsHD = localFitnessActivityPoint.ActivityTimestamp;
            // Climb is never added indoors, so totalClimbHD keeps the value seeded at start.
            this.totalCaloriesHD += localFitnessActivityPoint.CaloriesBurned;

            // update head data
            FitnessActivity.LastModifiedDateTime = DateTime.Now;
            FitnessActivity.TotalDistance = localFitnessActivityPoint.DistanceCovered;
            FitnessActivity.TotalSeconds = (int)totalSecondsHD;
            FitnessActivity.TotalSteps = localFitnessActivityPoint.StepCount;
            FitnessActivity.TotalCalories = (int)totalCaloriesHD;
            FitnessActivity.TotalClimb = (int)totalClimbHD;
            FitnessActivity.TotalFitnessActivityPoints++;
            DataContext.Instance.UpdateFitnessActivity(FitnessActivity);

            // update interval data
            if (this.CurrentIntervalTraining != null)
            {
                DataContext.Instance.UpdateFitnessActivityTrainingData(
                    FitnessActivity,
                    this.CurrentIntervalTraining.CurrentSegment,
                    this.CurrentIntervalTraining.CurrentStartValue,
                    this.CurrentIntervalTraining.CurrentValue);
            }
        }

        private bool _updatePosition_Indoor()
        {
            // Example: with a baseline of 1200, a count of 1211 is accepted and 1210 is not. The
            // baseline moves only when a point is committed or on Resume.
            return (this.CurrentPedometer.CurrentStepCount - this.lastTotalStepValueRead) > 10; // sensitivity 10 steps
        }

        /// <summary>
        /// Indoor auto pause: while running with auto pause enabled, no pedometer event for more
        /// than 10 s writes a pause point and sets SUSPENDED.
        /// </summary>
        private async Task<bool> _checkAutoPause_Indoor()
        {
            // outdoor -> 010 - GPS è fermo da 10 secondi
            if (this.RunningStatus == RunningStatus.STATUS_RUNNING)
            {
                if (UserManager.Instance.User.Settings.AutoPauseRunKeeper)
                {
                    if (this.CurrentPedometer != null)
                    {
                        if ((DateTime.Now - CurrentPedometer.LastEventDateTime).TotalSeconds > 10)
                        {
                            this._commitPointToDB_Indoor(3); // PUNTINO NERO PAUSA (FORZATO)
                            RunningStatus = RunningStatus.STATUS_SUSPENDED; // :/ senza il punto con AUTOPAUSE = TRUE

                            // AUDIO HERE (SPEAK)
                            await this._runningAudioCueManager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_SUSPENDED);
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Resumes when the pedometer reported an event within the last 10 s; there is no distance
        /// test indoors.
        /// </summary>
        private async Task<bool> _checkAutoResume_Indoor()
        {
            if (this.RunningStatus == RunningStatus.STATUS_SUSPENDED)
            {
                if (this.CurrentPedometer != null)
                {
                    // AUTORESUME
                    if ((DateTime.Now - CurrentPedometer.LastEventDateTime).TotalSeconds < 10)
                    {
                        await this.Resume();
                    }
                }

            }

            return true;
        }

        /// <summary>
        /// Resolves speech and GPS from the container and starts the GPS. Heart-rate and step
        /// sensors are looked up by their configured names and may stay null.
        /// </summary>
        public void InitDevices()
        {
            Instance.CurrentSpeechDevice = Mvx.IoCProvider.Resolve<IText2Speech>();
            Instance.CurrentGpsDevice = Mvx.IoCProvider.Resolve<IGps>();
            Instance.CurrentGpsDevice?.Start();

            var bleEnumerator = Mvx.IoCProvider.Resolve<IBLEEnumerator>();
            var stepSensorEnumerator = Mvx.IoCProvider.Resolve<IStepSensorEnumerator>();

            CurrentHeartRateMonitor = null;
            CurrentPedometer = null;

            // Heart-rate and step sensors are only set for premium users; others run with GPS and
            // speech alone.
            if (UserManager.Instance.User.IsPremium)
            {
                // heart rate monitor
                CurrentHeartRateMonitor = null;
                if (LocalSettings.Instance.HeartRateMonitor)
                {
                    // Only a BLE heart-rate monitor type and a MOBILE step sensor type are looked
                    // up; any other type leaves the device null.
                    if (LocalSettings.Instance.HeartRateMonitorType == "BLE")
                    {
                        CurrentHeartRateMonitor = bleEnumerator?.GetHeartRate(LocalSettings.Instance.HeartRateMonitorName);
                    }
                }

                // step sensor
                CurrentPedometer = null;
                if (LocalSettings.Instance.StepSensorMonitor)
                {
                    if (LocalSettings.Instance.StepSensorMonitorType == "MOBILE")
                    {
                        CurrentPedometer = stepSensorEnumerator?.GetStepSensorByName(LocalSettings.Instance.StepSensorMonitorName);
                    }
                }
            }
        }

        // INTERFACE
        public bool IsRunning { get; set; }
        /// <summary>
        /// This class sets RUNNING, PAUSED for a manual pause, SUSPENDED for auto pause, and
        /// COMPLETED. Auto resume reacts only to SUSPENDED.
        /// </summary>
        public RunningStatus RunningStatus { get; set; }


        public FitnessActivity FitnessActivity { get; set; }
        public LocalFitnessActivityPoint StartingLocalFitnessActivityPoint { get; set; }
        /// <summary>
        /// Newest point last; trimmed to CACHE_SIZE on each add but loaded in full on restore.
        /// </summary>
        public List<LocalFitnessActivityPoint> LocalFitnessActivityPoints { get; set; }
        /// <summary>
        /// Straight-line distance from the start point to the newest cached point, or 0 when no
        /// start point is set.
        /// </summary>
        public double DistanceFromStartPoint
        {
            get
            {
                if (this.StartingLocalFitnessActivityPoint != null)
                {
                    return this.StartingLocalFitnessActivityPoint.DistanceFrom(this.LocalFitnessActivityPoints.Last());
                }
                return 0.0;
            }
        }

        /// <summary>
        /// Bearing in degrees from the start point to the newest cached point, or 0 without a start
        /// point.
        /// </summary>
        public double BearingFromStartPoint
        {
            get
            {
                if (this.StartingLocalFitnessActivityPoint != null)
                {
                    return this.StartingLocalFitnessActivityPoint.DegreeBearingFrom(this.LocalFitnessActivityPoints.Last());
                }
                return 0.0;
            }
        }
        public List<LocalHeartActivityPoint> LocalHeartActivityPoints { get; set; }
        /// <summary>
        /// Last position cached by the GPS device, as used for point commits; ActualGpsPosition
        /// below asks the device for its current fix instead.
        /// </summary>
        public GpsPosition CurrentGpsPosition
        {
            get
            {
                return this.CurrentGpsDevice.GetLastPosition();
            }
        }
        public GpsPosition ActualGpsPosition
        {
            get
            {
                return this.CurrentGpsDevice.GetCurrentGPSPosition();
            }
        }

        public bool IsSpeaking
        {
            get
            {
                return this.CurrentSpeechDevice.IsSpeaking();
            }
        }

        public AudioCues culture { get; set; }

        /// <summary>
        /// Set when a fix is rejected as a spike. The next reported update is then accepted without
        /// the usual checks, and the flag is cleared.
        /// </summary>
        public bool LastPointSkipped { get; set; } = false;

        /// <summary>
        /// Accuracy of the last fix as an int, or 9999 when there is no device, no fix, no
        /// accuracy, or a fix older than 20 s.
        /// </summary>
        public int GpsAccuracy
        {
            get
            {
                // min value
                int retVal = 9999;

                if (this.CurrentGpsDevice != null)
                {
                    if (this.CurrentGpsDevice.GetLastPosition() != null)
                    {
                        var position = this.CurrentGpsDevice.GetLastPosition();

                        var GpsTimespan = (DateTime.Now - position.Time).TotalSeconds;
                        if ((position.HasAccuracy) && (GpsTimespan < 20.0))
                        {
                            retVal = (int)this.CurrentGpsDevice.GetLastPosition().Accuracy;
                        }
                    }
                }

                return retVal;
            }
        }


        /// <summary>
        /// Seconds at the last point, plus the time since the last commit while running. Example: a
        /// point at 300 s committed 4 s ago gives 304 while running and 300 when paused or
        /// suspended.
        /// </summary>
        public double CurrentDuration
        {
            get
            {
                double duration = this.totalSecondsHD;
                if (this.RunningStatus == RunningStatus.STATUS_RUNNING)
                {
                    var actualTimestamp = DateTime.Now - this.FitnessActivity.LastModifiedDateTime;
                    duration += actualTimestamp.TotalSeconds;
                }

                return duration;
            }
        }

        /// <summary>
        /// Steps per minute between the newest point and the point up to three before it, needing
        /// at least three cached points. Example: 90 steps over 30 s gives 180. Returns null when
        /// steps or time did not increase.
        /// </summary>
        public int? CurrentCadence
        {
            get
            {
                var localFitnessActivityPointCount = LocalFitnessActivityPoints.Count;
                if (localFitnessActivityPointCount > 2) // at least three points
                {
                    var last = LocalFitnessActivityPoints[localFitnessActivityPointCount - 1];
                    var startingPoint = localFitnessActivityPointCount - 4;
                    if (startingPoint < 0)
                    {
                        startingPoint = 0;
                    }
                    var first = LocalFitnessActivityPoints[startingPoint];
                    

                    var deltaPace = last.StepCount - first.StepCount;
                    var deltaTime = last.ActivityTimestamp - first.ActivityTimestamp;
                    if ((deltaPace > 0) && (deltaTime > 0.0))
                    {
                        return (int)((deltaPace * 60) / deltaTime);
                    }

                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Seconds per meter across the whole activity, including live seconds while running, and 0
        /// before any distance. Example: 1500 s over 5000 m gives 0.3.
        /// </summary>
        public double AveragePace
        {
            get
            {
                double retval = 0;

                if (this.FitnessActivity.TotalDistance != 0.0)
                {
                    retval = this.CurrentDuration / this.FitnessActivity.TotalDistance;
                }

                return retval;
            }
        }

        /// <summary>
        /// Inverse of AveragePace in meters per second. Example: 0.3 gives about 3.33, and a pace
        /// of 0 gives 0.
        /// </summary>
        public double AverageSpeed
        {
            get
            {
                var pace = this.AveragePace;
                if (pace != 0.0)
                {
                    return 1.0 / pace;
                }

                return 0.0;
            }
        }


        /// <summary>
        /// Pace over the recent stretch. It walks back from the newest point until it spans ten
        /// points or reaches a resume point. Example: with 15 cached points the window starts at
        /// index 5, or at index 11 if that is a resume. Live seconds are added while running.
        /// Returns 0 with fewer than two points or no distance.
        /// </summary>
        public double CurrentPace
        {
            get
            {
                double retval = 0.0;

                var localFitnessActivityPointCount = LocalFitnessActivityPoints.Count;
                if (localFitnessActivityPointCount > 1) // at least two points
                {
                    var start = localFitnessActivityPointCount - 1;
                    // find a resume point, go back for 10 points max
                    for (; start > 0; start--)
                    {
                        if (localFitnessActivityPointCount - start >= 10)
                        {
                            break;
                        }

                        if (LocalFitnessActivityPoints[start].PointType == 4)
                        {
                            break;
                        }
                    }

                    double distanceRun = LocalFitnessActivityPoints[localFitnessActivityPointCount - 1].DistanceCovered - LocalFitnessActivityPoints[start].DistanceCovered;
                    double durationTime = LocalFitnessActivityPoints[localFitnessActivityPointCount - 1].ActivityTimestamp - LocalFitnessActivityPoints[start].ActivityTimestamp;

                    switch (RunningStatus)
                    {
                        case RunningStatus.STATUS_RUNNING:
                            durationTime += (DateTime.Now - FitnessActivity.LastModifiedDateTime).TotalSeconds;
                            break;
                    }

                    if (distanceRun != 0.0)
                    {
                        retval = durationTime / distanceRun;
                    }
                }

                return retval;
            }
        }

        /// <summary>
        /// Inverse of CurrentPace in meters per second, or 0 when the pace is 0.
        /// </summary>
        public double CurrentSpeed
        {
            get
            {
                var pace = this.CurrentPace;
                if (pace != 0.0)
                {
                    return 1.0 / pace;
                }

                return 0.0;
            }
        }

        /// <summary>
        /// Stored steps plus, while running, the steps counted since the last baseline that are not
        /// yet committed to a point.
        /// </summary>
        public int TotalSteps
        {
            get
            {
                var retVal = this.FitnessActivity.TotalSteps;

                if (this.RunningStatus == RunningStatus.STATUS_RUNNING)
                {
                    if (this.CurrentPedometer != null)
                    {
                        retVal += this.CurrentPedometer.CurrentStepCount - this.lastTotalStepValueRead;
                    }
                }

                return retVal;
            }
        }

        /// <summary>
        /// Altitude of the newest cached point; indoor points store null.
        /// </summary>
        public double? CurrentAltitude
        {
            get
            {
                var lastLocalFitnessActivityPoint = this.LocalFitnessActivityPoints.LastOrDefault();
                if (lastLocalFitnessActivityPoint != null)
                {
                    return lastLocalFitnessActivityPoint.Altitude;
                }

                return null;
            }
        }

        /// <summary>
        /// Value of the newest stored heart-rate point, or null when none is cached.
        /// </summary>
        public int? CurrentHeartRate
        {
            get
            {
                return this.LocalHeartActivityPoints?.LastOrDefault()?.Value;
            }
        }

        /// <summary>
        /// Battery level from the monitor's current reading rather than from the stored points.
        /// </summary>
        public int? CurrentHeartRateBatteryLevel
        {
            get
            {
                var lastLocalHeartActivityPoint = this.CurrentHeartRateMonitor?.GetCurrentHeartRateValue();
                if (lastLocalHeartActivityPoint != null)
                {
                    return lastLocalHeartActivityPoint.BatteryLevel;
                }

                return null;
            }
        }
    }
}
