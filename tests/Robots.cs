using System.Reflection;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Robots
    {
        /// <summary>
        /// Returns what the "show" command prints for the object at PATH; the asserts look for its
        /// lines by substring.
        /// </summary>
        static string Show(Run run, string path) { return run.Do("show " + path); }

        [Fact]
        public void S2_python_shows_on_codey_lights_its_led_drives_rocky_and_reads_its_colour_sensor()
        {
            Run run = Simulation.Start("import codey\nimport rocky\ncodey.show(\"Hello\")\ncodey.setred(10)\ncodey.setgreen(20)\n"
                + "codey.setblue(30)\nrocky.drive(50, -50)\nprint(rocky.color_ir_sensor.get_red(), rocky.color_ir_sensor.get_green(), "
                + "rocky.color_ir_sensor.get_blue(), rocky.color_ir_sensor.get_reflected_light(), rocky.color_ir_sensor.get_reflected_infrared())\n"
                + "time.sleep(0.5)\ncodey.led.show(255, 128, 0)\ncodey.clear()\n", "codey");
            run.Do("click Canvas/Run", "frames 5");
            // "Hello" does not fit: it scrolls, a character every 0.25 s
            Assert.Contains("textmesh: He ", Show(run, "Codey/Display"));
            Assert.Contains("color: RGBA(10, 20, 30, 255)", Show(run, "Codey/Led"));
            // 100 % is 1000 degrees/s: the wheels turn opposite ways
            Assert.Contains("motor: True 500 100", Show(run, "Codey/LeftWheel"));
            Assert.Contains("motor: True -500 100", Show(run, "Codey/RightWheel"));
            // the panel's bars: 50 % a quarter of the way from the middle
            Assert.Contains("scrollbar: 0.75", Show(run, "Codey/Panel/WhenRun/LeftMotor"));
            // The bar is 0.5 + percent / 200, so -50 % gives 0.25.
            Assert.Contains("scrollbar: 0.25", Show(run, "Codey/Panel/WhenRun/RightMotor"));
            // the sensor sees the orange patch (255, 128, 0) 0.9 cm below it; components and light in 0..100
            Assert.Equal("100 50 0 49 48\n", Simulation.Console());
            run.Do("frames 12");
            Assert.Contains("textmesh: el ", Show(run, "Codey/Display"));
            // Enough frames to get past sleep(0.5) and reach the LED and clear calls.
            run.Do("frames 30");
            Assert.Contains("textmesh:  RGBA", Show(run, "Codey/Display"));
            // This later led.show replaces the colour made by setred, setgreen and setblue.
            Assert.Contains("color: RGBA(255, 128, 0, 255)", Show(run, "Codey/Led"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S2_a_call_on_rocky_after_only_import_codey_prints_the_rocky_module_error()
        {
            Run run = Simulation.Start("import codey\ncodey.show(1)\nrocky.drive(50, 50)\n", "codey");
            run.Do("click Canvas/Run", "frames 3");
            // Lines count from 1, and the error text starts with a space.
            Assert.StartsWith(" TypeError: no rocky module imported at line 3", Simulation.Console());
        }

        [Fact]
        public void S2_fractional_values_are_cut_to_whole_ones_and_a_word_is_refused_on_the_console()
        {
            // 50.5 % gives 500 and not 505: the percentage is cut to 50 before it is scaled; 128.5
            // becomes 128 and 10.7 becomes 10.
            Run run = Simulation.Start("import codey\nimport rocky\nrocky.drive(50.5, -30.2)\ncodey.led.show(255, 128.5, 0)\ncodey.setred(10.7)\n"
                + "time.sleep(0.2)\nrocky.drive(\"fast\", 10)\n", "codey");
            run.Do("click Canvas/Run", "frames 3");
            Assert.Contains("motor: True 500 100", Show(run, "Codey/LeftWheel"));
            Assert.Contains("motor: True -300 100", Show(run, "Codey/RightWheel"));
            // setred runs after led.show and changes only red, so the green of 128 stays.
            Assert.Contains("color: RGBA(10, 128, 0, 255)", Show(run, "Codey/Led"));
            run.Do("frames 15");
            Assert.StartsWith(" TypeError: rocky.drive expect 2 numeric arguments at line 7", Simulation.Console());
        }

        [Fact]
        public void S2_a_long_text_shown_through_lets_the_show_until_done_block_go_on()
        {
            Run run = Simulation.Start("import codey\ncodey.show(\"abc\")\n", "codey");
            codeyrocky codey = Run.Find("Codey").GetComponent<codeyrocky>();
            run.Do("click Canvas/Run", "frames 3");
            // Set as a show-until-done block would set it; it must stay 1 for a whole pass of the
            // text and drop to 0 only once the text has been shown through.
            codey.waitdisplaystrdone = 1;
            // "ab", "bc", "c ", "  ": 0.25 s each, then it starts again
            run.Do("frames 40");
            Assert.Equal(1, codey.waitdisplaystrdone);
            run.Do("frames 12");
            Assert.Equal(0, codey.waitdisplaystrdone);
            Assert.Contains("textmesh: ab ", Show(run, "Codey/Display"));
        }

        [Fact]
        public void S3_python_drives_dash_turns_its_head_step_by_step_shows_its_eye_and_reads_the_distance()
        {
            Run run = Simulation.Start("import dash\ndash.mot(50, -30)\ndash.headangle(45)\ndash.showeye(5)\ntime.sleep(0.1)\nprint(dash.dist())\n", "dash");
            // the eye rises a segment pair every 20 ms of wall clock
            run.session.pace = true;
            Transform head = Run.Find("Dash/Head").transform;
            run.Do("click Canvas/Run", "frames 4");
            // dash.mot(right, left); 100 % is 1000 degrees/s
            Assert.Contains("motor: True -300 100", Show(run, "Dash/LeftWheel"));
            Assert.Contains("motor: True 500 100", Show(run, "Dash/RightWheel"));
            // 5 degrees a step
            float y = head.localEulerAngles.y;
            // After 4 frames the head is only part of the way, so it turns in steps and does not
            // jump to 45.
            Assert.True(y > 0 && y < 45, "head at " + y);
            run.Do("frames 10");
            Assert.Equal(45, head.localEulerAngles.y, 3);
            // Segments 0 to 8 are lit and 9 to 11 are dark.
            for (int i = 0; i < 12; i++) Assert.Equal(i < 9, Run.Find("Dash/Head/Eye/Segment" + i).activeSelf);
            // the obstacle 20 cm ahead
            Assert.Equal("20\n", Simulation.Console());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S4_python_drives_angel_and_demon_shoots_and_reads_the_distances_to_an_enemy_and_an_obstacle()
        {
            Run run = Simulation.Start("import aandd\naandd.mot(50, -30)\naandd.shoot()\ntime.sleep(0.1)\n"
                + "print(aandd.disttoenemy(), aandd.disttonotanenemy())\n", "aandd");
            // the catapult and the projectile time themselves on the wall clock
            run.session.pace = true;
            Transform arm = Run.Find("AngelDemon/Catapult/Arm").transform;
            GameObject held = Run.Find("AngelDemon/Catapult/Arm/Projectile");
            run.Do("click Canvas/Run", "frames 15");
            // aandd.mot(right, left); the right hinge is mounted mirrored; 100 % is 200 degrees/s
            Assert.Contains("motor: True -100 100", Show(run, "AngelDemon/RightWheel"));
            Assert.Contains("motor: True -60 100", Show(run, "AngelDemon/LeftWheel"));
            // the enemy (layer 9) 10 cm ahead, the obstacle behind it 20 cm ahead
            Assert.Equal("10 20\n", Simulation.Console());
            // the arm has swung up from -90 degrees and is on its way back; the projectile it held flies forward
            float z = Mathf.DeltaAngle(0, arm.localEulerAngles.z);
            // DeltaAngle maps the 0..360 Euler angle into -180..180, so the rest position of -90
            // is not read as 270.
            Assert.True(z > -89 && z <= 90, "arm at " + z);
            Assert.False(held.activeSelf);
            GameObject shot = Run.Find("Projectile(Clone)");
            Assert.True(shot.GetComponent<Rigidbody>().velocity.z > 1);
            // 10 s after the launch it is destroyed
            typeof(aanddprojectile).GetField("starttime", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(shot.GetComponent<aanddprojectile>(), System.Environment.TickCount - 10001);
            run.Do("frames 1");
            // A destroyed Unity object converts to false, so this checks that the projectile is
            // gone.
            Assert.False(shot);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void Angel_and_demon_blocks_category_is_translated()
        {
            // Only the constructor is needed here; it starts the scene with the aandd robot.
            new Run("simulation", "--robot", "aandd");
            language.newlang = "sp";
            Assert.Equal("Ángel y demonio#2#ff6699", Run.Find("AngelDemon").GetComponent<msystem>().getpaldef());
            // Puts the static back to the language every Run starts with.
            language.newlang = "fr";
        }
    }
}
