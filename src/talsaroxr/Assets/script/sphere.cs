/*
 * Lets the user recolour this object's material with a colour picker and adds that colour to the
 * msystem save, load and clone hooks registered in Start. Every colour change sets uidirty, so
 * Update copies the current colour to the bodycolor image once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;
using SixThreeZero.UI;

using TMPro;

using UnityTest;
using Button = UnityEngine.UI.Button;
using Dropdown = UnityEngine.UI.Dropdown;
using Image = UnityEngine.UI.Image;
using InputField = UnityEngine.UI.InputField;
using Text = UnityEngine.UI.Text;

public class sphere : MonoBehaviour
{
	public Image bodycolor;
	bool uidirty;
	bool run;
	bool manual;
	Color32 saveColor;
	msystem M;
	
	
	public void OnColorChanged(Color32 col)
	{
		dosetbodycolor(col);
		talsaromain.scenechanged=true;
		talsaromain.pleaseenableinteract=true;
	}

	/// <summary>
	/// Gives a live preview while the picker is open; unlike OnColorChanged, it does not mark the
	/// scene changed or re-enable interaction.
	/// </summary>
	public void OnColorChange(Color32 col)
	{
		dosetbodycolor(col);
	}

	public void OnColorCancel()
	{
		dosetbodycolor(saveColor);
		talsaromain.pleaseenableinteract=true;
	}

	
	/// <summary>
	/// Keeps the current colour so cancel can restore it, and disables interaction until confirm or
	/// cancel re-enables it.
	/// </summary>
	public void setbodycolor()
	{
		saveColor=getbodycolor();
		talsaromain.pleasedisableinteract=true;	
		UI_ColorPicker.Display(saveColor,true,false,
			new UnityAction<Color32>(OnColorChanged),
			new UnityAction<Color32>(OnColorChange),
			new UnityAction(OnColorCancel)
		);

	}

	Color32 getbodycolor()
	{
		return ((Color32)GetComponent<Renderer>().material.GetColor("_Color"));
	}



	public bool save(ref byte[] buff)
	{
		talsaromain.push(ref buff,4);
		Color32 co=getbodycolor();
		talsaromain.push(ref buff,co);
		
		return true;
	}

	void dosetbodycolor(Color32 col)
	{
		uidirty=true;
		talsaromain.applymatcol(GetComponent<Renderer>().material,col);
	}

	
	/// <summary>
	/// Returns false and leaves the colour unchanged when pop cannot read a colour.
	/// </summary>
	public bool load(ref byte[] buff, ref int pos)
	{
		
		Color32 tmp=new Color32(0,0,0,0);
		if (talsaromain.pop(ref buff,ref pos,ref tmp)) 
		{
			dosetbodycolor(tmp);
			return true;
		}
		
		return false;


	}
	
	public void clone(msystem m)
	{
		dosetbodycolor(m.gameObject.GetComponent<sphere>().getbodycolor());
		uidirty=true;
	}
	


   
    // Start is called before the first frame update
    void Start()
    {
	    uidirty=true;
	    M=gameObject.GetComponent<msystem>();
	    if (M) 
	    {
		    M.externload += load;
		    M.externsave += save;
		    M.externclone += clone;
	    }
	    
    }

    // Update is called once per frame
    void Update()
    {
	    if (uidirty)
	    {
		    bodycolor.color=getbodycolor();
		    uidirty=false;
	    }
    }
}
