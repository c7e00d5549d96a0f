// Stand-in for the cloud API's web pages that the app opens in a browser or share dialog: the site root
// (the sign-in callback), the forgotten password page, the activity and live pages, and the default picture.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace BravoLia.Cloud.Server
{
    public static class PageRoutes
    {
        /// <summary>
        /// A 1x1 PNG, answered for every profile picture address.
        /// </summary>
        private static readonly byte[] Picture = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAQAAAC1HAwCAAAAC0lEQVR42mNkYAAAAAYAAjCB0C8AAAAASUVORK5CYII=");

        public static void Map(WebApplication app, CloudStore store)
        {
            // The app's ApiUrls.OauthRedirectUri: the sign-in ends here with the token in the fragment.
            app.MapGet("/", () => Page("BravoLia cloud stand-in"));

            app.MapGet("/pages/users/forgotpassword", () => Page("Forgotten password: this stand-in sends no mail."));

            app.MapGet("/pages/Users/{userId:guid}/FitnessActivities/{activityId:guid}", (Guid userId, Guid activityId) =>
            {
                lock (store.Gate)
                {
                    var user = store.UserById(userId);
                    return user != null && user.Activities.TryGetValue(activityId, out var activity)
                        ? Page("Activity " + activityId.ToString("D") + " of " + user.UserName + ": " + (string)activity["TotalDistance"] + " m in " + (string)activity["TotalSeconds"] + " s")
                        : Results.NotFound();
                }
            });

            app.MapGet("/pages/Users/{userId:guid}/Live", (Guid userId) =>
            {
                lock (store.Gate)
                {
                    var user = store.UserById(userId);
                    if (user == null)
                        return Results.NotFound();
                    var last = user.LiveUpdates.LastOrDefault();
                    return Page(user.LiveBegin == null ? "No live activity of " + user.UserName
                        : "Live activity of " + user.UserName + (user.LiveEnded ? " (ended)" : "") + ": " + (string)last?["TotalDistance"] + " m in " + (string)last?["TotalSeconds"] + " s");
                }
            });

            app.MapGet("/l/{code}", (HttpContext context, string code) =>
            {
                lock (store.Gate)
                {
                    var user = store.Users.FirstOrDefault(u => u.ShortLiveCode == code);
                    return user == null ? Results.NotFound() : Results.Redirect(AccountRoutes.RootUrl(context) + "pages/Users/" + user.Id.ToString("D") + "/Live");
                }
            });

            app.MapGet("/Content/img/icons/AnonymousUser_180.png", () => Results.Bytes(Picture, "image/png"));
        }

        private static IResult Page(string text)
        {
            return Results.Content("<!DOCTYPE html><html><body><p>" + System.Net.WebUtility.HtmlEncode(text) + "</p></body></html>", "text/html; charset=utf-8");
        }
    }
}
