using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The program editor in the simulation scene, opened on the mBot, driven with the mouse through the real loop at the
    // places the display's hit boxes give (iseditor.piPis, iPisP, iUis; canvas points unscaled, y downwards)
    public class Editor
    {
        static Run Open(string lang = "en")
        {
            Run run = new Run("simulation", "--robot", "mbot");
            // Set before Edit is clicked, so the editor opens in this language.
            language.newlang = lang;
            run.Do("click Canvas/Edit", "frames 2");
            return run;
        }

        /// <summary>
        /// Indexed like Prog's block numbers; a deletion shifts the later indices down.
        /// </summary>
        static List<iscratch._iSi> Blocks { get { return Run.Find("Mbot").GetComponent<interpretor>().myiS._iSis; } }
        static string Script { get { return Run.Find("Canvas/Editor/Python").GetComponent<TMP_InputField>().text; } }
        /// <summary>
        /// Program points are canvas points less PW: Add drops a palette block at PW + x, and Into
        /// takes PW off a slot's canvas x.
        /// </summary>
        static int PW { get { return display.palw(display.screenrect.Right); } }
        static string Mouse(int x, int y, string what)
        {
            float s = iseditor.palettescale;
            // Scales by palettescale and flips y, since the mouse counts y upwards from the screen
            // bottom. At scale 0.5, (100, 40) becomes mouse x 50 and y Height - 20.
            return $"mouse {(int)(x * s)} {(int)(display.screenrect.Height - y * s)} {what}";
        }

        static void Drag(Run run, int x, int y, int tx, int ty)
        {
            // Each event gets frames of its own, and the up comes where the move ended, so the
            // drop is at (tx, ty).
            run.Do(Mouse(x, y, "down"), "frames 1", Mouse(tx, ty, "move"), "frames 2", Mouse(tx, ty, "up"), "frames 2");
        }
        static void Click(Run run, int x, int y) { run.Do(Mouse(x, y, "down"), "frames 1", Mouse(x, y, "up"), "frames 2"); }

        // where a block is taken: its first text
        static (int x, int y) Grip(iscratch._iPi p)
        {
            // Throws if the block has no String part. The +10, +20 lands inside the text from its
            // top left, with y downwards.
            iscratch._iSu u = p.iSus.First(t => t.type == iscratch.su.String);
            return ((int)u.x + 10, (int)u.y + 20);
        }

        // a palette block's hit box, its category (Variables for a variable not drawn yet) shown afresh first
        static iscratch._iPi Palette(Run run, string name)
        {
            // A variable not created yet matches nothing in iSis, so the last category, Variables,
            // is shown. cat is 1-based.
            int i = iscratch.iSis.FindIndex(b => b.name.StartsWith(name));
            iscratch._iSc c = iscratch._iScs[i < 0 ? iscratch._iScs.Count - 1 : iscratch.iSis[i].cat - 1];
            Click(run, c.x, c.y);
            // Searched again after the click, because showing Variables can add the variable's
            // block to iSis. piPis holds only the shown category's blocks.
            return iseditor.piPis.First(p => p.index == iscratch.iSis.FindIndex(b => b.name.StartsWith(name)));
        }
        static iscratch._iPi Prog(int block) { return iseditor.iPisP.First(p => p.index == block); }

        // the program point where a reporter plugs into slot PART of program block B
        static (int, int) Into(int block, int part)
        {
            iscratch._iSu u = Prog(block).iSus[part];
            // Puts the reporter's top left 14 to the left of the slot's text.
            return ((int)u.x - 14 - PW, (int)u.y);
        }
        // a palette block dragged to put its top left at program point (x, y)
        static void Add(Run run, string name, (int x, int y) at)
        {
            (int x, int y) = at;
            iscratch._iPi p = Palette(run, name);
            (int gx, int gy) = Grip(p);
            // Keeps the grip's offset inside the block, so the block's top left lands at canvas PW
            // + x. A grip 10 right of p.x dropped at x 100 goes to canvas PW + 110.
            Drag(run, gx, gy, PW + x + gx - p.x, y + gy - p.y);
        }
        // the program point where a block stacks under program block B
        static (int, int) Below(int block)
        {
            iscratch._iPi p = Prog(block);
            // The next block's top left sits 17 above B's bottom edge.
            return (p.x, p.y + p.cy - 17);
        }
        // a program block (with all it carries) dragged to put its top left at program point (x, y)
        static void Move(Run run, int block, (int x, int y) at)
        {
            (int x, int y) = at;
            iscratch._iPi p = Prog(block);
            (int gx, int gy) = Grip(p);
            // No PW here: gx is a canvas point and p.x a program point, so gx - p.x already
            // carries it.
            Drag(run, gx, gy, x + gx - p.x, y + gy - p.y);
        }
        static void ClickSlot(Run run, int block, int part)
        {
            iscratch._iSu u = Prog(block).iSus[part];
            // The middle of the slot's edit box.
            Click(run, u.editx + (int)u.editcx / 2, u.edity + (int)u.editcy / 2);
        }

        // the texts of the canvas's last paint
        static List<string> Drawn { get { return display.ge.Graphics.strings.Select(s => s.text).ToList(); } }

        [Fact]
        public void B1_the_palette_lists_the_categories_and_their_blocks_in_the_current_language()
        {
            const string cats = "Events Control Operators Debug mBot Variables";
            Run run = Open("en");
            Assert.Equal(cats, string.Join(" ", iscratch._iScs.Select(c => c.name)));
            Assert.Equal(cats, string.Join(" ", Drawn.Take(6)));
            Assert.Equal("When starts up|When |space| key is pressed|When |space| key is released", string.Join("|", Drawn.Skip(6)));
            int top = iseditor.piPis[0].y;
            Palette(run, "Right line sensor");
            // 1-based: Events is 1, so mBot is 5.
            Assert.Equal(5, iseditor.curcat);
            // a category's blocks start at the top, whatever the categories before hold
            Assert.Equal(top, iseditor.piPis.Min(p => p.y));
            Assert.Equal("Right mot. |100|% and Left. mot. |100|%|Right led R|100|% G|0|% B|0|%|Left led R|100|% G|0|% B|0|%|"
                + "Right line sensor|Left line sensor|Us sensor distance in cm", string.Join("|", Drawn.Skip(6)));
            Assert.Empty(PlayerLoop.exceptions);
            // in Chinese too, the right line sensor's block (mbot_rightlinesensor_id) says right, the left one's left
            Palette(Open("cn"), "右侧边线传感器");
            Assert.Equal(("右侧边线传感器", "左侧边线传感器"), (iscratch.iSis.Single(b => b.id == 0xe000001).name, iscratch.iSis.Single(b => b.id == 0xe000002).name));
        }

        [Fact]
        public void B2_blocks_stack_nest_plug_move_with_their_children_and_go_back_to_the_palette()
        {
            Run run = Open();
            Add(run, "When starts up", (100, 100));
            Add(run, "Wait {V:1}", Below(0));
            Assert.Equal("When starts up\nWait 1 seconds", Script);
            Add(run, "Repeat {V}", Below(1));
            iscratch._iPi repeat = Prog(2);
            // area2y is the inside of the repeat's body.
            Add(run, "Print", (repeat.x, repeat.area2y));
            Add(run, "{V} + {V}", Into(1, 1));
            // Empty slots show as nothing, hence the double spaces.
            Assert.Equal("When starts up\nWait  +  seconds\nRepeat  times\n\tPrint ", Script);
            // Fields hold block indices, -1 for none.
            Assert.Equal((0, 1, 2, 1, 2), (Blocks[1].before, Blocks[2].before, Blocks[3].before, Blocks[2].beforearea, Blocks[3].beforearea));
            // The reporter (4) records its host (1) and slot (1); the host's slot 1 points back to
            // 4.
            Assert.Equal((1, 1, 4), (Blocks[4].valueof, Blocks[4].posvalueof, Blocks[1].valuesblock[1]));
            // the wait taken off the hat carries its reporter, the repeat and its body
            int wx = Prog(1).x, rx = Blocks[4].x;
            Move(run, 1, (600, 200));
            Assert.Equal((-1, -1, 1), (Blocks[0].after, Blocks[1].before, Blocks[2].before));
            // ±3 covers Mouse's int truncation: at scale 0.5 one screen pixel is two canvas
            // points.
            Assert.InRange(Prog(1).x, 597, 603);
            Assert.InRange(Prog(2).x, 597, 603);
            // The Print stays nested 30 to the right, inside the repeat.
            Assert.InRange(Prog(3).x, 627, 633);
            Assert.Equal(Prog(1).x - wx, Blocks[4].x - rx);
            // Blocks no longer under a hat leave the script.
            Assert.Equal("When starts up", Script);
            // back under the hat, then onto the palette with all it carries
            Move(run, 1, Below(0));
            Assert.Equal("When starts up\nWait  +  seconds\nRepeat  times\n\tPrint ", Script);
            // Program x -300 falls on the palette, which deletes the blocks.
            Move(run, 1, (-300, Prog(1).y));
            Assert.Equal(new[] { "When starts up" }, Blocks.Select(b => b.name));
            Assert.Equal(-1, Blocks[0].after);
            Assert.Equal("When starts up", Script);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B3_a_slot_opens_its_field_or_its_option_list_and_the_block_keeps_the_value()
        {
            Run run = Open();
            Add(run, "Wait {V:1}", (100, 400));
            Add(run, "When {V", (100, 100));
            GameObject field = Run.Find("Canvas/Editor/UserInput/Value"), options = Run.Find("Canvas/Editor/UserInput/Options");
            ClickSlot(run, 0, 1);
            Assert.True(field.activeSelf);
            Assert.False(options.activeSelf);
            Assert.Equal("1", field.GetComponent<InputField>().text);
            run.Do("type Canvas/Editor/UserInput/Value 2.5", "frames 1");
            Assert.False(field.activeSelf);
            Assert.Equal("2.5", Blocks[0].values[1]);
            // the on-screen keys type into the open field, the pointer over them; Enter stores the value
            ClickSlot(run, 0, 1);
            // The backspace removes the "1" the field opened with.
            run.Do("frames 1", "click Canvas/Editor/Keys/backspace", "frames 3", "click Canvas/Editor/Keys/7", "frames 3",
                "click Canvas/Editor/Keys/.", "frames 3", "click Canvas/Editor/Keys/5", "frames 3");
            Assert.Equal("7.5", field.GetComponent<InputField>().text);
            run.Do("click Canvas/Editor/Keys/Enter", "frames 3");
            Assert.False(field.activeSelf);
            Assert.Equal("7.5", Blocks[0].values[1]);
            // the pointer gone from the slot, a click elsewhere opens nothing
            Click(run, iscratch._iScs[0].x, iscratch._iScs[0].y);
            Assert.False(field.activeSelf);
            // The click hit category 0, the first one, shown as 1.
            Assert.Equal(1, iseditor.curcat);
            // with a field open, a click on another slot ends its edit and opens that slot's list
            ClickSlot(run, 0, 1);
            Assert.True(field.activeSelf);
            ClickSlot(run, 1, 1);
            Assert.False(field.activeSelf);
            Assert.True(options.activeSelf);
            Assert.Equal("space up down right left a", string.Join(" ", options.transform.Find("Dropdown List").GetComponentsInChildren<Text>().Take(6).Select(t => t.text)));
            // 0-based: item 5 of "space up down right left a" is "a".
            run.Do("select Canvas/Editor/UserInput/Options 5", "frames 1");
            Assert.False(options.activeSelf);
            Assert.Equal("a", Blocks[1].values[1]);
            Move(run, 0, Below(1));
            Assert.Equal("When a key is pressed\nWait 7.5 seconds", Script);
            // the palette's key blocks keep their own option
            Assert.Equal(2, Drawn.Count(t => t == "space"));
            // a palette block's slot opens its field too, and the block taken from the palette carries the value
            iscratch._iSu slot = Palette(run, "Wait {V:1}").iSus[1];
            Click(run, slot.editx + (int)slot.editcx / 2, slot.edity + (int)slot.editcy / 2);
            Assert.True(field.activeSelf);
            Assert.Equal("1", field.GetComponent<InputField>().text);
            run.Do("type Canvas/Editor/UserInput/Value 4", "frames 1");
            // The taken block carries the 4 typed on the palette.
            Add(run, "Wait {V:1}", Below(0));
            Assert.Equal("When a key is pressed\nWait 7.5 seconds\nWait 4 seconds", Script);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B4_variables_are_added_renamed_and_deleted_with_their_blocks()
        {
            Run run = Open();
            Add(run, "When starts up", (100, 100));
            Add(run, "Wait {V:1}", Below(0));
            iscratch._iSc vars = iscratch._iScs[5];
            Click(run, vars.x, vars.y);
            iscratch._iUi plus = iseditor.iUis.Single();
            Assert.Equal(0x1000, plus.id);
            GameObject add = Run.Find("Canvas/Editor/AddVariable"), ok = Run.Find("Canvas/Editor/AddVariable/OK");
            foreach (string name in new[] { "speed", "count", "speed" })
            {
                Click(run, plus.x + (int)plus.cx / 2, plus.y + (int)plus.cy / 2);
                Assert.True(add.activeSelf);
                // A name starting with a digit keeps OK hidden.
                run.Do("type Canvas/Editor/AddVariable/Name 1x");
                Assert.False(ok.activeSelf);
                run.Do("type Canvas/Editor/AddVariable/Name " + name);
                // The repeated "speed" leaves OK hidden, so it is cancelled and added only once.
                run.Do(ok.activeSelf ? "click Canvas/Editor/AddVariable/OK" : "click Canvas/Editor/AddVariable/Cancel");
                Assert.False(add.activeSelf);
            }
            Assert.Equal("speed count", string.Join(" ", Run.Find("Mbot").GetComponent<interpretor>().myiS._iVis.Select(v => v.name)));
            // The variable blocks start 10 below the add button.
            Assert.Equal(plus.y + (int)plus.cy + 10, iseditor.piPis.Min(p => p.y));
            Add(run, "speed", Into(1, 1));
            Add(run, "Set", Below(1));
            // Left apart from the hat, so it stays out of the script.
            Add(run, "count", (600, 600));
            Assert.Equal("When starts up\nWait speed seconds\nSet speed to 0", Script);
            // "..." of speed: a name starting with a digit or already used is refused
            Palette(run, "speed");
            GameObject edit = Run.Find("Canvas/Editor/EditVariable"), editok = Run.Find("Canvas/Editor/EditVariable/OK");
            void dots() { iscratch._iUi u = iseditor.iUis.First(b => b.id == 0x1001); Click(run, u.x + (int)u.cx / 2, u.y + (int)u.cy / 2); }
            dots();
            Assert.True(edit.activeSelf);
            Assert.Equal("speed", Run.Find("Canvas/Editor/EditVariable/Old").GetComponent<Text>().text);
            foreach (string refused in new[] { "2v", "count" })
            {
                run.Do("type Canvas/Editor/EditVariable/Name " + refused);
                Assert.False(editok.activeSelf);
            }
            run.Do("type Canvas/Editor/EditVariable/Name v", "click Canvas/Editor/EditVariable/OK");
            Assert.False(edit.activeSelf);
            Palette(run, "v");
            Assert.Equal("v", Blocks[2].name);
            Assert.Equal("v", Blocks[3].values[1]);
            Assert.Contains("v", Drawn);
            Assert.Equal("When starts up\nWait v seconds\nSet v to 0", Script);
            // deleted with its blocks; count keeps its own
            dots();
            run.Do("click Canvas/Editor/EditVariable/Delete");
            Palette(run, "count");
            Assert.Equal("count", string.Join(" ", Run.Find("Mbot").GetComponent<interpretor>().myiS._iVis.Select(v => v.name)));
            // The count reporter moved down from index 3 to 2 once speed's blocks went.
            Assert.Equal(new[] { "When starts up", "Wait {V:1} seconds", "count" }, Blocks.Select(b => b.name));
            Assert.Equal(-1, Blocks[1].valuesblock[1]);
            Assert.Equal(iscratch.VAR + 1, Blocks[2].id);
            // The emptied slot shows its default 1 again.
            Assert.Equal("When starts up\nWait 1 seconds", Script);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B5_the_program_shows_as_text_the_modes_switch_the_wheel_zooms_and_a_drag_on_empty_space_scrolls()
        {
            Run run = Open();
            Add(run, "When starts up", (100, 100));
            Add(run, "Forever", Below(0));
            Assert.Equal("When starts up\nForever", Script);
            GameObject view = Run.Find("Canvas/Editor/BlockView"), python = Run.Find("Canvas/Editor/Python");
            string[] buttons = { "Both", "Script", "Blocks" };
            foreach ((string mode, bool blocks, bool script) in new[] { ("Script", false, true), ("Blocks", true, false), ("Both", true, true) })
            {
                run.Do("click Canvas/Editor/" + mode, "frames 1");
                Assert.Equal((blocks, script), (view.activeSelf, python.activeSelf));
                // The active mode's button is cyan, the others white.
                Assert.Equal(buttons.Select(b => b == mode ? Color.cyan : Color.white), buttons.Select(b => Run.Find("Canvas/Editor/" + b).GetComponent<Button>().colors.normalColor));
            }
            // the wheel: from 0.5, in to 2 at most, out to 0.1 at least; the drawing follows
            float y() { var e = display.ge.Graphics.strings.First(t => t.text == "Events").rect; return e.Y + e.Height / 2; }
            float y05 = y();
            // 50 and -50 hit the limits 2 and 0.1; the last turn brings the scale back to 0.5.
            foreach ((float turn, float scale) in new[] { (50f, 2f), (-50f, 0.1f), (4f, 0.5f) })
            {
                run.Do($"mouse 1000 300 wheel {turn}", "frames 2");
                Assert.Equal(scale, iseditor.palettescale, 3);
                // The drawing scales linearly: at 2, Events sits four times as low as at 0.5.
                Assert.Equal(y05 * scale / 0.5f, y(), 1);
            }
            // a drag on empty program space scrolls it, and back (the offset outlives the scene)
            int x0 = Prog(0).x;
            Drag(run, PW + 900, 900, PW + 700, 900);
            // A 200-point drag at scale 0.5 is 100 screen pixels.
            Assert.Equal(100, iseditor.offsetscrollprogx);
            Assert.Equal(x0 - 200, Prog(0).x);
            Assert.Equal(x0 - 200, Prog(1).x);
            // Dragged back so the next test starts unscrolled, as the offset outlives the scene.
            Drag(run, PW + 700, 900, PW + 900, 900);
            Assert.Equal(0, iseditor.offsetscrollprogx);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B7_the_python_editor_lists_the_mbot_words_with_their_help_inserts_the_chosen_one_and_colours_the_text()
        {
            Run run = Open();
            GameObject window = Run.Find("Canvas/Editor/Completion");
            string list() { return Run.Find("Canvas/Editor/Completion/List").GetComponent<TMP_Text>().text; }
            string help() { return Run.Find("Canvas/Editor/Completion/Help").GetComponent<TMP_Text>().text; }
            run.Do("click Canvas/Editor/Python", "key M down", "key M up", "key B down", "key B up", "frames 2");
            Assert.Equal("mb", Script);
            Assert.True(window.activeSelf);
            // The selected entry is green; the list holds the words that start with "mb".
            Assert.Equal("<color=#00c000ff>mbot</color>\nmbot.mot(50,50)\nmbot.rightled(100,0,0)\nmbot.leftled(100,0,0)\nmbot.usdist()\n"
                + "mbot.rightlinesensor()\nmbot.leftlinesensor()\n", list());
            Assert.Equal("mBot library", help());
            run.Do("key DownArrow down", "frames 1", "key DownArrow up", "frames 1");
            Assert.StartsWith("mbot\n<color=#00c000ff>mbot.mot(50,50)</color>", list());
            Assert.StartsWith("mbot.mot(<right>,<left>)", help());
            // Return replaces the typed "mb" with the selected entry.
            run.Do("key Return down", "frames 1", "key Return up", "frames 2");
            Assert.Equal("mbot.mot(50,50)", Script);
            Assert.False(window.activeSelf);
            // Each digit gets a colour tag of its own.
            Assert.Equal("<color=#006000ff>mbot.mot</color>(<color=#c06000ff>5</color><color=#c06000ff>0</color>,<color=#c06000ff>5</color><color=#c06000ff>0</color>)",
                Run.Find("Canvas/Editor/Syntax").GetComponent<TMP_InputField>().text);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S12_a_script_written_in_the_editor_is_the_program_that_runs()
        {
            Run run = Open();
            run.Do("click Canvas/Editor/Script", "type Canvas/Editor/Python import mbot; mbot.mot(10,20)", "click Canvas/Run", "frames 5");
            Assert.Contains("motor: True 40 ", run.Do("show Mbot/LeftWheel"));
            Assert.Equal("import mbot; mbot.mot(10,20)", Run.Find("Mbot").GetComponent<ipython>().prog);
        }

        [Fact]
        public void The_editor_runs_its_systems_block_program_afresh_and_shows_the_running_blocks_live_values()
        {
            Run run = Open();
            Add(run, "When starts up", (100, 100));
            Add(run, "Print", Below(0));
            ClickSlot(run, 1, 1);
            run.Do("type Canvas/Editor/UserInput/Value hi", "frames 1");
            Add(run, "Wait {V:1}", Below(1));
            ClickSlot(run, 2, 1);
            // A 100 s wait keeps the program running for the checks below.
            run.Do("type Canvas/Editor/UserInput/Value 100", "frames 1");
            GameObject mbot = Run.Find("Mbot");
            TMP_InputField mini = Run.Find("Mbot/miniconsolepanel/Console").GetComponent<TMP_InputField>();
            run.Do("click Canvas/Run", "frames 3");
            Assert.Equal("hi\n", mini.text);
            Click(run, PW + 900, 900);
            // The running wait shows its time as seconds with two decimals, as in "0.05 s".
            Assert.Contains(Drawn, t => System.Text.RegularExpressions.Regex.IsMatch(t, @"^\d+\.\d\d s$"));
            run.Do("click Canvas/Editor/Program/Running", "frames 2");
            Assert.Equal(0, talsaromain.hasruningprogram(mbot));
            // Run afresh, the program prints "hi" a second time.
            run.Do("click Canvas/Editor/Program/NotRunning", "frames 3");
            Assert.Equal(1, talsaromain.hasruningprogram(mbot));
            Assert.Equal("hi\nhi\n", mini.text);
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
