// Stand-in for the providers' web APIs, each at its own paths on the same server: RunKeeper (/profile,
// /fitnessActivities), Smashrun (/v1/my/...), Sensoria (/api/1.0/...), Strava (/api/v3/...), Twitter
// (/1.1/account/verify_credentials.json) and Facebook Graph (/v2.2/me).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    public static class ProviderRoutes
    {
        private const string RunkeeperMediaType = "application/vnd.com.runkeeper.";
        private static readonly string[] OAuthParameters = { "oauth_consumer_key", "oauth_nonce", "oauth_signature", "oauth_signature_method", "oauth_timestamp", "oauth_token", "oauth_version" };

        public static void Map(WebApplication app, CloudStore store)
        {
            // ---- RunKeeper (Health Graph) ----
            app.MapGet("/profile", (HttpContext context) => WithAccount(store, context, "Runkeeper", account => Json.Result(new
            {
                name = account.Name,
                profile = AccountRoutes.RootUrl(context) + "profile",
                normal_picture = PictureUrl(context),
                medium_picture = PictureUrl(context),
                large_picture = PictureUrl(context)
            })));

            // The content type tells a finished activity from the start of a live one; both answer
            // 201 with the new resource in Location. The client keeps a finished activity's Location
            // as written and later appends it to its base address, so that one is the path alone;
            // for a live one it reads the path of an absolute address, so that one is absolute.
            app.MapPost("/fitnessActivities", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                var mediaType = MediaType(context);
                return WithAccount(store, context, "Runkeeper", account =>
                {
                    var live = mediaType == RunkeeperMediaType + "LiveFitnessActivity+json";
                    if (!live && mediaType != RunkeeperMediaType + "NewFitnessActivity+json")
                        return Results.StatusCode(StatusCodes.Status415UnsupportedMediaType);
                    if (body == null || string.IsNullOrEmpty((string)body["type"]) || !DateTime.TryParse((string)body["start_time"], out _))
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    var activity = store.AddProviderActivity("Runkeeper", account, body, live);
                    return Results.Created((live ? AccountRoutes.RootUrl(context) : "/") + "fitnessActivities/" + activity.Id, null);
                });
            });

            app.MapPost("/fitnessActivities/{id:long}", async (HttpContext context, long id) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                var mediaType = MediaType(context);
                return WithAccount(store, context, "Runkeeper", account =>
                {
                    var activity = RunkeeperActivity(store, account, id);
                    if (activity == null)
                        return Results.NotFound();
                    if (!activity.Live || activity.Completed || body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    if (mediaType == RunkeeperMediaType + "LiveFitnessActivityUpdate+json")
                        activity.Updates.Add(body);
                    else if (mediaType == RunkeeperMediaType + "LiveFitnessActivityCompletion+json")
                        activity.Completed = true;
                    else
                        return Results.StatusCode(StatusCodes.Status415UnsupportedMediaType);
                    return Results.Ok();
                });
            });

            app.MapDelete("/fitnessActivities/{id:long}", (HttpContext context, long id) => WithAccount(store, context, "Runkeeper", account =>
            {
                var activity = RunkeeperActivity(store, account, id);
                if (activity == null)
                    return Results.NotFound();
                store.ProviderUploads.Remove(activity);
                return Results.NoContent();
            }));

            // ---- Smashrun ----
            app.MapGet("/v1/my/userinfo", (HttpContext context) => WithAccount(store, context, "Smashrun", account => Json.Result(new
            {
                userId = account.Key,
                firstName = account.Name,
                lastName = "",
                displayName = account.Name,
                pictureUrl = PictureUrl(context),
                emailAddress = account.Email
            })));

            app.MapPost("/v1/my/activities", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                return WithAccount(store, context, "Smashrun", account =>
                {
                    if (body == null || body["startDateTimeLocal"] == null || body["duration"] == null || body["distance"] == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    var activity = store.AddProviderActivity("Smashrun", account, body, false);
                    return Json.Result(new { activityIds = new[] { activity.Id } });
                });
            });

            // ---- Sensoria ----
            app.MapGet("/api/1.0/me", (HttpContext context) => WithAccount(store, context, "Sensoria", account => Json.Result(new
            {
                UserId = account.Key,
                FirstName = account.Name,
                LastName = "",
                DisplayName = account.Name,
                PictureUrl = PictureUrl(context),
                EmailAddress = account.Email
            })));

            // The created session comes back in the API's result envelope.
            app.MapPost("/api/1.0/session", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                return WithAccount(store, context, "Sensoria", account =>
                {
                    if (body == null || body["RecordedDateTime"] == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    var activity = store.AddProviderActivity("Sensoria", account, body, false);
                    var session = (JObject)body.DeepClone();
                    session["SessionId"] = activity.Id;
                    return Json.Result(new JObject { ["APIResult"] = session });
                });
            });

            // ---- Strava ----
            app.MapGet("/api/v3/athlete", (HttpContext context) => WithAccount(store, context, "Strava", account => Json.Result(new
            {
                id = StableNumber(account.Key),
                username = account.Key,
                firstname = account.Name,
                lastname = "",
                profile_medium = PictureUrl(context),
                profile = PictureUrl(context)
            })));

            // The fields come as form data or JSON; name, type (or sport_type), start_date_local and
            // elapsed_time are required.
            app.MapPost("/api/v3/activities", async (HttpContext context) =>
            {
                var fields = await StravaFields(context);
                return WithAccount(store, context, "Strava", account =>
                {
                    if (new[] { "name", "start_date_local", "elapsed_time" }.Any(f => string.IsNullOrEmpty(Field(fields, f)))
                        || (string.IsNullOrEmpty(Field(fields, "type")) && string.IsNullOrEmpty(Field(fields, "sport_type")))
                        || !DateTimeOffset.TryParse(Field(fields, "start_date_local"), out _)
                        || !int.TryParse(Field(fields, "elapsed_time"), out _))
                        return Json.Result(new { message = "Bad Request", errors = new[] { new { resource = "Activity", field = "", code = "invalid" } } }, StatusCodes.Status400BadRequest);
                    var activity = store.AddProviderActivity("Strava", account, fields, false);
                    var created = (JObject)fields.DeepClone();
                    created["id"] = activity.Id;
                    created["athlete"] = new JObject { ["id"] = StableNumber(account.Key) };
                    return Json.Result(created, StatusCodes.Status201Created);
                });
            });

            // ---- Twitter ----
            // The OAuth 1.0a header is checked for its form (the signature itself is not checked);
            // oauth_token must be a token this server issued for a Twitter account.
            app.MapGet("/1.1/account/verify_credentials.json", (HttpContext context) =>
            {
                var oauth = OAuthHeader(context.Request.Headers.Authorization);
                if (oauth == null)
                    return TwitterError(32, "Could not authenticate you.");
                lock (store.Gate)
                {
                    var account = store.ProviderAccountByToken("Twitter", oauth["oauth_token"]);
                    if (account == null)
                        return TwitterError(89, "Invalid or expired token.");
                    return Json.Result(new
                    {
                        id = StableNumber(account.Key),
                        id_str = StableNumber(account.Key).ToString(),
                        name = account.Name,
                        screen_name = account.Key,
                        profile_image_url = PictureUrl(context),
                        profile_image_url_https = PictureUrl(context)
                    });
                }
            });

            // ---- Facebook Graph ----
            // The token comes in the query string.
            app.MapGet("/v2.2/me", (HttpContext context) => WithGraphAccount(store, context, account => Json.Result(new { id = StableNumber(account.Key).ToString(), name = account.Name })));
            app.MapGet("/v2.2/me/picture", (HttpContext context) => WithGraphAccount(store, context, account =>
                Json.Result(new { data = new { url = PictureUrl(context), is_silhouette = true, height = 180, width = 180 } })));
        }

        /// <summary>
        /// Runs the action for the provider account of the request's bearer token; an unknown token is 401.
        /// </summary>
        private static IResult WithAccount(CloudStore store, HttpContext context, string provider, Func<ProviderAccount, IResult> action)
        {
            lock (store.Gate)
            {
                var account = Bearer.ProviderAccount(store, context, provider);
                return account == null ? Results.StatusCode(StatusCodes.Status401Unauthorized) : action(account);
            }
        }

        private static IResult WithGraphAccount(CloudStore store, HttpContext context, Func<ProviderAccount, IResult> action)
        {
            lock (store.Gate)
            {
                var account = store.ProviderAccountByToken("Facebook", context.Request.Query["access_token"]);
                return account == null
                    ? Json.Result(new { error = new { message = "Invalid OAuth access token.", type = "OAuthException", code = 190 } }, StatusCodes.Status400BadRequest)
                    : action(account);
            }
        }

        private static ProviderActivity RunkeeperActivity(CloudStore store, ProviderAccount account, long id)
        {
            return store.ProviderUploads.FirstOrDefault(a => a.Provider == "Runkeeper" && a.Id == id && a.AccountKey == account.Key);
        }

        private static string MediaType(HttpContext context)
        {
            return context.Request.ContentType?.Split(';')[0].Trim();
        }

        private static string PictureUrl(HttpContext context)
        {
            return AccountRoutes.RootUrl(context) + "Content/img/icons/AnonymousUser_180.png";
        }

        private static long StableNumber(string key)
        {
            return key.Aggregate(17L, (hash, c) => (hash * 31 + c) % 1000000007L);
        }

        private static async Task<JObject> StravaFields(HttpContext context)
        {
            if (context.Request.HasFormContentType)
            {
                var form = await context.Request.ReadFormAsync();
                return new JObject(form.Select(f => new JProperty(f.Key, f.Value.ToString())));
            }
            var body = await Json.ReadBody(context.Request) as JObject;
            return body ?? new JObject(context.Request.Query.Select(q => new JProperty(q.Key, q.Value.ToString())));
        }

        private static string Field(JObject fields, string name)
        {
            return fields[name]?.Type == JTokenType.Null ? null : fields[name]?.ToString();
        }

        /// <summary>
        /// The parameters of an "OAuth ..." Authorization header, or null when it lacks one of the
        /// parameters (or has it empty) or names another signature method or version.
        /// </summary>
        private static Dictionary<string, string> OAuthHeader(string header)
        {
            if (header == null || !header.StartsWith("OAuth ", StringComparison.Ordinal))
                return null;
            var parameters = new Dictionary<string, string>();
            foreach (var part in header.Substring("OAuth ".Length).Split(','))
            {
                var pair = part.Trim().Split('=', 2);
                if (pair.Length != 2 || pair[1].Length < 2 || !pair[1].StartsWith('"') || !pair[1].EndsWith('"'))
                    return null;
                parameters[pair[0]] = Uri.UnescapeDataString(pair[1].Substring(1, pair[1].Length - 2));
            }
            // The consumer key may be empty: the app has one only when BRAVOLIA_TWITTER_CONSUMER_KEY is set.
            if (OAuthParameters.Any(p => !parameters.TryGetValue(p, out var value) || (value.Length == 0 && p != "oauth_consumer_key"))
                || parameters["oauth_signature_method"] != "HMAC-SHA1"
                || parameters["oauth_version"] != "1.0"
                || !long.TryParse(parameters["oauth_timestamp"], out _))
                return null;
            return parameters;
        }

        private static IResult TwitterError(int code, string message)
        {
            return Json.Result(new { errors = new[] { new { code, message } } }, StatusCodes.Status401Unauthorized);
        }
    }
}
