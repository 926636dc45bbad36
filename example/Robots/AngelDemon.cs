// The Angel & Demon prefab (angelanddemon): wheels (Driving), the catapult arm (aandlaunch) holding its projectile
// (aanddprojectile), a sensor for enemies (layer 9) and one for the rest, and the I/O panel that angelanddemon writes.
// It stands at the origin facing +z, an enemy 10 cm ahead of its sensors and the scene's obstacle 20 cm ahead.
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static GameObject AngelDemon()
        {
            Box("Enemy", new Vector3(0, 0.5f, 1.6f), new Vector3(1, 1, 0.2f), 9);
            angelanddemon b = Robot<angelanddemon>("AngelDemon", "Angel & Demon");
            Transform t = b.transform;
            b.driving = t.gameObject.AddComponent<Driving>();
            b.driving.hjl = Wheel("LeftWheel", t, -0.5f);
            b.driving.hjr = Wheel("RightWheel", t, 0.5f);
            b.se = Part("EnemySensor", t, new Vector3(0, 0.5f, 0.5f)).AddComponent<Angelanddemonussensor>();
            b.se.layermask = 1 << 9;
            Refs(b.se.transform, out b.se.gref1, out b.se.gref2);
            b.sne = Part("Sensor", t, new Vector3(0, 0.5f, 0.5f)).AddComponent<Angelanddemonussensor>();
            b.sne.layermask = 1;
            Refs(b.sne.transform, out b.sne.gref1, out b.sne.gref2);
            // the arm swings about its z axis, which the catapult turns across the robot: it throws forward
            Transform catapult = Part("Catapult", t, new Vector3(0, 0.8f, 0)).transform;
            catapult.localRotation = Quaternion.Euler(0, -90, 0);
            Transform arm = Part("Arm", catapult, Vector3.zero).transform;
            arm.localRotation = Quaternion.Euler(0, 0, -90);
            b.launch = Part("Launcher", arm, Vector3.zero).AddComponent<aandlaunch>();
            b.launch.projectileSpeed = 500;
            b.launch.projectile = Part("Projectile", arm, new Vector3(0.5f, 0, 0), typeof(Rigidbody), typeof(aanddprojectile));
            b.launch.projectile.GetComponent<Rigidbody>().isKinematic = true;
            Transform w = Panel(t, out b.whenrun, out b.autoimage, out b.manualimage, out b.sclm, out b.scrm, out b.tlm, out b.trm);
            b.edistance = Build.Slider("EnemyDistance", w, 0, 400, 400);
            b.textedistance = Build.Text("EnemyDistanceText", w, "");
            b.nedistance = Build.Slider("Distance", w, 0, 400, 400);
            b.textnedistance = Build.Text("DistanceText", w, "");
            return t.gameObject;
        }
    }
}
