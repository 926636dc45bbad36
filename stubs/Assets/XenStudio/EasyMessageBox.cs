// Stand-in for the XenStudio EasyMessageBox asset, not available here.
// Show() keeps the box open (message, buttons, input fields, callbacks) in EasyMessageBox.open; the host answers it
// as a user would with EasyMessageBox.Answer.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace XenStudio.UI
{
    public enum Buttons { Button1 }
    public enum InAnimationTypes { Popup }
    public enum OutAnimationTypes { None }
    public enum MessageLayout { Horizontal }
    public enum MultipleCallBehaviours { ShowNewInstance }
    public enum DragTypes { TitleOnly }

    public class EasyMessageBox
    {
        // the boxes on screen, oldest first
        public static readonly List<EasyMessageBox> open = new List<EasyMessageBox>();

        public string message, title;
        public string[] buttons;                  // button texts, null where there is no button
        public UnityAction[] callbacks;
        public string[] placeholders;             // one per input field, empty when there are none
        public UnityAction<string, string> inputcallback;

        // One declaration serves the positional calls (30 arguments) and the named ones. The parameters that every
        // caller leaves null, false or at one value carry no meaning here and keep neutral names.
        public static EasyMessageBox Show(string message, string title = null, object arg3 = null, object arg4 = null,
            bool arg5 = false, object arg6 = null, string button1 = null, UnityAction callback1 = null, object arg9 = null,
            string button2 = null, UnityAction callback2 = null, object arg12 = null, object arg13 = null, object arg14 = null,
            object arg15 = null, object arg16 = null, bool arg17 = false, string inputplaceholder = null,
            string inputplaceholder2 = null, UnityAction<string, string> callback3 = null, Buttons defaultbutton = Buttons.Button1,
            InAnimationTypes inanimation = InAnimationTypes.Popup, object arg23 = null, object arg24 = null,
            OutAnimationTypes outanimation = OutAnimationTypes.None, object arg26 = null, MessageLayout layout = MessageLayout.Horizontal,
            MultipleCallBehaviours multiplecall = MultipleCallBehaviours.ShowNewInstance, DragTypes drag = DragTypes.TitleOnly,
            float arg30 = 0)
        {
            List<string> ins = new List<string>();
            if (inputplaceholder != null) ins.Add(inputplaceholder);
            if (inputplaceholder2 != null) ins.Add(inputplaceholder2);
            EasyMessageBox box = new EasyMessageBox
            {
                message = message, title = title, buttons = new[] { button1, button2 }, callbacks = new[] { callback1, callback2 },
                placeholders = ins.ToArray(), inputcallback = callback3
            };
            open.Add(box);
            return box;
        }

        // The user types the inputs and presses the button with that text on the newest open box that has one: the box
        // closes, then the button's callback runs; the first button also hands the inputs to the input callback.
        // False when no open box has such a button.
        public static bool Answer(string buttonText, params string[] inputs)
        {
            for (int i = open.Count - 1; i >= 0; i--)
            {
                EasyMessageBox box = open[i];
                int k = Array.FindIndex(box.buttons, b => b != null && string.Equals(b, buttonText, StringComparison.OrdinalIgnoreCase));
                if (k < 0) continue;
                open.RemoveAt(i);
                string[] v = new string[2];
                for (int j = 0; j < 2; j++) v[j] = inputs != null && j < inputs.Length ? inputs[j] : "";
                run(() => box.callbacks[k]?.Invoke());
                if (k == 0 && box.inputcallback != null) run(() => box.inputcallback(v[0], v[1]));
                return true;
            }
            return false;
        }

        // a callback's exception is logged, as a Unity button click logs it
        static void run(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
