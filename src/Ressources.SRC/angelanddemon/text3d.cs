/*
 * Shows 3D text whose string comes from an input field and whose color comes from a color picker.
 * Edits only set dirty flags; FixedUpdate then writes the converted text to the TextMesh and syncs
 * the swatch and input field back. An msystem on the same object carries the color and text
 * through its load, save and clone events.
 */
using UnityEngine;

public class text3d : MonoBehaviour {
	public TextMesh TM;
	public UnityEngine.UI.Image textcolor;
	public UnityEngine.UI.InputField IF;
	private msystem M;

	private string thetext="";

	bool textdirty;
	bool uidirty;
	public void show(bool show) {
		TM.gameObject.SetActive (show);
	}

	public GameObject anytime;
	Color32 saveColor;
	void Start () {
		uidirty = true;
		M = gameObject.GetComponent<msystem> ();
		if (M) {
			M.externload+= new msystem.is_externload (load);
			M.externsave+= new msystem.is_externsave (save);
			M.externclone+= new msystem.is_externclone (clone);
		}
	}

	public void OnColorChanged(Color32 col) {
		TM.color = col; uidirty = true;
		talsaromain.scenechanged = true;
		talsaromain.pleaseenableinteract = true;
	}
	public void OnColorChange(Color32 col) {
		TM.color = col;
	}
	public void OnColorCancel() {
		TM.color = saveColor;
		talsaromain.pleaseenableinteract = true;
	}
	
	public void setbodycolor() {
		saveColor = TM.color;
		// Keeps the current color so OnColorCancel can restore it. Live picks through
		// OnColorChange only preview the color, while OnColorChanged also flags the scene as
		// changed.
		talsaromain.pleasedisableinteract = true;
		SixThreeZero.UI.UI_ColorPicker.Display(saveColor,true,false,OnColorChanged,OnColorChange,OnColorCancel);
		
	}
	
	
	public void settext() {
		thetext = IF.text;
		textdirty = true;
	}
	
	void FixedUpdate () {
		
		if (textdirty) {textdirty= false; TM.text = talsaromain.tolanguagespecific2(thetext);}
		if (uidirty) {
			textcolor.color = TM.color;
			IF.text = thetext;
			uidirty = false;
			
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}



	public bool save(ref byte [] buff)
	{
		// The leading size counts 4 + 4 bytes plus two per character, so the text "Hi" records 12.
		talsaromain.push (ref buff, 4+4+thetext.Length*2);
		Color32 txt0color = TM.color;
		talsaromain.push (ref buff, txt0color);
		talsaromain.push (ref buff, thetext);
		return true;
	}

	/// <summary>
	/// Reads the color, then the text, in the same order save writes them. If the text pop fails,
	/// it returns false with the color already applied.
	/// </summary>
	public bool load(ref byte [] buff,ref int pos)
	{
		Color32 col = new Color32 (0, 0, 0, 0);
		if (talsaromain.pop (ref buff, ref pos, ref col)) {
			TM.color = col;
			string th = "";
			if (talsaromain.pop (ref buff, ref pos, ref th)) {
				thetext = th;
				textdirty = true;
				uidirty = true;
				return true;
			}
		}


		return false;
	}

	public void clone(msystem m) {
		TM.color = m.gameObject.GetComponent<text3d> ().TM.color;
		thetext = m.gameObject.GetComponent<text3d> ().thetext;
		textdirty = true;
		uidirty = true;
	}
}
