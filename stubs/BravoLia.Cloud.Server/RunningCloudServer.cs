// Stand-in for the app's cloud API and the providers' web APIs: a server started in-process by a test.
using System;
using Microsoft.AspNetCore.Builder;

namespace BravoLia.Cloud.Server
{
    public class RunningCloudServer : IDisposable
    {
        private readonly WebApplication _app;

        public RunningCloudServer(WebApplication app, CloudStore store, string baseUrl)
        {
            _app = app;
            Store = store;
            BaseUrl = baseUrl;
        }

        /// <summary>
        /// The server's root without a trailing slash, e.g. http://127.0.0.1:41234: the value of
        /// every base address variable.
        /// </summary>
        public string BaseUrl { get; }

        /// <summary>
        /// The server's data, for a test's own calls (SetPremium, RemoveUser, SignInAtProvider, ...).
        /// </summary>
        public CloudStore Store { get; }

        public void Dispose()
        {
            _app.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)_app).Dispose();
        }
    }
}
