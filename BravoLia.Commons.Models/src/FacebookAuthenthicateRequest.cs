/*
 * Holds a Facebook access token and a refresh token, both as plain strings.
 */
namespace BravoLia.Commons.Models
{
    public class FacebookAuthenthicateRequest
    {
        /// <summary>
        /// The FacebookAccessToken
        /// </summary>		
        public string accessToken { get; set; }

        public string refreshToken { get; set; }
    }
}
