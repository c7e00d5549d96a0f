/*
 * Contract for an async web authentication between a start URI and an end URI, returning a string.
 */
using System;
using System.Threading.Tasks;

namespace BravoLia.Runner.Commons.Abstractions
{
    public interface IWebAuthenticationBroker
    {
        Task<string> AuthenticateAsync(Uri startUri, Uri endUri);
    }
}
