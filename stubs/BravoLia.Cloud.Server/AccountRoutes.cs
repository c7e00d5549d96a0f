// Stand-in for the app's cloud API: the routes under /v1.0/Token, /v1.0/Account/ and /v1.0/Transactions/,
// and the sign-in page (Account/ExternalLogin) that stands in for the providers' consent pages.
using System;
using System.Linq;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    public static class AccountRoutes
    {
        /// <summary>
        /// Fields of the User JSON that the server keeps itself; an update never changes them.
        /// </summary>
        private static readonly string[] ServerFields = { "Id", "UserName", "Email", "Password", "IsPremium", "PremiumDueDate", "UserSocialLogins", "EmailConfirmed" };
        private const int TokenLifetimeSeconds = 1209600;

        public static void Map(WebApplication app, CloudStore store)
        {
            // The app sends the password grant form-encoded as text/plain, so the raw body is parsed.
            app.MapPost("/v1.0/Token", async (HttpContext context) =>
            {
                var form = (await Json.ReadText(context.Request)).Split('&', StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split('=', 2))
                    .GroupBy(pair => WebUtility.UrlDecode(pair[0]))
                    .ToDictionary(group => group.Key, group => group.First().Length > 1 ? WebUtility.UrlDecode(group.First()[1]) : "");
                if (!form.TryGetValue("grant_type", out var grantType) || grantType != "password")
                    return Json.Result(new { error = "unsupported_grant_type" }, StatusCodes.Status400BadRequest);
                form.TryGetValue("username", out var username);
                form.TryGetValue("password", out var password);
                lock (store.Gate)
                {
                    var user = store.UserByLogin(username ?? "");
                    if (user == null || user.Gone || user.Password != password)
                        return Json.Result(new { error = "invalid_grant", error_description = "The user name or password is incorrect." }, StatusCodes.Status400BadRequest);
                    return Json.Result(new { access_token = store.IssueApiToken(user), token_type = "bearer", expires_in = TokenLifetimeSeconds, userName = user.UserName });
                }
            });

            app.MapPost("/v1.0/Account/Register", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                var email = (string)body?["Email"];
                var password = (string)body?["Password"];
                if (string.IsNullOrWhiteSpace(email) || !email.Contains('@') || string.IsNullOrEmpty(password))
                    return Results.StatusCode(StatusCodes.Status400BadRequest);
                lock (store.Gate)
                {
                    if (store.UserByLogin(email) != null)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    var userName = (string)body["UserName"];
                    var user = new StoredUser
                    {
                        Id = Guid.NewGuid(),
                        Email = email,
                        UserName = string.IsNullOrWhiteSpace(userName) || store.UserByLogin(userName) != null ? email : userName,
                        Password = password,
                        Profile = ProfileOf(body)
                    };
                    store.Users.Add(user);
                    return Results.Ok();
                }
            });

            app.MapGet("/v1.0/Account/EmailExists", (HttpContext context) =>
            {
                string email = context.Request.Query["email"];
                lock (store.Gate)
                {
                    return Results.Content(store.UserByLogin(email ?? "") != null ? "true" : "false", "application/json");
                }
            });

            app.MapGet("/v1.0/Account/Me", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    return failure ?? Json.Result(MeOf(store, user));
                }
            });

            app.MapPut("/v1.0/Account/Update", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if (body == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    foreach (var property in ProfileOf(body).Properties())
                        user.Profile[property.Name] = property.Value;
                    return Results.Ok();
                }
            });

            app.MapPut("/v1.0/Account/ChangePassword", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request) as JObject;
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var newPassword = (string)body?["NewPassword"];
                    if ((string)body?["OldPassword"] != user.Password || string.IsNullOrEmpty(newPassword) || newPassword != (string)body["ConfirmPassword"])
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    user.Password = newPassword;
                    return Results.Ok();
                }
            });

            app.MapPost("/v1.0/Account/CreateOtp", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var otp = Guid.NewGuid();
                    user.Otps.Add(otp);
                    return Json.Result(otp);
                }
            });

            // The body is the provider name as a JSON string literal.
            app.MapPost("/v1.0/Account/RemoveLogin", async (HttpContext context) =>
            {
                var provider = CloudStore.CanonicalProvider((await Json.ReadBody(context.Request) as JValue)?.Value as string);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var account = provider == null ? null : store.LinkedAccount(user, provider);
                    if (account == null)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    account.LinkedUserId = null;
                    return Results.Ok();
                }
            });

            app.MapGet("/v1.0/Account/Me/LiveUrl", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    return failure ?? Json.Result(RootUrl(context) + "pages/Users/" + user.Id.ToString("D") + "/Live");
                }
            });

            // Answered as plain text: the app returns the body as it is.
            app.MapGet("/v1.0/Account/Me/ShortLiveUrl", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    user.ShortLiveCode ??= Guid.NewGuid().ToString("N").Substring(0, 8);
                    return Results.Text(RootUrl(context) + "l/" + user.ShortLiveCode);
                }
            });

            // The sign-in page of the providers: it ends on the app's callback (the site root) with
            // #access_token=...&token_type=bearer, or #error=001 (no user has this provider account)
            // or #error=002 (the provider account is linked to another user).
            app.MapGet("/v1.0/Account/ExternalLogin", (HttpContext context) =>
            {
                var query = context.Request.Query;
                var provider = CloudStore.CanonicalProvider(query["provider"]);
                string associationUserId = query["association_userId"];
                string associationUserToken = query["association_userToken"];
                lock (store.Gate)
                {
                    if (provider == null)
                        return Callback(context, "#error=unsupported_provider");
                    store.ProviderSessions.TryGetValue(provider, out var sessionKey);
                    var signedIn = sessionKey == null ? null : store.ProviderAccountByKey(provider, sessionKey);

                    if (string.IsNullOrEmpty(associationUserId))
                    {
                        var owner = signedIn?.LinkedUserId == null ? null : store.UserById(signedIn.LinkedUserId.Value);
                        if (owner == null || owner.Gone)
                            return Callback(context, "#error=001");
                        return Callback(context, TokenFragment(store, owner));
                    }

                    var user = Guid.TryParse(associationUserId, out var userId) ? store.UserById(userId) : null;
                    if (user == null || user.Gone || !Guid.TryParse(associationUserToken, out var otp) || !user.Otps.Remove(otp))
                        return Callback(context, "#error=access_denied");
                    var account = signedIn
                        ?? store.ProviderAccountByKey(provider, provider.ToLowerInvariant() + "-" + user.Id.ToString("N"))
                        ?? store.NewProviderAccount(provider, provider.ToLowerInvariant() + "-" + user.Id.ToString("N"), DisplayName(user), user.Email);
                    if (account.LinkedUserId != null && account.LinkedUserId != user.Id)
                        return Callback(context, "#error=002");
                    var previous = store.LinkedAccount(user, provider);
                    if (previous != null)
                        previous.LinkedUserId = null;
                    account.LinkedUserId = user.Id;
                    return Callback(context, TokenFragment(store, user));
                }
            });

            // No receipt can be verified here and no free trial is granted: both always refuse.
            app.MapPost("/v1.0/Transactions/GrantPremiumFreeTrial", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    Bearer.CloudUser(store, context, out var failure);
                    return failure ?? Results.StatusCode(StatusCodes.Status409Conflict);
                }
            });

            app.MapPost("/v1.0/Transactions/ExtendPremium/{subscription}", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    Bearer.CloudUser(store, context, out var failure);
                    return failure ?? Results.StatusCode(StatusCodes.Status412PreconditionFailed);
                }
            });
        }

        /// <summary>
        /// The User JSON as the app reads it from Account/Me: the stored profile with the fields
        /// the server keeps (identity, premium, linked providers).
        /// </summary>
        private static JObject MeOf(CloudStore store, StoredUser user)
        {
            var me = (JObject)user.Profile.DeepClone();
            me["Id"] = user.Id;
            me["UserName"] = user.UserName;
            me["Email"] = user.Email;
            me["Password"] = null;
            me["EmailConfirmed"] = false;
            me["IsPremium"] = user.IsPremium;
            me["PremiumDueDate"] = user.PremiumDueDate;
            me["UserSocialLogins"] = new JArray(store.ProviderAccounts.Where(a => a.LinkedUserId == user.Id).Select(a => new JObject
            {
                ["LoginProvider"] = a.Provider,
                ["ProfileUrl"] = null,
                ["AccessToken"] = a.AccessToken,
                ["AccessTokenSecret"] = a.AccessTokenSecret,
                ["ProviderKey"] = a.Key
            }));
            return me;
        }

        private static JObject ProfileOf(JObject body)
        {
            var profile = (JObject)body.DeepClone();
            foreach (var field in ServerFields)
                profile.Remove(field);
            return profile;
        }

        private static string DisplayName(StoredUser user)
        {
            var name = ((string)user.Profile["FirstName"] + " " + (string)user.Profile["LastName"]).Trim();
            return name.Length == 0 ? user.Email : name;
        }

        private static string TokenFragment(CloudStore store, StoredUser user)
        {
            return "#access_token=" + store.IssueApiToken(user) + "&token_type=bearer&expires_in=" + TokenLifetimeSeconds;
        }

        /// <summary>
        /// The site root of this server, which is the app's ApiUrls.OauthRedirectUri.
        /// </summary>
        public static string RootUrl(HttpContext context)
        {
            return context.Request.Scheme + "://" + context.Request.Host + "/";
        }

        private static IResult Callback(HttpContext context, string fragment)
        {
            return Results.Redirect(RootUrl(context) + fragment);
        }
    }
}
