/*
 * JSON shapes read by FacebookCloudProxy: name from profile replies and data.url from picture
 * replies.
 */
namespace BravoLia.Commons.ExternalProviders.Facebook.Models
{
    public class User
    {
        public string id;
        public string name;
        public ProfilePicture data;
    }
    public class ProfilePicture
    {
        public string url;
    }
}
