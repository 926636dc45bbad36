// The server stand-in for the tests: started once, on a free loopback port, on a temporary copy of its shipped data;
// PROGRAM_SERVER points every request of the test process (and of the programs it starts) at it.
using System;
using System.IO;
using TalsaroStandIn;

namespace Tests
{
    public static class StandIn
    {
        static TalsaroServer server;

        public static TalsaroServer Start()
        {
            if (server != null) return server;
            string data = Path.Combine(Path.GetTempPath(), "talsaro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            foreach (string f in Directory.GetFiles(Path.Combine(Root(), "stubs", "server", "data")))
                File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
            server = TalsaroServer.Start(0, data);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { server.Dispose(); Directory.Delete(data, true); };
            Environment.SetEnvironmentVariable("PROGRAM_SERVER", "http://127.0.0.1:" + server.Port);
            return server;
        }

        // the server's table NAME holds these rows, id*field*... (test data written by hand into its data copy)
        public static string[] Table(string name, params string[] rows)
        {
            string path = Path.Combine(Start().DataFolder, name + ".txt");
            if (rows.Length > 0) File.WriteAllLines(path, rows);
            return File.ReadAllLines(path);
        }

        // the worktree's root, found upwards from the build output
        static string Root()
        {
            DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory);
            while (!Directory.Exists(Path.Combine(d.FullName, "stubs", "server"))) d = d.Parent;
            return d.FullName;
        }
    }
}
