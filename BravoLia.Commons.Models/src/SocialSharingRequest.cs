/*
 * Carries a message to share and whether to show a map, both set by the constructor.
 */
namespace BravoLia.Commons.Models
{
    public class SocialSharingRequest
    {
        public SocialSharingRequest(string message, bool showmap)
        {
            Message = message;
            ShowMap = showmap;
        }
        public string Message { get; set; }
    public bool ShowMap { get; set; }
    }
}
