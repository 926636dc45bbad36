// Scene 2 "menu", behind the licence check: the main menu (talsaromainmenu), its licence line and its buttons.
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void MenuScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            talsaromainmenu m = main.AddComponent<talsaromainmenu>();
            m.xyz = main.AddComponent<xyz>();
            // its Start sets oldlang to the scene's language (fr), then this one relabels the texts
            main.AddComponent<language>();
            SignedIn(m.xyz);
            m.licenceinfos = Build.Text("Licence", canvas, "");
            m.sceneeditorpanel = Panel("SceneEditor", canvas, null, "Lance l'éditeur de simulations", m.onleveleditor);
            m.deviceeditorpanel = Panel("DeviceEditor", canvas, null, "Lance l'éditeur de système", m.ondeviceeditor);
            Build.Button("Play", canvas, "Lance le joueur de simulations", m.onplay);
            m.setupbutton = Build.Button("Setup", canvas, "Ouvre la page de configuration", m.setup).gameObject;
            Build.Button("Fullscreen", canvas, "Active ou désactive le mode plein écran", m.onfullscreenmode);
            Build.Button("Quit", canvas, "Retour vers la page de connexion", m.onquit);
            m.startingpanel = Panel("Starting", canvas, "Démarrage en cours...", null, null);
        }
    }
}
