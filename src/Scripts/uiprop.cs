/*
 * Property-panel row that holds a colour and works with the shared colour picker. It also starts
 * geometry and image loading from its buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SixThreeZero.UI;

public class uiprop: MonoBehaviour
{
	public Text title;
	public InputField[] IFs;
	public Toggle[] TGs;
	public Image[] IMs;
	public Color32 col;
	Color32 saveColor;
	public static GameObject activeo;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	/// <summary>
	/// Passes the colour to the props component four levels up, together with the first image.
	/// </summary>
	public void OnColorChanged(Color32 c)
	{
		col = c;
		transform.parent.parent.parent.parent.GetComponent<props>().oncolorchange(c, IMs[0]);
	}

	public void OnColorChange(Color32 c)
	{
		col = c;
	}

	public void OnColorCancel()
	{
		col = saveColor;
	}

	/// <summary>
	/// Saves the colour so that OnColorCancel can restore it.
	/// </summary>
	public void getcolor()
	{
		saveColor = col;
		UI_ColorPicker.Display(saveColor, true, false, OnColorChanged, OnColorChange, OnColorCancel);
	}

	public void onbutton()
	{
		subgeometrycustom.loadgeometry();
	}
	public void onbutton2()
	{
		// Records the pressed button in a static field before loading starts.
		activeo = EventSystem.current.currentSelectedGameObject;
		subbasicbody.loadvignette();
	}
}
