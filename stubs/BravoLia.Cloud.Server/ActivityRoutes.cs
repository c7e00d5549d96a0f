// Stand-in for the app's cloud API: the routes under /v1.0/FitnessActivities/, /v1.0/TrainingPlans/,
// /v1.0/LiveTracking/ and the provider action routes (/v1.0/FacebookActions/, TwitterActions/,
// SensoriaActions/, SmashrunActions/, StravaActions/).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    public static class ActivityRoutes
    {
        public static void Map(WebApplication app, CloudStore store)
        {
            app.MapGet("/v1.0/FitnessActivities", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    return failure ?? Json.Result(new JArray(user.Activities.Values));
                }
            });

            // Inserts or replaces by Id. An Id that belongs to another user's activity is a 409; an
            // empty Id gets a new one. The answer is the activity's Id as a JSON GUID.
            app.MapPost("/v1.0/FitnessActivities/upsert", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (!TryActivityId(body, out var id))
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    var owner = store.ActivityOwner(id);
                    if (owner != null && owner != user)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    return Save(user, body, id);
                }
            });

            // Creates only: an Id already in use is a 409.
            app.MapPost("/v1.0/FitnessActivities", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (!TryActivityId(body, out var id))
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    if (store.ActivityOwner(id) != null)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    return Save(user, body, id);
                }
            });

            app.MapPut("/v1.0/FitnessActivities/{id:guid}", async (HttpContext context, Guid id) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (!user.Activities.ContainsKey(id))
                        return Results.NotFound();
                    if (body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    return Save(user, body, id);
                }
            });

            app.MapGet("/v1.0/FitnessActivities/{id:guid}", (HttpContext context, Guid id) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (!user.Activities.TryGetValue(id, out var activity))
                        return Results.NotFound();
                    if (QueryFlag(context, "allDetails", true))
                        return Json.Result(activity);
                    var summary = (JObject)activity.DeepClone();
                    summary["FitnessActivityPoints"] = null;
                    summary["HeartActivityPoints"] = null;
                    return Json.Result(summary);
                }
            });

            app.MapDelete("/v1.0/FitnessActivities/{id:guid}", (HttpContext context, Guid id) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    return failure ?? (user.Activities.Remove(id) ? Results.Ok() : Results.NotFound());
                }
            });

            // The catalogue is in English whatever the language asked; the list leaves out the workouts.
            app.MapGet("/v1.0/TrainingPlans", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    return Json.Result(new JArray(store.TrainingPlans.Select(plan =>
                    {
                        var summary = (JObject)plan.DeepClone();
                        summary["Workouts"] = null;
                        return summary;
                    })));
                }
            });

            // A premium plan's workouts are only for premium users.
            app.MapGet("/v1.0/TrainingPlans/{id:int}", (HttpContext context, int id) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var plan = store.TrainingPlans.Children<JObject>().FirstOrDefault(p => (int)p["Id"] == id);
                    if (plan == null)
                        return Results.NotFound();
                    if ((bool)plan["Premium"] && !user.IsPremium)
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    var answer = (JObject)plan.DeepClone();
                    if (!QueryFlag(context, "includeWorkouts", true))
                        answer["Workouts"] = null;
                    return Json.Result(answer);
                }
            });

            // Live tracking is for premium users; others get the 401 on which the app turns it off.
            app.MapPost("/v1.0/LiveTracking", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    user.LiveBegin = body;
                    user.LiveUpdates.Clear();
                    user.LiveEnded = false;
                    return Results.Ok();
                }
            });

            app.MapPut("/v1.0/LiveTracking", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (user.LiveBegin == null || user.LiveEnded)
                        return Results.NotFound();
                    if (body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    user.LiveUpdates.Add(body);
                    return Results.Ok();
                }
            });

            app.MapDelete("/v1.0/LiveTracking", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (user.LiveBegin == null || user.LiveEnded)
                        return Results.NotFound();
                    user.LiveEnded = true;
                    return Results.Ok();
                }
            });

            app.MapGet("/v1.0/LiveTracking/GetMessages", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    return failure ?? Json.Result(new JArray(user.LiveMessages.OrderBy(m => DateTimeOffset.Parse((string)m["timestamp"]))));
                }
            });

            // Facebook sign-in with the token of the native SDK: 409 when no user has linked that
            // Facebook account, 401 when the token is not one Facebook issued.
            app.MapPost("/v1.0/FacebookActions/Authenticate", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var account = store.ProviderAccountByToken("Facebook", (string)body?["accessToken"]);
                    if (account == null)
                        return Results.StatusCode(StatusCodes.Status401Unauthorized);
                    var user = account.LinkedUserId == null ? null : store.UserById(account.LinkedUserId.Value);
                    if (user == null || user.Gone)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    return Json.Result(new { access_token = store.IssueApiToken(user), token_type = "bearer", expires_in = 1209600, userName = user.UserName });
                }
            });

            app.MapPost("/v1.0/FacebookActions/Connect", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var account = store.ProviderAccountByToken("Facebook", (string)body?["accessToken"]);
                    if (account == null)
                        return Results.StatusCode(StatusCodes.Status401Unauthorized);
                    if (account.LinkedUserId != null && account.LinkedUserId != user.Id)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    var previous = store.LinkedAccount(user, "Facebook");
                    if (previous != null)
                        previous.LinkedUserId = null;
                    account.LinkedUserId = user.Id;
                    return Results.Ok();
                }
            });

            MapShare(app, store, "/v1.0/FacebookActions/ShareActivity/{id:guid}", "Facebook", false);
            MapShare(app, store, "/v1.0/FacebookActions/ShareLiveActivity/{id:guid}", "Facebook", true);
            MapShare(app, store, "/v1.0/TwitterActions/ShareActivity/{id:guid}", "Twitter", false);
            MapShare(app, store, "/v1.0/TwitterActions/ShareLiveActivity/{id:guid}", "Twitter", true);

            // The provider token the server holds for the user, as a JSON string (null when the
            // provider is not linked).
            app.MapGet("/v1.0/SensoriaActions/EnsureExchangeToken", (HttpContext context) => LinkedToken(store, context, "Sensoria", false));
            app.MapGet("/v1.0/SmashrunActions/EnsureExchangeToken", (HttpContext context) => LinkedToken(store, context, "Smashrun", false));
            // Strava: a new token replaces the old one, which Strava then refuses.
            app.MapPost("/v1.0/StravaActions/RefreshToken", (HttpContext context) => LinkedToken(store, context, "Strava", true));
        }

        private static bool TryActivityId(JObject body, out Guid id)
        {
            id = Guid.Empty;
            return body != null && Guid.TryParse((string)body["Id"], out id);
        }

        private static IResult Save(StoredUser user, JObject body, Guid id)
        {
            if (id == Guid.Empty)
                id = Guid.NewGuid();
            body["Id"] = id;
            user.Activities[id] = body;
            return Json.Result(id);
        }

        /// <summary>
        /// A query flag as the app writes it ("True" or "False"); missing or unreadable gives the default.
        /// </summary>
        private static bool QueryFlag(HttpContext context, string name, bool defaultValue)
        {
            return bool.TryParse(context.Request.Query[name], out var value) ? value : defaultValue;
        }

        private static StoredUser LiveUser(CloudStore store, HttpContext context, out IResult failure)
        {
            var user = Bearer.CloudUser(store, context, out failure);
            if (failure == null && !user.IsPremium)
                failure = Results.StatusCode(StatusCodes.Status401Unauthorized);
            return failure == null ? user : null;
        }

        /// <summary>
        /// Records the share and answers true when the user has linked the provider, false otherwise.
        /// </summary>
        private static void MapShare(WebApplication app, CloudStore store, string pattern, string provider, bool live)
        {
            app.MapPost(pattern, async (HttpContext context, Guid id) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    if (store.LinkedAccount(user, provider) == null)
                        return Json.Result(false);
                    user.Shares.Add(new JObject { ["Provider"] = provider, ["ActivityId"] = id, ["Live"] = live, ["Message"] = body["Message"], ["ShowMap"] = body["ShowMap"] });
                    return Json.Result(true);
                }
            });
        }

        private static IResult LinkedToken(CloudStore store, HttpContext context, string provider, bool renew)
        {
            lock (store.Gate)
            {
                var user = Bearer.CloudUser(store, context, out var failure);
                if (failure != null)
                    return failure;
                var account = store.LinkedAccount(user, provider);
                if (account != null && renew)
                    account.AccessToken = CloudStore.NewProviderToken(provider);
                return Json.Result(account?.AccessToken);
            }
        }
    }
}
