using UnityEngine;

// Codey's LED matrix: shows a text on its TextMesh. Two characters fit; a longer text scrolls through, a character
// every 0.25 s, and each time it has been shown through, codeyrocky's "show ... until done" block may go on.
public class ledmatrix : MonoBehaviour {
    public string curstring = "";
    float shift;
    public void settext(string s) {
        curstring = s;
        shift = 0;
        show();
    }
    void FixedUpdate() {
        if (curstring.Length < 3) return;
        shift += Time.fixedDeltaTime / 0.25f;
        if (shift >= curstring.Length + 1) {
            shift = 0;
            GetComponentInParent<codeyrocky>().waitdisplaystrdone = 0;
        }
        show();
    }
    void show() {
        GetComponent<TextMesh>().text = curstring.Length < 3 ? curstring : (curstring + "  ").Substring((int)shift, 2);
    }
}
