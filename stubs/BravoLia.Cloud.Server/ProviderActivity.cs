// Stand-in for the providers' activity stores (RunKeeper, Smashrun, Sensoria, Strava): what the server stand-in received.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// An activity posted to a provider: the body as received, and for a RunKeeper live activity
    /// the updates and whether it was completed.
    /// </summary>
    public class ProviderActivity
    {
        public string Provider { get; set; }
        public long Id { get; set; }
        public string AccountKey { get; set; }
        public JObject Body { get; set; }
        public bool Live { get; set; }
        public bool Completed { get; set; }
        public List<JObject> Updates { get; } = new List<JObject>();
    }
}
