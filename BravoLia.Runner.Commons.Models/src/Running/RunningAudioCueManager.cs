/*
 * Decides when a run should announce its progress and builds the spoken text. A caller passes a
 * per-run data context. ItsTimeForSpeak compares the run's elapsed time or distance against the
 * user's chosen cue frequency and advances the last-cue markers. Speak composes a sentence from
 * the context's values and the user's audio-cue settings and hands it to the text-to-speech
 * service. For scheduled cues Speak reads LastAudioCueTime and LastAudioCueDistance as the
 * preceding ItsTimeForSpeak left them, so that call should come first in the same tick.
 */
using System;
using System.Linq;
using MvvmCross;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Commons.Models.Utilities;
using BravoLia.Runner.Commons.Models.Proxies;

namespace BravoLia.Runner.Commons.Models.Running
{
    public class RunningAudioCueManager
    {
        /// <summary>
        /// Markers of the last cue boundary reached, in seconds of run time and meters of distance.
        /// They only move forward in whole frequency steps, never to the raw current value.
        /// </summary>
        double
            LastAudioCueTime = 0,
            LastAudioCueDistance = 0;
        RunningDataContext _runningDataContext;
        /// <summary>
        /// Built once per manager with the distance-unit text of the user's unit type at
        /// construction, so a unit change during the run does not affect the frequency lookup.
        /// </summary>
        AudioCueFrequencyTypeList audioCueFrequencyTypeList = new AudioCueFrequencyTypeList(UnitTypesList.Instance.Where(a => a.id == UserManager.Instance.User.Units).FirstOrDefault().DistanceUnitText);

        public enum SpeakEvent
        {
            SPEAK_SCHEDULED = 1,
            SPEAK_ONDEMAND = 2,
            SPEAK_INTERVAL_BEGIN = 3,
            SPEAK_INTERVAL_MESSAGE = 4,
            SPEAK_INTERVAL_COMPLETED = 5,
            SPEAK_ACTIVITY_PLEASEWAIT = 6,
            SPEAK_ACTIVITY_STARTED = 7,
            SPEAK_ACTIVITY_SUSPENDED = 8,
            SPEAK_ACTIVITY_RESUMED = 9,
            SPEAK_ACTIVITY_TERMINATED = 10
        }

        /// <summary>
        /// A new manager starts with both markers at zero, so the first scheduled cue fires after
        /// one full interval.
        /// </summary>
        public RunningAudioCueManager(RunningDataContext rdc)
        {
            _runningDataContext = rdc;
            LastAudioCueTime = 0;
            LastAudioCueDistance = 0;
        }

        public bool ItsTimeForSpeak(bool force, bool iscurrentlymuted)
        {
            bool speakTimeIsUp = false;
            // Muting always wins, even over force; with audio cues off, only a forced request can
            // pass.
            if (!iscurrentlymuted && (UserManager.Instance.User.Settings.Audio_Cue || force))
            {
                try
                {
                    // The stored type id and display value select one frequency entry. If none
                    // matches, nothing is scheduled and only force can return true.
                    var frequencyType = audioCueFrequencyTypeList.WhereTypeValue((AudioCueFrequencyType.AudioCueType)UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId, UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyDisplayValue);

                    if (frequencyType != null)
                    {
                        switch (frequencyType.Type)
                        {
                            // Time frequency in seconds. The test is strict, so with a 300 s
                            // frequency and the marker at 300, a cue fires at 601 s, not at 600.
                            case AudioCueFrequencyType.AudioCueType.TIME:
                                //Is it time to speak?
                                speakTimeIsUp = (_runningDataContext.CurrentDuration - LastAudioCueTime > frequencyType.InternalValue);
                                //Updating LastAudioCueTime
                                if (speakTimeIsUp)
                                {
                                    // If it's time to speak, updates the Audio Cue Time data container to the total of run seconds that the user has completed, plus the time he/she has chosen
                                    do
                                    {
                                        // Advances in whole steps until the remaining gap is under
                                        // one step, so a long gap yields a single cue. With the
                                        // marker at 300, a 300 s step and 950 s elapsed, the
                                        // marker moves to 600, then 900, and stops with 50 s left.
                                        LastAudioCueTime += frequencyType.InternalValue;
                                    } while (_runningDataContext.CurrentDuration - LastAudioCueTime >= frequencyType.InternalValue);
                                }
                                break;
                            case AudioCueFrequencyType.AudioCueType.DISTANCE:
                                
                                double cueDistanceInMeters;
                                
                                // Units 1 is treated as metric, so a frequency of 0.5 becomes 500
                                // m. Any other units value uses 1609.344 m per step, so 0.5
                                // becomes 804.672 m.
                                if(UserManager.Instance.User.Units == 1) cueDistanceInMeters = frequencyType.InternalValue*1000; // Convert from kilometer to meters
                                else cueDistanceInMeters = frequencyType.InternalValue * 1609.344; // Convert from miles to meters

                                //Is it time to speak?
                                speakTimeIsUp = (_runningDataContext.FitnessActivity.TotalDistance - LastAudioCueDistance > cueDistanceInMeters);
                                //Updating LastAudioCueDistance
                                if (speakTimeIsUp)
                                {
                                    do
                                    {
                                        // Same catch-up as for time, in meters: with 500 m steps,
                                        // the marker at 0 and 1210 m run, the marker goes to 500,
                                        // then 1000, leaving 210 m.
                                        LastAudioCueDistance += cueDistanceInMeters;
                                    } while (_runningDataContext.FitnessActivity.TotalDistance - LastAudioCueDistance >= cueDistanceInMeters);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
                catch (NullReferenceException)
                {

                }

                // A null reference while reading settings or run data is swallowed, leaving
                // whatever speakTimeIsUp held at that point; force alone still returns true.
                if (speakTimeIsUp || force)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when a non-blank cue was built and handed to speech. On-demand
        /// requests speak even with audio cues turned off, and every other event needs the setting
        /// on. Simple events map to one localized phrase. Scheduled and on-demand events build a
        /// full status report from the enabled cue options.
        /// </summary>
        public async Task<bool> Speak(SpeakEvent eventType)
        {
            String cue = "";
            String sTime = "";
            String sDist = "";

            if (UserManager.Instance.User.Settings.Audio_Cue || eventType == SpeakEvent.SPEAK_ONDEMAND)
            {
                switch (eventType)
                {
                    case SpeakEvent.SPEAK_INTERVAL_BEGIN:
                        cue += _runningDataContext.GetIntervalTrainingMessage(SpeakEvent.SPEAK_INTERVAL_BEGIN);
                        break;
                    case SpeakEvent.SPEAK_INTERVAL_COMPLETED:
                        cue += _runningDataContext.culture.WAV_WorkoutCompleted;
                        break;
                    case SpeakEvent.SPEAK_INTERVAL_MESSAGE:
                        cue += _runningDataContext.GetIntervalTrainingMessage(SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                        cue += _runningDataContext.GetTargetDistanceMessage();
                        cue += _runningDataContext.GetTargetTimeMessage();
                        cue += _runningDataContext.GetTargetCaloriesMessage();
                        break;
                    case SpeakEvent.SPEAK_ACTIVITY_PLEASEWAIT:
                        cue = _runningDataContext.culture.WAV_PleaseWait;
                        break;
                    case SpeakEvent.SPEAK_ACTIVITY_STARTED:
                        cue = _runningDataContext.culture.WAV_ActivityStarted;
                        break;
                    case SpeakEvent.SPEAK_ACTIVITY_SUSPENDED:
                        cue = _runningDataContext.culture.WAV_ActivitySuspended;
                        break;
                    case SpeakEvent.SPEAK_ACTIVITY_RESUMED:
                        cue = _runningDataContext.culture.WAV_ActivityResumed;
                        break;
                    case SpeakEvent.SPEAK_ACTIVITY_TERMINATED:
                        cue = _runningDataContext.culture.WAV_ActivityTerminated;
                        break;
                    case SpeakEvent.SPEAK_ONDEMAND:
                    case SpeakEvent.SPEAK_SCHEDULED:
                        // Target messages come first, then a space, then the time and distance
                        // report and the optional statistics. Each piece ends with a period or
                        // comma, so the parts run together as sentences.
                        cue += _runningDataContext.GetIntervalTrainingMessage(SpeakEvent.SPEAK_INTERVAL_MESSAGE);
                        cue += _runningDataContext.GetTargetDistanceMessage();
                        cue += _runningDataContext.GetTargetTimeMessage();
                        cue += _runningDataContext.GetTargetCaloriesMessage();
                        cue += _runningDataContext.GetTargetPaceMessage();
                        cue += _runningDataContext.GetTargetSpeedMessage();
                        //Space to separate each cue
                        cue += " ";
                        //Time
                        TimeSpan tsInMemory = new TimeSpan(0, 0, (int)_runningDataContext.CurrentDuration);
                        if (UserManager.Instance.User.Settings.Audio_Cue_Time)
                        {
                            //Is the recount on? Does it Mean that I have to recount from time 0 (part 1 off cue) or just from the last cue (part 2 on cue)?
                            TimeSpan tsToUse;
                            // A scheduled cue under the time frequency (id 0) reads the marker, so
                            // a cue checked at 301 s with 300 s steps says five minutes rather
                            // than five minutes one second. On-demand cues and other frequencies
                            // use the actual elapsed time.
                            if (eventType == SpeakEvent.SPEAK_SCHEDULED)
                                if (UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId == 0) //Time (Part 1) grab the Count plus the chosen Cadence
                                    tsToUse = new TimeSpan(0, 0, 0, (int)LastAudioCueTime);
                                else
                                    tsToUse = tsInMemory;
                            else
                                tsToUse = tsInMemory;

                            // Hours and seconds become empty strings when zero, while minutes are
                            // always passed. 3725 s gives 1 hour, 2 minutes and 5 seconds, and 300
                            // s gives only the minutes.
                            String sHr = (tsToUse.Hours > 0 ? string.Format(_runningDataContext.culture.Speak_Time_Hours, tsToUse.Hours) : string.Empty);
                            String sSec = (tsToUse.Seconds > 0 ? string.Format(_runningDataContext.culture.Speak_Time_Seconds, tsToUse.Seconds) : string.Empty);

                            sTime = sTime + string.Format(_runningDataContext.culture.Speak_Time_Hours_Minutes_Seconds, sHr, tsToUse.Minutes, sSec) + ". ";
                        }

                        //Distance
                        if (UserManager.Instance.User.Settings.Audio_Cue_Distance)
                        {
                            double tmpDistanceValue = 0;
                            // Mirrors the time choice: a scheduled cue under the distance
                            // frequency (id 1) speaks the marker in meters, and every other case
                            // speaks the run's total distance.
                            if (eventType == SpeakEvent.SPEAK_SCHEDULED)
                                if (UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId == 1) //Distance (Part 1) grab the Count plus the chosen Distance
                                    tmpDistanceValue = LastAudioCueDistance;
                                else
                                    tmpDistanceValue = _runningDataContext.FitnessActivity.TotalDistance;
                            else
                                tmpDistanceValue = _runningDataContext.FitnessActivity.TotalDistance;

                            String sdist = String.Empty;
                            // Below half a unit, the distance is spoken as a whole number in the
                            // smaller unit, rounded by Convert.ToInt32 to the nearest integer with
                            // ties to even. Otherwise it is given in the larger unit with up to
                            // two decimals, so 1.2345 is spoken as 1.23.
                            if (Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, tmpDistanceValue) < 0.5)
                            {
                                int distInt = Convert.ToInt32(Converters.Meter_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, tmpDistanceValue));
                                sdist = distInt.ToString();
                                sDist = sDist + string.Format(_runningDataContext.culture.Speak_Distance, sdist, _runningDataContext.culture.Speak_MetersYards) + ". ";
                            }
                            else
                            {
                                sdist = string.Format("{0:0.##}", Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, tmpDistanceValue));
                                sDist = sDist + string.Format(_runningDataContext.culture.Speak_Distance, sdist, _runningDataContext.culture.Speak_KmMi) + ". ";
                            }
                        }

                        // The part matching the chosen frequency is spoken first. If the id is
                        // neither 0 nor 1, neither time nor distance is added to the cue.
                        if (UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId == 1) // Distance (Part 2) Distance cues are reverted
                            cue = cue + sDist + sTime;
                        if (UserManager.Instance.User.Settings.Audio_Cue_SelectedFrequencyTypeId == 0) // Time (Part 2) Time cues are reverted
                            cue = cue + sTime + sDist;

                        //Average Speed
                        double avgSpeedValue;
                        // Requiring positive hours avoids dividing by zero at the start. For
                        // example, 5 km over 1800 s gives 5 / 0.5 = 10.0 in the user's units per
                        // hour.
                        if (UserManager.Instance.User.Settings.Audio_Cue_AvgSpeed && tsInMemory.TotalHours > 0)
                        {
                            avgSpeedValue = Converters.Distance_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _runningDataContext.FitnessActivity.TotalDistance) / tsInMemory.TotalHours;
                            cue = cue + string.Format(_runningDataContext.culture.Speak_AvgSpeed, avgSpeedValue.ToString("F1")) + ". ";
                        }

                        //Current Speed
                        if (UserManager.Instance.User.Settings.Audio_Cue_Speed)
                        {
                            var speedvalue = Converters.Speed_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _runningDataContext.CurrentSpeed);
                            // Current speed is spoken only when it is a finite positive number; a
                            // zero, negative, NaN or infinite value adds nothing.
                            if (!double.IsInfinity(speedvalue) && !double.IsNaN(speedvalue) && !double.IsNegativeInfinity(speedvalue) && !double.IsPositiveInfinity(speedvalue) && (speedvalue > 0))
                            {
                                avgSpeedValue = speedvalue;
                                cue = cue + string.Format(_runningDataContext.culture.Speak_Speed, avgSpeedValue.ToString("F1")) + ". ";
                            }
                        }

                        //Average Pace
                        if (UserManager.Instance.User.Settings.Audio_Cue_AvgPace)
                        {
                            // Pace is treated as seconds and truncated, so 330.7 becomes 5 minutes
                            // 30 seconds. Unlike elapsed time, seconds are always spoken here, and
                            // hours only when above zero.
                            var pacevalue = Converters.Pace_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _runningDataContext.AveragePace);
                            if (!double.IsInfinity(pacevalue) && !double.IsNaN(pacevalue) && !double.IsNegativeInfinity(pacevalue) && !double.IsPositiveInfinity(pacevalue))
                            {
                                TimeSpan tsInMemory2 = new TimeSpan(0, 0, 0, (int)pacevalue);
                                String sHr = (tsInMemory2.Hours > 0 ? string.Format(_runningDataContext.culture.Speak_Time_Hours, tsInMemory2.Hours) : string.Empty);

                                cue = cue + string.Format(_runningDataContext.culture.Speak_AvgPace_Hours_Minutes_Seconds, sHr, tsInMemory2.Minutes, tsInMemory2.Seconds) + ". ";
                            }
                        }

                        //Current Pace
                        if (UserManager.Instance.User.Settings.Audio_Cue_Pace)
                        {
                            // Current pace follows the same conversion and formatting as the
                            // average, with its own phrase.
                            var pacevalue = Converters.Pace_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, _runningDataContext.CurrentPace);
                            if (!double.IsInfinity(pacevalue) && !double.IsNaN(pacevalue) && !double.IsNegativeInfinity(pacevalue) && !double.IsPositiveInfinity(pacevalue))
                            {
                                TimeSpan tsInMemory2 = new TimeSpan(0, 0, 0, (int)pacevalue);
                                String sHr = (tsInMemory2.Hours > 0 ? string.Format(_runningDataContext.culture.Speak_Time_Hours, tsInMemory2.Hours) : string.Empty);

                                cue = cue + string.Format(_runningDataContext.culture.Speak_CurrentPace_Hours_Minutes_Seconds, sHr, tsInMemory2.Minutes, tsInMemory2.Seconds) + ". ";

                            }
                        }

                        //Cadence
                        if (UserManager.Instance.User.Settings.Audio_Cue_Cadence)
                        {
                            // A cadence of zero is left out. Cadence and steps end with a comma
                            // rather than a period.
                            if (_runningDataContext.CurrentCadence != 0)
                                cue = cue + string.Format(_runningDataContext.culture.Speak_Current_Cadence, _runningDataContext.CurrentCadence) + ", ";
                        }

                        //Step
                        if (UserManager.Instance.User.Settings.Audio_Cue_Steps)
                        {
                            cue = cue + string.Format(_runningDataContext.culture.Speak_Total_Steps, _runningDataContext.TotalSteps) + ", ";
                        }

                        //Heart Rate Zone
                        if (UserManager.Instance.User.Settings.Audio_Cue_HeartRate_Zone)
                        {
                            int? t = _runningDataContext.CurrentHeartRate;
                            if (t.HasValue)
                            {
                                // Zones are chosen by the user's three thresholds: with 120, 150
                                // and 170, a heart rate of 160 picks entry 2 and 171 picks entry
                                // 3. The four tests are independent, so ascending thresholds give
                                // exactly one entry.
                                if (t <= UserManager.Instance.User.HRZone_Threshold1)
                                    cue += _runningDataContext.culture.WAV_HRZone[0];
                                if (t > UserManager.Instance.User.HRZone_Threshold1 && t <= UserManager.Instance.User.HRZone_Threshold2)
                                    cue += _runningDataContext.culture.WAV_HRZone[1];
                                if (t > UserManager.Instance.User.HRZone_Threshold2 && t <= UserManager.Instance.User.HRZone_Threshold3)
                                    cue += _runningDataContext.culture.WAV_HRZone[2];
                                if (t > UserManager.Instance.User.HRZone_Threshold3)
                                    cue += _runningDataContext.culture.WAV_HRZone[3];
                                cue += " ";
                            }
                        }

                        //Heart Rate
                        if (UserManager.Instance.User.Settings.Audio_Cue_HeartRate)
                        {
                            // Heart rate, like the zone above and altitude below, is skipped when
                            // the context has no reading.
                            int? t = _runningDataContext.CurrentHeartRate;
                            if (t.HasValue)
                                cue = cue + string.Format(_runningDataContext.culture.Speak_Current_HeartRate, t) + ". ";
                        }

                        //Altitude
                        if (UserManager.Instance.User.Settings.Audio_Cue_Altitude)
                        {
                            // Altitude is converted to the user's elevation unit and truncated to
                            // a whole number.
                            double? el = _runningDataContext.CurrentAltitude;
                            if (el.HasValue)
                                cue = cue + string.Format(_runningDataContext.culture.Speak_Current_Altitude, (int)Converters.Elevation_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, el).Value) + ". ";
                        }

                        //Total Climb
                        if (UserManager.Instance.User.Settings.Audio_Cue_TotalClimb)
                        {
                            // Total climb is read from the activity, then converted and truncated
                            // the same way.
                            int? el = _runningDataContext.FitnessActivity.TotalClimb;
                            cue = cue + string.Format(_runningDataContext.culture.Speak_TotalClimb, (int)Converters.Elevation_ToUnits((UnitType.UnitsTypeEnum)UserManager.Instance.User.Units, el).Value) + ". ";
                        }
                        break;
                }

                // A blank result speaks nothing and returns false. For example, a scheduled cue
                // with every option off and empty target messages holds only the separating space.
                if (!string.IsNullOrWhiteSpace(cue))
                {
                    await _speak(cue, true);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Resolves the speech service on every call and passes the tick flag along with the text.
        /// Any exception from resolving or speaking is swallowed, so Speak still returns true after
        /// a failed attempt.
        /// </summary>
        async Task _speak(string cue, bool _PlayTriangleTick = false)
        {
            if(!string.IsNullOrWhiteSpace(cue))
            {
                try
                {
                    await Mvx.IoCProvider.Resolve<BravoLia.Runner.Commons.Abstractions.IText2Speech>().Speak(_PlayTriangleTick, cue);
                }
                catch
                { }
            }
        }
    }
}
