// Stand-in for the app's REST backend: the host that tests start in-process and the console program runs.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http.Json;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Server
{
    public static class Program
    {
        public static void Main(string[] args) => BackendServer.Create(args).App.Run();
    }

    public sealed class BackendServer : IAsyncDisposable
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions(JsonSerializerDefaults.Web) { PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower };

        public WebApplication App { get; }
        public Store Store { get; }

        BackendServer(WebApplication app, Store store)
        {
            App = app;
            Store = store;
        }

        public static BackendServer Create(params string[] args)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            builder.Services.Configure<JsonOptions>(o => o.SerializerOptions.PropertyNamingPolicy = Json.PropertyNamingPolicy);
            var store = Store.Load(Path.Combine(AppContext.BaseDirectory, "seed.json"));
            var app = builder.Build();
            app.UseGate(store);
            Account.Map(app, store);
            Pages.Map(app, store);
            Courses.Map(app, store);
            Classes.Map(app, store);
            Payments.Map(app, store);
            Home.Map(app, store);
            Practice.Map(app, store);
            Push.Map(app, store);
            return new BackendServer(app, store);
        }

        /// <summary>Starts on a free loopback port; Url then gives the address to put in CYVAZA_HOST.</summary>
        public static async Task<BackendServer> StartAsync()
        {
            var server = Create("--urls", "http://127.0.0.1:0");
            await server.App.StartAsync();
            return server;
        }

        public string Url => App.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();

        public async ValueTask DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }
}
