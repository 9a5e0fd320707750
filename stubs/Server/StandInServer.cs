// The stand-in of the telephone system's server: start, stop and the request dispatcher.
// Binds 127.0.0.1 only. REST under /api/v1/CommunicatorMobileService/rest/, voicemail under
// /api/Voicemail/v1/, the sockets under /api/v1/{Asterisk|Communicator}MobileService/SocketCallback,
// and the stand-in's own /control/ routes (README.md).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace WELVANOR.Server
{
    /// <summary>An error answered as {"Error","ErrorDetail","ErrorStatusCode","ErrorStatus"}.</summary>
    public sealed class ServerError : Exception
    {
        public int Status { get; }
        public string Detail { get; }
        public ServerError(int status, string error, string detail = null) : base(error) { Status = status; Detail = detail ?? error; }
    }

    public sealed partial class StandInServer : IAsyncDisposable
    {
        WebApplication app;

        public string BaseUrl { get; private set; }
        public string Host { get; private set; }
        public string VoicemailBase => BaseUrl + "api/Voicemail/v1/";
        public string RestBase => BaseUrl + "api/v1/CommunicatorMobileService/rest/";
        public ServerState State { get; private set; }
        public SocketHub Sockets { get; } = new SocketHub();
        public int AsteriskSubscribers => Sockets.SubscribedCount(SocketKind.Asterisk);
        public int CommunicatorSubscribers => Sockets.SubscribedCount(SocketKind.Communicator);

        /// <summary>Starts on 127.0.0.1:port (0 = a free port). seedPath null = seed.json beside the assembly.</summary>
        public static async Task<StandInServer> StartAsync(int port = 0, string seedPath = null)
        {
            var dir = Path.GetDirectoryName(typeof(StandInServer).Assembly.Location);
            if (string.IsNullOrEmpty(dir)) dir = AppContext.BaseDirectory;
            var server = new StandInServer { State = ServerState.Load(seedPath ?? Path.Combine(dir, "seed.json")) };

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = dir, Args = Array.Empty<string>() });
            builder.Logging.ClearProviders();
            builder.Services.AddSingleton<IHostLifetime, QuietLifetime>(); // the embedding process keeps its own Ctrl+C
            builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
            server.app = builder.Build();
            server.app.UseWebSockets(new WebSocketOptions { KeepAliveInterval = TimeSpan.FromSeconds(30) });
            server.app.Run(server.HandleAsync);
            await server.app.StartAsync();

            var address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
            var realPort = new Uri(address).Port;
            server.Host = $"127.0.0.1:{realPort}";
            server.BaseUrl = $"http://{server.Host}/";
            return server;
        }

        public async ValueTask DisposeAsync()
        {
            if (app == null) return;
            Sockets.AbortAll();
            try { using var cts = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(2)); await app.StopAsync(cts.Token); } catch (Exception) { }
            await app.DisposeAsync();
            app = null;
        }

        async Task HandleAsync(HttpContext ctx)
        {
            var segs = (ctx.Request.Path.Value ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries);
            try
            {
                if (segs.Any(s => s.Equals("SocketCallback", StringComparison.OrdinalIgnoreCase)))
                {
                    var kind = segs.Any(s => s.Equals("AsteriskMobileService", StringComparison.OrdinalIgnoreCase)) ? SocketKind.Asterisk
                             : segs.Any(s => s.Equals("CommunicatorMobileService", StringComparison.OrdinalIgnoreCase)) ? SocketKind.Communicator
                             : throw new ServerError(404, "Unknown socket");
                    if (!ctx.WebSockets.IsWebSocketRequest) throw new ServerError(400, "Websocket upgrade expected");
                    var ws = await ctx.WebSockets.AcceptWebSocketAsync();
                    await Sockets.RunAsync(new SocketClient { Kind = kind, Socket = ws }, InitialBatch);
                    return;
                }
                if (Starts(segs, "api", "v1", "CommunicatorMobileService", "rest")) await RestAsync(ctx, segs.Skip(4).ToArray());
                else if (Starts(segs, "api", "CommunicatorMobileService", "v1")) await RestAsync(ctx, segs.Skip(3).ToArray());
                else if (Starts(segs, "api", "Voicemail", "v1")) await VoicemailAsync(ctx, segs.Skip(3).ToArray());
                else if (Starts(segs, "control")) await ControlAsync(ctx, segs.Skip(1).ToArray());
                else throw new ServerError(404, "Not found", ctx.Request.Path);
            }
            catch (ServerError e) { await ErrorAsync(ctx, e.Status, e.Message, e.Detail); }
            catch (Exception e) when (e is JsonException || e is FormatException || e is InvalidOperationException)
            {
                await ErrorAsync(ctx, 400, "Bad request", e.Message);
            }
        }

        static bool Starts(string[] segs, params string[] prefix) =>
            segs.Length >= prefix.Length && prefix.Select((p, i) => p.Equals(segs[i], StringComparison.OrdinalIgnoreCase)).All(b => b);

        internal static Task JsonAsync(HttpContext ctx, object value, int status = 200)
        {
            if (ctx.Response.HasStarted) return Task.CompletedTask;
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(value == null ? "null" : JsonSerializer.Serialize(value, value.GetType(), ServerState.Json));
        }

        static Task ErrorAsync(HttpContext ctx, int status, string error, string detail) =>
            JsonAsync(ctx, new { Error = error, ErrorDetail = detail, ErrorStatusCode = status, ErrorStatus = ReasonPhrases(status) }, status);

        static string ReasonPhrases(int status) => Microsoft.AspNetCore.WebUtilities.ReasonPhrases.GetReasonPhrase(status);

        internal static async Task<JsonNode> BodyAsync(HttpContext ctx)
        {
            using var reader = new StreamReader(ctx.Request.Body, Encoding.UTF8);
            var text = await reader.ReadToEndAsync();
            return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
        }

        internal static string Query(HttpContext ctx, string name) => ctx.Request.Query[name].FirstOrDefault();

        /// <summary>The seed user named by the Basic auth header, or a ServerError with failStatus.</summary>
        UserAccount Authenticate(HttpContext ctx, int failStatus = 401)
        {
            string header = ctx.Request.Headers.Authorization.FirstOrDefault();
            if (header != null && header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    int colon = pair.IndexOf(':');
                    if (colon > 0)
                    {
                        lock (State.Sync)
                        {
                            var user = State.FindUser(pair.Substring(0, colon));
                            if (user != null && user.Password == pair.Substring(colon + 1)) return user;
                        }
                    }
                }
                catch (FormatException) { }
            }
            ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"stand-in\"";
            throw new ServerError(failStatus, failStatus == 403 ? "Invalid user name or password" : "Unauthorized");
        }
    }

    /// <summary>A host lifetime that takes no signals: whoever runs the server stops it.</summary>
    sealed class QuietLifetime : IHostLifetime
    {
        public Task WaitForStartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
    }

    public static class Program
    {
        /// <summary>dotnet run --project stubs/Server -- [--port 5080] [--seed PATH]</summary>
        public static async Task Main(string[] args)
        {
            int port = 5080; string seed = null;
            for (int i = 0; i < args.Length - 1; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--seed") seed = args[i + 1];
            }
            await using var server = await StandInServer.StartAsync(port, seed);
            Console.WriteLine($"Stand-in telephone server listening on {server.BaseUrl}");
            Console.WriteLine($"  REST      {server.RestBase}");
            Console.WriteLine($"  Voicemail {server.VoicemailBase}");
            Console.WriteLine($"  Sockets   ws://{server.Host}/api/v1/AsteriskMobileService/SocketCallback , .../CommunicatorMobileService/SocketCallback");
            Console.WriteLine("Press Ctrl+C to stop.");
            var stop = new TaskCompletionSource();
            using var onInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.TrySetResult(); });
            using var onTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.TrySetResult(); });
            await stop.Task;
            Console.WriteLine("Stopped.");
        }
    }
}
