// Starts the program on a scene the way example/ does, with the engine reset, and runs the user's commands.
using System.IO;
using UnityEngine;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class Run
    {
        public readonly StringWriter output = new StringWriter();
        public readonly Session session;

        public Run(string scene, params string[] options)
        {
            // These statics outlive a test and tests run one at a time, so each Run resets them
            // before it starts its scene.
            PlayerLoop.Reset();
            Debug.logs.Clear();
            Debug.echo = false;
            language.newlang = "fr";
            language.oldlang = "fr";
            XenStudio.UI.EasyMessageBox.open.Clear();
            SimpleFileBrowser.FileBrowser.reset();
            // Frames do not wait for the wall clock unless a test turns pace on.
            session = new Session(output) { pace = false };
            session.Start(scene, options);
        }

        // runs the commands, one a line; returns what they printed
        public string Do(params string[] lines)
        {
            // Cleared first, so only this call's output is returned.
            output.GetStringBuilder().Clear();
            foreach (string l in lines) session.Execute(l);
            return output.ToString();
        }

        public static GameObject Find(string path) { return Session.Find(path); }

        // runs frames until DONE holds (a server's answer arrives over real, asynchronous HTTP)
        public void Until(System.Func<bool> done)
        {
            System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done())
            {
                // Fails instead of hanging when no answer comes.
                Assert.True(clock.ElapsedMilliseconds < 10000, "no answer in 10 s");
                session.Frames(1);
                System.Threading.Thread.Sleep(1);
            }
        }
    }
}
