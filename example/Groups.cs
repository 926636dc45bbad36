// Scene 7 "groups", behind the licence check: the table of the account's groups of pupils and their rights
// (mainscriptgrps).
using UnityEngine;

namespace Example
{
    public static partial class Scenes
    {
        static void GroupsScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            mainscriptgrps s = main.AddComponent<mainscriptgrps>();
            s.xyz = main.AddComponent<xyz>();
            SignedIn(s.xyz);
            new Table(canvas).Wire(s);
            Build.Button("Refresh", canvas, "Mettre à jour", s.refresh);
            Build.Button("Import", canvas, "Importer", s.onimport);
            Build.Button("Quit", canvas, "Retourne au menu de configuration", s.quit);
        }
    }
}
