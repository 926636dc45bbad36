// The test rigs (scene "rigs"): test, whose two sliders drive two hinge motors, and testdask2; both turn the physics
// simulation on.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void Rigs()
        {
            Transform canvas = Build.Canvas().transform;
            test t = Build.Object("Rig").AddComponent<test>();
            t.s1 = Build.Slider("Slider1", canvas, -360, 360, 0);
            t.s2 = Build.Slider("Slider2", canvas, -360, 360, 0);
            t.j1 = Part("Joint1", t.transform, Vector3.left, typeof(HingeJoint)).GetComponent<HingeJoint>();
            t.j2 = Part("Joint2", t.transform, Vector3.right, typeof(HingeJoint)).GetComponent<HingeJoint>();
            t.j1.useMotor = t.j2.useMotor = true;
            t.j1.motor = t.j2.motor = new JointMotor { force = 100 };
            Build.Object("Dask").AddComponent<testdask2>();
        }
    }
}
