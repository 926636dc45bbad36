// Scene 3, the simulation (main controller talsaromain): the parts every run shares, and the robot chosen by --robot.
using System;
using System.Collections;
using System.IO;
using UnityEngine;
using TMPro;

namespace Example
{
    public static partial class Scenes
    {
        // the scene's console: ipython prints to it, and it is iseditor's static console (iseditor.cout)
        static TMP_InputField console;

        static void Simulation()
        {
            Build.Object("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Box("floor", new Vector3(0, -0.05f, 0), new Vector3(20, 0.1f, 20), 0);
            Box("Obstacle", new Vector3(0, 0.5f, 3), Vector3.one, 0);
            Box("Line", new Vector3(0.2f, 0.005f, 0.5f), new Vector3(0.2f, 0.01f, 10), 8);
            Transform canvas = Build.Canvas().transform;
            // keystats: the keys the block programs' key hats read
            talsaromain main = Build.Object("Main", null, typeof(keystats)).AddComponent<talsaromain>();
            main.runbutton = Build.Button("Run", canvas, null, main.run);
            main.stopbutton = Build.Button("Stop", canvas, null, main.stop);
            console = Build.TmpInput("Console", canvas);
            console.lineType = TMP_InputField.LineType.MultiLineNewline;
            // the block editor's panel; iseditor.init takes its console as the static one
            iseditor editor = Build.Add<iseditor>("Editor", canvas);
            editor.console = console;
            editor.running = Build.Object("Running", editor.transform);
            editor.notrunning = Build.Object("NotRunning", editor.transform);
            Transform program = Build.Object("Program", editor.transform).transform;
            editor.progrunning = Build.Object("Running", program);
            editor.prognotrunning = Build.Object("NotRunning", program);
            Props();
            GameObject system = robot switch
            {
                "mbot" => Mbot(),
                "device" => Device(),
                "codey" => Codey(),
                "dash" => Dash(),
                "aandd" => AngelDemon(),
                "tello" => Tello(),
                "manager" => Manager(),
                "catalogue" => Catalogue(main),
                _ => throw new ArgumentException("unknown robot " + robot)
            };
            EditorPanel(main, editor, system);
            // the robot's saved block program (iS_save's hex text)
            if (blocks != null) main.StartCoroutine(Load(system, File.ReadAllText(blocks).Trim()));
        }

        static GameObject Box(string name, Vector3 position, Vector3 size, int layer)
        {
            GameObject g = Build.Object(name, null, typeof(BoxCollider));
            g.transform.position = position;
            g.transform.localScale = size;
            g.layer = layer;
            return g;
        }

        // what every system holds: msystem with its mini console (the first child, as lands finds it), ipython with the
        // --program text and the scene's console, interpretor
        static msystem SystemParts(GameObject o, string displayname)
        {
            GameObject mini = Build.Object("miniconsolepanel", o.transform, typeof(RectTransform));
            Build.Text("Name", mini.transform, "");
            msystem m = o.AddComponent<msystem>();
            m.displayname = displayname;
            m.miniconsole = mini;
            m.console = Build.TmpInput("Console", mini.transform);
            m.console.lineType = TMP_InputField.LineType.MultiLineNewline;
            mini.SetActive(false);
            ipython p = o.AddComponent<ipython>();
            p.sconsole = console;
            if (program != null) p.prog = File.ReadAllText(program);
            o.AddComponent<interpretor>();
            return m;
        }

        // a saved block program is loaded once the system has started, its own blocks then in the palette
        static IEnumerator Load(GameObject o, string text)
        {
            yield return null;
            int r = iseditor.iS_load(o, ref o.GetComponent<interpretor>().myiS, text);
            if (r < 0) Debug.LogError("--blocks: not a saved block program (" + r + ")");
        }
    }
}
