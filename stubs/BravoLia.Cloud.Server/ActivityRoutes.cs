// Stand-in for the app's cloud API: the routes under /v1.0/FitnessActivities/, /v1.0/TrainingPlans/
// and the provider action routes (/v1.0/FacebookActions/, TwitterActions/,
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
                var body = (JObject)await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var id = (Guid)body["Id"];
                    var owner = store.ActivityOwner(id);
                    if (owner != null && owner != user)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    if (id == Guid.Empty)
                        id = Guid.NewGuid();
                    body["Id"] = id;
                    user.Activities[id] = body;
                    return Json.Result(id);
                }
            });

            app.MapGet("/v1.0/FitnessActivities/{id:guid}", (HttpContext context, Guid id) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    return user.Activities.TryGetValue(id, out var activity) ? Json.Result(activity) : Results.NotFound();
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
                    store.PlanLanguages.Add(context.Request.Query["language"]);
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
                    store.PlanLanguages.Add(context.Request.Query["language"]);
                    var plan = store.TrainingPlans.Children<JObject>().FirstOrDefault(p => (int)p["Id"] == id);
                    if (plan == null)
                        return Results.NotFound();
                    if ((bool)plan["Premium"] && !user.IsPremium)
                        return Results.StatusCode(StatusCodes.Status403Forbidden);
                    return Json.Result(plan);
                }
            });

            // Facebook sign-in with the token of the native SDK: 409 when no user has linked that
            // Facebook account, 401 when the token is not one Facebook issued.
            app.MapPost("/v1.0/FacebookActions/Authenticate", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var account = store.ProviderAccountByToken("Facebook", (string)body["accessToken"]);
                    if (account == null)
                        return Results.StatusCode(StatusCodes.Status401Unauthorized);
                    var user = account.LinkedUserId == null ? null : store.UserById(account.LinkedUserId.Value);
                    if (user == null || user.Gone)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    return Json.Result(new { access_token = store.IssueApiToken(user) });
                }
            });

            app.MapPost("/v1.0/FacebookActions/Connect", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var account = store.ProviderAccountByToken("Facebook", (string)body["accessToken"]);
                    if (account == null)
                        return Results.StatusCode(StatusCodes.Status401Unauthorized);
                    return store.Link(user, account) ? Results.Ok() : Results.StatusCode(StatusCodes.Status409Conflict);
                }
            });

            // The share is done (true) when the user has linked Twitter, not done (false) otherwise.
            foreach (var pattern in new[] { "/v1.0/TwitterActions/ShareActivity/{id:guid}", "/v1.0/TwitterActions/ShareLiveActivity/{id:guid}" })
            {
                app.MapPost(pattern, (HttpContext context) =>
                {
                    lock (store.Gate)
                    {
                        var user = Bearer.CloudUser(store, context, out var failure);
                        return failure ?? Json.Result(store.LinkedAccount(user, "Twitter") != null);
                    }
                });
            }

            // The provider token the server holds for the user, as a JSON string (null when the
            // provider is not linked).
            app.MapGet("/v1.0/SensoriaActions/EnsureExchangeToken", (HttpContext context) => LinkedToken(store, context, "Sensoria", false));
            app.MapGet("/v1.0/SmashrunActions/EnsureExchangeToken", (HttpContext context) => LinkedToken(store, context, "Smashrun", false));
            // Strava: a new token replaces the old one, which Strava then refuses.
            app.MapPost("/v1.0/StravaActions/RefreshToken", (HttpContext context) => LinkedToken(store, context, "Strava", true));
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
