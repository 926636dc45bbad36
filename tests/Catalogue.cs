using System.Collections.Generic;
using System.IO;
using System.Linq;
using CompressString;
using RLD;
using UnityEngine;
using Xunit;

namespace Tests
{
    // the device catalogue (misystems) of the simulation scene, on the server stand-in
    public class Catalogue
    {
        [Fact]
        public void N7_the_catalogue_lists_the_devices_with_their_icons_and_spawns_one_that_runs_its_program()
        {
            // on the server, the account's device "Rover" composed in the device editor (a body and its wheel "Left", at
            // most 200 degrees/s) and its icon
            string folder = StandIn.Start().DataFolder;
            // The body is picked before the wheel spawns, so the wheel is made its child; a wheel
            // with nothing selected does not stay.
            new Run("deviceeditor").Do("frames 2", "spawn Body", "frames 3", "pick Body(Clone)", "spawn Wheel", "frames 3");
            GameObject body = Run.Find("Body(Clone)");
            body.GetComponent<midevice>().devicename = "Rover";
            Run.Find("Body(Clone)/Wheel(Clone)").GetComponent<misubdevice>().subdevicename = "Left";
            Run.Find("Body(Clone)/Wheel(Clone)").GetComponent<HingeJoint>().motor = new JointMotor { targetVelocity = 200, force = 1 };
            Directory.CreateDirectory(Path.Combine(folder, "devices"));
            // The bytes of the device under its id 41, the same id as the record written below.
            File.WriteAllBytes(Path.Combine(folder, "devices", "41.bin"), StringCompressor.Compress(lands.objectstobytes(new List<GameObject> { body })));
            // The icon is one hex colour per pixel, 10000 of them for 100 x 100; pixel (50, 50) is
            // read back below as C8 64 32.
            File.WriteAllText(Path.Combine(folder, "devices", "41.icon"), StringCompressor.CompressString(string.Concat(Enumerable.Repeat("C86432", 10000))));
            // Fields are split on '*': field 2 is the name that the library's prefab takes, and
            // field 3 is the library.
            StandIn.Write("devices", StandIn.Read("devices").Append("41*1*Rover*Robots*2024-05-06 07:08:09").ToArray());

            string program = Path.GetTempFileName();
            File.WriteAllText(program, "import rover\nrover.left.setpower(50)\n");
            Run run = new Run("simulation", "--robot", "catalogue", "--program", program);
            // The program file is gone from here on, so it must have been read by the time the run
            // is built.
            File.Delete(program);
            run.Do("call Catalogue misystems load 1");
            // The prefabs stay null until the load asked for above has finished.
            run.Until(() => misystems.prefabs != null);
            RTPrefabLib lib = RTPrefabLibDb.Get.GetLib(0);
            Assert.Equal(("Robots", "Rover"), (lib.Name, lib.GetPrefab(0).Name));
            Assert.Equal(new Color32(0xC8, 0x64, 0x32, 255), (Color32)lib.GetPrefab(0).PreviewTexture.GetPixel(50, 50));

            // spawned, it comes from the server with its parts; its Python program and its blocks drive them
            run.Do("spawn Rover");
            run.Until(() => GameObject.Find("Body(Clone)/Wheel(Clone)") != null);
            run.Do("frames 4", "click Canvas/Run", "frames 5");
            // setpower(50) against this wheel's maximum of 200 degrees/s gives 100.
            Assert.Contains("motor: True 100 1", run.Do("show Body(Clone)/Wheel(Clone)"));
            Assert.Contains("pour Left", Run.Find("Body(Clone)").GetComponent<msystem>().getblockdef());
            Assert.Empty(PlayerLoop.exceptions);
        }
    }
}
