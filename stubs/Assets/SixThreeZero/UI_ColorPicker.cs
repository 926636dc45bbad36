// Stand-in for the SixThreeZero colour picker asset, not available here.
// Display() keeps the open picker in UI_ColorPicker.current; the host picks a colour (Pick), moves the cursor
// (Preview) or cancels (Cancel).
using UnityEngine;
using UnityEngine.Events;

namespace SixThreeZero.UI
{
    public class UI_ColorPicker
    {
        // the open picker, null when none is shown
        public static UI_ColorPicker current;

        public Color32 initial;
        public bool option1, option2;
        public UnityAction<Color32> onOk, onChange;
        public UnityAction onCancel;

        public static void Display(Color32 initialColor, bool option1, bool option2, UnityAction<Color32> onOk,
            UnityAction<Color32> onChange, UnityAction onCancel)
        {
            current = new UI_ColorPicker { initial = initialColor, option1 = option1, option2 = option2, onOk = onOk, onChange = onChange, onCancel = onCancel };
        }

        // the user moves the cursor to a colour: onChange only, the picker stays open
        public static bool Preview(Color32 color)
        {
            if (current == null) return false;
            current.onChange?.Invoke(color);
            return true;
        }

        // the user chooses a colour and presses OK: onChange, then onOk, and the picker closes
        public static bool Pick(Color32 color)
        {
            UI_ColorPicker p = current;
            if (p == null) return false;
            p.onChange?.Invoke(color);
            if (current == p) current = null;
            p.onOk?.Invoke(color);
            return true;
        }

        // the user presses Cancel: onCancel, and the picker closes
        public static bool Cancel()
        {
            UI_ColorPicker p = current;
            if (p == null) return false;
            current = null;
            p.onCancel?.Invoke();
            return true;
        }
    }
}
