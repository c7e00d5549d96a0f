// Stand-in for the app's cloud API: the live session routes under /v1.0/LiveTracking/.
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// Live tracking is for premium users; others get the 401 on which the app turns it off. A begin opens a new
    /// session for the user, updates and the end need an open one (404 otherwise).
    /// </summary>
    public static class LiveRoutes
    {
        public static void Map(WebApplication app, CloudStore store)
        {
            app.MapPost("/v1.0/LiveTracking", async (HttpContext context) =>
            {
                var body = (JObject)await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    user.Live = new LiveSession { Begin = body };
                    return Results.Ok();
                }
            });

            app.MapPut("/v1.0/LiveTracking", async (HttpContext context) =>
            {
                var body = (JObject)await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (user.Live == null || user.Live.Ended)
                        return Results.NotFound();
                    user.Live.Updates.Add(body);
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
                    if (user.Live == null || user.Live.Ended)
                        return Results.NotFound();
                    user.Live.Ended = true;
                    return Results.Ok();
                }
            });

            app.MapGet("/v1.0/LiveTracking/GetMessages", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = LiveUser(store, context, out var failure);
                    return failure ?? Json.Result(new JArray(user.Live?.Messages ?? new System.Collections.Generic.List<JObject>()));
                }
            });
        }

        private static StoredUser LiveUser(CloudStore store, HttpContext context, out IResult failure)
        {
            var user = Bearer.CloudUser(store, context, out failure);
            if (failure == null && !user.IsPremium)
                failure = Results.StatusCode(StatusCodes.Status401Unauthorized);
            return user;
        }
    }
}
