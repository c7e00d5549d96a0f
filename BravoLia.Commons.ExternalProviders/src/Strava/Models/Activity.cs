namespace BravoLia.Commons.ExternalProviders.Strava.Models
{
    /// <summary>
    /// The activity Strava returns after creating one; only its id is read.
    /// </summary>
    public class Activity
    {
        public long id { get; set; }
    }
}
