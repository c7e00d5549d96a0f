// Stand-in for the app's cloud API and the providers' web APIs: builds and starts the server on 127.0.0.1.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace BravoLia.Cloud.Server
{
    /// <summary>
    /// Every API is served from one loopback port, each at its own paths, so each of the app's
    /// base addresses is this server's root (for example http://127.0.0.1:5080).
    /// </summary>
    public static class CloudServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Starts a server in this process on the given loopback port (0 picks a free one). Dispose
        /// the result to stop it.
        /// </summary>
        public static RunningCloudServer Start(int port = 0)
        {
            var store = new CloudStore();
            var app = Build(Array.Empty<string>(), store, new[] { port }, true);
            app.StartAsync().GetAwaiter().GetResult();
            var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            return new RunningCloudServer(app, store, address.TrimEnd('/'));
        }

        /// <summary>
        /// Builds the server on 127.0.0.1. Without ports, they come from --urls (or ASPNETCORE_URLS),
        /// default http://127.0.0.1:5080.
        /// </summary>
        public static WebApplication Build(string[] args, CloudStore store, int[] ports, bool quiet)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args.Append("--hostBuilder:reloadConfigOnChange=false").ToArray(),
                ApplicationName = typeof(CloudServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            ports ??= (builder.Configuration["urls"] ?? DefaultUrl).Split(';').Select(url => new Uri(url).Port).ToArray();
            builder.WebHost.UseUrls(ports.Select(port => "http://127.0.0.1:" + port).ToArray());
            if (quiet)
                builder.Logging.ClearProviders();

            var app = builder.Build();
            AccountRoutes.Map(app, store);
            ActivityRoutes.Map(app, store);
            LiveRoutes.Map(app, store);
            ProviderRoutes.Map(app, store);
            return app;
        }
    }
}
