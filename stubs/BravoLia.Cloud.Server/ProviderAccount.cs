// Stand-in for the providers' accounts (RunKeeper, Smashrun, Sensoria, Strava, Twitter, Facebook) as the server stand-in keeps them.
using System;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// An account at one provider with the token the provider issued for it; LinkedUserId is the
    /// cloud user it is linked to, if any.
    /// </summary>
    public class ProviderAccount
    {
        public string Provider { get; set; }
        public string Key { get; set; }
        public string Name { get; set; }
        public string AccessToken { get; set; }
        public string AccessTokenSecret { get; set; }
        public Guid? LinkedUserId { get; set; }
    }
}
