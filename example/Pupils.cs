// Scene 6 "pupils", behind the licence check: the table of the account's pupils with their challenges (mainscript).
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    public static partial class Scenes
    {
        static void PupilsScene()
        {
            Transform canvas = Build.Canvas().transform;
            GameObject main = Build.Object("Main");
            mainscript s = main.AddComponent<mainscript>();
            s.xyz = main.AddComponent<xyz>();
            SignedIn(s.xyz);
            new Table(canvas).Wire(s);
            s.filter = Build.Input("Filter", canvas, "Filtre");
            Build.Button("Refresh", canvas, "Filtre", s.refresh);
            Build.Button("Import", canvas, "Importer", s.onimport);
            Build.Button("Export", canvas, "Exporter", s.onexport);
            Build.Button("DeleteAll", canvas, "Tout effacer", s.ondeleteall);
            Build.Button("Quit", canvas, "Retourne au menu de configuration", s.quit);
        }

        // What the pupils and groups screens share: the connection code, the column titles, the rows, the models of a
        // title, a row, its cells and its buttons (inactive under Models, as prefabs are never on screen), the loading
        // panel and the importing line. A row is Rows/N, its cells Rows/N/0.., its buttons Rows/N/LAST/Val and Del.
        class Table
        {
            public InputField code;
            public GameObject columns, content, title, line, cell, toggle, buttons, open, loading;
            public Text importing;

            public Table(Transform canvas)
            {
                Build.Text("CodeLabel", canvas, "Code à communiquer à vos utilisateurs");
                code = Build.Input("Code", canvas);
                columns = Build.Object("Columns", canvas, typeof(RectTransform));
                content = Build.Object("Rows", canvas, typeof(RectTransform));
                Transform models = Build.Object("Models", canvas, typeof(RectTransform)).transform;
                models.gameObject.SetActive(false);
                title = Build.Input("Title", models).gameObject;
                line = Build.Object("Line", models, typeof(RectTransform), typeof(HorizontalLayoutGroup));
                cell = Build.Input("Cell", models).gameObject;
                toggle = Build.Toggle("Check", models, null).gameObject;
                foreach (GameObject g in new[] { cell, toggle }) { g.AddComponent<dataref>(); g.AddComponent<LayoutElement>(); }
                buttons = Buttons("Buttons", models, true);
                open = Buttons("Open", models, false);
                loading = Panel("Loading", canvas, "Chargement en cours...", null, null);
                importing = Build.Text("Importing", canvas, "");
                importing.gameObject.SetActive(false);
            }

            // the screen's fields of the same names in both screens (the groups' one alone has a toggle model)
            public void Wire(MonoBehaviour s)
            {
                string[] fields = { "subuserscode", "colcontent", "content", "colnamemodel", "linemodel", "ifmodel", "togglemodel", "buttonsemodel", "buttonsemodel2", "loading", "Immporting" };
                object[] values = { code, columns, content, title, line, cell, toggle, buttons, open, loading, importing };
                for (int i = 0; i < fields.Length; i++) s.GetType().GetField(fields[i])?.SetValue(s, values[i]);
            }

            // validate (or open) and delete; a button's label is its own graphic, as the screens relabel a hidden one
            static GameObject Buttons(string name, Transform parent, bool del)
            {
                GameObject g = Build.Object(name, parent, typeof(RectTransform), typeof(dataref), typeof(LayoutElement));
                buts b = g.AddComponent<buts>();
                b.val = Build.Object("Val", g.transform, typeof(RectTransform), typeof(Button), typeof(Text));
                if (del) b.del = Build.Object("Del", g.transform, typeof(RectTransform), typeof(Button), typeof(Text));
                return g;
            }
        }
    }
}
