// Stand-in for the app's cloud API and the providers' APIs: reads the bearer token of a request.
using System;
using Microsoft.AspNetCore.Http;

namespace BravoLia.Cloud.Server
{
    public static class Bearer
    {
        public static string Token(HttpContext context)
        {
            string header = context.Request.Headers.Authorization;
            return header != null && header.StartsWith("Bearer ", StringComparison.Ordinal) ? header.Substring("Bearer ".Length) : null;
        }

        /// <summary>
        /// The cloud user of the request's API token (call under the store's Gate). An unknown or
        /// missing token gives 401, a token of a user removed on the server gives 410.
        /// </summary>
        public static StoredUser CloudUser(CloudStore store, HttpContext context, out IResult failure)
        {
            var token = Token(context);
            StoredUser user = null;
            if (token != null && store.ApiTokens.TryGetValue(token, out var userId))
                user = store.UserById(userId);

            failure = user == null ? Results.StatusCode(StatusCodes.Status401Unauthorized)
                    : user.Gone ? Results.StatusCode(StatusCodes.Status410Gone)
                    : null;
            return failure == null ? user : null;
        }
    }
}
