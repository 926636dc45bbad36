// The simulation scene's program editor (iseditor on Canvas/Editor): the block canvas (display on the AltSDK2 paint
// surface), the Python script with its completion, the mode buttons, the slot's field and option list, the variable
// panels, the program's run/stop buttons, and Canvas/Edit that opens it on the system.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using AltSDK2.Runtime.IGUI;
using TMPro;

namespace Example
{
    public static partial class Scenes
    {
        static void EditorPanel(talsaromain main, iseditor editor, GameObject system)
        {
            Transform t = editor.transform;
            main.editor = editor;
            GameObject view = Build.Object("BlockView", t, typeof(RectTransform), typeof(AltSDK2DrawingPaint));
            main.blocks = view.AddComponent<display>();
            editor.pythonprog = Build.TmpInput("Python", t);
            editor.pythonprog.lineType = TMP_InputField.LineType.MultiLineNewline;
            editor.pythonprog.onFocusSelectAll = false;
            editor.pythonprog.onValueChanged.AddListener(s => editor.onmodifyscript());
            completion c = editor.pythonprog.gameObject.AddComponent<completion>();
            c.prog = editor.pythonprog;
            c.syntaxhl = Build.TmpInput("Syntax", t);
            c.completionwindow = Build.Object("Completion", t, typeof(RectTransform));
            c.complist = Build.TmpText("List", c.completionwindow.transform, "");
            c.help = Build.TmpText("Help", c.completionwindow.transform, "");
            c.completionwindow.SetActive(false);
            editor.toshowinblockmode = new[] { view };
            editor.toshowinscriptmode = new[] { editor.pythonprog.gameObject, c.syntaxhl.gameObject };
            editor.blocks = Build.Button("Blocks", t, null, editor.onblock);
            editor.script = Build.Button("Script", t, null, editor.onscript);
            editor.blockandscript = Build.Button("Both", t, null, editor.onblockandscript);
            editor.blockbutton = editor.blocks.gameObject;
            editor.blockandscriptbutton = editor.blockandscript.gameObject;
            // the slot's field and option list, under the object telling whether the pointer is over the list's scrollbar
            Transform user = Build.Object("UserInput", t, typeof(RectTransform), typeof(userinput)).transform;
            InputField value = Build.Input("Value", user);
            value.onValueChanged.AddListener(s => editor.editvaluechange());
            value.onEndEdit.AddListener(s => editor.editvalueenter());
            editor.uservalinput = value.gameObject;
            Dropdown options = Build.Dropdown("Options", user, new string[0], v => editor.optionvaluechange());
            RectTransform template = Build.Object("Template", options.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            options.itemText = Build.Text("Label", Build.Toggle("Item", template, null).transform, "");
            options.template = template;
            template.gameObject.SetActive(false);
            editor.userdropdown = options.gameObject;
            // the variable panels
            editor.addavariable = Build.Object("AddVariable", t, typeof(RectTransform));
            editor.variablename = Build.Input("Name", editor.addavariable.transform);
            editor.variablename.onValueChanged.AddListener(s => editor.addavariablechanged());
            editor.addavariableokbutton = Build.Button("OK", editor.addavariable.transform, "OK", editor.addaviableok).gameObject;
            Build.Button("Cancel", editor.addavariable.transform, "Cancel", editor.addaviablecancel);
            editor.editavariable = Build.Object("EditVariable", t, typeof(RectTransform));
            editor.editvariablename = Build.Input("Name", editor.editavariable.transform);
            editor.editvariablename.onValueChanged.AddListener(s => editor.editavariablechanged());
            editor.oldvariablename = Build.Text("Old", editor.editavariable.transform, "");
            editor.editavariableokbutton = Build.Button("OK", editor.editavariable.transform, "OK", editor.editaviableok).gameObject;
            Build.Button("Delete", editor.editavariable.transform, "Delete", editor.editaviabledelete);
            Build.Button("Cancel", editor.editavariable.transform, "Cancel", editor.editaviablecancel);
            // the on-screen keys, which slide in while a field is edited; the pointer over them keeps the field open
            editor.keys = Build.Object("Keys", t, typeof(RectTransform));
            editor.keys.transform.position = new Vector3(0, -401, 0);
            EventTrigger over = editor.keys.AddComponent<EventTrigger>();
            foreach (var (type, call) in new[] { (EventTriggerType.PointerEnter, (UnityEngine.Events.UnityAction)editor.OnOver), (EventTriggerType.PointerExit, editor.OnEndOver) })
            {
                EventTrigger.Entry e = new EventTrigger.Entry { eventID = type };
                e.callback.AddListener(d => call());
                over.triggers.Add(e);
            }
            foreach (string k in new[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", ".", "-", "backspace", "Enter" })
                Build.Button(k, editor.keys.transform, k, () => editor.OnB(k));
            foreach (GameObject g in new[] { value.gameObject, options.gameObject, editor.addavariable, editor.editavariable, editor.keys }) g.SetActive(false);
            // the selected system's own run/stop while the simulation runs
            editor.prognotrunning.AddComponent<Button>().onClick.AddListener(editor.run);
            editor.progrunning.AddComponent<Button>().onClick.AddListener(editor.stop);
            Build.Button("Edit", editor.transform.parent, null, () => main.openeditor(system));
        }
    }
}
