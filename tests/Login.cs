using System.Diagnostics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Example;
using Xunit;

namespace Tests
{
    public class Login
    {
        [Fact]
        public void N1_english_then_start_opens_the_login_in_english()
        {
            Run run = new Run("start");
            // Item 1 of the language list is English.
            string shown = run.Do("select Canvas/Language 1", "frames 1", "click Canvas/Start", "frames 2",
                "show Canvas/Login/Text", "show Canvas/Name/Placeholder", "show Canvas/Licence/Message", "show Canvas/Quality");
            Assert.Equal("login", SceneManager.GetActiveScene().name);
            Assert.Contains("text: Log in", shown);
            Assert.Contains("text: Enter your id...", shown);
            Assert.Contains("text: Login has failed, the license is out of date.", shown);
            Assert.Contains("dropdown: 0 Very low", shown);
            Assert.Empty(PlayerLoop.exceptions);
        }

        // the login scene, with the server stand-in running; clicks login and waits for the last answer
        static Run SignIn(params string[] typed)
        {
            StandIn.Start();
            Run run = new Run("login");
            run.Do(typed);
            run.Do("click Canvas/Login");
            // The answer comes back over several frames; Canvas/Wait hides when it has arrived.
            run.Until(() => !Run.Find("Canvas/Wait").activeSelf);
            return run;
        }

        [Fact]
        public void N2_name_and_password_sign_in_then_the_licence_check_refuses()
        {
            // The name field drops * { } ' " and ;, so "te*a{c}h'e\"r;" becomes "teacher".
            SignIn("type Canvas/Name te*a{c}h'e\"r;", "type Canvas/Password talsaro");
            Assert.Equal("teacher", Run.Find("Canvas/Name").GetComponent<UnityEngine.UI.InputField>().text);
            Assert.True(Run.Find("Canvas/Licence").activeSelf);
            Assert.False(Run.Find("Canvas/Failed").activeSelf);
            Assert.Equal("1", xyz.userid);
            Assert.Equal("3", login.talsarouserstatus);
            Assert.Equal("login", SceneManager.GetActiveScene().name);
        }

        [Theory]
        [InlineData("type Canvas/Name teacher", "type Canvas/Password wrong")]
        [InlineData("type Canvas/Code LQAAJP481IO46PS6", "frames 1")]   // a code of another text: T*42
        [InlineData("type Canvas/Code LQAAJP481IO46PSV", "frames 1")]   // its last symbol mistyped: no hex CRC
        public void N2_a_refused_sign_in_shows_the_failed_panel(string first, string second)
        {
            SignIn(first, second);
            Assert.True(Run.Find("Canvas/Failed").activeSelf);
            Assert.False(Run.Find("Canvas/Licence").activeSelf);
        }

        // the connection code of the pupils screen (mainscript.Start) after the teacher's login
        static string Code()
        {
            SignIn("type Canvas/Name teacher", "type Canvas/Password talsaro");
            string code = "";
            // The text the pupils screen encrypts: the login name and password joined by "§".
            Run.Find("Main").GetComponent<xyz>().CryptString(login.talsarousername + "§" + login.lastpassword, ref code, 12345);
            return code;
        }

        [Fact]
        public void N2_a_typed_connection_code_signs_in_as_a_pupil()
        {
            string code = Code();
            SignIn("type Canvas/Code " + code);
            Assert.True(Run.Find("Canvas/Licence").activeSelf);
            Assert.Equal("1", login.talsarouserid);
            Assert.Equal("5", login.talsarouserstatus);
            // The pupil gets status 5, and the teacher's status 3 is kept as the main user's.
            Assert.Equal("3", login.talsaromainuserstatus);
        }

        [Fact]
        public void N2_a_connection_code_on_the_command_line_signs_in()
        {
            string code = Code();
            // The test assembly run as a separate process with CODE= on its command line, driven
            // by commands on its standard input.
            ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true };
            foreach (string a in new[] { typeof(Session).Assembly.Location, "login", "CODE=" + code }) start.ArgumentList.Add(a);
            using (Process p = Process.Start(start))
            {
                // the printed line of PATH's state that starts with WHAT
                string show(string path, string what)
                {
                    p.StandardInput.WriteLine("show " + path);
                    string l;
                    // Skips the path's other printed lines until the one starting with two spaces
                    // and WHAT.
                    while (!(l = p.StandardOutput.ReadLine()).StartsWith("  " + what)) { }
                    return l;
                }
                p.StandardInput.WriteLine("frames 1");
                Assert.Equal("  input: " + code, show("Canvas/Code", "input"));
                p.StandardInput.WriteLine("click Canvas/Login");
                string shown = "";
                // Polls every 2 frames, at most 200 times.
                for (int i = 0; i < 200 && shown != "  active: True"; i++)
                {
                    p.StandardInput.WriteLine("frames 2");
                    shown = show("Canvas/Licence", "active");
                }
                // Without quit the process would keep waiting for commands and WaitForExit would
                // not return.
                p.StandardInput.WriteLine("quit");
                p.WaitForExit();
                Assert.Equal("  active: True", shown);
            }
        }
    }
}
