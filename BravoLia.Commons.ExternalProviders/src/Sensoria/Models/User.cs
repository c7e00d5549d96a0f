/*
 * Holds a user's identity and display details; here UserId is a string, while Session and
 * FootProfile store UserId as an int.
 */
namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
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
