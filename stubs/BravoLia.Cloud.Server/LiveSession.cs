// Stand-in for the app's cloud API: a user's live session as the server stand-in keeps it in memory.
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// The live session a run opened: its begin as the app sent it, every update in order, whether it ended, and the
    /// messages of those following it (added by a test as a follower would send them).
    /// </summary>
    public class LiveSession
    {
        public JObject Begin { get; set; }
        public List<JObject> Updates { get; } = new List<JObject>();
        public bool Ended { get; set; }
        public List<JObject> Messages { get; } = new List<JObject>();
    }
}
