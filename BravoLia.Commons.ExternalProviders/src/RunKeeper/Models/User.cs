/*
 * Profile reply from RunkeeperCloudProxy.GetUserProfile. Json.NET matches JSON keys to these
 * properties by name, and every value, elite and birthday included, is kept as a string.
 */
namespace BravoLia.Commons.ExternalProviders.RunKeeper.Models
{
    public class User
    {
        public string birthday { get; set; }
        public string large_picture { get; set; }
        public string elite { get; set; }
        public string medium_picture { get; set; }
        public string gender { get; set; }
        public string profile { get; set; }
        public string small_picture { get; set; }
        public string name { get; set; }
        public string location { get; set; }
        public string normal_picture { get; set; }
    }
}
