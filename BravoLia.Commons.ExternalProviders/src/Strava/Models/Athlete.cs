namespace BravoLia.Commons.ExternalProviders.Strava.Models
{
    /// <summary>
    /// The authenticated athlete as Strava returns it. Property names match the JSON keys.
    /// </summary>
    public class Athlete
    {
        public long id { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        /// <summary>
        /// URL of the large profile picture (124x124).
        /// </summary>
        public string profile { get; set; }
    }
}
