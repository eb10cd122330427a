// Command line for the stand-in of the launcher's web service, the Minecraft library/asset
// mirrors and the Mojang sign-in server (see Server.cs).
// Usage: LauncherServer.exe <port> [dataFolder]
// The data folder defaults to the "data" folder copied beside the exe. Runs until Ctrl+C.
using System;
using System.Threading;

namespace LauncherServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || args.Length > 2 || !int.TryParse(args[0], out port) || port <= 0 || port > 65535)
            {
                Console.Error.WriteLine("usage: LauncherServer.exe <port> [dataFolder]");
                return 2;
            }
            string data_folder = args.Length > 1 ? args[1] : Server.DefaultDataFolder();

            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };

            using (Server server = new Server(port, data_folder))
            {
                server.Log = Console.Out;
                server.Start();
                Console.WriteLine("LauncherServer on " + server.BaseUrl + " (proxy mode: " + server.ProxyMode + "), data: " + server.DataFolder);
                stop.WaitOne();
            }
            return 0;
        }
    }
}
