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
            language.newlang = lang;
            run.Do("click Canvas/Edit", "frames 2");
            return run;
        }

        static List<iscratch._iSi> Blocks { get { return Run.Find("Mbot").GetComponent<interpretor>().myiS._iSis; } }
        static string Script { get { return Run.Find("Canvas/Editor/Python").GetComponent<TMP_InputField>().text; } }
        static int PW { get { return display.palw(display.screenrect.Right); } }
        static string Mouse(int x, int y, string what)
        {
            float s = iseditor.palettescale;
            return $"mouse {(int)(x * s)} {(int)(display.screenrect.Height - y * s)} {what}";
        }

        static void Drag(Run run, int x, int y, int tx, int ty)
        {
            run.Do(Mouse(x, y, "down"), "frames 1", Mouse(tx, ty, "move"), "frames 2", Mouse(tx, ty, "up"), "frames 2");
        }
        static void Click(Run run, int x, int y) { run.Do(Mouse(x, y, "down"), "frames 1", Mouse(x, y, "up"), "frames 2"); }

        // where a block is taken: its first text
        static (int x, int y) Grip(iscratch._iPi p)
        {
            iscratch._iSu u = p.iSus.First(t => t.type == iscratch.su.String);
            return ((int)u.x + 10, (int)u.y + 20);
        }

        // a palette block's hit box, its category shown first
        static iscratch._iPi Palette(Run run, string name)
        {
            int i = iscratch.iSis.FindIndex(b => b.name.StartsWith(name));
            iscratch._iSc c = iscratch._iScs[iscratch.iSis[i].cat - 1];
            if (iseditor.curcat != iscratch.iSis[i].cat) Click(run, c.x, c.y);
            return iseditor.piPis.First(p => p.index == i);
        }
        static iscratch._iPi Prog(int block) { return iseditor.iPisP.First(p => p.index == block); }

        // a palette block dragged to put its top left at program point (x, y)
        static void Add(Run run, string name, int x, int y)
        {
            iscratch._iPi p = Palette(run, name);
            (int gx, int gy) = Grip(p);
            Drag(run, gx, gy, PW + x + gx - p.x, y + gy - p.y);
        }
        static void Move(Run run, int block, int x, int y)
        {
            iscratch._iPi p = Prog(block);
            (int gx, int gy) = Grip(p);
            Drag(run, gx, gy, x + gx - p.x, y + gy - p.y);
        }
        static void ClickSlot(Run run, int block, int part)
        {
            iscratch._iSu u = Prog(block).iSus[part];
            Click(run, u.editx + (int)u.editcx / 2, u.edity + (int)u.editcy / 2);
        }

        // the texts of the canvas's last paint
        static List<string> Drawn { get { return display.ge.Graphics.strings.Select(s => s.text).ToList(); } }

        [Theory]
        [InlineData("en", "Events Control Operators Debug mBot Variables", "When starts up", "Right line sensor")]
        [InlineData("fr", "Evènements Contrôle Opérateurs Mise au point mBot Variables", "Quand le programme démarre", "Capteur de ligne droit")]
        public void B1_the_palette_lists_the_categories_and_their_blocks_in_the_current_language(string lang, string cats, string first, string mbot)
        {
            Run run = Open(lang);
            Assert.Equal(cats, string.Join(" ", iscratch._iScs.Select(c => c.name)));
            Assert.Equal(cats, string.Join(" ", Drawn.Take(6)));
            Assert.Contains(first, Drawn);
            Assert.DoesNotContain(mbot, Drawn);
            Palette(run, mbot);
            Assert.Equal(5, iseditor.curcat);
            Assert.Contains(mbot, Drawn);
            Assert.DoesNotContain(first, Drawn);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B2_blocks_stack_nest_plug_move_with_their_children_and_go_back_to_the_palette()
        {
            Run run = Open();
            Add(run, "When starts up", 100, 100);
            iscratch._iPi hat = Prog(0);
            Add(run, "Wait {V:1}", hat.x, hat.y + hat.cy - 17);
            Assert.Equal("When starts up\nWait 1 seconds", Script);
            iscratch._iPi wait = Prog(1);
            Add(run, "Repeat {V}", wait.x, wait.y + wait.cy - 17);
            iscratch._iPi repeat = Prog(2);
            Add(run, "Print", repeat.x, repeat.area2y);
            iscratch._iSu slot = Prog(1).iSus[1];
            Add(run, "{V} + {V}", (int)slot.x - 14 - PW, (int)slot.y);
            Assert.Equal("When starts up\nWait  +  seconds\nRepeat  times\n\tPrint ", Script);
            Assert.Equal((0, 1, 2, 1, 2), (Blocks[1].before, Blocks[2].before, Blocks[3].before, Blocks[2].beforearea, Blocks[3].beforearea));
            Assert.Equal((1, 1, 4), (Blocks[4].valueof, Blocks[4].posvalueof, Blocks[1].valuesblock[1]));
            // the wait taken off the hat carries its reporter, the repeat and its body
            int wx = Prog(1).x, rx = Blocks[4].x;
            Move(run, 1, 600, 200);
            Assert.Equal((-1, -1, 1), (Blocks[0].after, Blocks[1].before, Blocks[2].before));
            Assert.InRange(Prog(1).x, 597, 603);
            Assert.InRange(Prog(2).x, 597, 603);
            Assert.InRange(Prog(3).x, 627, 633);
            Assert.Equal(Prog(1).x - wx, Blocks[4].x - rx);
            Assert.Equal("When starts up", Script);
            // back under the hat, then onto the palette with all it carries
            Move(run, 1, hat.x, hat.y + hat.cy - 17);
            Assert.Equal("When starts up\nWait  +  seconds\nRepeat  times\n\tPrint ", Script);
            Move(run, 1, -300, Prog(1).y);
            Assert.Equal(new[] { "When starts up" }, Blocks.Select(b => b.name));
            Assert.Equal(-1, Blocks[0].after);
            Assert.Equal("When starts up", Script);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void B3_a_slot_opens_its_field_or_its_option_list_and_the_block_keeps_the_value()
        {
            Run run = Open();
            Add(run, "Wait {V:1}", 100, 400);
            Add(run, "When {V", 100, 100);
            GameObject field = Run.Find("Canvas/Editor/UserInput/Value"), options = Run.Find("Canvas/Editor/UserInput/Options");
            ClickSlot(run, 0, 1);
            Assert.True(field.activeSelf);
            Assert.False(options.activeSelf);
            Assert.Equal("1", field.GetComponent<InputField>().text);
            run.Do("type Canvas/Editor/UserInput/Value 2.5", "frames 1");
            Assert.False(field.activeSelf);
            Assert.Equal("2.5", Blocks[0].values[1]);
            ClickSlot(run, 1, 1);
            Assert.True(options.activeSelf);
            Assert.Equal("space up down right left a", string.Join(" ", options.transform.Find("Dropdown List").GetComponentsInChildren<Text>().Take(6).Select(t => t.text)));
            run.Do("select Canvas/Editor/UserInput/Options 5", "frames 1");
            Assert.False(options.activeSelf);
            Assert.Equal("a", Blocks[1].values[1]);
            iscratch._iPi hat = Prog(1);
            Move(run, 0, hat.x, hat.y + hat.cy - 17);
            Assert.Equal("When a key is pressed\nWait 2.5 seconds", Script);
            // the palette's key blocks keep their own option
            Assert.Equal(2, Drawn.Count(t => t == "space"));
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
