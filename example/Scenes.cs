// The scenes of the program by the indexes and names the code loads; each builder creates the objects that the
// scene's scripts use, with the components and wired fields that the Unity scene would hold.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static partial class Scenes
    {
        // the run's options: --robot NAME, --program FILE, --blocks FILE, --login password|code
        public static string robot = "mbot", program, blocks;

        public static void Register(string[] options)
        {
            robot = "mbot";
            program = blocks = null;
            signedin = false;
            loginby = "password";
            for (int i = 0; i + 1 < options.Length; i += 2)
            {
                switch (options[i])
                {
                    case "--robot": robot = options[i + 1]; break;
                    case "--program": program = options[i + 1]; break;
                    case "--blocks": blocks = options[i + 1]; break;
                    case "--login": loginby = options[i + 1]; break;
                    default: throw new ArgumentException("unknown option " + options[i]);
                }
            }
            SceneManager.Register(0, "start", StartScene);
            SceneManager.Register(1, "login", LoginScene);
            SceneManager.Register(2, "menu", MenuScene);
            SceneManager.Register(3, "simulation", Simulation);
            SceneManager.Register(4, "deviceeditor", DeviceEditorScene);
            SceneManager.Register(8, "merger", MergerScene);
            SceneManager.Register(5, "setup", SetupScene);
            SceneManager.Register(6, "pupils", PupilsScene);
            SceneManager.Register(7, "groups", GroupsScene);
            SceneManager.Register(9, "rigs", Rigs);
        }

        // scene 0: the language choice and the start button (startwebgl)
        static void StartScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            language L = main.AddComponent<language>();
            startwebgl s = main.AddComponent<startwebgl>();
            s.L = L;
            Build.Text("Title", canvas, "Pour le plaisir, l'apprentissage et bien plus encore ...");
            s.languageselect = Build.Dropdown("Language", canvas, new[] { "Français", "English", "中文", "Español", "Català" }, v => s.onchangelanguage());
            s.buttontext = Build.Button("Start", canvas, "Cliquez ou touchez l'écran", s.onpointerdown).GetComponentInChildren<UnityEngine.UI.Text>();
        }
    }
}
