// Stand-in for the providers' web APIs, each at its own paths on the same server: RunKeeper (/profile,
// /fitnessActivities), Smashrun (/v1/my/...), Sensoria (/api/1.0/...), Strava (/api/v3/...), Twitter
// (/1.1/account/verify_credentials.json), Facebook Graph (/v2.2/me) and Facebook's login dialog (/v2.2/dialog/oauth).
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    public static class ProviderRoutes
    {
        public static void Map(WebApplication app, CloudStore store)
        {
            // ---- RunKeeper (Health Graph) ----
            app.MapGet("/profile", (HttpContext context) => WithAccount(store, "Runkeeper", Bearer.Token(context), account =>
                Json.Result(new { name = account.Name, normal_picture = PictureUrl(context) })));

            // The start of a live activity and a finished one both answer 201 with the new resource's
            // path in Location; the client later appends it to its base address.
            app.MapPost("/fitnessActivities", (HttpContext context) => WithAccount(store, "Runkeeper", Bearer.Token(context), account =>
            {
                var activity = store.AddProviderActivity("Runkeeper", account);
                return Results.Created("/fitnessActivities/" + activity.Id, null);
            }));

            // A live activity's updates and its completion.
            app.MapPost("/fitnessActivities/{id:long}", (HttpContext context, long id) => WithAccount(store, "Runkeeper", Bearer.Token(context), account =>
            {
                var activity = RunkeeperActivity(store, account, id);
                if (activity == null)
                    return Results.NotFound();
                if (context.Request.ContentType.StartsWith("application/vnd.com.runkeeper.LiveFitnessActivityCompletion+json"))
                    activity.Completed = true;
                return Results.Ok();
            }));

            app.MapDelete("/fitnessActivities/{id:long}", (HttpContext context, long id) => WithAccount(store, "Runkeeper", Bearer.Token(context), account =>
            {
                var activity = RunkeeperActivity(store, account, id);
                if (activity == null)
                    return Results.NotFound();
                store.ProviderUploads.Remove(activity);
                return Results.NoContent();
            }));

            // ---- Smashrun ----
            app.MapGet("/v1/my/userinfo", (HttpContext context) => WithAccount(store, "Smashrun", Bearer.Token(context), account =>
                Json.Result(new { firstName = account.Name, pictureUrl = PictureUrl(context) })));

            app.MapPost("/v1/my/activities", (HttpContext context) => WithAccount(store, "Smashrun", Bearer.Token(context), account =>
                Json.Result(new { activityIds = new[] { store.AddProviderActivity("Smashrun", account).Id } })));

            // ---- Sensoria ----
            app.MapGet("/api/1.0/me", (HttpContext context) => WithAccount(store, "Sensoria", Bearer.Token(context), account =>
                Json.Result(new { FirstName = account.Name, PictureUrl = PictureUrl(context) })));

            // The created session comes back in the API's result envelope.
            app.MapPost("/api/1.0/session", (HttpContext context) => WithAccount(store, "Sensoria", Bearer.Token(context), account =>
                Json.Result(new { APIResult = new { SessionId = store.AddProviderActivity("Sensoria", account).Id } })));

            // ---- Strava ----
            app.MapGet("/api/v3/athlete", (HttpContext context) => WithAccount(store, "Strava", Bearer.Token(context), account =>
                Json.Result(new { firstname = account.Name, profile = PictureUrl(context) })));

            app.MapPost("/api/v3/activities", (HttpContext context) => WithAccount(store, "Strava", Bearer.Token(context), account =>
                Json.Result(new { id = store.AddProviderActivity("Strava", account).Id }, StatusCodes.Status201Created)));

            // ---- Twitter ----
            // The oauth_token of the OAuth 1.0a header must be a token this server issued for a
            // Twitter account (the signature is not checked).
            app.MapGet("/1.1/account/verify_credentials.json", (HttpContext context) => WithAccount(store, "Twitter", OAuthToken(context.Request.Headers.Authorization), account =>
                Json.Result(new { name = account.Name, profile_image_url_https = PictureUrl(context) })));

            // ---- Facebook Graph ----
            // The token comes in the query string.
            app.MapGet("/v2.2/me", (HttpContext context) => WithAccount(store, "Facebook", context.Request.Query["access_token"], account =>
                Json.Result(new { name = account.Name })));
            app.MapGet("/v2.2/me/picture", (HttpContext context) => WithAccount(store, "Facebook", context.Request.Query["access_token"], account =>
                Json.Result(new { data = new { url = PictureUrl(context) } })));

            // The login dialog of the Facebook SDK: it ends on the SDK's redirect_uri with #access_token=... of the
            // account signed in at Facebook (SignInAtProvider), or with ?error=access_denied when nobody is.
            app.MapGet("/v2.2/dialog/oauth", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    store.ProviderSessions.TryGetValue("Facebook", out var key);
                    var account = key == null ? null : store.ProviderAccountByKey("Facebook", key);
                    return Results.Redirect(context.Request.Query["redirect_uri"]
                        + (account == null ? "?error=access_denied" : "#access_token=" + account.AccessToken));
                }
            });
        }

        /// <summary>
        /// Runs the action for the provider account the token was issued for; an unknown token is 401.
        /// </summary>
        private static IResult WithAccount(CloudStore store, string provider, string token, Func<ProviderAccount, IResult> action)
        {
            lock (store.Gate)
            {
                var account = store.ProviderAccountByToken(provider, token);
                return account == null ? Results.StatusCode(StatusCodes.Status401Unauthorized) : action(account);
            }
        }

        private static ProviderActivity RunkeeperActivity(CloudStore store, ProviderAccount account, long id)
        {
            return store.ProviderUploads.FirstOrDefault(a => a.Provider == "Runkeeper" && a.Id == id && a.AccountKey == account.Key);
        }

        /// <summary>
        /// The address of a profile picture (the app shows it; nothing here serves it).
        /// </summary>
        private static string PictureUrl(HttpContext context)
        {
            return AccountRoutes.RootUrl(context) + "Content/img/icons/AnonymousUser_180.png";
        }

        /// <summary>
        /// The oauth_token parameter of an OAuth 1.0a Authorization header of the right form, or null.
        /// </summary>
        private static string OAuthToken(string header)
        {
            // The OAuth 1.0a header is checked for its form (the signature itself is not); the consumer
            // key may be empty, the app has one only when BRAVOLIA_TWITTER_CONSUMER_KEY is set.
            if (header == null || !header.StartsWith("OAuth ", StringComparison.Ordinal))
                return null;
            var parameters = header.Substring("OAuth ".Length).Split(',').Select(part => part.Trim().Split('=', 2))
                .Where(pair => pair.Length == 2).ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Trim('"')));
            if (OAuthParameters.Any(p => !parameters.TryGetValue(p, out var value) || (value.Length == 0 && p != "oauth_consumer_key"))
                || parameters["oauth_signature_method"] != "HMAC-SHA1" || parameters["oauth_version"] != "1.0"
                || !long.TryParse(parameters["oauth_timestamp"], out _))
                return null;
            return parameters["oauth_token"];
        }

        private static readonly string[] OAuthParameters = { "oauth_consumer_key", "oauth_nonce", "oauth_signature", "oauth_signature_method", "oauth_timestamp", "oauth_token", "oauth_version" };
    }
}
