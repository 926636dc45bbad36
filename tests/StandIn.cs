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
            // one server per test process; later calls return the first
            if (server != null) return server;
            string data = Path.Combine(Path.GetTempPath(), "talsaro-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            foreach (string f in Directory.GetFiles(Path.Combine(Root(), "stubs", "server", "data")))
                File.Copy(f, Path.Combine(data, Path.GetFileName(f)));
            // port 0 lets the system pick a free port, read back from server.Port
            server = TalsaroServer.Start(0, data);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { server.Dispose(); Directory.Delete(data, true); };
            // set only once the port is known; programs started afterwards inherit it
            Environment.SetEnvironmentVariable("PROGRAM_SERVER", "http://127.0.0.1:" + server.Port);
            return server;
        }

        // the rows id*field*... of a table of the server's data copy: test data written by hand, and what the server wrote
        public static void Write(string table, params string[] rows)
        {
            File.WriteAllLines(Path.Combine(Start().DataFolder, table + ".txt"), rows);
        }

        public static string[] Read(string table)
        {
            // lines starting with # are left out
            return Array.FindAll(File.ReadAllLines(Path.Combine(Start().DataFolder, table + ".txt")), l => !l.StartsWith("#"));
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
