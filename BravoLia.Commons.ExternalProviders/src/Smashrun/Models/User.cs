/*
 * User profile read from the userinfo endpoint; Newtonsoft matches property names
 * case-insensitively when deserializing, so camelCase JSON keys still bind to these PascalCase
 * names.
 */
namespace BravoLia.Commons.ExternalProviders.Smashrun.Models
{
    /// <summary>
    /// https://developer.smashrun.com/docs/api-object-model#user
    /// </summary>
    public class User
    {
        public string UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string DisplayName { get; set; }
        public string PictureUrl { get; set; }
        public string EmailAddress { get; set; }
    }
}
