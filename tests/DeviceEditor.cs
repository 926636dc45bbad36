using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Example;
using Xunit;

namespace Tests
{
    // the device editor (scene 4) and the bytes of a device (lands)
    public class DeviceEditor
    {
        [Fact]
        public void D5_a_device_to_bytes_and_back_keeps_its_parts()
        {
            // the simulation's device with a red custom geometry on its body
            new Run("simulation", "--robot", "device").Do("frames 3");
            GameObject robot = Run.Find("Robot");
            GameObject shell = Parts.Geometry("Shell", robot.transform);
            shell.GetComponent<Renderer>().sharedMaterial.color = Color.red;
            robot.GetComponent<Rigidbody>().mass = 2.5f;
            Run.Find("Robot/Right").GetComponent<HingeJoint>().useMotor = false;
            PlayerLoop.Frame();

            List<GameObject> back = lands.bytestoobjects(lands.objectstobytes(new List<GameObject> { robot }));
            misubdevice[] before = robot.GetComponentsInChildren<misubdevice>(), after = back[0].GetComponentsInChildren<misubdevice>();
            Assert.Equal(before.Select(m => m.name + "<" + m.transform.parent?.name), after.Select(m => m.name + "<" + m.transform.parent?.name));
            for (int i = 0; i < before.Length; i++)
            {
                Transform a = before[i].transform, b = after[i].transform;
                Assert.Equal((a.localPosition, a.localRotation, a.localScale), (b.localPosition, b.localRotation, b.localScale));
                Assert.Equal(a.GetComponent<Rigidbody>()?.mass, b.GetComponent<Rigidbody>()?.mass);
                Assert.Equal(a.GetComponent<misubdevice>().subdevicename, b.GetComponent<misubdevice>().subdevicename);
                Mesh ma = a.GetComponent<MeshFilter>().sharedMesh, mb = b.GetComponent<MeshFilter>().sharedMesh;
                Assert.Equal(ma.vertices, mb.vertices);
                Assert.Equal(ma.triangles, mb.triangles);
            }
            Assert.Equal("Robot", back[0].GetComponent<midevice>().devicename);
            Assert.Equal(2.5f, back[0].GetComponent<Rigidbody>().mass);
            HingeJoint left = back[0].transform.Find("Left").GetComponent<HingeJoint>(), right = back[0].transform.Find("Right").GetComponent<HingeJoint>();
            Assert.Equal((true, 360f, false), (left.useMotor, left.motor.targetVelocity, right.useMotor));
            Assert.Equal(Color.red, back[0].transform.Find("Shell").GetComponent<Renderer>().sharedMaterial.color);
            Assert.Equal(new Color32(0, 255, 0, 255), back[0].transform.Find("Led").GetComponent<subledonecolor>().ledcolor);
        }
    }
}
