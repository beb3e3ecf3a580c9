// Stands in for the web server in front of the game's server: ASP.NET Core's Kestrel on 127.0.0.1, which
// reads the requests and their forms and hands each to the host's routing.
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public sealed class HttpServer : IDisposable
    {
        readonly WebApplication mApp;

        public int Port { get; }

        public HttpServer(int port, Func<HttpRequest, IResult> handler)
        {
            var builder = WebApplication.CreateSlimBuilder();
            builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, port));
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton<IHostLifetime, NoConsoleLifetime>();
            mApp = builder.Build();
            mApp.Run(async context =>
            {
                if (context.Request.HasFormContentType) await context.Request.ReadFormAsync();
                await handler(context.Request).ExecuteAsync(context);
            });
            mApp.Start();
            Port = new Uri(mApp.Urls.First()).Port;
        }

        public void Dispose()
        {
            mApp.StopAsync().Wait();
            ((IDisposable)mApp).Dispose();
        }

        /// The caller (Program or a test) decides when the server stops, not Ctrl+C or SIGTERM.
        sealed class NoConsoleLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancel) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancel) => Task.CompletedTask;
        }
    }
}
