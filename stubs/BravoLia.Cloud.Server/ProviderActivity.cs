// Stand-in for the providers' activity stores (RunKeeper, Smashrun, Sensoria, Strava): what the server stand-in received.
namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// An activity posted to a provider; for a RunKeeper live activity, whether it was completed.
    /// </summary>
    public class ProviderActivity
    {
        public string Provider { get; set; }
        public long Id { get; set; }
        public string AccountKey { get; set; }
        public bool Completed { get; set; }
    }
}
