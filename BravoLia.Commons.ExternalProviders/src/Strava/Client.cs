using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.Strava.Helpers;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Strava
{
    /// <summary>
    /// Strava Client
    /// </summary>
    public class Client : ICreate, ILoadProfile
    {
        public string authorizationToken;
        public event CreatedDelegate OnCreated;
        public event LoadedDelegate OnLoaded;

        private ProfileData loadedProfile;
        private static Client _instance;
        /// <summary>
        /// Created on first access and shared afterwards.
        /// </summary>
        public static Client Instance { get { if (_instance == null) { _instance = new Client(); } return _instance; } }

        public async Task<ProfileData> LoadProfile()
        {
            // A cached profile is returned without a request, and OnLoaded still fires on every
            // call.
            if (this.loadedProfile != null)
            {
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }

            // When no athlete comes back, nothing is cached and OnLoaded does not fire, so the next
            // call asks again.
            var athlete = await StravaCloudProxy.GetUserProfile(this.authorizationToken);
            if (athlete != null)
            {
                // An empty picture URL is stored as null.
                this.loadedProfile = new ProfileData(string.IsNullOrEmpty(athlete.profile) ? null : athlete.profile, athlete.firstname + " " + athlete.lastname);
                this.OnLoaded?.Invoke(this, this.loadedProfile);
                return this.loadedProfile;
            }

            return null;
        }

        /// <summary>
        /// Creates the activity at Strava as a manual activity (totals only, no track).
        /// </summary>
        /// <returns>The Strava id of the new activity, or an empty string on failure</returns>
        public async Task<string> Create(FitnessActivity fa)
        {
            var id = await StravaCloudProxy.CreateUserActivity(ToNewStravaActivity(fa), this.authorizationToken);
            // A missing id becomes an empty string, and OnCreated fires either way.
            var rid = id.HasValue ? id.Value.ToString() : "";

            this.OnCreated?.Invoke(this, rid);
            return rid;
        }

        /// <summary>
        /// The form fields of Strava's create activity call.
        /// </summary>
        internal Dictionary<string, string> ToNewStravaActivity(FitnessActivity fa)
        {
            var nfa = new Dictionary<string, string>();
            nfa.Add("name", FitnessActivityType.GetTypeById(fa.FitnessActivityTypeId).TraslatedName);
            nfa.Add("sport_type", GetStravaSportType(fa.FitnessActivityTypeId));
            // Strava reads start_date_local as the clock time where the activity took place, so
            // the start is written in its own offset, without one, and not converted to UTC.
            nfa.Add("start_date_local", fa.StartDate.ToString("yyyy-MM-dd'T'HH:mm:ss", CultureInfo.InvariantCulture));
            nfa.Add("elapsed_time", fa.TotalSeconds.ToString(CultureInfo.InvariantCulture));
            // Metres, with a dot as decimal separator whatever the device language.
            nfa.Add("distance", fa.TotalDistance.ToString(CultureInfo.InvariantCulture));
            // Any equipment (treadmill, stationary bike, ...) makes it an indoor trainer activity.
            if (fa.FitnessEquipmentTypeId > 0)
                nfa.Add("trainer", "1");
            if (!string.IsNullOrEmpty(fa.Notes))
                nfa.Add("description", fa.Notes);
            return nfa;
        }

        private string GetStravaSportType(short prinovoFitnessActivityTypeId)
        {
            // Types Strava has no sport for are sent as a generic workout.
            switch (prinovoFitnessActivityTypeId)
            {
                case FitnessActivityType.TYPEID_RUNNING: return "Run";
                case FitnessActivityType.TYPEID_CYCLING: return "Ride";
                case FitnessActivityType.TYPEID_MOUNTAIN_BIKING: return "MountainBikeRide";
                case FitnessActivityType.TYPEID_WALKING: return "Walk";
                case FitnessActivityType.TYPEID_NORDIC_WALKING: return "Walk";
                case FitnessActivityType.TYPEID_HIKING: return "Hike";
                case FitnessActivityType.TYPEID_DOWNHILL_SKIING: return "AlpineSki";
                case FitnessActivityType.TYPEID_CROSSCOUNTRH_SKIING: return "NordicSki";
                case FitnessActivityType.TYPEID_SNOWBOARDING: return "Snowboard";
                case FitnessActivityType.TYPEID_SKATING: return "IceSkate";
                case FitnessActivityType.TYPEID_SMIMMING: return "Swim";
                case FitnessActivityType.TYPEID_WHEELCHAIR: return "Wheelchair";
                case FitnessActivityType.TYPEID_ROWING: return "Rowing";
                case FitnessActivityType.TYPEID_ELLIPTICAL: return "Elliptical";
                case FitnessActivityType.TYPEID_YOGA: return "Yoga";
                case FitnessActivityType.TYPEID_PILATES: return "Pilates";
                case FitnessActivityType.TYPEID_CROSSFIT: return "Crossfit";
                case FitnessActivityType.TYPEID_STRENGTH_TRAINING: return "WeightTraining";
                case FitnessActivityType.TYPEID_STAIRMASTER: return "StairStepper";
                default: return "Workout";
            }
        }
    }
}
