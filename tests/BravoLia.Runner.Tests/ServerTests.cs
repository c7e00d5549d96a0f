/*
 * Tests the app's proxy, background sync and external provider clients against the cloud server
 * that TestApp runs in process. SignUpAndIn empties the local database, then registers, signs in
 * and loads a user with a fresh address. NewActivity builds a short running activity, and Sync
 * queues an activity sync request and runs the background sync. The tests share the UserManager,
 * DataContext and BackgroundSyncManager singletons, so Dispose signs the user out after each test.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.ExternalProviders;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;
using RunKeeper = BravoLia.Commons.ExternalProviders.RunKeeper;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The app's proxies, sync and provider clients against the server stand-in that TestApp starts.
    /// </summary>
    public class ServerTests : IDisposable
    {
        /// <summary>A new user signed in on a device with an empty database.</summary>
        static async Task<string> SignUpAndIn()
        {
            // Leftover activities from earlier tests would otherwise be counted or uploaded by
            // this user's sync.
            EmptyDatabase();
            // The server keeps its users for the whole run, so the 32-hex-digit Guid makes each
            // registration use an address that no earlier test has taken.
            var email = "runner-" + Guid.NewGuid().ToString("N") + "@example.org";
            Assert.True(await Proxy.RegisterUserViaApp(email, "Ada", "Runner", new DateTime(1990, 5, 1), "", "en-US", email, "p&ss=word+1"));
            Assert.True(await Proxy.Authenticate(email, "p&ss=word+1"));
            Assert.NotNull(await UserManager.Instance.RefreshUserInfo());
            return email;
        }

        static FitnessActivity NewActivity()
        {
            // Traced: i=0 gives the start point at 0 s, 0 m and latitude 45; i=2 gives a GPS point
            // at 120 s, 400 m and latitude 45.002. The last point therefore agrees with
            // TotalSeconds and TotalDistance.
            var points = Enumerable.Range(0, 3).Select(i => new FitnessActivityPoint { ActivityTimestamp = i * 60, DistanceCovered = i * 200, Latitude = 45 + i * 0.001, Longitude = 9, PointType = i == 0 ? FitnessActivityPoint.POINTTYPE_START : FitnessActivityPoint.POINTTYPE_GPS }).ToList();
            // A new Guid on each call keeps two activities from this method distinct on the
            // server.
            return new FitnessActivity
            {
                Id = Guid.NewGuid(),
                FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING,
                FitnessEquipmentTypeId = 0,
                StartDate = new DateTimeOffset(2024, 5, 1, 7, 30, 0, TimeSpan.Zero),
                TotalSeconds = 120,
                TotalDistance = 400,
                TotalFitnessActivityPoints = points.Count,
                FitnessActivityPoints = points,
                HeartActivityPoints = new[] { new HeartActivityPoint { ActivityTimestamp = 60, Value = 140 } },
                TotalHeartActivityPoints = 1,
                CreatedDateTime = DateTime.UtcNow,
                LastModifiedDateTime = DateTime.UtcNow
            };
        }

        /// <summary>The other tests find the app signed out, so none of them syncs with this server.</summary>
        public void Dispose()
        {
            UserManager.Instance.Disconnect();
        }

        static async Task Sync()
        {
            // The tests below pass even when the token is rejected or the user is gone, so Execute
            // reports true in those cases too.
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            Assert.True(await BackgroundSyncManager.Instance.Execute());
        }

        [Fact]
        public async Task AnUnknownTokenLeavesTheLocalUserAndActivitiesAlone()
        {
            await SignUpAndIn();
            var user = UserManager.Instance.User;
            // The activity created with true is not among the updated activities at the end, while
            // the one without it is the single entry there.
            var sent = DataContext.Instance.CreateFitnessActivity(NewActivity(), true);
            var unsent = DataContext.Instance.CreateFitnessActivity(NewActivity());
            // The server does not know this token, so the next refresh and sync are rejected.
            UserManager.Instance.ApiAccessToken = "expired";

            // A rejected refresh returns null, but the user object stays in place.
            Assert.Null(await UserManager.Instance.RefreshUserInfo());
            await Sync();

            // The same user instance, both activities and the unchanged token show that a rejected
            // token neither signs out nor clears local data.
            Assert.Same(user, UserManager.Instance.User);
            Assert.NotNull(DataContext.Instance.GetFitnessActivity(sent));
            Assert.Equal(unsent, DataContext.Instance.GetAllUpdatedFitnessActivities().Single().LocalId);
            Assert.Equal("expired", UserManager.Instance.ApiAccessToken);
        }

        [Fact]
        public async Task AUserGoneFromTheServerSignsOutAndKeepsTheActivitiesUnderNewIds()
        {
            var email = await SignUpAndIn();
            var activity = NewActivity();
            var localId = DataContext.Instance.CreateFitnessActivity(activity);
            // The account disappears after sign-in, so the sync finds no user for a token that is
            // otherwise valid.
            TestApp.Cloud.Store.RemoveUser(email);

            await Sync();

            Assert.False(UserManager.Instance.IsAuthenticated);
            var kept = DataContext.Instance.GetFitnessActivity(localId);
            // The activity stays under its LocalId but gets a new Id, and it is still pending
            // upload.
            Assert.NotEqual(activity.Id, kept.Id);
            Assert.Contains(kept, DataContext.Instance.GetAllUpdatedFitnessActivities(), new ActivityByLocalId());
        }

        /// <summary>
        /// Compares activities by LocalId alone, so the instance read back from the database
        /// matches its entry in the updated list even though their Ids differ.
        /// </summary>
        class ActivityByLocalId : System.Collections.Generic.IEqualityComparer<FitnessActivity>
        {
            public bool Equals(FitnessActivity x, FitnessActivity y) => x.LocalId == y.LocalId;
            public int GetHashCode(FitnessActivity obj) => obj.LocalId.GetHashCode();
        }

        [Theory]
        [InlineData("Runkeeper")]
        [InlineData("Smashrun")]
        [InlineData("Sensoria")]
        [InlineData("Twitter")]
        public async Task EachProviderClientLoadsTheSignedInProfile(string provider)
        {
            // For example "smashrun-" followed by 32 hex digits, which gives each run its own
            // provider account.
            var key = provider.ToLowerInvariant() + "-" + Guid.NewGuid().ToString("N");
            var token = TestApp.Cloud.Store.SignInAtProvider(provider, key, "Grace Hopper");

            ProfileData profile;
            switch (provider)
            {
                case "Runkeeper": profile = await new RunKeeper.Client { authorizationToken = token }.LoadProfile(); break;
                case "Smashrun": profile = await new BravoLia.Commons.ExternalProviders.Smashrun.Client { authorizationToken = token }.LoadProfile(); break;
                case "Sensoria": profile = await new BravoLia.Commons.ExternalProviders.Sensoria.Client { authorizationToken = token }.LoadProfile(); break;
                default:
                    // Twitter needs the account's secret as well as the token. The header is built
                    // from both with the app's registered ICryptographySecurity and is passed in
                    // place of a bare token.
                    var secret = TestApp.Cloud.Store.ProviderAccountByKey("Twitter", key).AccessTokenSecret;
                    var header = BravoLia.Commons.ExternalProviders.Twitter.Helpers.Utils.GetAccountSettingsAuthorizationHeader(token, secret, Mvx.IoCProvider.Resolve<ICryptographySecurity>());
                    profile = await new BravoLia.Commons.ExternalProviders.Twitter.Client { authorizationToken = header }.LoadProfile();
                    break;
            }

            Assert.StartsWith("Grace Hopper", profile.Name);
            // The picture address lies under the test server's base URL, which TestApp set for
            // every provider variable.
            Assert.StartsWith(TestApp.Cloud.BaseUrl + "/", profile.Picture);
        }

        [Fact]
        public async Task RunKeeperKeepsTheAddressOfAPostedOrLiveActivityForLaterCalls()
        {
            var client = new RunKeeper.Client { authorizationToken = TestApp.Cloud.Store.SignInAtProvider("Runkeeper", "runkeeper-" + Guid.NewGuid().ToString("N")) };

            var posted = await client.Create(NewActivity());
            // Create returns a relative path such as "/fitnessActivities/12", and Delete accepts
            // it back unchanged.
            Assert.Matches("^/fitnessActivities/[0-9]+$", posted);
            Assert.True(await client.Delete(posted));

            var live = await client.LiveActivityBegin(new RunKeeper.LiveFitnessActivity { type = "Running", equipment = "None", start_time = DateTimeOffset.UtcNow.ToString("R") });
            Assert.Matches("^/fitnessActivities/[0-9]+$", live);
            Assert.True(await client.LiveActivityUpdate(live, new RunKeeper.LiveFitnessActivityUpdate()));
            Assert.True(await client.LiveActivityEnd(live, new RunKeeper.LiveFitnessActivityCompletion { notes = "" }));
            // The live activity is the last one the server recorded for Runkeeper, and it is
            // marked completed only after LiveActivityEnd.
            Assert.True(TestApp.Cloud.Store.ProviderActivities("Runkeeper").Last().Completed);
        }
    }
}
