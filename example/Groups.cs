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
            Table t = new Table(canvas);
            s.subuserscode = t.code;
            s.content = t.content;
            s.colcontent = t.columns;
            s.colnamemodel = t.title;
            s.linemodel = t.line;
            s.ifmodel = t.cell;
            s.togglemodel = t.toggle;
            s.buttonsemodel = t.buttons;
            s.buttonsemodel2 = t.open;
            s.loading = t.loading;
            s.Immporting = t.importing;
            Build.Button("Refresh", canvas, "Mettre à jour", s.refresh);
            Build.Button("Import", canvas, "Importer", s.onimport);
            Build.Button("Quit", canvas, "Retourne au menu de configuration", s.quit);
        }
    }
}
