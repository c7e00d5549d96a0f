/*
 * Wraps the app's web API in static async calls that turn HTTP replies into simple results for the
 * caller. Each public method takes its address from ApiUrls, makes a new HttpClient for that
 * single request, adds a Bearer header from UserManager.Instance.ApiAccessToken where the endpoint
 * needs one, and sends JSON through PostJsonAsyncHelper or PutJsonAsyncHelper or a plain GET, POST
 * or DELETE. Authenticate and AuthenticateWithFacebook write that token, and the other calls here
 * only read it, so a token has to be stored before the authorized calls can succeed. The status
 * code becomes a bool, null, an enum or a tuple. Most methods swallow every exception, but
 * GetAllUserActivities, CreateUserActivity, UpsertUserActivity, DeleteUserActivity and
 * LiveActivityUpdate let them reach the caller, and UpdateUserActivity rethrows only the gone-user
 * exception.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Exceptions;
using Newtonsoft.Json;

namespace BravoLia.Runner.Commons.Models.Proxies
{
    /// <summary>
    /// The class has no fields of its own; the only state its methods share is the token and the
    /// cached user held by UserManager.Instance, so running these calls concurrently can interleave
    /// those writes.
    /// </summary>
    public static class Proxy
    {
        /// <summary>
        /// Returns true only on a 2xx response; a bad password, a network failure or an unreadable
        /// body all return false, so a caller cannot tell them apart.
        /// </summary>
        public static async Task<bool> Authenticate(string username, string password)
        {
            // The try also covers reading the URL and building the content, so a failure at any of
            // those steps gives false rather than an exception.
            try
            {
                var ApiUrlAuth = ApiUrls.AuthenticateUri;
                // A new client per call keeps the Authorization header from one method off the
                // requests of another, because each client carries its own DefaultRequestHeaders;
                // the using block disposes it when the method returns.
                using (HttpClient client = new HttpClient())
                {
                    // The OAuth password grant is sent form-encoded; both values are escaped so
                    // characters such as '&', '=' or '+' in a password cannot split or alter the
                    // form fields.
                    var requestContent = new StringContent($"grant_type=password&username={Uri.EscapeDataString(username)}&password={Uri.EscapeDataString(password)}", System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");

                    // No Bearer header is added here, since this call is the one that obtains the
                    // token.
                    HttpResponseMessage response = await client.PostAsync(ApiUrlAuth, requestContent);
                    // IsSuccessStatusCode is true for 200 through 299, so a 204 with an empty body
                    // also enters this branch.
                    if (response.IsSuccessStatusCode)
                    {
                        // With an empty or "null" body the deserializer yields no object, and
                        // reading access_token from it throws; the catch below then returns false
                        // and the stored token stays as it was.
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // Only access_token is kept; expires_in and token_type are read into the
                        // object but not stored, so callers learn of expiry only through later 401
                        // responses.
                        var token = JsonConvert.DeserializeObject<JsonWebToken>(responseContent);
                        // Every later call sends this value as its Bearer token, so it must be set
                        // before any other method here is used.
                        UserManager.Instance.ApiAccessToken = token.access_token;
                        // A JSON object with no access_token key still reaches this line, storing
                        // null and returning true, since nothing checks the token's value.
                        return true;
                    }
                    else
                    {
                        // Any non-2xx code, for example 400 or 500, ends here without touching the
                        // stored token.
                        return false;
                    }
                }
            }
            catch
            {
                // The bare catch swallows network errors, timeouts and JSON errors alike, so
                // nothing about the cause reaches the caller.
                return false;
            }
        }

        /// <summary>
        /// ok is the first member and so has the value 0, which means a
        /// default(AuthenticateWithFacebookResponse) reads as ok; callers should not use an unset
        /// value as a failure marker.
        /// </summary>
        public enum AuthenticateWithFacebookResponse
        {
            ok,
            userNotValid,
            wrongAccessToken,
            unknownError
        }
        /// <summary>
        /// Maps the server's status codes to a result: 409 means the social login is not valid for
        /// a user, 401 means the social access token was rejected, and every other failure,
        /// including exceptions, is unknownError.
        /// </summary>
        public static async Task<AuthenticateWithFacebookResponse> AuthenticateWithFacebook(string accessToken, string refreshToken)
        {
            try
            {
                // The address comes straight from ApiUrls with no query string, and the tokens
                // travel in the JSON body.
                var ApiUrlAuth = ApiUrls.FacebookAuthenticate;
                // This client sends no Authorization header, since the call is meant to produce an
                // API token from the social one.
                using (HttpClient client = new HttpClient())
                {
                    // Both tokens are passed through unchecked; a null refreshToken is serialized
                    // as whatever Newtonsoft writes for a null property of this request type.
                    var facebookauthenticaterequest = new FacebookAuthenthicateRequest { accessToken = accessToken, refreshToken = refreshToken };
                    // PostJsonAsyncHelper serializes the request object to a UTF-8 JSON body and
                    // posts it.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlAuth, facebookauthenticaterequest);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // The reply is read the same way as in Authenticate, so a "null" body
                        // throws here and ends as unknownError through the catch.
                        var token = JsonConvert.DeserializeObject<JsonWebToken>(responseContent);
                        // On success the stored API token is replaced, so every later authorized
                        // call in this class runs as the account the social login maps to.
                        UserManager.Instance.ApiAccessToken = token.access_token;
                        return AuthenticateWithFacebookResponse.ok;
                    }
                    else if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        // user not valid;
                        return AuthenticateWithFacebookResponse.userNotValid;
                    }
                    else if (response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        // wrong access token;
                        return AuthenticateWithFacebookResponse.wrongAccessToken;
                    }
                    else
                    {
                        // Status codes other than 409 and 401, such as 400 or 500, fall through to
                        // this branch and cannot be told apart by the caller.
                        return AuthenticateWithFacebookResponse.unknownError;
                    }
                }
            }
            catch
            {
                // Exceptions, including a failed parse of the token body, share the unknownError
                // result with unexpected status codes.
                return AuthenticateWithFacebookResponse.unknownError;
            }
        }

        /// <summary>
        /// Links a social login to the account already signed in, so it needs the stored API token
        /// rather than creating one.
        /// </summary>
        public static async Task<bool> ConnectWithFacebook(string accessToken, string refreshToken)
        {
            try
            {
                // The address is fixed; the social tokens travel in the body and the account comes
                // from the Bearer header.
                var ApiUrlAuth = ApiUrls.FacebookConnect;
                // LoggingHandler wraps the default handler here and in the other calls that use
                // it, so these requests are logged while the rest are not.
                using (HttpClient client = new HttpClient(new LoggingHandler(new HttpClientHandler())))
                {
                    // intestazione di autenticazione;
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // richiesta di connessione a facebook;
                    var facebookauthenticaterequest = new FacebookAuthenthicateRequest { accessToken = accessToken, refreshToken = refreshToken };
                    // The same request type as in AuthenticateWithFacebook is posted, but on this
                    // client the Bearer header is also sent.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlAuth, facebookauthenticaterequest);
                    if (response.IsSuccessStatusCode)
                    {
                    // Success carries no body that is read here, and the stored API token is left
                    // as it was.
                    return true;
                    }
                    else
                    {
                    // Any non-2xx reply, whatever its code, is reported only as false.
                    return false;
                    }
                  }
                }
                catch(Exception ex)
                {
                    // Every exception is swallowed and also returns false, the same result as a
                    // refused request.
                    return false;
                }
        }

        /// <summary>
        /// The three strings are forwarded unchecked; whether the new password matches its
        /// confirmation is not tested in this method, so that outcome shows up only as the server's
        /// status.
        /// </summary>
        public static async Task<bool> ChangePassword(string oldpassword, string newpassword, string confirmnewpassword)
        {
            try
            {
                // The address comes straight from ApiUrls without any query string.
                Uri ApiUrlChangePassword = ApiUrls.ChangePasswordUri;
                using (HttpClient client = new HttpClient())
                {
                    // The token set by an earlier sign-in is used as is; if none is stored the
                    // request still goes out and the server's reply decides the result.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // Each password goes into its own property of the request object, which is
                    // serialized as a whole.
                    ChangePassword cambio = new ChangePassword();
                    cambio.OldPassword = oldpassword;
                    cambio.NewPassword = newpassword;
                    cambio.ConfirmPassword = confirmnewpassword;
                    // The change is sent with PUT rather than POST.
                    HttpResponseMessage response = await PutJsonAsyncHelper(client, ApiUrlChangePassword, cambio);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        // A wrong old password and a server error both end here as false.
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false without any request when no API token is stored.
        /// </summary>
        public static async Task<bool> ModifyUserInfoViaApp(User user)
        {
            try
            {
                // This guard saves a round trip when nobody is signed in; the other authorized
                // methods here, apart from Me, GetLiveUrl and GetShortLiveUrl, have no such check.
                if (!String.IsNullOrEmpty(UserManager.Instance.ApiAccessToken))
                {
                    // The update address is fixed; the user's data travels in the body and the
                    // account comes from the token.
                    Uri ApiUrlUpload = ApiUrls.UpdateUri;
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                        // The whole User object is serialized, so every property it exposes to
                        // Newtonsoft is sent, not only the changed ones.
                        HttpResponseMessage response = await PutJsonAsyncHelper(client, ApiUrlUpload, user);
                        if (response.IsSuccessStatusCode)
                        {
                        // The local user is replaced only after the server accepts the change, so
                        // a failed update leaves the cached user as it was.
                        UserManager.Instance.User = user;
                        // True is returned only after the cached user has been replaced.
                        return true;
                        }
                        else
                        {
                        // A refused update returns false and leaves the cached user unchanged.
                        return false;
                        }
                    }
                }
                else
                {
                    // No token means no request at all, and the result is the same false a server
                    // refusal gives.
                    return false;
                }
            }
            catch (Exception ex)
            {
                // An exception before or during the request also returns false, and the cached
                // user stays untouched.
                return false;
            }
        }

        /// <summary>
        /// Registration sends no Authorization header, since no account exists yet; the password
        /// travels inside the serialized User.
        /// </summary>
        public static async Task<bool> RegisterUserViaApp(string UserName, string FirstName, string LastName, DateTime? Birthday, string Hometown, string language, string Email, string Password)
        {
            try
            {
                // Registration has its own fixed address, separate from the sign-in address used
                // by Authenticate.
                Uri ApiUrlRegister = ApiUrls.RegistrationUri;
                    // The language goes through the User constructor, while the other fields are
                    // set one by one afterwards.
                    User user = new User(language);
                    user.UserName = UserName;
                    user.FirstName = FirstName;
                    user.LastName = LastName;
                    user.Birthday = Birthday;
                    user.Hometown = Hometown;
                    user.Email = Email;
                    // The plain password is placed on the object and is serialized into the JSON
                    // body along with the other fields.
                    user.Password = Password;
                    // This is one of the calls that goes through LoggingHandler, so its request
                    // passes through that handler first.
                    using (HttpClient client = new HttpClient(new LoggingHandler(new HttpClientHandler())))
                    {
                        // The reply body is not read and no token is stored, so getting an API
                        // token for the new account still takes a call such as Authenticate.
                        HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlRegister, user);
                        if (!response.IsSuccessStatusCode)
                        {
                        // Any non-2xx status, for example a clash with an existing user name or
                        // e-mail, is reported only as false.
                        return false;
                        } 
                        else
                        {
                        return true; 
                        }
                            
                     }
            }
            catch
            {
                // Network and serialization errors give the same false as a refused registration.
                return false;
            }
        }

        /// <summary>
        /// No Bearer header is sent, so this check can be made before anyone has signed in, for
        /// example during registration.
        /// </summary>
        public static async Task<bool> EmailExists(string email)
        {
            try
            {
                // A null email is sent as an empty value instead of throwing while the URL is
                // built.
                var ApiUrlEmailExists = new Uri(ApiUrls.EmailExistsUri, $"?email={Uri.EscapeDataString(email ?? string.Empty)}");
                using (HttpClient client = new HttpClient())
                {
                    HttpResponseMessage response = await client.GetAsync(ApiUrlEmailExists);
                    if (!response.IsSuccessStatusCode)
                    {
                        // A failed call also returns false, so false can mean either "not
                        // registered" or "could not check".
                        return false;
                    }
                    // The body must be exactly a boolean literal such as "true" or "false"; any
                    // other text makes bool.Parse throw, which is caught and reported as false.
                    var emailExists = bool.Parse(await response.Content.ReadAsStringAsync());
                    // bool.Parse ignores case and surrounding white space, so "True" and " false "
                    // are both accepted, but a JSON-quoted "\"true\"" is not and ends in the
                    // catch.
                    return emailExists;
                }
            }
            catch
            {
                // Any exception, including one from bool.Parse, is reported as false.
                return false;
            }
        }

        /// <summary>
        /// Returns null when no token is stored, when the server refuses, or on any exception.
        /// </summary>
        public static async Task<User> Me()
        {
            try
            {
                // Without a stored token the call returns null without sending a request.
                if (!string.IsNullOrEmpty(UserManager.Instance.ApiAccessToken))
                {
                    var ApiUrlAuth = ApiUrls.MeUri;
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization =
                            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                        // The reply is expected to describe the account that owns the Bearer
                        // token.
                        HttpResponseMessage response = await client.GetAsync(ApiUrlAuth);
                        if (response.IsSuccessStatusCode)
                        {
                            // The parsed user is only returned; unlike ModifyUserInfoViaApp this
                            // method does not write UserManager.Instance.User, so the caller
                            // decides whether to cache it.
                            var User = JsonConvert.DeserializeObject<User>(await response.Content.ReadAsStringAsync());
                            return User;
                        }
                        else
                        {
                            // A 401 from an expired token and any other refusal both come back as
                            // null, the same as having no token.
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // A body that does not parse as a User also ends here as null.
                return null;
            }
        }

        /// <summary>
        /// The provider name is passed through unchecked; null would be serialized as the JSON
        /// literal null.
        /// </summary>
        public static async Task<bool> RemoveLogin(string loginprovider)
        {
            try
            {
                // The address is fixed, and the provider to remove travels in the body.
                var ApiUrlAuth = ApiUrls.RemoveLoginUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                    // The provider name is sent as a JSON string literal, for example "Facebook"
                    // is sent with its quotes.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlAuth, loginprovider);
                    if (response.IsSuccessStatusCode)
                    {
                        // Success depends only on the status code; any body is ignored.
                        return true;
                    }
                    else
                    {
                        // A refused removal and a server error both come back as false.
                        return false;
                    }
                }
            }
            catch
            {
                // Exceptions also give false, so the caller cannot tell a network failure from a
                // refusal.
                return false;
            }
        }

        /// <summary>
        /// Returns null on any failure, so a non-null string is always a parsed GUID.
        /// </summary>
        public static async Task<string> CreateOtp()
        {
            try
            {
                // The address comes straight from ApiUrls.
                var ApiUrlOtp = ApiUrls.CreateOtpUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                            new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                    // The POST carries no content at all; the account is identified only by the
                    // Bearer header.
                    HttpResponseMessage response = await client.PostAsync(ApiUrlOtp, null);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // The server returns the one-time password as a JSON GUID; it is handed
                        // back in the default 36-character hyphenated form.
                        var otp = JsonConvert.DeserializeObject<Guid>(responseContent);
                        return otp.ToString();
                    }
                    else
                    {
                        // Any non-2xx reply gives null and no code is passed on.
                        return null;
                    }
                }
            }
            catch
            {
                // A body that is not a valid JSON GUID also ends here as null.
                return null;
            }
        }

        /// <summary>
        /// shareMap defaults to true, so callers that omit it ask for the map to be included.
        /// </summary>
        public static async Task<bool> ShareActivityOnFacebook(Guid fitnessActivityId, string message, bool shareMap = true)
        {
            try
            {
                // The activity id is appended straight to the base URI, so that URI must end with
                // a '/' for the id to form its own path segment.
                Uri url = new Uri($"{ApiUrls.FacebookShareActivityUri.ToString()}{fitnessActivityId.ToString()}");
                // The message and map flag are packed into one request object that
                // PostJsonAsyncHelper serializes.
                var facebook = new SocialSharingRequest(message, shareMap);
                using (HttpClient client = new HttpClient())
                {
                    // The share is made on behalf of the signed-in account, so a missing or
                    // expired token gives a non-2xx and false.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                    HttpResponseMessage response = await PostJsonAsyncHelper(client, url, facebook);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // Even on a 2xx response the result comes from the body, so the server can
                        // still report the share as not done.
                        var updated = JsonConvert.DeserializeObject<bool>(responseContent);
                        return updated;
                    }
                    else
                    {
                        // A non-2xx reply gives false, the same value the server can return in the
                        // body on a 2xx.
                        return false;
                    }
                }
            }
            catch
            {
                // A body that is not a JSON boolean also ends here as false.
                return false;
            }
        }

        /// <summary>
        /// Same flow as ShareActivityOnFacebook, only the base address differs.
        /// </summary>
        public static async Task<bool> ShareLiveActivityOnFacebook(Guid fitnessActivityId, string message, bool shareMap = true)
        {
            try
            {
                // The live-sharing base address needs the same trailing '/' for the id to become
                // its own path segment; a base of ".../live/" and an id give ".../live/{id}".
                Uri url = new Uri($"{ApiUrls.FacebookShareLiveActivityUri.ToString()}{fitnessActivityId.ToString()}");
                var facebook = new SocialSharingRequest(message, shareMap);
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                    HttpResponseMessage response = await PostJsonAsyncHelper(client, url, facebook);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        var updated = JsonConvert.DeserializeObject<bool>(responseContent);
                        // As with the other share calls, a 2xx reply still carries the final
                        // answer in its body.
                        return updated;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the token parsed from the reply, or null on any failure, so null cannot be told
        /// apart from a server that returned JSON null.
        /// </summary>
        public static async Task<string> SensoriaEnsureExchangeToken()
        {
            try
            {
                Uri url = ApiUrls.SensoriaEnsureExchangeToken;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // A GET with only the Bearer header; the server works out the exchange token
                    // for the signed-in account.
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        // The token arrives as a JSON string and is unquoted by deserialization; a
                        // JSON null body gives null.
                        var accessToken = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                        return accessToken;
                    }
                    else
                    {
                        // A non-2xx reply returns null without reading the body.
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same flow as SensoriaEnsureExchangeToken against a different address; the token string
        /// is unquoted by deserialization.
        /// </summary>
        public static async Task<string> SmashrunEnsureExchangeToken()
        {
            try
            {
                Uri url = ApiUrls.SmashrunEnsureExchangeToken;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        // A bare, unquoted token in the body is not valid JSON for a string and
                        // makes this line throw, which the catch turns into null.
                        var accessToken = JsonConvert.DeserializeObject<string>(await response.Content.ReadAsStringAsync());
                        return accessToken;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same shape as ShareActivityOnFacebook, posting to the Twitter share address instead.
        /// </summary>
        public static async Task<bool> ShareActivityOnTwitter(Guid fitnessActivityId, string message, bool shareMap = true)
        {
            try
            {
                // The base address must end with '/' so the id becomes its own path segment.
                var url = new Uri($"{ApiUrls.TwitterShareActivityUri.ToString()}{fitnessActivityId.ToString()}");
                var request = new SocialSharingRequest(message, shareMap);
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The request object is the same type used for the Facebook shares, so both
                    // services receive the same JSON shape.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, url, request);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        var updated = JsonConvert.DeserializeObject<bool>(responseContent);
                        // A 2xx reply still has its outcome decided by the boolean in the body.
                        return updated;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same as ShareActivityOnTwitter, but for a live activity's share address.
        /// </summary>
        public static async Task<bool> ShareLiveActivityOnTwitter(Guid fitnessActivityId, string message, bool shareMap = true)
        {
            try
            {
                // The trailing '/' on the live Twitter base address is needed for the same reason
                // as above.
                var url = new Uri($"{ApiUrls.TwitterShareLiveActivityUri.ToString()}{fitnessActivityId.ToString()}");
                var request = new SocialSharingRequest(message, shareMap);
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, url, request);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        var updated = JsonConvert.DeserializeObject<bool>(responseContent);
                        // The boolean from the body is the result, so a 2xx reply can still give
                        // false.
                        return updated;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs a stored token and returns null without a request when there is none.
        /// </summary>
        public static async Task<string> GetLiveUrl()
        {
            try
            {
                if (!string.IsNullOrEmpty(UserManager.Instance.ApiAccessToken))
                {
                    // The address comes straight from ApiUrls with no id, so the server picks the
                    // live session from the token.
                    var url = ApiUrls.LiveUrl;
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                        HttpResponseMessage response = await client.GetAsync(url);
                        if (response.IsSuccessStatusCode)
                        {
                            var responseContent = await response.Content.ReadAsStringAsync();
                            var liveUrl = JsonConvert.DeserializeObject<string>(responseContent);
                            // A JSON null body makes liveUrl null and ToString throws; the catch
                            // turns that into a null result.
                            return liveUrl.ToString();
                        }
                        else
                        {
                            // A refused request gives null, the same as having no token.
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Every exception ends here, including the one a JSON null body causes.
                return null;
            }
        }

        /// <summary>
        /// Same guard and flow as GetLiveUrl, but against the short-link address.
        /// </summary>
        public static async Task<string> GetShortLiveUrl()
        {
            try
            {
                if (!string.IsNullOrEmpty(UserManager.Instance.ApiAccessToken))
                {
                    // The address is fixed, and the account again comes from the Bearer header.
                    var url = ApiUrls.ShortLiveUrl;
                    using (HttpClient client = new HttpClient())
                    {
                        client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                        HttpResponseMessage response = await client.GetAsync(url);
                        if (response.IsSuccessStatusCode)
                        {
                            // Unlike GetLiveUrl, the body is returned raw without JSON decoding,
                            // so any quotes the server sends remain in the string.
                            var shortLiveUrl = await response.Content.ReadAsStringAsync();
                            return shortLiveUrl;
                        }
                        else
                        {
                            // A non-2xx reply gives null.
                            return null;
                        }
                    }
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Network errors also give null, so the caller sees one value for every kind of
                // failure.
                return null;
            }
        }

        /// <summary>
        /// There is no try/catch here, so network and parse exceptions reach the caller; a non-2xx
        /// response gives null.
        /// </summary>
        public static async Task<IEnumerable<FitnessActivity>> GetAllUserActivities()
        {
            // The same collection address is used for listing, creating, deleting, updating and
            // fetching one activity.
            var url = ApiUrls.FitnessActivitiesUri;
            using (HttpClient client = new HttpClient())
            {
                // A missing token still sends a request, and the server's refusal gives null
                // below.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                HttpResponseMessage response = await client.GetAsync(url);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // A body of "[]" gives an empty sequence, while "null" gives null, the same
                    // value a refused request returns.
                    var items = JsonConvert.DeserializeObject<IEnumerable<FitnessActivity>>(responseContent);
                    return items;
                }
                else
                {
                    // The status code is not passed on, so a 401 and a 500 look the same to the
                    // caller.
                    return null;
                }
            }
        }

        /// <summary>
        /// Exceptions propagate to the caller. A 409 is taken to mean the activity already exists,
        /// so its own id is returned as if it had been created; 410 throws
        /// PrinovoUserIsGoneException.
        /// </summary>
        public static async Task<Guid?> CreateUserActivity(FitnessActivity fitnessActivity)
        {
            // Creation posts to the collection root; the id the server assigns comes back in the
            // reply.
            var url = ApiUrls.FitnessActivitiesUri;
            using (HttpClient client = new HttpClient())
            {
                // A 410 from this call is turned into an exception below, which the caller has to
                // handle.
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                HttpResponseMessage response = await PostJsonAsyncHelper(client, url, fitnessActivity);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The body must be a quoted JSON GUID; anything else throws to the caller,
                    // since this method has no catch.
                    var id = JsonConvert.DeserializeObject<Guid>(responseContent);
                    return id;
                }
                else if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    // On 409 the local id is returned, so callers treat it the same as a
                    // successful create.
                    return fitnessActivity.Id;
                }
                else if(response.StatusCode == HttpStatusCode.Gone)
                {
                    throw new PrinovoUserIsGoneException();
                }
                else
                {
                    // Codes other than 2xx, 409 and 410, for example 400 or 500, give null and the
                    // caller cannot tell which.
                    return null;
                }
            }
        }

        /// <summary>
        /// Returns (true, 200) on any 2xx and (false, 409) on conflict; every other non-2xx is
        /// reported as 500 whatever the real code was. A 410 throws, and other exceptions are not
        /// caught.
        /// </summary>
        public static async Task<(bool success, int status)> UpsertUserActivity(FitnessActivity fitnessActivity)
        {
            // Upsert has its own address, separate from the collection root that
            // CreateUserActivity posts to.
            var url = ApiUrls.FitnessActivitiesUpsertUri;
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                // The whole activity is posted, so the server matches it by the id it carries
                // rather than by the URL.
                HttpResponseMessage response = await PostJsonAsyncHelper(client, url, fitnessActivity);
                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    // The returned id is parsed only to check the body; a body that is not a GUID
                    // throws even though the server succeeded.
                    var id = JsonConvert.DeserializeObject<Guid>(responseContent);
                    // 200 is reported for any 2xx, so a 201 from the server is also returned as
                    // 200.
                    return (true,200);
                }
                else if (response.StatusCode == HttpStatusCode.Conflict)
                {
                    // A conflict is passed back as its real code, 409, and is not an exception.
                    return (false, (int)HttpStatusCode.Conflict);
                }
                else if (response.StatusCode == HttpStatusCode.Gone)
                {
                    throw new PrinovoUserIsGoneException();
                }
                else
                {
                    // For example a 404 or a 400 is returned as (false, 500).
                    return (false, (int)HttpStatusCode.InternalServerError);
                }
            }
        }

        /// <summary>
        /// Exceptions are not caught here and reach the caller; any non-2xx response returns false.
        /// </summary>
        public static async Task<bool> DeleteUserActivity(Guid fitnessActivityId)
        {
            // The id is appended to the collection root, which therefore needs a trailing '/'; the
            // request carries no body.
            Uri apiUrlFitnessActivity = new Uri($"{ApiUrls.FitnessActivitiesUri.ToString()}{fitnessActivityId.ToString()}");
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                // DELETE sends the bearer header only, and any failure in sending it throws to the
                // caller.
                HttpResponseMessage response = await client.DeleteAsync(apiUrlFitnessActivity);
                // invio la richiesta;
                if (response.IsSuccessStatusCode)
                {
                    // Any 2xx, including 204 with no body, counts as deleted.
                    return true;
                }
                else
                {
                    // A missing activity and a server error both give false.
                    return false;
                }
            }
        }

        /// <summary>
        /// Updated starts at 1, so NotFound is 2 and Error is 3, and a default value of 0 matches
        /// no member.
        /// </summary>
        public enum UpdateUserActivityResult
        {
            Updated = 1,
            NotFound,
            Error
        }
        /// <summary>
        /// Only PrinovoUserIsGoneException escapes; every other failure becomes Error.
        /// </summary>
        public static async Task<UpdateUserActivityResult> UpdateUserActivity(FitnessActivity fitnessActivity)
        {
            try
            {
                // The target URL is built from the activity's own Id, so that Id must already be
                // set and the collection root must end with '/'.
                var apiUrl = new Uri($"{ApiUrls.FitnessActivitiesUri.ToString()}{fitnessActivity.Id.ToString()}");
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The full activity is sent with PUT to that URL and replaces the server's
                    // copy.
                    HttpResponseMessage response = await PutJsonAsyncHelper(client, apiUrl, fitnessActivity);
                    if (response.IsSuccessStatusCode)
                    {
                        return UpdateUserActivityResult.Updated;
                    }
                    else if (response.StatusCode == HttpStatusCode.Gone)
                    {
                        // Throwing inside the try is why the next catch rethrows this type
                        // explicitly; without it the general catch would turn it into Error.
                        throw new PrinovoUserIsGoneException();
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                       return UpdateUserActivityResult.NotFound;
                    }
                    // Codes such as 400 or 500 reach this line as Error.
                    return UpdateUserActivityResult.Error;
                }
            }
            catch(PrinovoUserIsGoneException)
            {
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            catch
            {
                // Network failures and every other exception become Error, the same value as an
                // unexpected status code.
                return UpdateUserActivityResult.Error;
            }
        }

        /// <summary>
        /// details defaults to true, so a call that omits it asks for all details.
        /// </summary>
        public static async Task<FitnessActivity> GetUserActivity(Guid fitnessActivityId, bool details = true)
        {
            try
            {
                // The bool is formatted as "True" or "False" in the query string.
                var url = new Uri($"{ApiUrls.FitnessActivitiesUri.ToString()}{fitnessActivityId.ToString()}?allDetails={details}");
                // The id is appended to the collection root, so that root has to end with '/'.
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);

                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        var fitnessActivity = JsonConvert.DeserializeObject<FitnessActivity>(responseContent);
                        // A body of "null" yields null, the same value as a refused request or an
                        // exception.
                        return fitnessActivity;
                    }
                    else
                    {
                        // Not found, unauthorized and server errors are not told apart here.
                        return null;
                    }
                }
            }
            catch
            {
                // A body that does not parse as a FitnessActivity also gives null.
                return null;
            }
        }

        /// <summary>
        /// Returns null on any failure, and an empty sequence only when the server sends "[]".
        /// </summary>
        public static async Task<IEnumerable<TrainingPlan>> GetTrainingPlans(string language)
        {
            try
            {
                // The language value is inserted without escaping, so it must already be safe to
                // place in a query string.
                var url = new Uri($"{ApiUrls.TraningPlanActionsUri.ToString()}?language={language}");
                using (HttpClient client = new HttpClient())
                {
                    // The plans are requested with the user's token even though the language is
                    // the only parameter.
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // A body of "null" also deserializes to null.
                        var items = JsonConvert.DeserializeObject<IEnumerable<TrainingPlan>>(responseContent);
                        return items;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Exceptions are swallowed and give the same null as a refused request.
                return null;
            }
        }

        /// <summary>
        /// includeWorkouts defaults to true, so omitting it asks for the workouts too.
        /// </summary>
        public static async Task<TrainingPlan> GetTrainingPlan(int traningPlanId, string language, bool includeWorkouts = true)
        {
            try
            {
                // With id 12, "en" and true the address ends in
                // "12?language=en&includeWorkouts=True", which needs the base to end with '/'; the
                // language is inserted unescaped here as well.
                var url = new Uri($"{ApiUrls.TraningPlanActionsUri.ToString()}{traningPlanId.ToString()}?language={language}&includeWorkouts={includeWorkouts}");
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        var traningPlan = JsonConvert.DeserializeObject<TrainingPlan>(responseContent);
                        // A body of "null" gives null, the same value a refused request returns.
                        return traningPlan;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Any exception also returns null.
                return null;
            }
        }

        /// <summary>
        /// Values are fixed at 1, 2 and 3, so a default value of 0 matches no member.
        /// </summary>
        public enum GrantPremiumFreeTrialResult
        {
            Extended = 1,
            Expired = 2,
            Error = 3
        }
        /// <summary>
        /// A 409 is read as the trial being no longer available, which is reported as Expired;
        /// every other failure is Error.
        /// </summary>
        public static async Task<GrantPremiumFreeTrialResult> GrantPremiumFreeTrial()
        {
            try
            {
                // The address comes straight from ApiUrls.
                var ApiUrlPayments = ApiUrls.GrantPremiumFreeTrialUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The POST has no content; which account gets the trial is decided only by the
                    // Bearer token.
                    HttpResponseMessage response = await client.PostAsync(ApiUrlPayments, null);
                    if (response.IsSuccessStatusCode)
                    {
                        return GrantPremiumFreeTrialResult.Extended;
                    }
                    else if(response.StatusCode == HttpStatusCode.Conflict)
                    {
                        // A 409 is the only code that yields Expired.
                        return GrantPremiumFreeTrialResult.Expired;
                    }
                    else
                    {
                        // A 401 from an expired token is reported here as Error, since only 409
                        // has its own result.
                        return GrantPremiumFreeTrialResult.Error;
                    }
                }
            }
            catch
            {
                // Network failures also give Error.
                return GrantPremiumFreeTrialResult.Error;
            }
        }

        public enum ExtendPremiumResult
        {
            /// <summary>
            /// The implicit numbering gives Extended 1, DoubleReceipt 2, SignatureNotVerified 3,
            /// Error 4 and Unauthorized 5; a default value of 0 matches none of them.
            /// </summary>
            Extended = 1, DoubleReceipt, SignatureNotVerified, Error, Unauthorized
        }
        /// <summary>
        /// A 409 means the receipt was already used, a 412 means its signature failed verification,
        /// and a 401 means the API token was rejected; the receipt is posted as a JSON string
        /// literal.
        /// </summary>
        public static async Task<ExtendPremiumResult> ExtendPremium(string receipt)
        {
            try
            {
                var ApiUrlPayments = ApiUrls.ExtendPremiumUri;
                // This payment call is one of those routed through LoggingHandler.
                using (HttpClient client = new HttpClient(new LoggingHandler(new HttpClientHandler())))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // Quotes or backslashes inside the receipt are escaped by the serializer, so
                    // the server gets the exact receipt text once it decodes the JSON string.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlPayments, receipt);
                    if (response.IsSuccessStatusCode)
                    {
                        return ExtendPremiumResult.Extended;
                    }
                    else if(response.StatusCode == HttpStatusCode.Conflict)
                    {
                        return ExtendPremiumResult.DoubleReceipt;
                    }
                    else if(response.StatusCode == HttpStatusCode.PreconditionFailed)
                    {
                        return ExtendPremiumResult.SignatureNotVerified;
                    }
                    else if(response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return ExtendPremiumResult.Unauthorized;
                    }
                    else
                    {
                        // Any other code, for example 400 or 500, is Error.
                        return ExtendPremiumResult.Error;
                    }
                }
            }
            catch
            {
                // Exceptions are reported as Error, the same as an unexpected status.
                return ExtendPremiumResult.Error;
            }
        }

        /// <summary>
        /// Same status mapping as ExtendPremium, but posted to the subscription endpoint.
        /// </summary>
        public static async Task<ExtendPremiumResult> SubscribePremium(string receipt)
        {
            // The receipt flows through the same logging client and the same JSON string encoding
            // as in ExtendPremium.
            try
            {
                var ApiUrlPayments = ApiUrls.SubscribePremiumUri;
                // This client also goes through LoggingHandler.
                using (HttpClient client = new HttpClient(new LoggingHandler(new HttpClientHandler())))
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The receipt is posted as a JSON string literal, exactly as ExtendPremium
                    // posts it.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, ApiUrlPayments, receipt);
                    if (response.IsSuccessStatusCode)
                    {
                        return ExtendPremiumResult.Extended;
                    }
                    else if (response.StatusCode == HttpStatusCode.Conflict)
                    {
                        return ExtendPremiumResult.DoubleReceipt;
                    }
                    else if (response.StatusCode == HttpStatusCode.PreconditionFailed)
                    {
                        return ExtendPremiumResult.SignatureNotVerified;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return ExtendPremiumResult.Unauthorized;
                    }
                    else
                    {
                        // Codes other than 2xx, 409, 412 and 401 end here as Error.
                        return ExtendPremiumResult.Error;
                    }
                }
            }
            catch
            {
                // A network failure gives Error as well.
                return ExtendPremiumResult.Error;
            }
        }

        public enum LiveUpdateResult
        {
            /// <summary>
            /// Successfully is 1, Error 2 and UnAnthorized 3, so a default value of 0 matches no
            /// member.
            /// </summary>
            Successfully = 1, Error, UnAnthorized
        }
        /// <summary>
        /// The begin, update and end calls all use the same root URI and differ only by HTTP verb:
        /// POST, PUT and DELETE.
        /// </summary>
        public static async Task<LiveUpdateResult> LiveActivityBegin(LiveActivityBegin begin)
        {
            try
            {
                // The begin call posts to the root with no id, so the server must tie the new live
                // session to the account in the token.
                Uri url = ApiUrls.LiveTrackingRootUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The begin payload is serialized whole into the POST body.
                    HttpResponseMessage response = await PostJsonAsyncHelper(client, url, begin);
                    if (response.IsSuccessStatusCode)
                    {
                        return LiveUpdateResult.Successfully;
                    }
                    else if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // A 401 is the only code given its own result, so the caller can react to
                        // an expired token.
                        return LiveUpdateResult.UnAnthorized;
                    }
                    else
                    {
                        return LiveUpdateResult.Error;
                    }
                }
            }
            catch
            {
                // Exceptions are mapped to Error, not UnAnthorized.
                return LiveUpdateResult.Error;
            }
        }

        /// <summary>
        /// Unlike LiveActivityBegin there is no try/catch, so network failures throw to the caller
        /// instead of returning Error.
        /// </summary>
        public static async Task<LiveUpdateResult> LiveActivityUpdate(LiveActivityUpdate update)
        {
            // Updates go to the same root as the begin call, with no session id in the address.
            Uri url = ApiUrls.LiveTrackingRootUri;
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                // PUT on the root sends the update payload; which session it belongs to comes from
                // the token.
                HttpResponseMessage response = await PutJsonAsyncHelper(client, url, update);
                if (response.IsSuccessStatusCode)
                {
                    return LiveUpdateResult.Successfully;
                }
                else if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    return LiveUpdateResult.UnAnthorized;
                }
                else
                {
                    // Codes other than 2xx and 401 are Error.
                    return LiveUpdateResult.Error;
                }
            }
        }

        /// <summary>
        /// Returns true only on a 2xx; a refusal or an exception gives false.
        /// </summary>
        public static async Task<bool> LiveActivityEnd()
        {
            try
            {
                // The same root address is used as for begin and update.
                Uri url = ApiUrls.LiveTrackingRootUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // The DELETE carries no body and no id, so the Bearer token is the only thing
                    // that identifies the session to end.
                    HttpResponseMessage response = await client.DeleteAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch
            {
                // A failed end is reported as false, with no separate value for an expired token.
                return false;
            }
        }

        /// <summary>
        /// Returns null on any failure, so the caller must tell null apart from an empty sequence.
        /// </summary>
        public static async Task<IEnumerable<Message>> LiveActivityGetMessages()
        {
            try
            {
                // Messages have their own address, separate from the live-tracking root.
                Uri url = ApiUrls.LiveTrackingMessagesUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    HttpResponseMessage response = await client.GetAsync(url);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // A body of "[]" gives an empty sequence and "null" gives null.
                        var newMessages = JsonConvert.DeserializeObject<IEnumerable<Message>>(responseContent);
                        return newMessages;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Exceptions give null, the same as a refused request.
                return null;
            }
        }

        /// <summary>
        /// Asks the server to refresh the Strava token, so the Strava refresh token itself never
        /// reaches the client; the body is empty.
        /// </summary>
        public static async Task<string> GetNewStravaAccessToken()
        {
            try
            {
                // The address comes straight from ApiUrls.
                var ApiUrlStravaRefresh = ApiUrls.StravaRefreshToken;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // No content is posted; the server finds the stored refresh data through the
                    // signed-in account.
                    HttpResponseMessage response = await client.PostAsync(ApiUrlStravaRefresh, null);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // The new token must arrive as a JSON string; a bare, unquoted token
                        // throws here and is caught below.
                        var newToken = JsonConvert.DeserializeObject<string>(responseContent);
                        return newToken;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Any failure is reported as null.
                return null;
            }
        }

        public static async Task<string> GetImageContainerForCurrentUser()
        {
            try
            {
                // The address comes straight from ApiUrls.
                var ApiUrlImageContainer = ApiUrls.ImagesContainerUri;
                using (HttpClient client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization =
                        new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", UserManager.Instance.ApiAccessToken);
                    // A GET with the Bearer header; the container depends on the signed-in
                    // account.
                    HttpResponseMessage response = await client.GetAsync(ApiUrlImageContainer);
                    if (response.IsSuccessStatusCode)
                    {
                        var responseContent = await response.Content.ReadAsStringAsync();
                        // The container location arrives as a JSON string and is returned
                        // unquoted.
                        var url = JsonConvert.DeserializeObject<string>(responseContent);
                        return url;
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            catch
            {
                // Exceptions give null, so the caller has to handle a missing container.
                return null;
            }
        }

        /// <summary>
        /// Serializes any object with Newtonsoft.Json into a UTF-8 body sent as "application/json";
        /// a plain string argument goes out as a quoted JSON string literal, not raw text.
        /// </summary>
        private static async Task<HttpResponseMessage> PostJsonAsyncHelper(HttpClient client, Uri FacebookAuthenticateUri, object facebookData)
        {
            // Despite its parameter names this helper serves every JSON POST in the class; passing
            // null serializes to the literal null.
            var requestContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(facebookData), System.Text.Encoding.UTF8, "application/json");
            // The URI is turned back into a string for the string overload, which HttpClient
            // parses again, so the same address is requested.
            return await client.PostAsync(FacebookAuthenticateUri.ToString(), requestContent);
        }

        /// <summary>
        /// Same as PostJsonAsyncHelper but sends the request with PUT.
        /// </summary>
        private static async Task<HttpResponseMessage> PutJsonAsyncHelper(HttpClient client, Uri FacebookAuthenticateUri, object facebookData)
        {
            // Shared by ChangePassword, ModifyUserInfoViaApp, UpdateUserActivity and
            // LiveActivityUpdate, with the same serialization as the POST helper.
            var requestContent = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(facebookData), System.Text.Encoding.UTF8, "application/json");
            // PutAsync takes the same string form of the address as the POST helper.
            return await client.PutAsync(FacebookAuthenticateUri.ToString(), requestContent);
        }

        // ------------------------------------------------------------
        // helper classes;
        // this helper class represents a response from the server side;
        //
        public class JsonWebToken
        {
            /// <summary>
            /// The property names follow the snake_case keys of the token reply, so Newtonsoft can
            /// bind them without attributes.
            /// </summary>
            public string access_token { get; set; }
            /// <summary>
            /// Read from the reply but never used in this class.
            /// </summary>
            public string token_type { get; set; }
            /// <summary>
            /// Under OAuth 2.0 this is the token's lifetime in seconds; a missing key leaves it at
            /// 0.
            /// </summary>
            public int expires_in { get; set; }
            /// <summary>
            /// Filled when the reply includes a userName key, but nothing in this class reads it.
            /// </summary>
            public string userName { get; set; }
        }
    }
}
