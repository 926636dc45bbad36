using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // the simulation scene with the device built in the device editor (example/Robots/Device.cs): its parts join the
    // root's substub in the first frames
    public class Device
    {
        /// <summary>
        /// With no program, no --program is passed; an empty program still passes a file.
        /// </summary>
        static Run Start(string program = null)
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, program ?? "");
            Run run = program == null ? new Run("simulation", "--robot", "device") : new Run("simulation", "--robot", "device", "--program", file);
            File.Delete(file);
            // The parts join the root's substub in these first frames, so tests start after them.
            run.Do("frames 3");
            return run;
        }

        static string Console() { return Run.Find("Canvas/Console").GetComponent<TMP_InputField>().text; }

        const string panel = "Robot/Canvas/Panel/";

        [Fact]
        public void S8_a_python_program_drives_the_parts_and_reads_what_the_sensors_face()
        {
            // The loop never ends, so the console keeps growing: its first line is checked now,
            // its last one after the move.
            Run run = Start("import robot\nrobot.left.setpower(50)\nrobot.led.turnlight(True)\nrobot.rgb.setcolor(100, 0, 0)\nwhile True:\n"
                + "\ttime.sleep(0.1)\n\tprint(robot.distance.distancesensor(), robot.line.islinedetected(), robot.proximity.isobjectdetected(), robot.color.redcomponent())\n");
            string shown = run.Do("click Canvas/Run", "frames 10", "show Robot/Left", "show Robot/Right", "show Robot/Led", "show Robot/Rgb",
                "show " + panel + "WhenRun/DistanceText", "show " + panel + "WhenRun/LineSeen", "show " + panel + "WhenRun/ColorRedText");
            // 50 % of 360 degrees/s; the right wheel is braked; the LED lights in its colour (green)
            Assert.Contains("motor: True 180 1\n", shown);
            // The right wheel, braked at 0.
            Assert.Contains("motor: True 0 1\n", shown);
            Assert.Contains("color: RGBA(0, 255, 0, 255)", shown);
            // setcolor(100, 0, 0) shows as RGBA(255, 0, 0): 100 is the full channel.
            Assert.Contains("color: RGBA(255, 0, 0, 255)", shown);
            // the wall 50 cm ahead, the tape, the ball behind, the orange patch; the panel shows them
            Assert.StartsWith("0.5 True True 0.8\n", Console());
            Assert.Contains("text: 0.50", shown);
            Assert.Contains("toggle: True", shown);
            Assert.Contains("text: R=0.80", shown);
            // Raised 5 units, each object is out of its sensor's reach.
            foreach (string seen in new[] { "Wall", "Tape", "Ball", "Patch" }) Run.Find(seen).transform.position += Vector3.up * 5;
            run.Do("frames 10");
            // With nothing seen, the distance reads 1.0 and the colour 0.0.
            Assert.EndsWith("1.0 False False 0.0\n", Console());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S8_a_call_before_import_prints_the_module_error()
        {
            Run run = Start("robot.left.setpower(50)\nimport robot\n");
            run.Do("click Canvas/Run", "frames 5");
            Assert.StartsWith(" TypeError: no module imported for robot_left_setpower at line 1", Console());
            Assert.Contains("motor: True 0 1", run.Do("show Robot/Left"));
        }

        // a block of the palette (iscratch.iSis) with its slots' values, followed by block AFTER
        static iscratch._iSi Block(uint id, int after, params string[] slots)
        {
            // First throws if the palette has no block with that id.
            iscratch._iSi b = iscratch.iSis.First(s => s.id == id);
            List<iscratch._iSu> parts = new List<iscratch._iSu>();
            iscratch.iS_parseblockname(b.name, ref parts);
            int k = 0;
            // Label parts (String) take "" and use no slot; each other part takes the next slot,
            // or "" once the slots run out.
            b.values = parts.Select(p => p.type == iscratch.su.String ? "" : slots.ElementAtOrDefault(k++) ?? "").ToList();
            // -1 means that no block is plugged into the slot.
            b.valuesblock = b.values.Select(v => -1).ToList();
            b.isnum = new List<int>();
            b.varindex = new List<int>();
            // The index in the list of the block that runs next; -1 ends the chain.
            b.after = after;
            return b;
        }

        /// <summary>
        /// The first palette block whose name holds the title.
        /// </summary>
        static uint Id(string title) { return iscratch.iSis.First(s => s.name.Contains(title)).id; }

        [Fact]
        public void S8_a_block_program_drives_the_parts_and_reads_the_sensors()
        {
            Run run = Start();
            GameObject robot = Run.Find("Robot");
            // This builds the parts' blocks into the palette, and the Id lookups below need them.
            talsaromain.initblockandcats(robot);
            // when run: left wheel at 50 %, RGB LED red, wait until the line is seen, print the distance, light the LED
            List<iscratch._iSi> p = new List<iscratch._iSi> { Block(iscratch.BEHAVIOR, 1), Block(Id("moteur pour Gauche"), 2, "50"),
                Block(Id("pour Rgb"), 3, "100", "0", "0"), Block(iscratch.WAIT, 5), Block(Id("pour Line"), -1),
                Block(iscratch.PRINT, 7), Block(Id("pour Distance"), -1), Block(Id("Allume Led"), -1) };
            // Slot 1 of the wait holds the line block (index 4), and slot 1 of the print holds the
            // distance block (index 6).
            p[3].valuesblock[1] = 4;
            p[5].valuesblock[1] = 6;
            robot.GetComponent<interpretor>().myiS._iSis = p;
            // The tape hidden makes the wait hold, so the LED stays off until the tape is back.
            Run.Find("Tape").SetActive(false);
            string shown = run.Do("frames 1", "click Canvas/Run", "frames 5", "show Robot/Left", "show Robot/Rgb", "show Robot/Led");
            Assert.Contains("motor: True 180 1", shown);
            Assert.Contains("color: RGBA(255, 0, 0, 255)", shown);
            Assert.Contains("color: RGBA(0, 0, 0, 255)", shown);
            Run.Find("Tape").SetActive(true);
            shown = run.Do("frames 3", "show Robot/Led", "show Robot/miniconsolepanel/Console");
            Assert.Contains("color: RGBA(0, 255, 0, 255)", shown);
            // The print runs only after the wait, giving the wall's 0.5.
            Assert.Contains("input: 0.5\n", shown);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S8_in_manual_mode_the_wheel_slider_and_the_led_toggle_drive_them()
        {
            Run run = Start();
            // The slider at 0.75 shows 50 % and gives 180 degrees/s, half of 360.
            run.Do("click Canvas/Run", "frames 2", "click " + panel + "WhenRun/Auto", "slide " + panel + "WhenRun/LeftMotor 0.75",
                "toggle " + panel + "WhenRun/LedLight on", "frames 2");
            string shown = run.Do("show Robot/Left", "show Robot/Led", "show " + panel + "WhenRun/LeftPower");
            Assert.Contains("motor: True 180 1", shown);
            Assert.Contains("color: RGBA(0, 255, 0, 255)", shown);
            Assert.Contains("text: 50%", shown);
            // back to auto mode, without a program: the wheel is braked, the LED off and its toggle shows it
            shown = run.Do("click " + panel + "WhenRun/Manual", "frames 2", "show Robot/Left", "show Robot/Led", "show " + panel + "WhenRun/LedLight");
            Assert.Contains("motor: True 0 1", shown);
            Assert.Contains("color: RGBA(0, 0, 0, 255)", shown);
            Assert.Contains("toggle: False", shown);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S8_a_device_whose_panel_holds_nothing_gets_ready_and_runs()
        {
            // No frames are run before the panel is emptied, so the parts' panels join a panel
            // that holds nothing.
            Run run = new Run("simulation", "--robot", "device");
            Transform p = Run.Find("Robot/Canvas/Panel").transform;
            while (p.childCount > 0) Object.DestroyImmediate(p.GetChild(0).gameObject);
            run.Do("frames 3", "click Canvas/Run", "frames 2");
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void The_parts_panels_join_the_device_panel_controls_when_running_and_names_anytime()
        {
            Start();
            Transform whenrun = Run.Find(panel + "WhenRun").transform, anytime = Run.Find(panel + "Anytime").transform;
            // The mode buttons come first, before the parts' controls.
            Assert.Equal(new[] { "Manual", "Auto" }, Enumerable.Range(0, 2).Select(i => whenrun.GetChild(i).name));
            Assert.NotNull(whenrun.Find("LeftMotor"));
            Assert.NotNull(whenrun.Find("ColorBlueText"));
            // in the current language (the Python name is the English one)
            Assert.Equal(new[] { "Gauche", "Right", "Led", "Rgb", "Distance", "Line", "Color", "Proximity" },
                anytime.GetComponentsInChildren<Text>().Select(t => t.text));
            // A part's own panels are left empty once their children have moved to the device
            // panel.
            Assert.Equal(0, Run.Find("Robot/Left/Canvas/Panel/WhenRun").transform.childCount + Run.Find("Robot/Left/Canvas/Panel/Anytime").transform.childCount);
        }
    }
}
