// Stand-in for the app's cloud API and the providers' APIs: the in-memory data of the server stand-in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// Everything the server stand-in knows, in memory. The routes take Gate while they read or
    /// change it. The public methods are for a test's own calls; no route grants premium.
    /// Providers are named as the app names them: Facebook, Twitter, Runkeeper, Sensoria, Strava, Smashrun.
    /// </summary>
    public class CloudStore
    {
        public object Gate { get; } = new object();
        public List<StoredUser> Users { get; } = new List<StoredUser>();
        public Dictionary<string, Guid> ApiTokens { get; } = new Dictionary<string, Guid>();
        public List<ProviderAccount> ProviderAccounts { get; } = new List<ProviderAccount>();
        public List<ProviderActivity> ProviderUploads { get; } = new List<ProviderActivity>();
        /// <summary>
        /// The provider account signed in at each provider's sign-in page, as a browser session
        /// would keep it. Only a test's call to SignInAtProvider sets it.
        /// </summary>
        public Dictionary<string, string> ProviderSessions { get; } = new Dictionary<string, string>();
        public JArray TrainingPlans { get; }
        /// <summary>The language each training plan request asked for, in order.</summary>
        public List<string> PlanLanguages { get; } = new List<string>();
        /// <summary>The store receipts sent to extend premium, as the app sent them (each refused).</summary>
        public List<string> Receipts { get; } = new List<string>();
        private long _nextProviderActivityId = 1000;

        public CloudStore()
        {
            using (var stream = typeof(CloudStore).Assembly.GetManifestResourceStream("BravoLia.Cloud.Server.TrainingPlans.json"))
            using (var reader = new StreamReader(stream))
            {
                TrainingPlans = (JArray)Json.Parse(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// Sets a user premium (with a due date a year ahead) or not premium.
        /// </summary>
        public void SetPremium(string email, bool isPremium)
        {
            lock (Gate)
            {
                var user = RequireUser(email);
                user.IsPremium = isPremium;
                user.PremiumDueDate = isPremium ? DateTime.UtcNow.Date.AddYears(1) : (DateTime?)null;
            }
        }

        /// <summary>
        /// Makes the user gone on the server: every route with the user's token answers 410.
        /// </summary>
        public void RemoveUser(string email)
        {
            lock (Gate)
            {
                RequireUser(email).Gone = true;
            }
        }

        /// <summary>
        /// Acts as the user signing in at the provider's own page (and, for Facebook, in the native
        /// SDK): makes the provider account if it is new and returns the token the provider issued.
        /// The next provider sign-in page (Account/ExternalLogin) uses this account.
        /// </summary>
        public string SignInAtProvider(string provider, string accountKey, string name = null)
        {
            lock (Gate)
            {
                var account = ProviderAccountByKey(provider, accountKey) ?? NewProviderAccount(provider, accountKey, name ?? accountKey);
                ProviderSessions[provider] = account.Key;
                return account.AccessToken;
            }
        }

        public StoredUser FindUser(string email)
        {
            lock (Gate)
            {
                return Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>
        /// The activities a provider received, in the order they came.
        /// </summary>
        public IReadOnlyList<ProviderActivity> ProviderActivities(string provider)
        {
            lock (Gate)
            {
                return ProviderUploads.Where(a => a.Provider == provider).ToList();
            }
        }

        // ------------------------------------------------------------
        // used by the routes, under Gate;

        public StoredUser UserByLogin(string login)
        {
            return Users.FirstOrDefault(u => string.Equals(u.Email, login, StringComparison.OrdinalIgnoreCase)
                                           || string.Equals(u.UserName, login, StringComparison.OrdinalIgnoreCase));
        }

        public StoredUser UserById(Guid id)
        {
            return Users.FirstOrDefault(u => u.Id == id);
        }

        public string IssueApiToken(StoredUser user)
        {
            var token = Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N");
            ApiTokens[token] = user.Id;
            return token;
        }

        public ProviderAccount ProviderAccountByKey(string provider, string key)
        {
            return ProviderAccounts.FirstOrDefault(a => a.Provider == provider && a.Key == key);
        }

        public ProviderAccount ProviderAccountByToken(string provider, string token)
        {
            return ProviderAccounts.FirstOrDefault(a => a.Provider == provider && a.AccessToken == token);
        }

        public ProviderAccount LinkedAccount(StoredUser user, string provider)
        {
            return ProviderAccounts.FirstOrDefault(a => a.Provider == provider && a.LinkedUserId == user.Id);
        }

        /// <summary>
        /// Links the account to the user in place of the user's previous account at that provider;
        /// false, and nothing changed, when the account is linked to another user.
        /// </summary>
        public bool Link(StoredUser user, ProviderAccount account)
        {
            if (account.LinkedUserId != null && account.LinkedUserId != user.Id)
                return false;
            var previous = LinkedAccount(user, account.Provider);
            if (previous != null)
                previous.LinkedUserId = null;
            account.LinkedUserId = user.Id;
            return true;
        }

        public ProviderAccount NewProviderAccount(string provider, string key, string name)
        {
            var account = new ProviderAccount
            {
                Provider = provider,
                Key = key,
                Name = name,
                AccessToken = NewProviderToken(provider),
                AccessTokenSecret = provider == "Twitter" ? Guid.NewGuid().ToString("N") : null
            };
            ProviderAccounts.Add(account);
            return account;
        }

        public static string NewProviderToken(string provider)
        {
            return provider.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N");
        }

        public ProviderActivity AddProviderActivity(string provider, ProviderAccount account)
        {
            var activity = new ProviderActivity { Provider = provider, Id = ++_nextProviderActivityId, AccountKey = account.Key };
            ProviderUploads.Add(activity);
            return activity;
        }

        /// <summary>
        /// The owner of an activity Id among all users, or null.
        /// </summary>
        public StoredUser ActivityOwner(Guid activityId)
        {
            return Users.FirstOrDefault(u => u.Activities.ContainsKey(activityId));
        }

        private StoredUser RequireUser(string email)
        {
            return FindUser(email) ?? throw new ArgumentException("no user " + email);
        }
    }
}
