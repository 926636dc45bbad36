using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Blocks
    {
        // a block program built in code as the editor leaves it: blocks linked by their indexes, one value per title
        // part ("|" between parts, e.g. "|1|" for "Wait {V:1} seconds")
        class Prog
        {
            public iscratch._iS iS = new iscratch._iS { _iSis = new List<iscratch._iSi>(), _iVis = new List<iscratch._iVi>() };

            // a block stacked under block `to` (area 1), in its mouth (2) or its else-mouth (3); to -1: a hat
            public int B(uint id, int to, int area, string values, string name = "")
            {
                // The parts keep the empty strings around "|", so "|1|" gives ["", "1", ""] and
                // the first value sits at index 1.
                List<string> v = values.Split('|').ToList();
                // Ids below setvar get type 0, "Set variable" itself gets 2, and the variable
                // reporters above it get 3. No part has a reporter until V fills valuesblock.
                iS._iSis.Add(new iscratch._iSi { id = id, name = name, type = id < setvar ? 0 : id == setvar ? 2 : 3, before = to,
                    beforearea = area, after = -1, after2 = -1, after3 = -1, valueof = -1, posvalueof = -1, values = v, valuesblock = v.Select(s => -1).ToList() });
                int i = iS._iSis.Count - 1;
                // A hat is linked to nothing above it.
                if (to < 0) return i;
                iscratch._iSi t = iS._iSis[to];
                if (area == 1) t.after = i; else if (area == 2) t.after2 = i; else t.after3 = i;
                iS._iSis[to] = t;
                return i;
            }

            // a reporter plugged into part `part` of block `to`
            public int V(uint id, int to, int part, string values, string name = "")
            {
                // It is made as a detached block so that B links nothing, then it is tied to its
                // host by valueof/posvalueof and the host's valuesblock.
                int i = B(id, -1, 0, values, name);
                iscratch._iSi b = iS._iSis[i];
                b.valueof = to;
                b.posvalueof = part;
                iS._iSis[i] = b;
                iS._iSis[to].valuesblock[part] = i;
                return i;
            }

            public string Save()
            {
                string s = "";
                Assert.Equal(0, iseditor.iS_save(ref iS, ref s));
                return s;
            }
        }

        // the blocks' ids as language.cs defines them (10001), and the mBot's own blocks
        const uint start = 0x6000001, pressed = 0x6000002, released = 0x6000003, wait = 0x7000001, forever = 0x7000002, ifthen = 0x7000003,
            ifelse = 0x7000004, waituntil = 0x7000005, until = 0x7000006, repeat = 0x7000007, plus = 0x8000002, minus = 0x8000003,
            mul = 0x8000004, div = 0x8000005, lt = 0x8000006, eq = 0x8000007, gt = 0x8000008, and = 0x8000009, or = 0x800000a,
            not = 0x800000b, random = 0x800000c, open = 0xfff0001, close = 0xfff0002, print = 0xfff0003;
        // "Set variable", and variable k's reporter is setvar + k + 1, as the palette makes them (iscratch)
        const uint setvar = 0x10000000;
        const uint usdist = 0xe000000, rightline = 0xe000001, leftline = 0xe000002, mot = 0xe000008, rightled = 0xe000009, leftled = 0xe00000a;

        // a hat "when the program starts" and the blocks under it, one after the other (id, values)
        static Prog Stack(params (uint id, string values)[] blocks)
        {
            Prog p = new Prog();
            int b = p.B(start, -1, 0, "");
            // Each block goes under the one before, so the hat is index 0 and the listed blocks
            // are 1, 2, … in order; the tests plug reporters by these indexes.
            foreach ((uint id, string values) in blocks) b = p.B(id, b, 1, values);
            return p;
        }

        static Run Start(Prog p, string robot = "mbot") { return Simulation.Start(p.Save(), robot, "--blocks"); }

        static string MiniConsole(string robot = "Mbot") { return Run.Find(robot + "/miniconsolepanel/Console").GetComponent<TMP_InputField>().text; }

        [Fact]
        public void S7_a_block_program_drives_the_mbot_and_reads_its_sensors()
        {
            // the blocks of S1's Python program: motors, LEDs, then forever: distance and line sensor on the mini console
            Prog p = Stack((mot, "|50||-30|"), (rightled, "|100||0||0|"), (leftled, "|0||0||100|"), (open, ""), (forever, "|"));
            // Index 5 is the forever block (hat 0, mot 1, the two LEDs 2 and 3, open 4), and area
            // 2 puts this print in its mouth.
            int b = p.B(print, 5, 2, "|");
            p.V(usdist, b, 1, "");
            // The if-else is stacked under the print, so it is still inside the forever.
            int choice = p.B(ifelse, b, 1, "|||");
            p.V(rightline, choice, 1, "");
            p.B(print, choice, 2, "|droite");
            // Area 3 is the if-else's else-mouth.
            b = p.B(ifthen, choice, 3, "||");
            p.V(leftline, b, 1, "");
            // The text prints the same with or without quotes: "droite" and "\"gauche\"" both show
            // bare in the asserts below.
            p.B(print, b, 2, "|\"gauche\"");
            Run run = Start(p);
            // Before Run the mini console is hidden; only the open block shows it.
            Assert.Contains("active: False", run.Do("show Mbot/miniconsolepanel"));
            string shown = run.Do("click Canvas/Run", "frames 5", "show Mbot/miniconsolepanel", "show Mbot/LeftWheel", "show Mbot/RightWheel",
                "show Mbot/RightLed", "show Mbot/LeftLed");
            Assert.StartsWith("miniconsolepanel\n  active: True", shown);
            Assert.Contains("motor: True -60 100", shown);
            Assert.Contains("motor: True 100 100", shown);
            // LED values are percentages, so 100 gives 255.
            Assert.Contains("color: RGBA(255, 0, 0, 255)", shown);
            Assert.Contains("color: RGBA(0, 0, 255, 255)", shown);
            // as in Python (S1): the right sensor reads False over the line
            Assert.Equal("20\ngauche\n", MiniConsole());
            // nothing in front: 400; the line under the left sensor only
            Run.Find("Obstacle").transform.position = new Vector3(10, 0.5f, 3);
            Run.Find("Line").transform.position = new Vector3(-0.2f, 0.005f, 0.5f);
            run.Do("frames 3");
            Assert.Equal("400\ndroite\n", MiniConsole());
            Assert.Empty(PlayerLoop.exceptions);
        }

        // variables a, b, c, d: a = 0, repeat 3 (a = a + 2), repeat until a > 20 (a = a * 2), if a < 0 or a = 24
        // (b = a / 4), if not (a = 24 and a < 0) (c = b - 10) else (c = 1), d = random 1..3, print a
        static Prog Computing()
        {
            Prog p = new Prog();
            foreach (string n in new[] { "a", "b", "c", "d" }) p.iS._iVis.Add(new iscratch._iVi { name = n });
            // The variables' blocks keep this saved name; B6 checks it after loading.
            int set(int to, int area, string values) { return p.B(setvar, to, area, values, "Mettre {V[a;b;c;d]:a} à {V:0}"); }
            // Variable k's reporter is setvar + 1 + k, so a (k 0) is 0x10000001.
            int get(int to, int part, int var) { return p.V(setvar + 1 + (uint)var, to, part, "", p.iS._iVis[var].name); }
            // "|a||0" splits to ["", "a", "", "0"], so part 1 names the variable and part 3 holds
            // its value.
            int b = set(p.B(start, -1, 0, ""), 1, "|a||0");
            // Set blocks take their reporter in part 3, and the operators take their operands in
            // parts 0 and 2 ("||2" leaves part 2 as 2).
            int loop = p.B(repeat, b, 1, "|3||");
            get(p.V(plus, set(loop, 2, "|a||"), 3, "||2"), 0, 0);
            // The until is stacked under the repeat, so it runs after the three passes.
            loop = p.B(until, loop, 1, "||");
            get(p.V(gt, loop, 1, "||20"), 0, 0);
            get(p.V(mul, set(loop, 2, "|a||"), 3, "||2"), 0, 0);
            int test = p.B(ifthen, loop, 1, "||");
            // The or goes in the if's condition, which is part 1.
            int both = p.V(or, test, 1, "||");
            get(p.V(lt, both, 0, "||0"), 0, 0);
            get(p.V(eq, both, 2, "||24"), 0, 0);
            get(p.V(div, set(test, 2, "|b||"), 3, "||4"), 0, 0);
            test = p.B(ifelse, test, 1, "|||");
            // The not fills the if-else's condition, and the and fills the not's only part.
            both = p.V(and, p.V(not, test, 1, "|"), 1, "||");
            get(p.V(eq, both, 0, "||24"), 0, 0);
            get(p.V(lt, both, 2, "||0"), 0, 0);
            get(p.V(minus, set(test, 2, "|c||"), 3, "||10"), 0, 1);
            set(test, 3, "|c||1");
            // This set is stacked under the if-else, after both branches.
            b = set(test, 1, "|d||");
            p.V(random, b, 3, "|1||3");
            get(p.B(print, b, 1, "|"), 1, 0);
            return p;
        }

        [Fact]
        public void S7_loops_conditions_operators_and_variables_compute_as_in_python()
        {
            Run run = Start(Computing());
            run.Do("click Canvas/Run", "frames 20");
            List<iscratch._iVi> vars = Run.Find("Mbot").GetComponent<interpretor>().myiS._iVis;
            // Repeat 3 gives a = 6, then doubling until over 20 gives 12 and 24. Since a = 24, b =
            // 24 / 4 = 6. The and is false, so the not is true and c = 6 - 10 = -4.
            Assert.Equal(new double[] { 24, 6, -4 }, vars.Take(3).Select(v => v.value));
            Assert.InRange(vars[3].value, 1, 3);
            Assert.Equal("24\n", MiniConsole());
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_a_program_counts_one_cycle_a_frame_and_runs_again_with_the_values_changed_since()
        {
            // a = 5, run; then, as the editor leaves it, the block sets b to "hi" and the program runs again
            Prog p = new Prog();
            foreach (string n in new[] { "a", "b" }) p.iS._iVis.Add(new iscratch._iVi { name = n });
            p.B(setvar, p.B(start, -1, 0, ""), 1, "|a||5", "Mettre {V[a;b]:a} à {V:0}");
            Run run = Start(p);
            iscratch._iS iS() => Run.Find("Mbot").GetComponent<interpretor>().myiS;
            run.Do("click Canvas/Run", "frames 3");
            uint cycles = iS().cycles;
            run.Do("frames 4");
            // The count grows by one cycle per frame, so four frames add four.
            Assert.Equal(cycles + 4, iS().cycles);
            Assert.Equal(5, iS()._iVis[0].value);
            run.Do("click Canvas/Stop", "frames 1");
            // Block 1 is the set block: values[1] is the variable's name and values[3] its value
            // ("|a||5").
            iS()._iSis[1].values[1] = "b";
            iS()._iSis[1].values[3] = "hi";
            run.Do("click Canvas/Run", "frames 3");
            // a is no longer set yet reads 0, so the variables start again at 0 on each run. b
            // holds a text, so isnum is 0.
            Assert.Equal((0.0, 1, "hi", 0), (iS()._iVis[0].value, iS()._iVis[0].isnum, iS()._iVis[1].svalue, iS()._iVis[1].isnum));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_key_hats_waits_and_the_mini_console()
        {
            // space pressed: open the console, wait 0.1 s, print; a released: wait until nothing is ahead, close it
            Prog p = new Prog();
            // The key is saved by its French name, so "espace" stands for space.
            int b = p.B(pressed, -1, 0, "|espace|");
            b = p.B(open, b, 1, "");
            b = p.B(wait, b, 1, "|0.1|");
            p.B(print, b, 1, "|pressée");
            b = p.B(released, -1, 0, "|a|");
            b = p.B(waituntil, b, 1, "|");
            // gt fills the wait-until's part 1 and the distance fills gt's part 0, so it waits
            // until the distance is over 100.
            p.V(usdist, p.V(gt, b, 1, "||100"), 0, "");
            p.B(close, b, 1, "");
            Run run = Start(p);
            // the wait counts real time
            run.session.pace = true;
            string panel = "show Mbot/miniconsolepanel";
            Transform obstacle = Run.Find("Obstacle").transform;
            Assert.Contains("active: False", run.Do("click Canvas/Run", "frames 3", panel));
            Assert.Contains("active: True", run.Do("key space down", "frames 3", panel));
            Assert.Equal("", MiniConsole());
            // With pace on, these frames take real time, enough for the 0.1 s wait.
            run.Do("frames 8");
            Assert.Equal("pressée\n", MiniConsole());
            // a pressed with nothing ahead, then released with the obstacle back, then the obstacle goes
            obstacle.position += new Vector3(10, 0, 0);
            Assert.Contains("active: True", run.Do("key a down", "frames 3", panel));
            obstacle.position -= new Vector3(10, 0, 0);
            // With the obstacle back, the distance is not over 100, so the wait-until keeps the
            // console open.
            Assert.Contains("active: True", run.Do("key space up", "key a up", "frames 3", panel));
            obstacle.position += new Vector3(10, 0, 0);
            Assert.Contains("active: False", run.Do("frames 3", panel));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B6_a_saved_program_loads_back_with_the_same_blocks_links_values_and_variables()
        {
            Prog p = Computing();
            // A second top block with no hat; it is checked through l._iSis.Last() below.
            p.B(mot, -1, 0, "|50||-30|");
            Start(p);
            GameObject mbot = Run.Find("Mbot");
            iscratch._iS l = mbot.GetComponent<interpretor>().myiS;
            Assert.Equal(p.iS._iVis.Select(v => v.name), l._iVis.Select(v => v.name));
            // x and y are compared too, so the positions must survive the save.
            static string links(iscratch._iSi s) => $"{s.id:x} {s.before} {s.beforearea} {s.after} {s.after2} {s.after3} {s.valueof} "
                + $"{s.posvalueof} {s.x} {s.y} {string.Join("|", s.values)} {string.Join(",", s.valuesblock)}";
            Assert.Equal(p.iS._iSis.Select(links), l._iSis.Select(links));
            // the variables' blocks keep their saved names; the others take their name and kind from the palette
            static IEnumerable<string> named(iscratch._iS iS) => iS._iSis.Where(s => s.id >= setvar).Select(s => s.name + s.type);
            Assert.Equal(named(p.iS), named(l));
            // Block 2 is the repeat: B gave it type 0, and the palette sets 8 on load.
            Assert.Equal(("Répéter {V} fois{2:^}", 8), (l._iSis[2].name, l._iSis[2].type));
            Assert.Equal("Mot. droit {V:100}% et Mot. gauche {V:100}%", l._iSis.Last().name);
            // not a saved program
            iscratch._iS none = new iscratch._iS { _iSis = new List<iscratch._iSi>(), _iVis = new List<iscratch._iVi>() };
            Assert.Equal(-3, iseditor.iS_load(mbot, ref none, string.Concat("not a block program".Select(c => ((int)c).ToString("x2")))));
            Assert.Empty(none._iSis);
        }

        [Theory]
        [InlineData("en", pressed, "haut", "up", "up")]
        // Catalan: each letter once, as in the other languages
        [InlineData("cl", pressed, "i", "i", "i")]
        [InlineData("cl", released, "e", "e", "e")]
        public void B6_options_saved_in_french_are_remapped_when_run_in_another_language(string lang, uint hat, string option, string key, string value)
        {
            Prog p = new Prog();
            p.B(open, p.B(hat, -1, 0, "|" + option + "|"), 1, "");
            string saved = p.Save();
            Run run = new Run("simulation", "--robot", "mbot");
            // The language is set before iS_load, so the French options are remapped as they load,
            // e.g. "haut" to "up".
            language.newlang = lang;
            GameObject mbot = Run.Find("Mbot");
            interpretor I = mbot.GetComponent<interpretor>();
            Assert.Equal(0, iseditor.iS_load(mbot, ref I.myiS, saved));
            string shown = run.Do("click Canvas/Run", $"key {key} down", "frames 3", $"key {key} up", "frames 3", "show Mbot/miniconsolepanel");
            // It is set back to French before the asserts, so a failing assert leaves the other
            // tests in French.
            language.newlang = "fr";
            Assert.Equal(value, I.myiS._iSis[0].values[1]);
            Assert.Contains("active: True", shown);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Theory]
        [InlineData("fr")]
        [InlineData("cl")]   // its options loaded in Catalan: three colours
        public void S7_codey_rocky_blocks_light_its_led_turn_rocky_show_a_text_and_read_its_colour_sensor(string lang)
        {
            Prog p = Stack((0xe000002, "|rouge||10"), (0xe000002, "|vert||20"), (0xe000002, "|bleu||30"),
                (0xe000003, "Tourner à droite||50|"), (0xe000000, "|Hi|"), (print, "|"), (print, "|"));
            // the colour sensor's green, and the reflected light
            p.V(0xe000008, 6, 1, "|verte|");
            p.V(0xe000006, 7, 1, "");
            Run run = Start(p, "codey");
            language.newlang = lang;
            GameObject codey = Run.Find("Codey");
            Assert.Equal(0, iseditor.iS_load(codey, ref codey.GetComponent<interpretor>().myiS, p.Save()));
            string shown = run.Do("click Canvas/Run", "frames 5", "show Codey/Led", "show Codey/LeftWheel", "show Codey/RightWheel", "show Codey/Display");
            // The three colour blocks set red 10, green 20 and blue 30 in turn.
            Assert.Contains("color: RGBA(10, 20, 30, 255)", shown);
            Assert.Contains("motor: True 500 100", shown);
            Assert.Contains("motor: True -500 100", shown);
            Assert.Contains("textmesh: Hi", shown);
            Assert.Equal("128\n49\n", MiniConsole("Codey"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_dash_blocks_drive_it_turn_its_head_show_its_eye_and_read_the_distance()
        {
            Prog p = Stack((0xe000008, "|50||-30|"), (0xe000007, "|45|"), (0xe000006, "|5"), (wait, "|0.1|"), (print, "|"));
            // Block 5 is the print (hat 0, three blocks, wait 4).
            p.V(0xe000000, 5, 1, "");
            Run run = Start(p, "dash");
            // the head and the eye move on the wall clock
            run.session.pace = true;
            string shown = run.Do("click Canvas/Run", "frames 14", "show Dash/LeftWheel", "show Dash/RightWheel");
            Assert.Contains("motor: True -300 100", shown);
            Assert.Contains("motor: True 500 100", shown);
            Assert.Equal(45, Run.Find("Dash/Head").transform.localEulerAngles.y, 3);
            for (int i = 0; i < 12; i++) Assert.Equal(i < 9, Run.Find("Dash/Head/Eye/Segment" + i).activeSelf);
            Assert.Equal("20\n", MiniConsole("Dash"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_angel_and_demon_blocks_drive_it_shoot_and_read_the_distances()
        {
            Prog p = Stack((0xe000008, "|50||-30|"), (0xe000007, ""), (wait, "|0.1|"), (print, "|"), (print, "|"));
            // Blocks 4 and 5 are the two prints (hat 0, drive 1, shoot 2, wait 3).
            p.V(0xe000006, 4, 1, "");
            p.V(0xe000005, 5, 1, "");
            Run run = Start(p, "aandd");
            // the catapult times itself on the wall clock
            run.session.pace = true;
            string shown = run.Do("click Canvas/Run", "frames 15", "show AngelDemon/RightWheel", "show AngelDemon/LeftWheel");
            Assert.Contains("motor: True -100 100", shown);
            Assert.Contains("motor: True -60 100", shown);
            Assert.Equal("10\n20\n", MiniConsole("AngelDemon"));
            Assert.True(Run.Find("Projectile(Clone)").GetComponent<Rigidbody>().velocity.z > 1);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_tello_blocks_take_off_and_set_the_drone_s_height_position_and_heading()
        {
            Prog p = Stack((0xe000000, ""), (0xe000003, "|50|"), (0xe000007, "|100|"), (0xe000005, "|20|"), (0xe000009, "|90|"),
                (0xe00000a, "|30|"));
            Run run = Start(p, "tello");
            dronemanage d = Run.Find("Tello").GetComponent<dronemanage>();
            run.Do("click Canvas/Run", "frames 3");
            // as tello.takeoff(), up(50), forward(100), left(20), turncw(90), turnccw(30): 1 unit is 10 cm; it starts at
            // x -3, z -3 facing +z
            Assert.Equal("1 15 -5 7 60", $"{d.fly_takeoff} {d.requestedflylevel} {d.gflyx} {d.gflyz} {d.requestedrotation}");
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_the_tello_mission_pad_block_leaves_the_drone_alone_in_manual_mode()
        {
            Run run = Start(Stack((wait, "|0.1|"), (0xe00000b, "|50||50||50||m1")), "tello");
            Transform t = Run.Find("Tello").transform;
            dronemanage d = t.GetComponent<dronemanage>();
            // over mission pad 1
            t.position = new Vector3(-3, 0.3f, 7);
            run.Do("click Canvas/Run", "frames 1");
            t.GetComponent<tellodrone>().setmanual();
            run.Do("frames 10");
            Assert.Equal(1, d.mpd.mpdetected);
            // The pad block does not move a manual drone: x and z stay where it was put.
            Assert.Equal("-3 7 10", $"{d.gflyx} {d.gflyz} {d.requestedflylevel}");
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S7_manager_blocks_run_show_and_count_the_systems_and_tell_the_challenge_steps()
        {
            // as S6's Python: wait 0.1 s, stop Robot*, start Robot1, hide Robot*, show Robot1, select Robot*, wait until one Robot*
            // is started, print how many Robot* touch Target and Robot2's x, 2 steps, step 2 done
            Prog p = Stack((wait, "|0.1|"), (0xe000002, "|Robot"), (0xe000001, "|Robot1"), (0xe000005, "|Robot"), (0xe000006, "|Robot1"),
                (0xe000004, "|Robot"), (waituntil, "|"), (print, "|"), (print, "|"), (0xe000007, "|2"), (0xe000008, "|2"));
            // Block 7 is the wait-until (hat 0, then wait, stop, start, hide, show, select 1 to
            // 6), and blocks 8 and 9 are the prints.
            p.V(0xe000000, p.V(eq, 7, 1, "||1"), 0, "|Robot");
            p.V(0xe000003, 8, 1, "|Robot||Target");
            p.V(0xe00000a, 9, 1, "|Position X||Robot2");
            Run run = Start(p, "manager");
            run.session.pace = true;
            string shown = run.Do("click Canvas/Run", "frames 10", "show Robot1/Label", "show Robot2/Label");
            // The x of 0.4 is a float printed as a double, hence 0.4000000059604645.
            Assert.Equal("1\n0.4000000059604645\n", MiniConsole("Manager"));
            Assert.Equal(new[] { "Robot1", "Robot2" }, RLD.RTObjectSelection.Get.SelectedObjects.ConvertAll(o => o.name));
            // Robot1's label is shown and Robot2's is hidden.
            Assert.Contains("Label\n  active: True\n  position: (-4.0", shown);
            Assert.Contains("Label\n  active: False\n  position: (4.0", shown);
            Assert.Equal("Niveau 2 terminé\n", Simulation.Console());
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
