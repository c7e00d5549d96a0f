// Stand-in for the app's cloud API: the routes under /v1.0/Token, /v1.0/Account/ and /v1.0/Transactions/,
// and the sign-in page (Account/ExternalLogin) that stands in for the providers' consent pages.
using System;
using System.Linq;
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
        private static readonly string[] ServerFields = { "Id", "UserName", "Email", "Password", "IsPremium", "PremiumDueDate", "UserSocialLogins" };

        public static void Map(WebApplication app, CloudStore store)
        {
            // The password grant, as a token endpoint takes it: a form (another body gives 400).
            app.MapPost("/v1.0/Token", async (HttpContext context) =>
            {
                if (!context.Request.HasFormContentType)
                    return Results.StatusCode(StatusCodes.Status400BadRequest);
                var form = await context.Request.ReadFormAsync();
                lock (store.Gate)
                {
                    var user = store.UserByLogin(form["username"]);
                    // Any failure, whether an unknown user or a wrong password, is a bare 400,
                    // while an OAuth 2.0 token endpoint returns a JSON body with an error code
                    // such as invalid_grant.
                    if (user == null || user.Gone || user.Password != form["password"])
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    // The reply carries only access_token, while an OAuth 2.0 token response also
                    // names its token_type.
                    return Json.Result(new { access_token = store.IssueApiToken(user) });
                }
            });

            app.MapPost("/v1.0/Account/Register", async (HttpContext context) =>
            {
                var body = (JObject)await Json.ReadBody(context.Request);
                var email = (string)body["Email"];
                lock (store.Gate)
                {
                    if (store.UserByLogin(email) != null)
                        return Results.StatusCode(StatusCodes.Status409Conflict);
                    store.Users.Add(new StoredUser
                    {
                        Id = Guid.NewGuid(),
                        Email = email,
                        UserName = (string)body["UserName"],
                        Password = (string)body["Password"],
                        Profile = ProfileOf(body)
                    });
                    return Results.Ok();
                }
            });

            app.MapGet("/v1.0/Account/EmailExists", (HttpContext context) =>
            {
                lock (store.Gate)
                {
                    return Results.Content(store.UserByLogin(context.Request.Query["email"]) != null ? "true" : "false", "application/json");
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
                var body = (JObject)await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    foreach (var property in ProfileOf(body).Properties())
                        user.Profile[property.Name] = property.Value;
                    return Results.Ok();
                }
            });

            app.MapPut("/v1.0/Account/ChangePassword", async (HttpContext context) =>
            {
                var body = await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    if ((string)body["OldPassword"] != user.Password)
                        return Results.StatusCode(StatusCodes.Status400BadRequest);
                    user.Password = (string)body["NewPassword"];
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
                var provider = (string)await Json.ReadBody(context.Request);
                lock (store.Gate)
                {
                    var user = Bearer.CloudUser(store, context, out var failure);
                    if (failure != null)
                        return failure;
                    var account = store.LinkedAccount(user, provider);
                    if (account != null)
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
                    return failure ?? Results.Text(RootUrl(context) + "l/" + user.Id.ToString("N").Substring(0, 8));
                }
            });

            // The sign-in page of the providers: it ends on the app's callback (the site root) with
            // #access_token=...&token_type=bearer, or #error=001 (no user has this provider account)
            // or #error=002 (the provider account is linked to another user).
            app.MapGet("/v1.0/Account/ExternalLogin", (HttpContext context) =>
            {
                var query = context.Request.Query;
                string provider = query["provider"];
                lock (store.Gate)
                {
                    store.ProviderSessions.TryGetValue(provider, out var sessionKey);
                    var signedIn = sessionKey == null ? null : store.ProviderAccountByKey(provider, sessionKey);

                    if (string.IsNullOrEmpty(query["association_userId"]))
                    {
                        var owner = signedIn?.LinkedUserId == null ? null : store.UserById(signedIn.LinkedUserId.Value);
                        if (owner == null || owner.Gone)
                            return Callback(context, "#error=001");
                        return Callback(context, TokenFragment(store, owner));
                    }

                    // The one-time password from Account/CreateOtp proves the user to link.
                    var user = Guid.TryParse(query["association_userId"], out var userId) ? store.UserById(userId) : null;
                    if (user == null || user.Gone || !Guid.TryParse(query["association_userToken"], out var otp) || !user.Otps.Remove(otp))
                        return Callback(context, "#error=access_denied");
                    // Without a provider session, the user signs in at the provider with an account of their own.
                    var key = provider.ToLowerInvariant() + "-" + user.Id.ToString("N");
                    var account = signedIn ?? store.ProviderAccountByKey(provider, key) ?? store.NewProviderAccount(provider, key, user.Email);
                    return Callback(context, store.Link(user, account) ? TokenFragment(store, user) : "#error=002");
                }
            });

            // No receipt can be verified here: the purchase is always refused.
            app.MapPost("/v1.0/Transactions/ExtendPremium/{subscription}", async (HttpContext context) =>
            {
                var receipt = await Json.ReadText(context.Request);
                lock (store.Gate)
                {
                    Bearer.CloudUser(store, context, out var failure);
                    if (failure == null)
                        store.Receipts.Add(receipt);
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
            me["IsPremium"] = user.IsPremium;
            me["PremiumDueDate"] = user.PremiumDueDate;
            me["UserSocialLogins"] = new JArray(store.ProviderAccounts.Where(a => a.LinkedUserId == user.Id).Select(a => new JObject
            {
                ["LoginProvider"] = a.Provider,
                ["AccessToken"] = a.AccessToken,
                ["AccessTokenSecret"] = a.AccessTokenSecret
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

        private static string TokenFragment(CloudStore store, StoredUser user)
        {
            return "#access_token=" + store.IssueApiToken(user) + "&token_type=bearer";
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
