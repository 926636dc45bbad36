using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Example;
using Xunit;

namespace Tests
{
    // the device editor (scene 4) and the bytes of a device (lands)
    public class DeviceEditor
    {
        // the scene in English, opened as Unity's editor opens it, on the server stand-in
        static Run Editor()
        {
            StandIn.Start();
            Run run = new Run("deviceeditor");
            // English is set before the frames that draw the texts.
            language.newlang = "en";
            run.Do("frames 2");
            return run;
        }

        const string content = "Canvas/Inspector/Scroll/Viewport/Content";

        // the path of the inspector's row with that title
        static string Row(string title)
        {
            // Only the children with a uiprop are rows; the path uses the child index, so it is
            // valid only until the rows change.
            Transform c = Run.Find(content).transform;
            for (int i = 0; i < c.childCount; i++)
                if (c.GetChild(i).GetComponent<uiprop>() && c.GetChild(i).Find("Title").GetComponent<Text>().text == title) return content + "/" + i;
            throw new System.ArgumentException("no row " + title);
        }

        // a toast shows, then the scene takes the user's actions again
        static void After(Run run, string toast)
        {
            // The toast comes first, then the tools show again once the scene takes actions.
            run.Until(() => Run.Find("Canvas/Messages/" + toast).activeSelf);
            run.Until(() => Run.Find("Canvas/Tools").activeSelf);
        }

        static void Listed(Run run, string dialog)
        {
            // The dropdown is enabled once the server's list is in, and one more frame fills its
            // options.
            run.Until(() => Run.Find("Canvas/" + dialog + "/Files").GetComponent<TMP_Dropdown>().enabled);
            run.Do("frames 1");
        }

        // a body with a wheel, and a 100 x 100 vignette loaded from a .png
        static Color32 Device(Run run)
        {
            Texture2D t = new Texture2D(100, 100);
            Color32 c = new Color32(200, 100, 50, 255);
            // 10000 pixels fill the 100 x 100 texture.
            t.SetPixels32(Enumerable.Repeat(c, 10000).ToArray());
            string png = Path.GetTempFileName() + ".png";
            File.WriteAllBytes(png, t.EncodeToPNG());
            run.Do("spawn Body", "frames 3", "pick Body(Clone)", "spawn Wheel", "frames 3");
            run.Do("click " + Row("Load vignette") + "/Load", "choose " + png);
            File.Delete(png);
            return c;
        }

        // a tetrahedron of 4 vertices and 4 triangles in a .glb
        static string Glb()
        {
            SharpGLTF.Schema2.ModelRoot model = SharpGLTF.Schema2.ModelRoot.CreateModel();
            // Copies 4 bytes per element, so it fits only 4-byte types such as float and int.
            byte[] bytes<T>(T[] a) { byte[] b = new byte[a.Length * 4]; System.Buffer.BlockCopy(a, 0, b, 0, b.Length); return b; }
            SharpGLTF.Schema2.Accessor positions = model.CreateAccessor(), indices = model.CreateAccessor();
            // 4 VEC3 points: the origin and one unit along each axis.
            positions.SetVertexData(model.UseBufferView(bytes(new float[] { 0, 0, 0, 1, 0, 0, 0, 1, 0, 0, 0, 1 })), 0, 4, SharpGLTF.Schema2.DimensionType.VEC3, SharpGLTF.Schema2.EncodingType.FLOAT, false);
            // 12 indices make 4 triangles over the 4 points.
            indices.SetIndexData(model.UseBufferView(bytes(new[] { 0, 1, 2, 0, 3, 1, 0, 2, 3, 1, 3, 2 })), 0, 12, SharpGLTF.Schema2.IndexEncodingType.UNSIGNED_INT);
            SharpGLTF.Schema2.Mesh mesh = model.CreateMesh("tetra");
            SharpGLTF.Schema2.MeshPrimitive p = mesh.CreatePrimitive();
            p.SetVertexAccessor("POSITION", positions);
            p.SetIndexAccessor(indices);
            model.UseScene("scene").CreateNode("tetra").Mesh = mesh;
            string f = Path.GetTempFileName() + ".glb";
            model.SaveGLB(f);
            return f;
        }

        [Fact]
        public void D1_a_wheel_spawned_with_the_body_selected_joins_it_and_the_tree()
        {
            Run run = Editor();
            run.Do("spawn Body", "frames 3", "pick Body(Clone)", "spawn Wheel", "frames 3");
            Assert.Equal("New system", Run.Find("Body(Clone)").GetComponent<midevice>().devicename);
            Assert.Equal("Body(Clone)", Run.Find("Body(Clone)/Wheel(Clone)").transform.parent.name);
            // Each part is listed under its series with its number and its type.
            Assert.Contains("series Main: 0 subbasicbody\n  series 0: 1 subbasicwheel\n", run.Do("show Canvas/Tree"));
            // with nothing selected, a wheel refuses to spawn alone and goes
            Assert.Contains("box: A wheel must have a parent [OK]", run.Do("pick", "spawn Wheel", "frames 3"));
            // Answering OK removes the lone wheel, leaving only the body's one.
            run.Do("answer OK", "frames 1");
            Assert.Single(Object.FindObjectsOfType<subbasicwheel>());
            Assert.DoesNotContain("2 subbasicwheel", run.Do("show Canvas/Tree"));
        }

        [Fact]
        public void D2_the_wheel_shows_its_properties_per_component_and_takes_edits()
        {
            Run run = Editor();
            // Tab with nothing inspected goes nowhere
            run.Do("key Tab down", "frames 1", "key Tab up");
            Assert.Empty(PlayerLoop.exceptions);
            run.Do("spawn Body", "frames 3", "pick Body(Clone)", "spawn Wheel", "frames 3", "spawn Led", "frames 3",
                "pick Body(Clone)/Wheel(Clone)", "frames 3");
            Transform wheel = Run.Find("Body(Clone)/Wheel(Clone)").transform;
            // "Subsysetm" is spelt as the inspector shows it.
            Assert.Equal(new[] { "Name", "Subsysetm", "Transform", "Physic", "Wheel" },
                Run.Find(content).GetComponentsInChildren<inspectorgroup>().Select(g => g.title.text));
            // Metres go to units at 10 per metre: 0.05 m is a local x of 0.5, and 0.12 m is a
            // scale of 1.2.
            run.Do("type " + Row("Name") + "/Value Left", "type " + Row("Position (m)") + "/X 0.05", "type " + Row("Size (m)") + "/X 0.12",
                "type " + Row("Maximum speed (degrees/s)") + "/Value 180", "toggle " + Row("Use motor") + "/Value off");
            Assert.Equal("Left", wheel.GetComponent<misubdevice>().subdevicename);
            Assert.Equal(0.5f, wheel.localPosition.x, 4);
            Assert.Equal(1.2f, wheel.localScale.x, 4);
            Assert.Contains("motor: False 180 1\n", run.Do("show Body(Clone)/Wheel(Clone)"));
            // the scale typed key by key keeps its text while its linked size follows
            string size = run.Do("show " + Row("Size (m)") + "/X");
            run.Do("type " + Row("Scale") + "/X 1.5");
            Assert.Equal(1.5f, wheel.localScale.x, 4);
            Assert.Contains("input: 1.5\n", run.Do("show " + Row("Scale") + "/X"));
            Assert.NotEqual(size, run.Do("show " + Row("Size (m)") + "/X"));
            // a size of 0 is refused: the field turns red, the wheel keeps its size
            run.Do("type " + Row("Size (m)") + "/Y 0");
            Assert.Equal(Color.red, Run.Find(Row("Size (m)") + "/Y/Text").GetComponent<Text>().color);
            // The refused 0 leaves the scale y as it was.
            Assert.Equal(0.05f, wheel.localScale.y, 4);
            // a gizmo drag shows the new position
            run.Do("drag 1 0 0", "frames 1");
            // The gizmo moves 1 unit, 0.1 m, from 0.05 to 0.15.
            Assert.Contains("input: 0.1500", run.Do("show " + Row("Position (m)") + "/X"));
            // the LED's colour from the picker
            run.Do("pick Body(Clone)/Led(Clone)", "frames 3");
            run.Do("click " + Row("Color") + "/Swatch", "color 0 0 255");
            Assert.Contains("color: RGBA(0, 0, 255, 255)", run.Do("show Body(Clone)/Led(Clone)"));
            // a body without a renderer: it keeps its rotation, the rows after its size show, a size typed keeps its parts
            Transform body = Run.Find("Body(Clone)").transform;
            // Removed at once, so the body has no renderer when it is picked.
            Object.DestroyImmediate(body.GetComponent<MeshRenderer>());
            body.rotation = Quaternion.Euler(0, 30, 0);
            run.Do("pick Body(Clone)", "frames 3");
            Assert.Equal(30f, body.eulerAngles.y, 3);
            // The rows after the size still show with no renderer, mass 1 among them.
            Assert.Contains("input: 1.0000\n", run.Do("show " + Row("Mass (Kg)") + "/Value"));
            run.Do("type " + Row("Size (m)") + "/X 0.2");
            // Typing the size does not take the wheel away from the body.
            Assert.Equal(body, wheel.parent);
            Assert.Empty(PlayerLoop.exceptions);
        }

        [Fact]
        public void D5_a_device_to_bytes_and_back_keeps_its_parts()
        {
            // the simulation's device with a red custom geometry on its body
            new Run("simulation", "--robot", "device").Do("frames 3");
            GameObject robot = Run.Find("Robot");
            GameObject shell = Parts.Geometry("Shell", robot.transform);
            shell.GetComponent<Renderer>().sharedMaterial.color = Color.red;
            robot.GetComponent<Rigidbody>().mass = 2.5f;
            // A braked right wheel checks that useMotor false survives the bytes.
            Run.Find("Robot/Right").GetComponent<HingeJoint>().useMotor = false;
            // a wheel with a second hinge of its own
            Run.Find("Robot/Left").AddComponent<HingeJoint>().motor = new JointMotor { targetVelocity = 90, force = 2 };
            PlayerLoop.Frame();

            List<GameObject> back = lands.bytestoobjects(lands.objectstobytes(new List<GameObject> { robot }));
            misubdevice[] before = robot.GetComponentsInChildren<misubdevice>(), after = back[0].GetComponentsInChildren<misubdevice>();
            // The parts come back in the same order under the same parents, so index i matches
            // part to part.
            Assert.Equal(before.Select(m => m.name + "<" + m.transform.parent?.name), after.Select(m => m.name + "<" + m.transform.parent?.name));
            for (int i = 0; i < before.Length; i++)
            {
                Transform a = before[i].transform, b = after[i].transform;
                Assert.Equal((a.localPosition, a.localRotation, a.localScale), (b.localPosition, b.localRotation, b.localScale));
                Assert.Equal(a.GetComponent<Rigidbody>()?.mass, b.GetComponent<Rigidbody>()?.mass);
                Assert.Equal(a.GetComponent<misubdevice>().subdevicename, b.GetComponent<misubdevice>().subdevicename);
                // Every part is taken to have a MeshFilter.
                Mesh ma = a.GetComponent<MeshFilter>().sharedMesh, mb = b.GetComponent<MeshFilter>().sharedMesh;
                Assert.Equal(ma.vertices, mb.vertices);
                Assert.Equal(ma.triangles, mb.triangles);
            }
            Assert.Equal("Robot", back[0].GetComponent<midevice>().devicename);
            Assert.Equal(2.5f, back[0].GetComponent<Rigidbody>().mass);
            HingeJoint left = back[0].transform.Find("Left").GetComponent<HingeJoint>(), right = back[0].transform.Find("Right").GetComponent<HingeJoint>();
            Assert.Equal((true, 360f, false), (left.useMotor, left.motor.targetVelocity, right.useMotor));
            // Both hinges come back in order: the wheel's 360, then the added 90.
            Assert.Equal(new[] { 360f, 90f }, back[0].transform.Find("Left").GetComponents<HingeJoint>().Select(h => h.motor.targetVelocity));
            Assert.Equal(Color.red, back[0].transform.Find("Shell").GetComponent<Renderer>().sharedMaterial.color);
            Assert.Equal(new Color32(0, 255, 0, 255), back[0].transform.Find("Led").GetComponent<subledonecolor>().ledcolor);
            // names of every length: each string's length goes into the bytes, however full they are
            for (int k = 0; k < 60; k++)
            {
                robot.GetComponent<midevice>().devicename = new string('a', k);
                lands.objectstobytes(new List<GameObject> { robot });
            }
        }
    

        [Fact]
        public void D3_a_device_saved_on_the_server_is_listed_loaded_back_and_deleted()
        {
            Run run = Editor();
            Color32 vignette = Device(run);
            run.Do("click Canvas/Tools/Save");
            // Typing into the dialog waits until the server's list is in.
            Listed(run, "SaveDialog");
            // a name with a forbidden character is refused
            run.Do("type Canvas/SaveDialog/Name Bad;name");
            // A ';' in the name hides OK, so the save cannot go on.
            Assert.False(Run.Find("Canvas/SaveDialog/OK").activeSelf);
            run.Do("type Canvas/SaveDialog/Name Rover", "click Canvas/SaveDialog/OK");
            After(run, "SaveOk");
            // Field 2 of a record is the name.
            Assert.Contains(StandIn.Read("devices"), r => r.Split('*')[2] == "Rover");

            // The scene is cleared before the load, so only the loaded device remains.
            run.Do("click Canvas/Tools/Clear", "click Canvas/Tools/Load");
            Listed(run, "LoadDialog");
            // The path is quoted because it holds spaces; the leading quote and the trailing '/'
            // are trimmed off for Find below.
            const string item = "\"Canvas/LoadDialog/Files/Dropdown List/Viewport/Content/Item 0: Rover/";
            Assert.Contains("text: Rover\n", run.Do("show " + item + "filename\""));
            Assert.Matches("text: \\d{4}-\\d\\d-\\d\\d", run.Do("show " + item + "date\""));
            run.Do("click Canvas/LoadDialog/OK", "frames 1");
            run.Until(() => GameObject.Find("Body(Clone)/Wheel(Clone)") != null);
            // A single wheel: the clear left nothing from before.
            Assert.Single(Object.FindObjectsOfType<subbasicwheel>());
            Assert.Contains("series 0: 1 subbasicwheel", run.Do("show Canvas/Tree"));
            // the icon of the list is the device's vignette again
            Assert.All(subbasicbody.vignette.GetPixels32(), p => Assert.Equal(vignette, p));

            // a name the server does not know: nothing loads
            After(run, "LoadOk");
            run.Do("click Canvas/Tools/Load");
            Listed(run, "LoadDialog");
            run.Do("type Canvas/LoadDialog/Name Ghost", "click Canvas/LoadDialog/OK");
            After(run, "LoadError");
            // An unknown name loads nothing, and the scene is still empty from the clear.
            Assert.Empty(Object.FindObjectsOfType<msubsystem>());

            run.Do("click Canvas/Tools/Load");
            Listed(run, "LoadDialog");
            Assert.Contains("box: Delete? [Yes | No]", run.Do("click Canvas/LoadDialog/Delete"));
            run.Do("answer Yes");
            After(run, "DeleteOk");
            Assert.DoesNotContain(StandIn.Read("devices"), r => r.Split('*')[2] == "Rover");
            run.Do("click Canvas/Tools/Load");
            Listed(run, "LoadDialog");
            Assert.DoesNotContain(Run.Find("Canvas/LoadDialog/Files").GetComponent<TMP_Dropdown>().options, o => o.text == "Rover");
            // Find throws ArgumentException when no object has that path: the list item is gone.
            Assert.Throws<System.ArgumentException>(() => Run.Find(item.Trim('"', '/')));
        }
    

        [Fact]
        public void D4_play_stop_delete_duplicate_normalize_fit_import_and_merge()
        {
            Run run = Editor();
            // the vignette and its row show the .png
            Color32 c = Device(run);
            Assert.Equal(c, (Color32)subbasicbody.vignette.GetPixel(50, 50));
            Assert.Equal(c, (Color32)((Texture2D)Run.Find(Row("Load vignette") + "/Vignette").GetComponent<RawImage>().texture).GetPixel(50, 50));
            Transform body = Run.Find("Body(Clone)").transform, wheel = body.Find("Wheel(Clone)");

            // play: the physics and the parts' play handlers (the LED lights in its colour); stop puts them back
            run.Do("spawn Led", "frames 3", "click Canvas/Tools/Play", "frames 1", "drag 0 1 0");
            Assert.True(Physics.autoSimulation);
            Assert.True(Run.Find("Canvas/Playing").activeSelf);
            Assert.Contains("color: RGBA(255, 0, 0, 255)", run.Do("show Body(Clone)/Led(Clone)"));
            run.Do("click Canvas/Tools/Stop");
            Assert.False(Physics.autoSimulation);
            // The stop puts the body back at the origin after the drag.
            Assert.Equal(Vector3.zero, body.position);

            // duplicate the wheel, delete the copy
            run.Do("pick Body(Clone)/Wheel(Clone)", "frames 3", "click Canvas/ItemTools/Duplicate", "frames 1");
            Assert.Contains("series 0: 1 subbasicwheel, 2 subledonecolor, 3 subbasicwheel\n", run.Do("show Canvas/Tree"));
            // The copy's path is quoted as it stands.
            run.Do("pick \"Body(Clone)/Wheel(Clone)(Clone)\"", "frames 3", "click Canvas/ItemTools/Delete", "frames 1");
            Assert.Single(Object.FindObjectsOfType<subbasicwheel>());
            Assert.DoesNotContain("3 subbasicwheel", run.Do("show Canvas/Tree"));

            // normalize the wheel: no rotation, a unit scale, the same place and size
            Bounds before = wheel.GetComponent<Renderer>().bounds;
            run.Do("pick Body(Clone)/Wheel(Clone)", "frames 3", "click Canvas/ItemTools/Normalize", "frames 3");
            Assert.Equal((Quaternion.identity, Vector3.one), (wheel.localRotation, wheel.localScale));
            Assert.True((wheel.GetComponent<Renderer>().bounds.center - before.center).magnitude < 1e-4f);
            Assert.True((wheel.GetComponent<Renderer>().bounds.size - before.size).magnitude < 1e-4f);
            run.Do("click Canvas/ItemTools/FitToView");
            // Fit to view focuses on the wheel's centre.
            Assert.Equal(before.center, RLD.RTFocusCamera.Get.LastFocus.Center);

            // a geometry on the body takes the mesh of a .glb
            string glb = Glb();
            run.Do("pick Body(Clone)", "frames 3", "spawn Geometry", "frames 3", "pick Body(Clone)/Geometry(Clone)", "frames 3");
            run.Do("click " + Row("Load geometry") + "/Load", "choose " + glb, "frames 1");
            File.Delete(glb);
            Mesh m = body.Find("Geometry(Clone)").GetComponent<MeshFilter>().sharedMesh;
            // The tetrahedron: 4 vertices and 12 indices.
            Assert.Equal((4, 12), (m.vertexCount, m.triangles.Length));
            // merged with a geometry under it, it takes that one's mesh (at its pivot, with its scale)
            run.Do("spawn Geometry", "frames 3");
            body.Find("Geometry(Clone)/Geometry(Clone)").localScale = new Vector3(2, 3, 4);
            run.Do("click Canvas/ItemTools/Merge");
            m = body.Find("Geometry(Clone)").GetComponent<MeshFilter>().sharedMesh;
            // The merged mesh carries the child's scale: its bounds are 2 x 3 x 4, with 24
            // vertices.
            Assert.Equal((24, new Vector3(2, 3, 4)), (m.vertexCount, m.bounds.size));
            // the wheel deleted, the parts after it keep their parents
            Assert.Contains("series 0: 1 subledonecolor, 2 subgeometrycustom\n  series 2: 3 subgeometrycustom\n",
                run.Do("pick Body(Clone)/Wheel(Clone)", "frames 3", "click Canvas/ItemTools/Delete", "frames 1", "show Canvas/Tree"));
        }
    }
}
