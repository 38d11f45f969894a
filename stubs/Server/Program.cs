// Stand-in for the app's web API (mobile and secure hosts) and for the identity service: a small
// working replacement for the stand-in setup. It serves every path the app calls from the data in
// seed.json, kept in memory while it runs, and computes each answer from the request.
using System.Net;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Newtonsoft.Json;
using PatronPoints.Net;

namespace TemplateApp.Server
{
    /// <summary>
    /// Runs the server alone: dotnet run --project stubs/Server -- --urls http://127.0.0.1:PORT
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            WebApplication app = ServerHost.Build(args);
            app.Lifetime.ApplicationStarted.Register(() => Console.WriteLine("[server] listening on " + string.Join(", ", app.Urls)));
            app.Run();
        }
    }

    /// <summary>
    /// Starts the server inside the calling process (device, tests) and gives its live data.
    /// </summary>
    public static class ServerHost
    {
        static readonly object startLock = new object();
        static WebApplication runningApp;
        static string baseUrl;
        static ServerData data;

        /// <summary>
        /// The live in-memory data; loaded from seed.json on first use.
        /// </summary>
        public static ServerData Data
        {
            get
            {
                lock (startLock)
                {
                    return data ??= ServerData.LoadSeed();
                }
            }
        }

        /// <summary>
        /// Starts the server on 127.0.0.1 on a free port, once per process, and returns its base
        /// URL ending in "/".
        /// </summary>
        public static string Start()
        {
            lock (startLock)
            {
                if (baseUrl == null)
                {
                    runningApp = Build(new[] { "--urls", "http://127.0.0.1:0" });
                    runningApp.StartAsync().GetAwaiter().GetResult();
                    string address = runningApp.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
                    baseUrl = address.TrimEnd('/') + "/";
                }
                return baseUrl;
            }
        }

        /// <summary>
        /// Builds the web application with every route of the three services.
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            WebApplication app = builder.Build();
            ServerData serverData = Data;
            MobileApi.Map(app, serverData);
            SecureApi.Map(app, serverData);
            IdentityService.Map(app, serverData);
            return app;
        }

        /// <summary>
        /// Maps a web API path: the body is read as TRequest (a JSON object or a bare number or
        /// string), the handler runs under the data lock, and its answer goes back encrypted as
        /// the app's Encryption.DecryptResponse reads it. A handler may answer an IResult (e.g. a
        /// 404) instead.
        /// </summary>
        internal static void Post<TRequest>(WebApplication app, ServerData serverData, string path, Func<TRequest, object> handler)
        {
            app.MapPost(path, async (HttpRequest request) =>
            {
                TRequest body = await ReadBody<TRequest>(request);
                object answer;
                lock (serverData)
                {
                    answer = handler(body);
                }
                if (answer is IResult result)
                {
                    return result;
                }
                return Results.Text(Encryption.Encrypt(JsonConvert.SerializeObject(answer)), "text/plain");
            });
        }

        internal static async Task<T> ReadBody<T>(HttpRequest request)
        {
            using (var reader = new StreamReader(request.Body))
            {
                string text = await reader.ReadToEndAsync();
                if (string.IsNullOrWhiteSpace(text))
                {
                    return default;
                }
                return JsonConvert.DeserializeObject<T>(text, ServerData.JsonSettings);
            }
        }

        internal static IResult BadRequest(string message)
        {
            return Results.Text(message, "text/plain", statusCode: (int)HttpStatusCode.BadRequest);
        }

        /// <summary>
        /// The answer for a failed look-up the app treats as an error.
        /// </summary>
        internal static IResult NotFound(string what)
        {
            return Results.Text(what + " not found", "text/plain", statusCode: (int)HttpStatusCode.NotFound);
        }
    }
}
