/*
 * Song played during a Smashrun activity, holding album, artist and title text, a BPM value, and
 * integer start and end clock values.
 */
namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    /// <summary>
    /// https://developer.smashrun.com/docs/api-object-model#activity-model
    /// </summary>
    public class Song
    {
        public string album { get; set; }
        public string artist { get; set; }
        public string song { get; set; }
        public int BPM { get; set; }
        public int startClock { get; set; }
        public int endClock { get; set; }
    }
}
