/*
 * A named set of audio cues: single strings for activity events, spoken readouts, targets and
 * interval training, string arrays for speed and heart rate zone cues, and word and unit strings.
 * Two sets count as the same when their Name matches, whatever their cue strings hold, and
 * ToString shows DisplayName.
 */
using BravoLia.Commons.Models;

namespace BravoLia.Runner.Commons.Models
{
    public class AudioCues
    {
        public string DisplayName { get; set; }
        public string Name { get; set; }

        public string WAV_ActivityStarted;

        public string WAV_ActivityTerminated;
        public string WAV_ActivitySuspended;
        public string WAV_ActivityResumed;

        public string WAV_InvalidCommandVoiceDuringActivity;
        public string WAV_InvalidCommandVoice;
        public string WAV_PleaseWait;

        public string Speak_Distance;
        public string Speak_Time_Hours;
        public string Speak_Time_Seconds;
        public string Speak_Time_Hours_Minutes_Seconds;
        public string Speak_Speed;
        public string Speak_AvgSpeed;
        public string Speak_AvgPace_Hours_Minutes_Seconds;
        public string Speak_CurrentPace_Hours_Minutes_Seconds;
        public string Speak_Current_HeartRate;

        public string Speak_Current_Altitude;
        public string Speak_Total_Steps;
        public string Speak_Current_Cadence;
        public string Speak_TotalClimb;
        public string Speak_Messages;

        public string Speak_IntervalTraining_DistanceToGo;
        public string Speak_IntervalTraining_TimeToGo;
        public string Speak_IntervalTraining_DistanceBegin;
        public string Speak_IntervalTraining_TimeBegin;

        public string Speak_TargetDistanceToGo;
        public string Speak_TargetTimeToGo;
        public string Speak_TargetCaloriesToGo;

        public string Speak_TargetPaceOK;
        public string Speak_TargetPaceTooFast;
        public string Speak_TargetPaceTooSlow;

        public string Speak_TargetSpeedOK;
        public string Speak_TargetSpeedTooFast;
        public string Speak_TargetSpeedTooSlow;

        public string WAV_WorkoutCompleted;

        /// <summary>
        /// Nothing here creates or sizes these arrays, so they stay null until assigned.
        /// </summary>
        public string[] WAV_speed;
        public string[] WAV_HRZone;
        public string Speak_Minutes;
        public string Speak_Seconds;
        public string Speak_And;
        public string Speak_KmMi;
        public string Speak_MetersYards;
        public string DistanceUnits;

        public override string ToString()
        {
            // May return null when DisplayName has not been set.
            return DisplayName;
        }

        /// <summary>
        /// Compares only Name, so two sets that share a Name but differ in every cue are equal. A
        /// null or non-AudioCues argument gives false, and two sets whose Names are both null are
        /// equal because string == accepts null.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as AudioCues;

            if (item == null)
            {
                return false;
            }

            return Name == item.Name;
        }

        public override int GetHashCode()
        {
            // Keeps the hash consistent with Equals: equal Names give equal hashes, and a null
            // Name maps to 0, so sets with null Names also hash alike.
            if (Name != null)
                return Name.GetHashCode();
            return 0;
        }
    }
}
