// Stand-in for the app's cloud API: one user account as the server stand-in keeps it in memory.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// A user of the cloud API stand-in. Profile holds the User JSON as the app sent it (without
    /// the identity, premium and social login fields, which the server keeps itself).
    /// </summary>
    public class StoredUser
    {
        public Guid Id { get; set; }
        public string Email { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public JObject Profile { get; set; }
        public bool IsPremium { get; set; }
        public DateTime? PremiumDueDate { get; set; }
        /// <summary>
        /// Set by a test to act as a user removed on the server: the routes then answer 410.
        /// </summary>
        public bool Gone { get; set; }
        /// <summary>
        /// The user's activities by Id, each as the JSON last uploaded.
        /// </summary>
        public Dictionary<Guid, JObject> Activities { get; } = new Dictionary<Guid, JObject>();
        /// <summary>
        /// One-time passwords made by Account/CreateOtp and not used yet.
        /// </summary>
        public HashSet<Guid> Otps { get; } = new HashSet<Guid>();
        /// <summary>
        /// The live session of the user's last begun run (null before any).
        /// </summary>
        public LiveSession Live { get; set; }
    }
}
