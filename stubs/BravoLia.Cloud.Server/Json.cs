// Stand-in for the app's cloud API and the providers' APIs: JSON in and out, with Newtonsoft.Json as the app uses it.
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// Dates are kept as the text that came in, so an activity is answered back exactly as it
    /// was uploaded.
    /// </summary>
    public static class Json
    {
        public static JToken Parse(string text)
        {
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        public static async Task<JToken> ReadBody(HttpRequest request)
        {
            return Parse(await ReadText(request));
        }

        public static async Task<string> ReadText(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body, Encoding.UTF8))
            {
                return await reader.ReadToEndAsync();
            }
        }

        public static IResult Result(object value, int statusCode = StatusCodes.Status200OK)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json; charset=utf-8", Encoding.UTF8, statusCode);
        }
    }
}
