/*
 * Sits in an HttpClient handler chain: it logs the method, URI and any request body, awaits the
 * inner handler, then logs status and any response body before returning that same response.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BravoLia.Runner.Commons.Models.Utilities;

namespace BravoLia.Runner.Commons.Models.Proxies
{
    /// <summary>
    /// Traces each request and its response through PrinovoLogger, then hands the request on to
    /// the inner handler unchanged.
    /// </summary>
    public class LoggingHandler : DelegatingHandler
    {
        public LoggingHandler(HttpMessageHandler innerHandler) : base(innerHandler)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            PrinovoLogger<LoggingHandler>.Trace("Request: " + request.Method + " " + request.RequestUri);
            if (request.Content != null)
            {
                PrinovoLogger<LoggingHandler>.Trace("Request body: " + await request.Content.ReadAsStringAsync());
            }

            // If the inner handler throws or the token is cancelled, the exception passes up and
            // no response line is logged.
            var response = await base.SendAsync(request, cancellationToken);

            // A 404 with reason "Not Found" logs as "Response: 404 Not Found".
            PrinovoLogger<LoggingHandler>.Trace("Response: " + (int)response.StatusCode + " " + response.ReasonPhrase);
            if (response.Content != null)
            {
                // Loads the whole response body before the caller receives the response.
                PrinovoLogger<LoggingHandler>.Trace("Response body: " + await response.Content.ReadAsStringAsync());
            }

            return response;
        }
    }
}
