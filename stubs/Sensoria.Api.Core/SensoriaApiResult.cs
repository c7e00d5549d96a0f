// Stands in for Sensoria.Api.Core.Models.SensoriaApiResult<T> of the Sensoria API SDK (not served):
// the JSON envelope around a Sensoria API answer, with the one property the client reads.
namespace Sensoria.Api.Core.Models
{
    /// <summary>
    /// The answer of a Sensoria API call; APIResult holds the returned object.
    /// </summary>
    public class SensoriaApiResult<T>
    {
        public T APIResult { get; set; }
    }
}
