using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BravoLia.Commons.Abstractions;

namespace BravoLia.Commons.ExternalProviders.Twitter.Helpers
{
    /// <summary>
    /// OAuth 1.0a signing (RFC 5849) of the Twitter requests made with the user's token.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// The app's Twitter consumer key and secret, from BRAVOLIA_TWITTER_CONSUMER_KEY and
        /// BRAVOLIA_TWITTER_CONSUMER_SECRET; empty when those are not set.
        /// </summary>
        public static string ConsumerKey = Environment.GetEnvironmentVariable("BRAVOLIA_TWITTER_CONSUMER_KEY") ?? "";
        public static string ConsumerSecret = Environment.GetEnvironmentVariable("BRAVOLIA_TWITTER_CONSUMER_SECRET") ?? "";

        /// <summary>
        /// The Authorization header value for the account request that Client.LoadProfile makes,
        /// with a fresh nonce and the current time.
        /// </summary>
        public static string GetAccountSettingsAuthorizationHeader(string oauthToken, string oauthTokenSecret, ICryptographySecurity crypto)
        {
            var nonce = Guid.NewGuid().ToString("N");
            var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
            return GetAuthorizationHeader("GET", TwitterCloudApiUrls.VerifyCredentialsUri, ConsumerKey, ConsumerSecret, oauthToken, oauthTokenSecret, nonce, timestamp, crypto);
        }

        /// <summary>
        /// The OAuth 1.0a Authorization header value of a request without body parameters, signed
        /// with HMAC-SHA1.
        /// </summary>
        public static string GetAuthorizationHeader(string httpMethod, Uri requestUri, string consumerKey, string consumerSecret,
            string oauthToken, string oauthTokenSecret, string nonce, string timestamp, ICryptographySecurity crypto)
        {
            var oauthParameters = new Dictionary<string, string>();
            oauthParameters.Add("oauth_consumer_key", consumerKey);
            oauthParameters.Add("oauth_nonce", nonce);
            oauthParameters.Add("oauth_signature_method", "HMAC-SHA1");
            oauthParameters.Add("oauth_timestamp", timestamp);
            oauthParameters.Add("oauth_token", oauthToken);
            oauthParameters.Add("oauth_version", "1.0");

            // The signed parameters are the oauth ones and those of the query string, each
            // percent-encoded, sorted by name and then by value (RFC 5849 3.4.1.3).
            var parameters = oauthParameters.Select(p => new KeyValuePair<string, string>(Encode(p.Key), Encode(p.Value))).ToList();
            foreach (var pair in requestUri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var nameValue = pair.Split(new[] { '=' }, 2);
                parameters.Add(new KeyValuePair<string, string>(Encode(Decode(nameValue[0])), Encode(nameValue.Length > 1 ? Decode(nameValue[1]) : "")));
            }
            var normalizedParameters = string.Join("&", parameters
                .OrderBy(p => p.Key, StringComparer.Ordinal).ThenBy(p => p.Value, StringComparer.Ordinal)
                .Select(p => p.Key + "=" + p.Value));

            // Method, base URI (lower-case scheme and host, no default port, no query) and
            // parameters, each encoded and joined with "&" (RFC 5849 3.4.1).
            var signatureBaseString = httpMethod.ToUpperInvariant() + "&" + Encode(requestUri.GetLeftPart(UriPartial.Path)) + "&" + Encode(normalizedParameters);
            var compositeKey = Encode(consumerSecret) + "&" + Encode(oauthTokenSecret);
            var signature = Convert.ToBase64String(crypto.ComputeHMACSHA1Hash(Encoding.ASCII.GetBytes(compositeKey), Encoding.ASCII.GetBytes(signatureBaseString)));
            oauthParameters.Add("oauth_signature", signature);

            return "OAuth " + string.Join(", ", oauthParameters
                .OrderBy(p => p.Key, StringComparer.Ordinal)
                .Select(p => Encode(p.Key) + "=\"" + Encode(p.Value) + "\""));
        }

        /// <summary>
        /// Percent-encodes all but the unreserved characters (RFC 5849 3.6), from UTF-8.
        /// </summary>
        private static string Encode(string value)
        {
            return Uri.EscapeDataString(value ?? "");
        }

        private static string Decode(string value)
        {
            return Uri.UnescapeDataString(value.Replace('+', ' '));
        }
    }
}
