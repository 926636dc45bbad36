// Stand-in for the project's PHP server endpoint (xyz.endpoint): dotnet run --project stubs/server -- [--port 8017] [--data FOLDER]
using System;
using System.IO;
using System.Threading;

namespace TalsaroStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 8017;
            string data = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                {
                    port = int.Parse(args[++i]);
                }
                else if (args[i] == "--data" && i + 1 < args.Length)
                {
                    data = args[++i];
                }
                else
                {
                    Console.Error.WriteLine("usage: dotnet run --project stubs/server -- [--port 8017] [--data FOLDER]");
                    return 2;
                }
            }
            using (TalsaroServer server = TalsaroServer.Start(port, data ?? ShippedData()))
            {
                Console.WriteLine("Talsaro server stand-in on http://127.0.0.1:" + server.Port + "/xyz/xyz2.php, data " + server.DataFolder + " (Ctrl+C stops it)");
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }

        // stubs/server/data: the folder next to Server.csproj, found upwards from the build output.
        static string ShippedData()
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                if (File.Exists(Path.Combine(d.FullName, "Server.csproj")))
                {
                    return Path.Combine(d.FullName, "data");
                }
            }
            return "data";
        }
    }
}
