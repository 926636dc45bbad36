// The program's start: `dotnet run --project example -- SCENE [options]`, then a user's actions on standard input.
using System;

namespace Example
{
    public static class Host
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("usage: Example SCENE [--robot NAME] [--program FILE] [--blocks FILE]");
                return 2;
            }
            // the server stand-in on this machine, unless the setting says otherwise
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("PROGRAM_SERVER")))
                Environment.SetEnvironmentVariable("PROGRAM_SERVER", "http://127.0.0.1:8017");
            Session session = new Session(Console.Out);
            session.Start(args[0], args[1..]);
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                try
                {
                    if (!session.Execute(line)) break;
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
            }
            return 0;
        }
    }
}
