/*
 * Holds a reply made of an id and an error object that gives a numeric code, subcode, message and
 * type.
 */
namespace BravoLia.Commons.Models.Facebook
{
    public class GenericResponseData
    {
        public string id { get; set; }
        public ErrorData error { get; set; }
    }

    public class ErrorData
    {
        public int code { get; set; }
        public int error_subcode { get; set; }
        public string message { get; set; }
        public string type { get; set; }
    }
}
