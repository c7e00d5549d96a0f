using BravoLia.Commons.Models.TypeLists;
using System;
using System.Collections.Generic;

namespace BravoLia.Commons.Models
{
    /// <summary>
    /// User profile. Heart-rate zones derive from MaxHeartRate, and Settings is created on demand.
    /// </summary>
    public class User
	{
		private string _defaultAudioCue = null;
		private int _maxHeartRate;
		private UserSettings _settings = default(UserSettings);
        public User(string defaultAudioCue)
        {
			_defaultAudioCue = defaultAudioCue;
			ToSend = false;
            // Placeholder username until the real profile replaces it.
            UserName = "TESTUSER";
            Units = (int)UnitType.GetDefaultUnit();
            UnitsWeight = (int)UnitTypeWeight.GetDefaultUnitWeight();
        }
        /// <summary>
        /// User Id
        /// </summary>
        public Guid Id { get; set; }
        /// <summary>
        /// Username - Must be unique
        /// </summary>
        public string UserName { get; set; }
        /// <summary>
        /// Firstname
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// Lastname
        /// </summary>
        public string LastName { get; set; }
        
        /// <summary>
        /// Birthday
        /// </summary>
        public DateTime? Birthday { get; set; }
        
		/// <summary>
		/// Age
		/// </summary>
		public int Age {get {
                if (Birthday == null)
                    return 0;
                // Counts years, less one when the birthday has not yet occurred this year.
                DateTime today = DateTime.Now.Date;
                int age = today.Year - Birthday.Value.Year;
                if (Birthday.Value.Date > today.AddYears(-age))
                    age--;
                return age;
         }
		}

		/// <summary>
		/// Hometown
		/// </summary>
		public string Hometown { get; set; }

		/// <summary>
		/// Email
		/// </summary>
		public string Email { get; set; }

		/// <summary>
		/// Password
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Units
		/// </summary>
		public int Units { get; set; }
		
		/// <summary>
		/// UnitsWeight
		/// </summary>
		public int UnitsWeight { get; set; }
		
		/// <summary>
		/// Weight(kgs or lb)
		/// </summary>
		public double? Weight { get; set; }
		
		/// <summary>
		/// Notes
		/// </summary>
		public string Motivation { get; set; }
		
		/// <summary>
		/// The user social logins
		/// </summary>
		public IEnumerable<SocialLogin> UserSocialLogins { get; set; }
		
		/// <summary>
		/// User max heart rate
		/// </summary>
		public int MaxHeartRate { 
            get {
                // Settings is never null here because its getter creates it. Without custom zones
                // and with a birthday the value is 220 − age, and the stored value is ignored.
                if (Settings != null && !Settings.HeartRateCustomZones)
                {
                    if (Birthday != null)
                    {
                        // Year difference only; for example, born 1990 and read in 2024 gives 220
                        // − 34 = 186.
                        int age = DateTime.Now.Year - ((DateTime)Birthday).Year;
                        return 220 - age;
                    }
                }
                return _maxHeartRate;
            }
            set
            {
                _maxHeartRate = value;
            }
             }

		/// <summary>
		/// User min heart rate
		/// </summary>
		public int MinHeartRate { get; set; }

		/// <summary>
		/// Email User Confirmed ?
		/// </summary>
		public bool EmailConfirmed { get; set; }

		/// <summary>
		/// Newsletters User wants to receive?
		/// </summary>
		public bool Newsletters { get; set; }

		/// <summary>
		/// User premium due date, if null is a premium user not a paid premium user
		/// </summary>
		public DateTime? PremiumDueDate { get; set; }

		/// <summary>
		/// User is Premium or not
		/// </summary>
		public bool IsPremium { get; set; }

		/// <summary>
		/// User Settings
		/// </summary>
		public UserSettings Settings
		{
			get {
				// Lazy default built with the audio cue passed to the constructor, so a new user
				// starts with its defaults.
				if (_settings == null)
				{
					_settings = new UserSettings(_defaultAudioCue);
				}
				return _settings;
				}
			set
            {
                _settings = value;
            }
		}

		/// <summary>
		/// This calcultes the first threshold
		/// </summary>
		/// <value>The hr zone threshold1.</value>
		public int HRZone_Threshold1
		{

			get
			{
				// Thresholds are 60/70/80 % of max HR, truncated. With a max of 186 they are 111,
				// 130 and 148.
				if (MaxHeartRate <= 0)
					return 0;
				return (int)(MaxHeartRate * 0.6);
			}

		}

		/// <summary>
		/// This calcultes the second threshold
		/// </summary>
		/// <value>The hr zone threshold2.</value>
		public int HRZone_Threshold2
		{

			get
			{
				if (MaxHeartRate <= 0)
					return 0;
				return (int)(MaxHeartRate * 0.7);
			}

		}

		/// <summary>
		/// This calcultes the third threshold
		/// </summary>
		/// <value>The hr zone threshold3.</value>
		public int HRZone_Threshold3
		{

			get
			{
				if (MaxHeartRate <= 0)
					return 0;
				return (int)(MaxHeartRate * 0.8);
			}

		}
        
        public bool ToSend { get; set; }
    }

}
