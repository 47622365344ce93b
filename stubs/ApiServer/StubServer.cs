// Part of the stand-in for the SYTERIA Web API / GIS service: starts the server on a free 127.0.0.1 port and maps every *Endpoints class.
using System.Reflection;

namespace DalvoVel.ApiServer
{
    public sealed class StubServer : IDisposable
    {
        readonly WebApplication app;

        StubServer()
        {
            Store = new Store();
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.Services.AddSingleton(this);
            builder.Services.AddSingleton(Store);
            builder.Services.AddSingleton<IHostLifetime, ProcessLifetime>();
            app = builder.Build();
            app.Urls.Add("http://127.0.0.1:0");

            var maps = typeof(StubServer).Assembly.GetTypes()
                .Where(t => t.IsAbstract && t.IsSealed && t.Name.EndsWith("Endpoints"))
                .OrderBy(t => t.Name, StringComparer.Ordinal)
                .Select(t => t.GetMethod("Map", BindingFlags.Public | BindingFlags.Static, new[] { typeof(WebApplication), typeof(Store) }))
                .Where(m => m != null);
            foreach (var map in maps)
                map.Invoke(null, new object[] { app, Store });
        }

        public static StubServer Start(bool maintenance = false)
        {
            var server = new StubServer { Maintenance = maintenance };
            Task.Run(() => server.app.StartAsync()).GetAwaiter().GetResult();
            var port = new Uri(server.app.Urls.First()).Port;
            server.BaseUrl = $"http://127.0.0.1:{port}/";
            return server;
        }

        public string BaseUrl { get; private set; }

        public Store Store { get; }

        // While true, the app-token endpoints answer 503 (the server is in maintenance).
        public bool Maintenance { get; set; }

        public void Dispose()
        {
            Task.Run(async () =>
            {
                await app.StopAsync();
                await app.DisposeAsync();
            }).GetAwaiter().GetResult();
        }

        // Leaves Ctrl+C and SIGTERM to the process that runs the server (the host, a test run).
        sealed class ProcessLifetime : IHostLifetime
        {
            public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;

            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }
    }
}
