namespace BravoLia.Commons.Models
{
    /// <summary>
    /// Represents the User's configuration settings.
    /// </summary>
    public class UserSettings
    {
        /// <summary>
        /// Default settings. The speech language falls back to "en-US" when defaultAudioCue is
        /// null.
        /// </summary>
        public UserSettings(string defaultAudioCue) {
           SelectedSpeechLanguage = (defaultAudioCue??"en-US");
		   // A countdown of 10 seconds before a live activity starts.
		   SelectedCountDown = 10;
		   Audio_Cue = true;
		   // Frequency type 0 with a display value of 5 is the default cue interval. The unit
		   // depends on the type id.
		   Audio_Cue_SelectedFrequencyTypeId = 0;

		   Audio_Cue_SelectedFrequencyDisplayValue = 5;

		   Audio_Cue_Distance = true;
		   Audio_Cue_Time = true;
		   // The remaining bools keep the language default of false.
		   LiveActivityAudioMessages = true;
        }
		/// <summary>
		/// Audio_Cue
		/// </summary>
		public bool Audio_Cue { get; set; }
		/// <summary>
		/// Audio_Cue_SelectedFrequencyTypeId
		/// </summary>
		public int Audio_Cue_SelectedFrequencyTypeId { get; set; }
		
		/// <summary>
		/// Audio_Cue_SelectedFrequencyDisplayValue
		/// </summary>
		public double Audio_Cue_SelectedFrequencyDisplayValue { get; set; }
		
		/// <summary>
		/// Audio_Cue_Time
		/// </summary>
		public bool Audio_Cue_Time { get; set; }
		/// <summary>
		/// Audio_Cue_Distance
		/// </summary>
		public bool Audio_Cue_Distance { get; set; }
		/// <summary>
		/// Audio_Cue_Pace
		/// </summary>
		public bool Audio_Cue_Pace { get; set; }
		/// <summary>
		/// Audio_Cue_AvgPace
		/// </summary>
		public bool Audio_Cue_AvgPace { get; set; }
		/// <summary>
		/// Audio_Cue_Speed
		/// </summary>
		public bool Audio_Cue_Speed { get; set; }
		/// <summary>
		/// Audio_Cue_AvgSpeed
		/// </summary>
		public bool Audio_Cue_AvgSpeed { get; set; }
		/// <summary>
		/// Audio_Cue_Cadence
		/// </summary>
		public bool Audio_Cue_Cadence { get; set; }
		/// <summary>
		/// Audio_Cue_Steps
		/// </summary>
		public bool Audio_Cue_Steps { get; set; }
		/// <summary>
		/// Audio_Cue_HeartRate_Zone
		/// </summary>
		public bool Audio_Cue_HeartRate_Zone { get; set; }
		/// <summary>
		/// Audio_Cue_HeartRate
		/// </summary>
		public bool Audio_Cue_HeartRate { get; set; }
		/// <summary>
		/// Audio_Cue_Altitude
		/// </summary>
		public bool Audio_Cue_Altitude { get; set; }
		/// <summary>
		/// Audio_Cue_TotalClimb
		/// </summary>
		public bool Audio_Cue_TotalClimb { get; set; }

		/// <summary>
		/// Selected Audio/Speech language for the cues and announcements
		/// </summary>
		/// <value>The selected speech language.</value>
		public string SelectedSpeechLanguage { get; set; }

		/// <summary>
		/// The seconds to count down before a live activty starts
		/// </summary>
		/// <value>The selected count down.</value>
		public int SelectedCountDown { get; set; }

		/// <summary>
		/// Music Shuffle
		/// </summary>
		public bool MusicShuffle { get; set; }
		/// <summary>
		/// Music AutoStart
		/// </summary>
		public bool MusicAutoStart { get; set; }
		/// <summary>
		/// Music Loop
		/// </summary>
		public bool MusicLoop { get; set; }
		/// <summary>
		/// AutoPauseRunKeeper
		/// </summary>
		public bool AutoPauseRunKeeper { get; set; }
		/// <summary>
		/// RunKeeper_PostNewActivity_SocialNetworks
		/// </summary>
		public bool RunKeeper_PostNewActivity_SocialNetworks { get; set; }
		/// <summary>
		/// LiveActivity
		/// </summary>
		public bool LiveActivity { get; set; }
		/// <summary>
		/// LiveActivity_RunKeeper
		/// </summary>
		public bool LiveActivity_RunKeeper { get; set; }
		/// <summary>
		/// LiveActivityTwitter
		/// </summary>
		public bool LiveActivityTwitter { get; set; }
		/// <summary>
		/// LiveActivityAudioMessages
		/// </summary>
		public bool LiveActivityAudioMessages { get; set; }

		/// <summary>
		/// Twitter Sharing By defautl
		/// </summary>
		/// <value><c>true</c> if twitter sharing default; otherwise, <c>false</c>.</value>
        public bool TwitterSharingDefault { get; set; }

		/// <summary>
		/// Runkeeper Sharing By defautl
		/// </summary>
		/// <value><c>true</c> if runkeeper sharing default; otherwise, <c>false</c>.</value>
		public bool RunkeeperSharingDefault { get; set; }
		/// <summary>
		/// Sensoria Sharing By defautl
		/// </summary>
		/// <value><c>true</c> if sensoria sharing default; otherwise, <c>false</c>.</value>
		public bool SensoriaSharingDefault { get; set; }

		/// <summary>
		/// Smashrun Sharing By defautl
		/// </summary>
		/// <value><c>true</c> if smashrun sharing default; otherwise, <c>false</c>.</value>
		public bool SmashrunSharingDefault { get; set; }

		/// <summary>
		/// Strava Sharing By defautl
		/// </summary>
		/// <value><c>true</c> if strava sharing default; otherwise, <c>false</c>.</value>
		public bool StravaSharingDefault { get; set; }

		/// <summary>
		/// Should Sensoria hr zones live activity are based on user settings or service ones
		/// </summary>
		/// <value><c>true</c> if user hr zones custome; otherwise, <c>false</c>.</value>
		public bool HeartRateCustomZones { get; set; }



	}
}
