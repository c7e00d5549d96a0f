namespace BravoLia.Commons.ExternalProviders.Twitter.Models
{
    /// <summary>
    /// The signed-in user as account/verify_credentials returns it. Property names match the JSON
    /// keys.
    /// </summary>
    public class User
    {
        public string name { get; set; }
        public string screen_name { get; set; }
        public string profile_image_url_https { get; set; }
    }
}
