// Boots the app on the host's platform stand-in against a fresh stand-in server, as the program
// does, and drives it through the text screen's commands and the app's own view models.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using WELVANOR.Host;
using WELVANOR.Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WELVANOR.Tests
{
    public sealed class AppSession : IDisposable
    {
        static readonly int port = FreePort();
        static readonly string data = Path.Combine(Path.GetTempPath(), "welvanor-tests-" + Environment.ProcessId);

        public StandInServer Server { get; private set; }
        public HostApp Host { get; private set; }

        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var free = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return free;
        }

        /// <summary>A fresh install (no stored settings) against a fresh server, started.</summary>
        public AppSession(bool freshInstall = true)
        {
            Environment.SetEnvironmentVariable("WELVANOR_DATA", data);
            if (freshInstall && Directory.Exists(data))
                Directory.Delete(data, true);
            Server = StandInServer.StartAsync(port).GetAwaiter().GetResult();
            HostApp.Boot();
            HostApp.PointAt(Server.Host, Server.VoicemailBase);
            Start();
        }

        /// <summary>The app's process starts: its address singletons are built anew from the settings.</summary>
        public void Start()
        {
            typeof(Services.Endpoint).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            Services.BackendDataUri.instance = null;
            Host = HostApp.Start();
        }

        /// <summary>The app's process ends and starts again, keeping what it stored.</summary>
        public void Restart()
        {
            Host.Dispose();
            Start();
        }

        /// <summary>The server goes down and comes back on the same address, with its seed state.</summary>
        public void RestartServer()
        {
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            Server = StandInServer.StartAsync(port).GetAwaiter().GetResult();
        }

        /// <summary>Types a command on the text screen and waits for the app to settle.</summary>
        public string Do(string command)
        {
            var said = HostApp.Ui.Invoke(() => WELVANOR.Host.Screen.Execute(Host, command));
            HostApp.Ui.WaitIdle();
            return said;
        }

        public string Screen => HostApp.Ui.Invoke(WELVANOR.Host.Screen.Render);

        public T Run<T>(Func<T> func) => HostApp.Ui.Invoke(func);

        public void Run(Action action) => HostApp.Ui.Invoke(action);

        /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
        public void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (!Run(condition))
            {
                if (DateTime.UtcNow > end)
                    throw new TimeoutException("condition not met; screen:\n" + Screen + "\nerrors:\n" + string.Join("\n", HostApp.Errors));
                Thread.Sleep(50);
            }
        }

        public void WaitForScreen(string text, int seconds = 10) => WaitUntil(() => WELVANOR.Host.Screen.Render().Contains(text), seconds);

        /// <summary>Logs in on the login page and waits for the data and both connections.</summary>
        public void LogIn(string user = "anna", string password = "anna123")
        {
            Do($"type usernameEntry {user}");
            Do($"type passwordEntry {password}");
            Do("tap loginButton");
            WaitUntil(() => RA.A.IsDataLoadCompleted && RA.L.AsteriskEventsHandler.IsDataLoadCompleted);
        }

        public void Dispose()
        {
            Host?.Dispose();
            Server.DisposeAsync().AsTask().GetAwaiter().GetResult();
            HostApp.Device.Take();
        }
    }
}
