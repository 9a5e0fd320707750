// The program's start: the stand-in server in-process (or --server URL), the settings pointed
// at it, the app on the phone platform's stand-in, and the text screen reading commands.
using System;
using System.Linq;
using System.Threading.Tasks;
using WELVANOR.Server;

namespace WELVANOR.Host
{
    public static class Program
    {
        public static async Task Main(string[] args)
        {
            StandInServer server = null;
            var url = args.SkipWhile(a => a != "--server").Skip(1).FirstOrDefault();
            if (url == null)
            {
                server = await StandInServer.StartAsync();
                url = server.BaseUrl;
            }
            var uri = new Uri(url);
            Console.WriteLine($"server: {uri}");

            HostApp.Boot();
            HostApp.PointAt(uri.Authority, new Uri(uri, "api/Voicemail/v1/").ToString());
            var host = HostApp.Start();
            Show(null);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (line.Trim().Equals("quit", StringComparison.OrdinalIgnoreCase))
                    break;
                var said = HostApp.Ui.Invoke(() => Screen.Execute(host, line));
                HostApp.Ui.WaitIdle();
                Show(said);
            }

            host.Dispose();
            if (server != null)
                await server.DisposeAsync();
        }

        static void Show(string said)
        {
            if (said != null)
                Console.WriteLine($"> {said}");
            foreach (var told in HostApp.Device.Take())
                Console.WriteLine($"device: {told}");
            Console.WriteLine(HostApp.Ui.Invoke(Screen.Render));
        }
    }
}
