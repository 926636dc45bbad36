using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Simulation
    {
        // the simulation scene with the robot (the mBot by default) holding the program (--blocks: a saved block program)
        internal static Run Start(string program, string robot = "mbot", string option = "--program")
        {
            // the file is deleted as soon as the Run is built, so the program must be read while
            // the scene starts
            string file = Path.GetTempFileName();
            File.WriteAllText(file, program);
            Run run = new Run("simulation", "--robot", robot, option, file);
            File.Delete(file);
            return run;
        }

        internal static string Console() { return Run.Find("Canvas/Console").GetComponent<TMP_InputField>().text; }

        [Fact]
        public void S1_a_python_program_drives_the_mbot_and_reads_its_sensors()
        {
            // the loop body is indented with tabs here and with spaces in S12; both are accepted
            Run run = Start("import mbot\nmbot.mot(50, -30)\nmbot.rightled(100, 0, 0)\nmbot.leftled(0, 0, 100)\n"
                + "while True:\n\ttime.sleep(0.1)\n\tprint(mbot.usdist(), mbot.rightlinesensor(), mbot.leftlinesensor())\n");
            string shown = run.Do("click Canvas/Run", "frames 10", "show Mbot/LeftWheel", "show Mbot/RightWheel",
                "show Mbot/RightLed", "show Mbot/LeftLed", "show Mbot/Panel/WhenRun/DistanceText");
            // 100 % is 200 degrees/s; the obstacle is 20 cm ahead; the line (layer 8) lies under the right sensor only
            Assert.Contains("motor: True -60 100", shown);
            Assert.Contains("motor: True 100 100", shown);
            Assert.Contains("color: RGBA(255, 0, 0, 255)", shown);
            Assert.Contains("color: RGBA(0, 0, 255, 255)", shown);
            Assert.Contains("text: 20 cm", shown);
            // the first printed line, taken while the obstacle still stands 20 cm ahead
            Assert.StartsWith("20 False True\n", Console());
            // nothing in front: 400
            Run.Find("Obstacle").transform.position = new Vector3(10, 0.5f, 3);
            run.Do("frames 15");
            // only the latest line must read 400; the first lines still read 20
            Assert.EndsWith("400 False True\n", Console());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Theory]
        [InlineData("mbot.mot(50, 50)\nimport mbot\n", " TypeError: no mbot module imported at line 1")]
        [InlineData("import mbot\nwhile True\n\tmbot.mot(1, 1)\n", " SyntaxError: expected ':' at line 2")]
        public void S1_program_errors_show_on_the_console(string program, string error)
        {
            Run run = Start(program);
            run.Do("click Canvas/Run", "frames 5");
            Assert.StartsWith(error, Console());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S12_stop_ends_the_program_and_the_system_and_run_starts_it_afresh()
        {
            Run run = Start("import mbot\nn = 0\nwhile True:\n    n = n + 1\n    mbot.rightled(100, 0, 0)\n    print(n)\n    time.sleep(0.2)\n");
            GameObject mbot = Run.Find("Mbot");
            run.Do("click Canvas/Run", "frames 25");
            // hasruningprogram gives 1 while the program runs and 0 once it is stopped
            Assert.Equal(1, talsaromain.hasruningprogram(mbot));
            // 25 frames cover at least three turns of the 0.2 s loop
            Assert.Contains("3\n", Console());
            string shown = run.Do("click Canvas/Stop", "frames 1", "show Mbot/RightLed");
            // stop also switches the LED off to black
            Assert.Contains("color: RGBA(0, 0, 0, 255)", shown);
            Assert.Equal(0, talsaromain.hasruningprogram(mbot));
            Assert.False(mbot.GetComponent<msystem>().isruning);
            string printed = Console();
            run.Do("frames 25");
            // the console unchanged over 25 more frames shows the loop no longer prints
            Assert.Equal(printed, Console());
            shown = run.Do("click Canvas/Run", "frames 3", "show Mbot/RightLed");
            // run clears the console and starts n again from 0, so only "1" is there
            Assert.Equal("1\n", Console());
            Assert.Contains("color: RGBA(255, 0, 0, 255)", shown);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S12_stop_pauses_physics_and_puts_the_system_back_where_it_stood_at_run()
        {
            Run run = Start("import tello\ntello.takeoff()\n", "tello");
            Transform t = Run.Find("Tello").transform;
            Rigidbody body = t.GetComponent<Rigidbody>();
            // before Run, physics stays off however many frames pass
            run.Do("frames 20");
            Assert.False(Physics.autoSimulation);
            Vector3 stood = t.position;
            run.Do("click Canvas/Run", "frames 2");
            Assert.True(Physics.autoSimulation);
            // dronemanage holds the drone still for 1 s of real time after the start
            System.Threading.Thread.Sleep(1000);
            run.Do("frames 100");
            // the drone rose more than 3 units above where it stood
            Assert.True(t.position.y > stood.y + 3);
            run.Do("click Canvas/Stop", "frames 1");
            Assert.False(Physics.autoSimulation);
            // stop puts the drone back where it stood at Run and zeroes its velocity
            Assert.Equal((stood, Vector3.zero), (t.position, body.velocity));
            run.Do("frames 100");
            // with physics paused, 100 frames leave it in place
            Assert.Equal(stood, t.position);
            // run again starts from there
            run.Do("click Canvas/Run", "frames 1");
            Assert.Equal(stood, t.position);
            Assert.Equal(1, talsaromain.hasruningprogram(t.gameObject));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void System_state_bytes_come_back_and_a_short_buffer_is_refused()
        {
            byte[] b = null;
            talsaromain.push(ref b, 4 + 4 + 2 * 3);
            talsaromain.push(ref b, new Color32(1, 2, 3, 4));
            talsaromain.push(ref b, "été");
            talsaromain.push(ref b, 1.5f);
            // int 4, Color32 4, string as a 4-byte prefix plus 2 bytes for each of its 3
            // characters, float 4: 22 bytes
            Assert.Equal(4 + 4 + 4 + 6 + 4, b.Length);
            // 4 skips the leading int
            int pos = 4;
            Color32 c = default;
            string s = "";
            float f = 0;
            Assert.True(talsaromain.pop(ref b, ref pos, ref c) && talsaromain.pop(ref b, ref pos, ref s) && talsaromain.pop(ref b, ref pos, ref f));
            Assert.Equal((1, 2, 3, 4, "été", 1.5f, b.Length), (c.r, c.g, c.b, c.a, s, f, pos));
            // at the end of the buffer a pop fails instead of reading past it
            Assert.False(talsaromain.pop(ref b, ref pos, ref f));
            pos = 8;
            // 8 is where the string starts; cut to 14 bytes, it keeps the 4-byte prefix and only 2
            // of its 6 bytes
            System.Array.Resize(ref b, 14);
            Assert.False(talsaromain.pop(ref b, ref pos, ref s));
            // a refused pop leaves pos where it was
            Assert.Equal(8, pos);
        }

        /// <summary>
        /// a name without "xx:" parts shows as is, even with a colon; "cn", absent from the name,
        /// gets the English text
        /// </summary>
        [Theory]
        [InlineData("fr", "Nouveau système", "Nouveau système")]
        [InlineData("en", "Mesures: 3", "Mesures: 3")]
        [InlineData("en", "fr:Capteur gauche|en:Left sensor", "Left sensor")]
        [InlineData("cn", "fr:Capteur gauche|en:Left sensor", "Left sensor")]
        [InlineData("fr", "fr:Capteur gauche|en:Left sensor", "Capteur gauche")]
        public void Names_in_several_languages_show_the_current_one(string lang, string name, string shown)
        {
            // newlang is static and shared by all tests, so it is set back to "fr" at the end
            language.newlang = lang;
            Assert.Equal(shown, talsaromain.tolanguagespecific2(name));
            language.newlang = "fr";
        }
    }
}
