using System;
using System.Linq;
using SixThreeZero.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class State
    {
        [Fact]
        public void S9_save_load_and_clone_carry_each_systems_state()
        {
            Run run = new Run("simulation");
            string[] systems = { "Mbot", "Strip", "Sphere", "Label" };
            // the copies are taken before any colour change, so they differ from the originals
            // until cloned
            GameObject[] copies = systems.Select(n => UnityEngine.Object.Instantiate(Run.Find(n))).ToArray();
            run.Do("frames 1");
            // the scene's state as [int size][payload] per system; a system without a save handler: size 0
            msystem plain = new GameObject("Plain").AddComponent<msystem>();
            msystem[] all = systems.Select(n => Run.Find(n).GetComponent<msystem>()).Append(plain).ToArray();
            byte[] saved = null;
            // each save appends its entry to the one buffer, which starts null
            foreach (msystem m in all) Assert.True(m.save(ref saved));
            // the plain system's entry comes last: a zero size and no payload
            Assert.Equal(new byte[4], saved.Skip(saved.Length - 4));

            // colours and text change after the save, so load must bring back the earlier ones
            run.Do("click Mbot/Panel/Anytime/BodyColor", "color 10 20 30", "click Strip/Panel/Color", "color 40 50 60",
                "click Sphere/Panel/Color", "color 70 80 90", "click Label/Panel/Color", "color 100 110 120",
                "type Label/Panel/Field Bonjour", "frames 2");
            // clone copies each original's current state, new colours and text included
            for (int i = 0; i < systems.Length; i++) copies[i].GetComponent<msystem>().clone(all[i]);
            run.Do("frames 2");
            // the copies' bodies: the mBot's, the label's text, the strip and sphere themselves
            string cloned = string.Concat(copies.Select(c => Example.Session.Show(c.transform.Find("Body")?.gameObject ?? c.transform.Find("Text")?.gameObject ?? c)));
            Assert.Contains("color: RGBA(10, 20, 30, 255)", cloned);
            Assert.Contains("color: RGBA(40, 50, 60, 255)", cloned);
            Assert.Contains("color: RGBA(70, 80, 90, 255)", cloned);
            Assert.Contains("textmesh: Bonjour RGBA(100, 110, 120, 255)", cloned);

            int pos = 0;
            foreach (msystem m in all)
            {
                // end is the start of the next entry, 4 size bytes plus size bytes on; load must
                // use exactly that
                int end = pos + 4 + BitConverter.ToInt32(saved, pos);
                pos += 4;
                Assert.True(m.load(ref saved, ref pos));
                Assert.Equal(end, pos);
            }
            run.Do("frames 2");
            // after load the systems show their state at save: the mBot's 51, 102, 204, white for
            // the others and an empty label
            Assert.Contains("color: RGBA(51, 102, 204, 255)", run.Do("show Mbot/Body"));
            Assert.Contains("image: RGBA(51, 102, 204, 255)", run.Do("show Mbot/Panel/Anytime/BodyColor"));
            Assert.Contains("color: RGBA(255, 255, 255, 255)", run.Do("show Strip"));
            Assert.Contains("image: RGBA(255, 255, 255, 255)", run.Do("show Sphere/Panel/Color"));
            Assert.Contains("textmesh:  RGBA(255, 255, 255, 255)", run.Do("show Label/Text"));
            Assert.Contains("input: \n", run.Do("show Label/Panel/Field"));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S9_restore_puts_back_the_initial_pose_mass_and_friction_and_reset_stops_the_body()
        {
            new Run("simulation");
            GameObject ball = Run.Find("Sphere");
            msystem m = ball.GetComponent<msystem>();
            Rigidbody r = ball.GetComponent<Rigidbody>();
            ball.transform.position = new Vector3(5, 1, 5);
            // records the pose at (5, 1, 5); what follows changes pose, mass, kinematic flag and
            // friction
            m.saveinitial();
            ball.transform.position = new Vector3(0, 3, 0);
            ball.transform.rotation = Quaternion.Euler(0, 90, 0);
            r.mass = 2;
            r.isKinematic = false;
            ball.GetComponent<Collider>().material.staticFriction = 0.1f;
            ball.GetComponent<Collider>().material.dynamicFriction = 0.2f;
            m.restore();
            Assert.Equal((new Vector3(5, 1, 5), Quaternion.identity, 0f, true), (ball.transform.position, ball.transform.rotation, r.mass, r.isKinematic));
            Assert.Equal((0.6f, 0.6f), (ball.GetComponent<Collider>().material.staticFriction, ball.GetComponent<Collider>().material.dynamicFriction));
            r.velocity = Vector3.one;
            r.angularVelocity = Vector3.up;
            // reset stops both linear and angular motion
            m.reset();
            Assert.Equal((Vector3.zero, Vector3.zero), (r.velocity, r.angularVelocity));
        }

        [Fact]
        public void S9_codey_rockys_sensor_slider_is_saved_loaded_and_cloned()
        {
            Run run = new Run("simulation", "--robot", "codey");
            GameObject codey = Run.Find("Codey");
            // copied while the slider still holds its starting value
            GameObject copy = UnityEngine.Object.Instantiate(codey);
            KreliStudio.UIRadialSlider slider = codey.GetComponent<codeyrocky>().radialsliderrotatesensors;
            slider.Value = 30;
            byte[] saved = null;
            codey.GetComponent<msystem>().save(ref saved);
            copy.GetComponent<msystem>().clone(codey.GetComponent<msystem>());
            run.Do("frames 1");
            Assert.Equal(30, copy.GetComponent<codeyrocky>().radialsliderrotatesensors.Value);
            slider.Value = 90;
            // 4 skips the size; a size of 4 holds one 4-byte value, so load ends at 8
            int pos = 4;
            Assert.True(codey.GetComponent<msystem>().load(ref saved, ref pos));
            // load brings back 30, the value at save, over the later 90
            Assert.Equal((4, 8, 30f), (BitConverter.ToInt32(saved, 0), pos, slider.Value));
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void S10_the_labels_text_shows_in_the_current_language_and_the_label_hides_until_the_scene_stops()
        {
            Run run = new Run("simulation");
            language.newlang = "en";
            // the field keeps the raw text with both languages; the label shows only the English
            // one
            string shown = run.Do("type Label/Panel/Field fr:Bonjour|en:Hello", "frames 1", "show Label/Text", "show Label/Panel/Field");
            Assert.Contains("textmesh: Hello ", shown);
            Assert.Contains("input: fr:Bonjour|en:Hello\n", shown);
            Run.Find("Label").GetComponent<text3d>().show(false);
            Assert.Contains("active: False", run.Do("show Label/Text"));
            // running then stopping the scene shows the hidden label again
            Assert.Contains("active: True", run.Do("click Canvas/Run", "frames 1", "click Canvas/Stop", "show Label/Text"));
        }

        [Theory]
        [InlineData("mbot", "Strip/Panel/Color", "Strip", "color")]
        [InlineData("mbot", "Sphere/Panel/Color", "Sphere", "color")]
        [InlineData("mbot", "Mbot/Panel/Anytime/BodyColor", "Mbot/Body", "color")]
        [InlineData("mbot", "Label/Panel/Color", "Label/Text", "textmesh")]
        [InlineData("tello", "Tello/Panel/Anytime/BodyColor", "Tello/Body", "color")]
        public void S11_the_colour_button_opens_the_picker_which_previews_paints_or_cancels(string robot, string button, string body, string shows)
        {
            Run run = new Run("simulation", "--robot", robot);
            // the body's first line for that property, indented by two spaces
            string before = run.Do("show " + body).Split('\n').First(l => l.StartsWith("  " + shows));
            Button play = Run.Find("Canvas/Run").GetComponent<Button>();
            run.Do("click " + button, "frames 1");
            Assert.NotNull(UI_ColorPicker.current);
            // the picker opens on the body's current colour
            Assert.EndsWith(UI_ColorPicker.current.initial.ToString(), before);
            // Run stays disabled while the picker is open
            Assert.False(play.interactable);
            // preview paints the body at once; cancel then brings back the colour from before
            UI_ColorPicker.Preview(new Color32(1, 2, 3, 255));
            Assert.Contains("RGBA(1, 2, 3, 255)", run.Do("show " + body));
            run.Do("color cancel", "frames 1");
            Assert.Contains(before, run.Do("show " + body));
            Assert.True(play.interactable);
            // a chosen colour paints both the body and the button, and closes the picker
            run.Do("click " + button, "color 200 100 0", "frames 1");
            Assert.Contains("RGBA(200, 100, 0, 255)", run.Do("show " + body));
            Assert.Contains("image: RGBA(200, 100, 0, 255)", run.Do("show " + button));
            Assert.Null(UI_ColorPicker.current);
            Assert.True(play.interactable);
        }

        [Fact]
        public void S13_the_rigs_sliders_drive_its_hinge_motors_and_testdask2_turns_physics_on()
        {
            Run run = new Run("rigs");
            // fractional slider values reach the joint unchanged
            string shown = run.Do("slide Canvas/Slider1 90", "slide Canvas/Slider2 -45.5", "frames 1", "show Rig/Joint1", "show Rig/Joint2");
            Assert.Contains("motor: True 90 100", shown);
            Assert.Contains("motor: True -45.5 100", shown);
            // turned off first, so only the new Dask instance can have turned it on
            Physics.autoSimulation = false;
            UnityEngine.Object.Instantiate(Run.Find("Dask"));
            run.Do("frames 1");
            Assert.True(Physics.autoSimulation);
        }
    }
}
