/*
 * Runs a block-based program editor in Unity. Each frame it hit-tests the pointer against palette
 * blocks (piPis) and the program's laid-out blocks (iPisP). From there the user can drag a palette
 * block into the program, move a program block, snap it into an empty value slot or after or
 * inside another block, or edit a slot's text or drop-down value through overlay widgets. The
 * program is INTER.myiS, whose _iSis entries link to each other by list index through
 * before/after/after2/after3 and valueof/valuesblock. Every structural edit bumps changed, and the
 * next Update rebuilds the script text with topython. Static helpers save a program to a hex
 * string and load it back, and cout appends to a console that keeps at most maxline lines.
 */
using AltSDK2;
using AltSDK2.Runtime.Drawing;
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Color = UnityEngine.Color;

/// <summary>
/// Nearly all editor state is held in public static fields, so every instance of this component
/// shares it. init, called from Start, copies the instance's mode buttons and console into static
/// fields so that static methods can reach them.
/// </summary>
public class iseditor : MonoBehaviour
{
	/// <summary>
	/// One-based palette category; a click on category tab i sets it to i+1.
	/// </summary>
	public static int curcat=1;
	/// <summary>
	/// Zoom factors. Update keeps progscale equal to palettescale and clamps both to the range 0.1
	/// to 2.
	/// </summary>
	public static float palettescale=0.5f, progscale=0.5f;
	/// <summary>
	/// Any positive value makes the next Update regenerate the script text with topython and reset
	/// the counter to 0.
	/// </summary>
	public static int changed=0;

	/// <summary>
	/// Interpreter whose myiS is the program being edited. Update stops right after refreshing the
	/// run indicators when this is null.
	/// </summary>
	public interpretor INTER;
	public Button blockandscript;
	public Button blocks, script;
	/// <summary>
	/// Objects shown or hidden as a group by onblock, onscript and onblockandscript.
	/// </summary>
	public GameObject[] toshowinblockmode, toshowinscriptmode;

	/// <summary>
	/// Static copies of the instance fields, set in init, so that static setmode and
	/// switchtopurescriptmode can change them.
	/// </summary>
	private static Button sblockandscript, sblocks, sscript;
	private static GameObject sblockbutton, sblockandscriptbutton;

	public static int donteraseprog=0;
	/// <summary>
	/// 1 while the pointer is inside the palette hit area or a palette item is selected; a change
	/// triggers a redraw.
	/// </summary>
	public static int overpalette=0;
	/// <summary>
	/// Index into iscratch.iSis of the hovered palette block, or -1.
	/// </summary>
	public static int curselectedpaletteitem=-1;
	/// <summary>
	/// Index into INTER.myiS._iSis of the hovered program block, or -1.
	/// </summary>
	public static int curselectedprogitem=-1;
	/// <summary>
	/// Layout entries for palette blocks. Each carries the block index, its rectangle and per-slot
	/// geometry in iSus. This class only reads them, for hit-testing.
	/// </summary>
	public static List<iscratch._iPi> piPis=new List<iscratch._iPi>();
	public static List<iscratch._iPi> iPis=new List<iscratch._iPi>();
	/// <summary>
	/// Layout entries for program blocks; each index field points into INTER.myiS._iSis.
	/// </summary>
	public static List<iscratch._iPi> iPisP=new List<iscratch._iPi>();
	/// <summary>
	/// Clickable palette entries. An id of 4096 opens the add-variable dialog, and a larger id
	/// opens the edit dialog for a variable.
	/// </summary>
	public static List<iscratch._iUi> iUis=new List<iscratch._iUi>();
	/// <summary>
	/// Set to 1 just before Update writes generated text into pythonprog, so onmodifyscript treats
	/// that change as generated rather than typed.
	/// </summary>
	public static int disablescriptwarning=0;
	public static bool scriptwarningdisplayed=false;

	/// <summary>
	/// Index into iscratch.iSis of the palette block being dragged, or -1; movingitem is the same
	/// for a program block being moved.
	/// </summary>
	public static int dragingitem=-1;
	/// <summary>
	/// Index into iUis under the pointer; curselectedpalettecat is an index into iscratch._iScs.
	/// </summary>
	public static int curselectedui=-1;
	public static int curselectedpalettecat=-1;
	public static int movingitem=-1;
	/// <summary>
	/// Set to 1 after a variable is renamed or deleted; it is not read in this class.
	/// </summary>
	public static int forcepaletteupdate=0;
	public static bool purescript=false;
	public GameObject blockbutton, blockandscriptbutton;

	/// <summary>
	/// Scroll state. Each offset is clamped to the range 0 to max minus the visible extent.
	/// scrolly, scrollprogx and scrollprogy store the pointer position plus the offset at press
	/// time, so while dragging, offset = stored value − pointer. Example: a press at y=300 with
	/// offset 40 stores 340; moving to y=250 gives an offset of 90.
	/// </summary>
	public static int canscrollpalettey=0;
	public static int offsetscrollpalettey=0;
	public static int maxpalettey=0;
	public static int scrollingpalette=0;
	public static int scrolly=0;
	public static int canscrollprogx=0;
	public static int canscrollprogy=0;
	public static int offsetscrollprogx=0;
	public static int maxprogx=0;
	public static int offsetscrollprogy=0;
	public static int maxprogy=0;
	public static int scrollingprogx=0;
	public static int scrollingprogy=0;
	public static int scrollprogx=0;
	public static int scrollprogy=0;
	/// <summary>
	/// Drag and move positions in unscaled block units: position = start + pointer/scale −
	/// pointer-at-press/scale. Example: at scale 0.5, a press at x=100 stores 200; the pointer
	/// moves to 150 (300 unscaled), so dragx = dragxstart + 100.
	/// </summary>
	public static int dragxstart=0;
	public static int dragystart=0;
	public static int dragx=0;
	public static int dragy=0;
	public static int dragmousex=0;
	public static int dragmousey=0;
	public static int movexstart=0;
	public static int moveystart=0;
	public static int movex=0;
	public static int movey=0;
	public static int movemousex=0;
	public static int movemousey=0;
	/// <summary>
	/// Snap target recomputed every frame while dragging (plain names) or moving (…prog names).
	/// Area 1 links through after, 2 through after2 (the enclosed body) and 3 through after3 (the
	/// else body). The value* fields name a block and slot index for value drops.
	/// </summary>
	public static int possiblelandingbeforeitem=-1;
	public static int possiblelandingitemarea=0;
	public static int possiblelandingx=0;
	public static int possiblelandingy=0;
	public static int possiblelandingbeforeitemprog=-1;
	public static int possiblelandingxprog=0;
	public static int possiblelandingyprog=0;
	public static int possiblelandingvalueitem=-1;
	public static int possiblelandingvaluepositem=-1;
	public static int possiblelandingitem=-1;
	public static int possiblelandingitemprog=-1;
	public static int possiblelandingvalueprogitem=-1;

	/// <summary>
	/// 1 between mouse press and release; scrolling follows the pointer only while it is set.
	/// </summary>
	private int lbuttondown=0;
	/// <summary>
	/// 0 when no overlay is open, 1 while the text field is open, 4 while the drop-down is open.
	/// </summary>
	private int editing=0;
	private int lastoverpalette=0;
	/// <summary>
	/// Slot under the pointer: 0 none, 1 a palette value, 2 a program value. editablex to
	/// editablecy give its on-screen rectangle already multiplied by the scale. editableitem and
	/// editableitemvaluepos name the block and the slot index.
	/// </summary>
	public static int editable=0;
	public static int editablex=0;
	public static int editabley=0;
	public static int editablecx=0;
	public static int editablecy=0;
	public static int editableitem=0;
	public static int editableitemvaluepos=0;
	/// <summary>
	/// Slot value when the edit opened; closeedit(0) writes it back for palette values.
	/// </summary>
	public static string editsavevalue;

	public GameObject uservalinput, userdropdown;

	/// <summary>
	/// A value of 1 or 2 asks Update to resize the open text field for a palette or program slot.
	/// The matching count delays this by three Update calls. The drop-down pair works the same way.
	/// </summary>
	public static int pleaseupdateedit=0;
	public static int pleaseupdateeditcount=0;
	public static int pleaseupdatedropdown=0;
	public static int pleaseupdatedropdowncount=0;

	/// <summary>
	/// On-screen keyboard panel that FixedUpdate slides up while text is edited and down otherwise.
	/// </summary>
	public GameObject keys, helpaddblock, helpzoom, helpmoveblock;

	/// <summary>
	/// 0 shows blocks and script, 1 shows the script only, 2 shows blocks only; run does nothing in
	/// mode 1.
	/// </summary>
	public static int progmode=1;
	private int G;

	public TMP_InputField pythonprog;
	/// <summary>
	/// Last generated script text, restored by oncancel.
	/// </summary>
	private string lastprog;
	public GameObject running, notrunning, progrunning, prognotrunning;
	/// <summary>
	/// When true, Update ignores the wheel, touches and mouse buttons and treats the pointer as
	/// (0,0).
	/// </summary>
	public static bool disable=false;

	public GameObject addavariable, addavariableokbutton;
	public InputField variablename;

	public GameObject editavariable, editavariableokbutton;
	public InputField editvariablename;
	public Text oldvariablename;

	/// <summary>
	/// Set to 10 by iS_load when a stored built-in id is not found in iscratch.iSis; not read here.
	/// </summary>
	public static int postloadprocessrequired=0;

	/// <summary>
	/// Caret and selection of the text field as last recorded by FixedUpdate. They are reapplied
	/// before an on-screen key is delivered.
	/// </summary>
	private int caretpos=0, anchorpos=0, focuspos=0;
	/// <summary>
	/// FixedUpdate steps left before pleaseaddstring is sent to the field. over is 1 while the
	/// pointer is over the keyboard. clicked forces one caret recording.
	/// </summary>
	private int pleaseset=0;
	private string pleaseaddstring;
	private int over=0;
	private int clicked=0;
	public TMP_InputField console;
	private static TMP_InputField sconsole;
	/// <summary>
	/// 1 while the pointer is pressed on the script editor. Zoom, hover detection, press handling
	/// and opening an edit are all skipped then.
	/// </summary>
	private int onpeditor=0;

	/// <summary>
	/// Pushes depth values down from item, recursing through every link. An after successor gets
	/// the same enclosedlevel, and an after2 or after3 body gets one more. A value block keeps
	/// enclosedlevel and gets valueoflevel plus one. Example: a root at -1 gives its body block 0,
	/// and a value inside that body gets enclosedlevel 0 and valueoflevel 0 when the body's is -1.
	/// The links must not form a cycle, or the recursion never ends.
	/// </summary>
	private void updatedeeplevel(int item)
	{
		int after=INTER.myiS._iSis[item].after;
		if(after!=-1)
		{
			iscratch._iSi _iSi=INTER.myiS._iSis[after];
			_iSi.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel;
			INTER.myiS._iSis[after]=_iSi;
			updatedeeplevel(after);
		}
		int after2=INTER.myiS._iSis[item].after2;
		if(after2!=-1)
		{
			iscratch._iSi _iSi=INTER.myiS._iSis[after2];
			_iSi.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel+1;
			INTER.myiS._iSis[after2]=_iSi;
			updatedeeplevel(after2);
		}
		int after3=INTER.myiS._iSis[item].after3;
		if(after3!=-1)
		{
			iscratch._iSi _iSi=INTER.myiS._iSis[after3];
			_iSi.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel+1;
			INTER.myiS._iSis[after3]=_iSi;
			updatedeeplevel(after3);
		}
		int n=INTER.myiS._iSis[item].valuesblock.Count;
		for(int I=0;I<n;I++)
		{
			int v=INTER.myiS._iSis[item].valuesblock[I];
			if(v!=-1)
			{
				iscratch._iSi _iSi=INTER.myiS._iSis[v];
				_iSi.enclosedlevel=INTER.myiS._iSis[item].enclosedlevel;
				_iSi.valueoflevel=INTER.myiS._iSis[item].valueoflevel+1;
				INTER.myiS._iSis[v]=_iSi;
				updatedeeplevel(v);
			}
		}
	}

	/// <summary>
	/// Finds root blocks and refreshes every depth from them. A root is any block that no other
	/// block references through after, after2, after3 or valuesblock. The parent search is
	/// quadratic in the block count.
	/// </summary>
	private void updatealldeeplevels()
	{
		int n=INTER.myiS._iSis.Count;
		List<int> rootitems=new List<int>();

		for(int I=0;I<n;I++)
		{
			int searchparent;
			for(searchparent=0;searchparent<n;searchparent++)
			{
				if(INTER.myiS._iSis[searchparent].after==I || INTER.myiS._iSis[searchparent].after2==I || INTER.myiS._iSis[searchparent].after3==I)
				{
					break;
				}
				else
				{
					int k=INTER.myiS._iSis[searchparent].valuesblock.Count;
					int n2;
					for(n2=0;n2<k;n2++)
					{
						if(INTER.myiS._iSis[searchparent].valuesblock[n2]==I)
						{
							break;
						}
					}
					if(n2!=k)
					{
						break;
					}
				}
			}
			// searchparent reaches n only when no block references I.
			if(searchparent==n)
			{
				rootitems.Add(I);
			}
		}
		n=rootitems.Count;
		for(int i=0;i<n;i++)
		{
			iscratch._iSi _iSi=INTER.myiS._iSis[rootitems[i]];
			// Roots start at -1 so that a root's first enclosed body gets level 0.
			_iSi.enclosedlevel= -1;
			_iSi.valueoflevel= -1;
			INTER.myiS._iSis[rootitems[i]]=_iSi;
			updatedeeplevel(rootitems[i]);
		}
	}

	/// <summary>
	/// Collects item and every block reachable from it through value slots and after, after2 and
	/// after3 into tobedeleted, with item first. Nothing is removed here; the caller deletes the
	/// indexes afterwards.
	/// </summary>
	private void recursivedelete(int item)
	{
		tobedeleted.Add(item);

		int n=INTER.myiS._iSis[item].valuesblock.Count;
		for(int I=0;I<n;I++)
		{
			int v=INTER.myiS._iSis[item].valuesblock[I];
			if(v!=-1)
			{
				recursivedelete(v);
			}
		}
		int after=INTER.myiS._iSis[item].after;
		if(after!=-1)
		{
			recursivedelete(after);
		}
		after=INTER.myiS._iSis[item].after2;
		if(after!=-1)
		{
			recursivedelete(after);
		}
		after=INTER.myiS._iSis[item].after3;
		if(after!=-1)
		{
			recursivedelete(after);
		}
	}

	/// <summary>
	/// Switches to blocks only, showing the block-mode objects and hiding the script-mode ones.
	/// </summary>
	public void onblock()
	{
		setmode(2);
		int n=toshowinblockmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinblockmode[i].SetActive(true);
		}
		n=toshowinscriptmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinscriptmode[i].SetActive(false);
		}
	}
	/// <summary>
	/// Shows both object groups with mode 0.
	/// </summary>
	public void onblockandscript()
	{
		setmode(0);
		int n=toshowinblockmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinblockmode[i].SetActive(true);
		}
		n=toshowinscriptmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinscriptmode[i].SetActive(true);
		}
	}
	/// <summary>
	/// Script only; setmode(1) also sets display.dontdraw.
	/// </summary>
	public void onscript()
	{
		setmode(1);
		int n=toshowinblockmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinblockmode[i].SetActive(false);
		}
		n=toshowinscriptmode.Length;
		for(int i=0;i<n;i++)
		{
			toshowinscriptmode[i].SetActive(true);
		}
	}

	/// <summary>
	/// Forces script-only mode and hides both block-mode buttons through the static copies. The
	/// buttons stay visible if init has not set those copies yet.
	/// </summary>
	public static void switchtopurescriptmode()
	{
		setmode(1);
		purescript=true;
		scriptwarningdisplayed=true;

		if(sblockbutton)
		{
			sblockbutton.SetActive(false);
		}
		if(sblockandscriptbutton)
		{
			sblockandscriptbutton.SetActive(false);
		}
	}

	/// <summary>
	/// Handler for changes to the script text. In script-only mode any change locks the editor into
	/// pure script and hides the block buttons.
	/// </summary>
	public void onmodifyscript()
	{
		completion.progchanged+=2;
		if(progmode==1)
		{
			scriptwarningdisplayed=true;
			if(blockbutton)
			{
				blockbutton.SetActive(false);
			}
			if(blockandscriptbutton)
			{
				blockandscriptbutton.SetActive(false);
			}
			purescript=true;
		}
		// A typed change, with no generated rewrite pending and no warning shown yet, only sets
		// the warning flag. Later changes or a generated rewrite fall to the else branch, where an
		// empty script brings block mode back and the rewrite flag is cleared.
		if(disablescriptwarning==0 && !scriptwarningdisplayed)
		{
			scriptwarningdisplayed=true;
		}
		else
		{
			if(pythonprog.text.Length==0)
			{
				purescript=false;
				scriptwarningdisplayed=false;
				if(blockbutton)
				{
					blockbutton.SetActive(true);
				}
				if(blockandscriptbutton)
				{
					blockandscriptbutton.SetActive(true);
				}
			}
			disablescriptwarning=0;
		}
	}

	/// <summary>
	/// Confirms pure script editing: switches to script only, hides both block buttons and focuses
	/// the script field.
	/// </summary>
	public void onok()
	{
		onscript();
		if(blockbutton)
		{
			blockbutton.SetActive(false);
		}
		if(blockandscriptbutton)
		{
			blockandscriptbutton.SetActive(false);
		}
		purescript=true;
		pythonprog.ActivateInputField();
	}

	/// <summary>
	/// Discards hand edits by restoring the last generated text. Clearing the flag lets the next
	/// typed change set it again.
	/// </summary>
	public void oncancel()
	{
		pythonprog.text=lastprog;
		scriptwarningdisplayed=false;
		pythonprog.ActivateInputField();
	}

	/// <summary>
	/// The chosen mode's button turns cyan and the other two turn white. display.dontdraw is true
	/// only for mode 1.
	/// </summary>
	static private void setmode(int m)
	{
		if(m==1)
		{
			display.dontdraw=true;
		}
		else
		{
			display.dontdraw=false;
		}
		progmode=m;
		if(sblockandscript)
		{
			ColorBlock cb;
			cb=sblockandscript.GetComponent<Button>().colors;
			cb.selectedColor=cb.normalColor=(m==0)? Color.cyan : Color.white;
			sblockandscript.GetComponent<Button>().colors=cb;
			cb=sscript.GetComponent<Button>().colors;
			cb.selectedColor=cb.normalColor=(m==1)? Color.cyan : Color.white;
			sscript.GetComponent<Button>().colors=cb;
			cb=sblocks.GetComponent<Button>().colors;
			cb.selectedColor=cb.normalColor=(m==2)? Color.cyan : Color.white;
			sblocks.GetComponent<Button>().colors=cb;
		}
	}

	/// <summary>
	/// Resets zoom, scrolling and mode to defaults, publishes the instance widgets into static
	/// fields and starts in mode 0.
	/// </summary>
	public void init()
	{
		palettescale=0.5f;
		progscale=0.5f;
		scrollingprogx=0;
		scrollingprogy=0;
		scrollingpalette=0;
		lbuttondown=0;
		curcat=1;

		sblockandscript=blockandscript;
		sblocks=blocks;
		sscript=script;
		sblockbutton=blockbutton;
		sblockandscriptbutton=blockandscriptbutton;
		sconsole=console;
		scriptwarningdisplayed=false;
		purescript=false;
		setmode(0);
		if(helpmoveblock)
		{
			helpmoveblock.SetActive(false);
		}
	}

	private void Start()
	{
		init();
	}

	/// <summary>
	/// Splits str on sep and drops empty pieces, e.g. "a;;b;" with ';' gives ["a","b"]. An empty
	/// string gives an empty list.
	/// </summary>
	private List<string> parse(string str, char sep)
	{
		List<string> l=new List<string>();
		string w="";
		for(int i=0,n=str.Length;i<=n;i++)
		{
			if(i==n || str[i]==sep)
			{
				if(w.Length>0)
				{
					l.Add(w);
				}
				w="";
			}
			else
			{
				w+=str[i].ToString();
			}
		}
		return l;
	}
	// yet another hack forced by lack of proper string
	private string replacesharp2(string s)
	{
		while(true)
		{
			int n=s.IndexOf("$SHARP$");
			if(n<0)
			{
				break;
			}
			s=s.Substring(0,n)+"#"+s.Substring(n+7);
		}
		return s;
	}

	/// <summary>
	/// Opens an overlay for the slot named by the editable fields. It returns at once when an edit
	/// is open and the script editor is pressed. Program slots with an options string open a
	/// drop-down unless forceinputtext is set; every other slot gets the text field. Both overlays
	/// are placed at the slot centre, with y flipped to Unity's bottom-up screen space. In player
	/// mode the position is multiplied by the parent's lossyScale.
	/// </summary>
	private void createedit(bool forceinputtext)
	{
		if(editing!=0 && onpeditor!=0)
		{
			return;
		}
		string value="";
		if(editable==1)
		{
			// Palette values are read from iscratch.iSis, the block templates, not from the
			// program.
			value=iscratch.iSis[editableitem].values[editableitemvaluepos];
			editsavevalue=value;
		}

		if(editable==2)
		{
			int n=iPisP.Count;
			int i;
			for(i=0;i<n;i++)
			{
				if((int) (iPisP[i].index)==editableitem)
				{
					break;
				}
			}
			// Give up when the program block has no layout entry to read slot options from.
			if(i==n)
			{
				return;
			}
			for(i=0;i<n;i++)
			{
				if((int) (iPisP[i].index)==editableitem)
				{
					break;
				}
			}
			if(i==n)
			{
				return;
			}
			if(forceinputtext==false && iPisP[i].iSus[editableitemvaluepos].options.Length>0)
			{
				// Options are ';'-separated and may carry "$SHARP$" markers in place of '#'.
				List<string> options=parse(replacesharp2(iPisP[i].iSus[editableitemvaluepos].options),';');

				Rectangle rk=display.screenrect;

				RectTransform rectdrop=userdropdown.GetComponent<RectTransform>();

				if(talsaromain.playermode)
				{
					Vector3 v3=userdropdown.transform.parent.transform.lossyScale;
					// Screen y = height − 30·progscale − editabley + 6. Example: height 800,
					// progscale 0.5 and editabley 100 give 691.
					rectdrop.transform.position=new Vector3(((editablex+editablecx/2))*v3.x,((rk.Height-30f*progscale)-editabley+6f)*v3.y);
				}
				else
				{
					rectdrop.transform.position=new Vector3(((editablex+editablecx/2)),((rk.Height-30f*progscale)-editabley+6f));
				}
				rectdrop.sizeDelta=new Vector2(200f, editablecy-6);

				Dropdown drop=userdropdown.GetComponent<Dropdown>();
				drop.ClearOptions();

				drop.AddOptions(options);

				int n2=options.Count;
				int j;
				for(j=0;j<n2;j++)
				{
					// Preselect the option equal to the current value, skipping the translated
					// edit entry.
					if(options[j]==INTER.myiS._iSis[editableitem].values[editableitemvaluepos])
					{
						if(options[j]!=((language.newlang=="fr")? "(edition...)" : "(edit...)"))
						{
							drop.SetValueWithoutNotify(j);
							break;
						}
					}
				}
				// No option matched, so the current value is appended as an extra option. It sits
				// at index n2 and is selected.
				if(j==n2)
				{
					List<string> options2=new List<string>();
					options2.Add(INTER.myiS._iSis[editableitem].values[editableitemvaluepos]);
					drop.AddOptions(options2);
					drop.SetValueWithoutNotify(j);
				}
				userdropdown.SetActive(true);
				drop.Show();

				// Mode 4 makes optionvaluechange commit the choice and the mouse release close the
				// list.
				editing=4;
				return;
			}
			else
			{
				if(INTER.myiS._iSis[editableitem].values.Count>editableitemvaluepos)
				{
					value=INTER.myiS._iSis[editableitem].values[editableitemvaluepos];
					editsavevalue=value;
				}
			}
		}

		Rectangle k=display.screenrect;

		RectTransform rect=uservalinput.GetComponent<RectTransform>();

		// Minimum box size is 50 by 20. Example: a 40 by 20 slot gives 30 by 14, raised to 50 by
		// 20.
		int ex=editablecx-10;
		int ey=editablecy-6;
		if(ex<50)
		{
			ex=50;
		}
		if(ey<20)
		{
			ey=20;
		}

		if(talsaromain.playermode)
		{
			Vector3 v3=uservalinput.transform.parent.transform.lossyScale;

			rect.transform.position=new Vector3(((editablex+editablecx/2))*v3.x,((k.Height-30f*progscale)-editabley+6f)*v3.y);
			rect.sizeDelta=new Vector2(ex, ey);
		}
		else
		{
			rect.transform.position=new Vector3(((editablex+editablecx/2)),((k.Height-30f*progscale)-editabley+6f));
			rect.sizeDelta=new Vector2(ex, ey);
		}

		uservalinput.SetActive(true);

		InputField inputfield=uservalinput.GetComponentInChildren<InputField>();
		// Font size is two thirds of the box height, e.g. 13 for a 20-high box.
		inputfield.textComponent.fontSize=ey*2/3;
		inputfield.text=value;
		inputfield.ActivateInputField();
		editing=1;
		// Asks Update to re-fit the box three calls later, using the current zoom.
		pleaseupdateedit=editable;
		pleaseupdateeditcount=3;
	}

	/// <summary>
	/// Ends editing of a slot. With validate 0 on a palette slot, the value saved at open time is
	/// written back and a redraw is requested. Program slots keep whatever was typed.
	/// </summary>
	private void closeedit(int validate)
	{
		if(validate==0 && editable==1)	// a palette value: its saved one back
		{
			if(editableitem<iscratch.iSis.Count && iscratch.iSis[editableitem].values.Count>editableitemvaluepos)
			{
				iscratch.iSis[editableitem].values[editableitemvaluepos]=editsavevalue;
				display.pleaseinvalidate++;
			}
		}
		editable=0;
	}

	/// <summary>
	/// Handler for a drop-down choice, read from the caption text. Picking the translated edit
	/// entry reopens the same slot as a free text field. Otherwise, in mode 4, the choice is stored
	/// in the program and counted as a change.
	/// </summary>
	public void optionvaluechange()
	{
		Dropdown drop=userdropdown.GetComponentInChildren<Dropdown>();
		if(!drop)
		{
			return;
		}
		Text text=drop.GetComponentInChildren<Text>();
		if(!text)
		{
			return;
		}
		if(text.text==language.gettranslation("(édition...)"))
		{
			closeedit(0);
			userdropdown.SetActive(false);
			editing=0;
			
			// closeedit cleared editable, so it is set back to 2 before reopening as text.
			editable=2;
			createedit(true);
			return;
		}
		if(editing==4)
		{
			changed++;
			INTER.myiS._iSis[editableitem].values[editableitemvaluepos]=text.text;
			display.pleaseinvalidate++;
			closeedit(0);
			userdropdown.SetActive(false);
		}
		userdropdown.SetActive(false);
		editing=0;
	}

	/// <summary>
	/// Writes each keystroke straight into the slot. Palette edits only redraw, while program edits
	/// also bump changed so the script is rebuilt. Both schedule a re-fit of the box.
	/// </summary>
	public void editvaluechange()
	{
		InputField input=uservalinput.GetComponentInChildren<InputField>();
		if(!input)
		{
			return;
		}
		if(editable==1)
		{
			iscratch.iSis[editableitem].values[editableitemvaluepos]=input.text;
			display.pleaseinvalidate++;
			pleaseupdateedit=1;
			pleaseupdateeditcount=3;
		}
		if(editable==2)
		{
			changed++;
			INTER.myiS._iSis[editableitem].values[editableitemvaluepos]=input.text;
			display.pleaseinvalidate++;
			pleaseupdateedit=2;
			pleaseupdateeditcount=3;
		}
	}

	/// <summary>
	/// Closes the text field on submit. It is ignored while the pointer is over the on-screen
	/// keyboard or any touch is active; the keyboard's Enter key goes through FixedUpdate instead.
	/// </summary>
	public void editvalueenter()
	{
		if(over==1)
		{
			return;
		}
		if(Input.touchCount>0)
		{
			return;
		}
		uservalinput.SetActive(false);
		editing=0;
		editable=0;
	}

	/// <summary>
	/// True when o2 is o1 or can be reached from o1 through after, after2 or after3; value slots
	/// are not followed. Update uses it to keep a moved block from snapping onto its own chain.
	/// </summary>
	private bool issamefamily(int o1, int o2)
	{
		if(o1==-1 || o2==-1)
		{
			return false;
		}
		if(o1==o2)
		{
			return true;
		}
		if(INTER.myiS._iSis[o1].after!=-1)
		{
			if(issamefamily(INTER.myiS._iSis[o1].after,o2))
			{
				return true;
			}
		}
		if(INTER.myiS._iSis[o1].after2!=-1)
		{
			if(issamefamily(INTER.myiS._iSis[o1].after2,o2))
			{
				return true;
			}
		}
		if(INTER.myiS._iSis[o1].after3!=-1)
		{
			if(issamefamily(INTER.myiS._iSis[o1].after3,o2))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Appends a copy of the palette template at dragingitem to the program and marks it changed.
	/// Its list fields are replaced by display.clonelist results. The caller finds the new block at
	/// index Count−1. It also swaps the add-block hint for the move-block hint.
	/// </summary>
	private void addblocktoprog(int block)
	{
		display.pleaseinvalidate++;
		changed++;
		if(helpaddblock)
		{
			helpaddblock.SetActive(false);
		}
		if(helpmoveblock)
		{
			helpmoveblock.SetActive(true);
		}
		iscratch._iSi _iSi=iscratch.iSis[dragingitem];
		_iSi.valuesblock=display.clonelist(_iSi.valuesblock);
		_iSi.values=display.clonelist(_iSi.values);
		_iSi.pcvalues=display.clonelist(_iSi.pcvalues);
		_iSi.isnum=display.clonelist(_iSi.isnum);
		_iSi.pccvalues=display.clonelist(_iSi.pccvalues);
		_iSi.varindex=display.clonelist(_iSi.varindex);
		INTER.myiS._iSis.Add(_iSi);
	}

	/// <summary>
	/// Runs on the fixed timestep. It slides the keyboard panel 50 units per step, up to y 201
	/// while the text field is open and down to −401 otherwise, where it is deactivated. From −401
	/// it reaches 201 in about thirteen steps.
	/// </summary>
	private void FixedUpdate()
	{
		if(editing==1)
		{
			if(keys)
			{
				keys.SetActive(true);
				if(keys.transform.position.y<200f)
				{
					keys.transform.position=new Vector3(
							       keys.transform.position.x,
							       keys.transform.position.y+50f,
							       keys.transform.position.z);
				}
				else
				{
					keys.transform.position=new Vector3(
							       keys.transform.position.x,
							       201f,
							       keys.transform.position.z);
				}
			}
		}
		else
		{
			if(keys)
			{
				if(keys.transform.position.y>-400f)
				{
					keys.transform.position=new Vector3(
							       keys.transform.position.x,
							       keys.transform.position.y-50f,
							       keys.transform.position.z);
				}
				else
				{
					keys.transform.position=new Vector3(
							       keys.transform.position.x,
							       -401f,
							       keys.transform.position.z);
					keys.SetActive(false);
				}
			}
		}
		InputField inputfield=null;
		if(uservalinput)
		{
			inputfield=uservalinput.GetComponentInChildren<InputField>();
		}
		// After an on-screen key, the saved caret and selection are reapplied on two steps. On the
		// last step the key is delivered: "Enter" closes the edit and anything else is sent as a
		// keyboard event.
		if(pleaseset>0 && inputfield)
		{
			inputfield.caretPosition=caretpos;
			inputfield.selectionAnchorPosition=anchorpos;
			inputfield.selectionFocusPosition=focuspos;
			pleaseset--;
			if(pleaseset==0)
			{
				if(pleaseaddstring!="")
				{
					if(pleaseaddstring=="Enter")
					{
						uservalinput.SetActive(false);
						editing=0;
						editable=0;
						over=0;

						closeedit(1);
					}
					else
					{
						inputfield.ProcessEvent(Event.KeyboardEvent(pleaseaddstring));
					}
				}
				inputfield.ForceLabelUpdate();
			}
		}
		else
		if((over==0) || (clicked==1))
		{
			clicked=0;
			if(inputfield)
			{
				if(caretpos!=inputfield.caretPosition || anchorpos!=inputfield.selectionAnchorPosition || focuspos!=inputfield.selectionFocusPosition)
				{
					caretpos=inputfield.caretPosition;
					anchorpos=inputfield.selectionAnchorPosition;
					focuspos=inputfield.selectionFocusPosition;
				}
			}
		}
	}

	/// <summary>
	/// Builds a block's text from its name's parsed parts. String parts are copied as they are.
	/// Value parts use the nested block's text when one is attached and the typed value otherwise.
	/// Bvalue parts contribute only a nested block. values and valuesblock are indexed by part
	/// position, so they must line up with the parts.
	/// </summary>
	private string blocktotext(int blk)
	{
		string cur="";

		List<iscratch._iSu> iSus=new List<iscratch._iSu>();
		iscratch.iS_parseblockname(INTER.myiS._iSis[blk].name,ref iSus);

		int n=iSus.Count;
		for(int i=0;i<n;i++)
		{
			int type=iSus[i].type;
			switch(type)
			{
			case iscratch.su.String:
				cur+=iSus[i].str;
				break;
			case iscratch.su.Value:
			{
				int v=INTER.myiS._iSis[blk].valuesblock[i];
				if(v==-1)
				{
					cur+=INTER.myiS._iSis[blk].values[i];
				}
				else
				{
					cur+=blocktotext(v);
				}
			}	break;
			case iscratch.su.Bvalue:
			{
				int v=INTER.myiS._iSis[blk].valuesblock[i];
				if(v!=-1)
				{
					cur+=blocktotext(v);
				}
			}	break;
			}
		}
		return cur;
	}


	/// <summary>
	/// Turns the program into indented text. At level 0 it scans every block and emits each chain
	/// whose head is a hat with no predecessor and no value owner. At higher levels it emits the
	/// chain starting at start, with one tab per level. Example: hat H, then statement A with body
	/// B and else body C, gives "H\nA\n\tB\nelse:\n\tC".
	/// </summary>
	private string topython(int level, int start)
	{
		string cur="";
		int first=0;
		int last=INTER.myiS._iSis.Count;

		if(level>0)
		{
			first=start;
			last=start+1;
		}
		for(int i=first;i<last;i++)
		{
			if(level>0 || (INTER.myiS._iSis[i].before==-1 && INTER.myiS._iSis[i].valueof==-1 && INTER.myiS._iSis[i].type==((int) iscratch.BLOCKTYPE.hat)))
			{
				int fromstart=i;
				do
				{
					if(cur.Length>0)
					{
						cur+="\n";
					}
					for(int l=0;l<level;l++)
					{
						cur+="\t";
					}
					cur+=blocktotext(fromstart);
					// if after2 then enclosing block
					if(INTER.myiS._iSis[fromstart].after2!=-1)
					{
						cur+="\n";
						cur+=topython(level+1,INTER.myiS._iSis[fromstart].after2);
					}
					// if else block
					if(INTER.myiS._iSis[fromstart].type==((int) iscratch.BLOCKTYPE.statement))
					{
						cur+="\n";
						for(int l=0;l<level;l++)
						{
							cur+="\t";
						}
						cur+="else:";
					}
					// if after3 then enclosing block for else part
					if(INTER.myiS._iSis[fromstart].after3!=-1)
					{
						cur+="\n";
						cur+=topython(level+1,INTER.myiS._iSis[fromstart].after3);
					}
					fromstart=INTER.myiS._iSis[fromstart].after;
				} while(fromstart!=-1);
			}
		}
		return cur;
	}

	/// <summary>
	/// OK is enabled only for a non-empty name that does not start with a digit and matches no
	/// existing variable; "2x" or an existing name keeps it disabled.
	/// </summary>
	public void addavariablechanged()
	{
		if(variablename.text.Length==0 || (variablename.text[0]>='0' && variablename.text[0]<='9'))
		{
			addavariableokbutton.SetActive(false);
		}
		else
		{
			int i;
			for(i=0;i<INTER.myiS._iVis.Count;i++)
			{
				if(INTER.myiS._iVis[i].name==variablename.text)
				{
					break;
				}
			}
			if(i==INTER.myiS._iVis.Count)
			{
				addavariableokbutton.SetActive(true);
			}
			else
			{
				addavariableokbutton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Adds the new variable as numeric with value 0.
	/// </summary>
	public void addaviableok()
	{
		addavariable.SetActive(false);
		iscratch._iVi vi;
		vi.name=variablename.text;
		vi.svalue="";
		vi.isnum=1;
		vi.value=0.0;
		INTER.myiS._iVis.Add(vi);
	}

	public void addaviablecancel()
	{
		addavariable.SetActive(false);
	}


	/// <summary>
	/// Same rule as for a new name. The old name counts as taken, so OK stays off until the name
	/// differs.
	/// </summary>
	public void editavariablechanged()
	{
		if(editvariablename.text.Length==0 || (editvariablename.text[0]>='0' && editvariablename.text[0]<='9'))
		{
			editavariableokbutton.SetActive(false);
		}
		else
		{
			int i;
			for(i=0;i<INTER.myiS._iVis.Count;i++)
			{
				if(INTER.myiS._iVis[i].name==editvariablename.text)
				{
					break;
				}
			}
			if(i==INTER.myiS._iVis.Count)
			{
				editavariableokbutton.SetActive(true);
			}
			else
			{
				editavariableokbutton.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Renames the first variable named oldname and returns quietly if there is none. Variable
	/// blocks whose second value equals oldname are rewritten, and so are blocks with ids above
	/// iscratch.VAR whose name equals oldname.
	/// </summary>
	private void iS_renamevariable(ref iscratch._iS iS, string oldname, string newname)
	{
		int n=iS._iVis.Count;
		int i;
		for(i=0;i<n;i++)
		{
			if(iS._iVis[i].name==oldname)
			{
				iscratch._iVi _iVi;
				_iVi=iS._iVis[i];
				_iVi.name=newname;
				iS._iVis[i]=_iVi;
				break;
			}
		}
		if(i==n)
		{
			return;
		}
		n=iS._iSis.Count;
		for(i=0;i<n;i++)
		{
			uint id=iS._iSis[i].id;
			if((id==iscratch.VAR))	// block "variable" 256x1024x1024
			{
				if(iS._iSis[i].values[1]==oldname)
				{
					iS._iSis[i].values[1]=newname;
				}
			}
			if(id>iscratch.VAR)	// block defined by user
			{
				if(iS._iSis[i].name==oldname)
				{
					iscratch._iSi _iSi;
					_iSi=iS._iSis[i];
					_iSi.name=newname;
					iS._iSis[i]=_iSi;
				}
			}
		}
		forcepaletteupdate=1;
	}

	/// <summary>
	/// Removes the first variable named name and then every block that references it by name. Ids
	/// are renumbered before the matching blocks are searched.
	/// </summary>
	private void iS_deletevariable(ref iscratch._iS iS, string name)
	{
		int n=iS._iVis.Count;
		int i;
		for(i=0;i<n;i++)
		{
			if(iS._iVis[i].name==name)
			{
				iS._iVis.RemoveAt(i);
				break;
			}
		}
		if(i==n)
		{
			return;
		}
		for(int k=0;k<iS._iSis.Count;k++)	// the later variables' blocks follow their variable's index
		{
			// Example: deleting variable index 1 turns an id of VAR+3 into VAR+2. Ids up to VAR+2
			// are left as they are.
			if(iS._iSis[k].id>(uint) (iscratch.VAR+i+1))
			{
				iscratch._iSi _iSi=iS._iSis[k];
				_iSi.id--;
				iS._iSis[k]=_iSi;
			}
		}

		List<uint> todelete=new List<uint>();

		n=iS._iSis.Count;
		for(i=0;i<n;i++)
		{
			uint id=iS._iSis[i].id;
			if((id==iscratch.VAR))	// block "variable" 256x1024x1024
			{
				if(iS._iSis[i].values[1]==name)
				{
					todelete.Add((uint) (i));
				}
			}
			if(id>iscratch.VAR)	// block defined by user
			{
				if(iS._iSis[i].name==name)
				{
					todelete.Add((uint) (i));
				}
			}
		}
		n=todelete.Count;
		// todelete is built in ascending order and deleted from the end, so lower pending indexes
		// are used before anything below them is removed.
		for(i=n;i>0;i--)
		{
			iscratch.is_deleteblock(ref iS, (int) todelete[i -1]);
		}
	}

	/// <summary>
	/// Deletes the variable named in the edit dialog, then asks for a palette refresh and a script
	/// rebuild.
	/// </summary>
	public void editaviabledelete()
	{
		editavariable.SetActive(false);
		iS_deletevariable(ref INTER.myiS, oldvariablename.text);
		forcepaletteupdate=1;
		changed++;
	}

	/// <summary>
	/// Renames the variable from the dialog's old name to the typed one.
	/// </summary>
	public void editaviableok()
	{
		editavariable.SetActive(false);
		iS_renamevariable(ref INTER.myiS,oldvariablename.text,editvariablename.text);
		changed++;
	}

	public void editaviablecancel()
	{
		editavariable.SetActive(false);
	}

	/// <summary>
	/// Per-frame driver, in a fixed order. It refreshes the run indicators and regenerates the
	/// script if changed is set. Then it applies zoom, re-fits any open overlay, and either scrolls
	/// or finds the hover and snap targets. Last it handles the mouse press and release. Most of
	/// this returns or skips when INTER is null or the program is running.
	/// </summary>
	private void Update()
	{
		// While running, the script is editable only when exactly one object is selected and it
		// has no running program.
		if(talsaromain.globalrun)
		{
			running.SetActive(true);
			notrunning.SetActive(false);
			if(talsaromain.selectedObjects.Count==1)
			{
				progrunning.transform.parent.gameObject.SetActive(true);
				prognotrunning.transform.parent.gameObject.SetActive(true);
				if(talsaromain.hasruningprogram(talsaromain.selectedObjects[0])>0)
				{
					if(pythonprog)
					{
						pythonprog.readOnly=true;
					}
					progrunning.SetActive(true);
					prognotrunning.SetActive(false);
				}
				else
				{
					if(pythonprog)
					{
						pythonprog.readOnly=false;
					}
					progrunning.SetActive(false);
					prognotrunning.SetActive(true);
				}
			}
			else
			{
				if(pythonprog)
				{
					pythonprog.readOnly=true;
				}
				progrunning.transform.parent.gameObject.SetActive(false);
				prognotrunning.transform.parent.gameObject.SetActive(false);
			}
		}
		else
		{
			if(pythonprog)
			{
				pythonprog.readOnly=false;
			}
			running.SetActive(false);
			notrunning.SetActive(true);
			progrunning.transform.parent.gameObject.SetActive(false);
			prognotrunning.transform.parent.gameObject.SetActive(false);
		}
		if(INTER==null)
		{
			return;
		}
		if(changed>0)
		{
			if(pythonprog)
			{
				// Set before the text is assigned, so that a change handler fired by the
				// assignment takes the generated-change branch.
				disablescriptwarning=1;
				pythonprog.text=topython(0,-1);
				lastprog=pythonprog.text;
			}
			changed=0;
		}

		// The wheel and a two-finger pinch add into m, and the scale moves by m/10. Pinch delta =
		// (previous gap − current gap)/100, clamped to ±0.1. Example: a gap growing from 200 to
		// 230 gives −0.3, clamped to −0.1, so the scale drops by 0.01.
		float v=disable? 0f : Input.GetAxis("Mouse ScrollWheel");
		if(editing==0 && onpeditor==0)
		{
			// only if editing==0
			float m=0f;
			if(v!=0f)
			{
				m+=v;
				display.pleaseinvalidate++;
				if(helpzoom)
				{
					helpzoom.SetActive(false);
				}
			}
			if(!disable && Input.touchCount==2)
			{
				Touch touchZero=Input.GetTouch(0);
				Touch touchOne=Input.GetTouch(1);
				Vector2 touchZeroPrevPos=touchZero.position-touchZero.deltaPosition;
				Vector2 touchOnePrevPos=touchOne.position-touchOne.deltaPosition;
				float prevMagnitude=(touchZeroPrevPos-touchOnePrevPos).magnitude;
				float currentMagnitude=(touchZero.position-touchOne.position).magnitude;
				float deltaMagnitudeDiff=(prevMagnitude-currentMagnitude)/100f;
				if(deltaMagnitudeDiff>0.1f)
				{
					deltaMagnitudeDiff=0.1f;
				}
				if(deltaMagnitudeDiff<-0.1f)
				{
					deltaMagnitudeDiff=-0.1f;
				}
				m+=deltaMagnitudeDiff;
                                display.pleaseinvalidate++;
				if(helpzoom)
				{
					helpzoom.SetActive(false);
				}
			}

			palettescale+=m/10f;
			if(palettescale<0.1f)
			{
				palettescale=0.1f;
			}
			if(palettescale>2f)
			{
				palettescale=2f;
			}
			progscale=palettescale;
		}

		// Re-fits the open box only once the count has run out. Width is recomputed from the
		// layout's editcx times the current scale.
		if(pleaseupdateeditcount>0)
		{
			pleaseupdateeditcount--;
		}
		else
		{
			// update of the edit box wwhile zooming if a string value is currently edited
			if(pleaseupdateedit==1)
			{
				pleaseupdateedit=0;
				int nip=piPis.Count;
				for(int i=0;i<nip;i++)
				{
					if((int) (piPis[i].index)==editableitem)
					{
						if(piPis[i].iSus.Count>editableitemvaluepos)
						{
							editablecx=((int) (piPis[i].iSus[editableitemvaluepos].editcx*palettescale));
							RectTransform rect=uservalinput.GetComponent<RectTransform>();
							rect.sizeDelta=new Vector2(editablecx-10, editablecy-6);
							Rectangle r=display.screenrect;
							rect.transform.position=new Vector3(editablex+editablecx/2, r.Height-30f*progscale- editabley+6f*progscale);
						}
					}
				}
			}
			// update of the edit box wwhile zooming if a string value is currently edited
			if(pleaseupdateedit==2)
			{
				pleaseupdateedit=0;
				int nipp=iPisP.Count;
				for(int i=0;i<nipp;i++)
				{
					if((int) (iPisP[i].index)==editableitem)
					{
						if(iPisP[i].iSus.Count>editableitemvaluepos)
						{
							editablecx=((int) (iPisP[i].iSus[editableitemvaluepos].editcx*progscale));
							RectTransform rect=uservalinput.GetComponent<RectTransform>();
							int ex=editablecx-10;
							int ey=editablecy-6;
							if(ex<50)
							{
								ex=50;
							}
							if(ey<20)
							{
								ey=20;
							}
							rect.sizeDelta=new Vector2(ex, ey);
							Rectangle r=display.screenrect;
							rect.transform.position=new Vector3(editablex+editablecx/2, r.Height-30f*progscale- editabley+6f*progscale);
						}
					}
				}
			}
		}

		if(pleaseupdatedropdowncount>0)
		{
			pleaseupdatedropdowncount--;
		}
		else
		{
			// update of the drop-down while zooming if a value is currently selected
			if(pleaseupdatedropdown==1)
			{
				pleaseupdatedropdown=0;
				int nip=piPis.Count;
				for(int i=0;i<nip;i++)
				{
					if((int) (piPis[i].index)==editableitem)
					{
						if(piPis[i].iSus.Count>editableitemvaluepos)
						{
							editablecx=((int) (piPis[i].iSus[editableitemvaluepos].editcx*palettescale));
							RectTransform rect=userdropdown.GetComponent<RectTransform>();
							rect.sizeDelta=new Vector2(editablecx-10, editablecy-6);
							Rectangle r=display.screenrect;
							rect.transform.position=new Vector3(editablex+editablecx/2, r.Height-30f*progscale- editabley+6f);
						}
					}
				}
			}
			// update of the drop-down while zooming if a value is currently selected
			if(pleaseupdatedropdown==2)
			{
				pleaseupdatedropdown=0;
				int nipp=iPisP.Count;
				for(int i=0;i<nipp;i++)
				{
					if((int) (iPisP[i].index)==editableitem)
					{
						if(iPisP[i].iSus.Count>editableitemvaluepos)
						{
							editablecx=((int) (iPisP[i].iSus[editableitemvaluepos].editcx*progscale));
							RectTransform rect=userdropdown.GetComponent<RectTransform>();
							rect.sizeDelta=new Vector2(editablecx-10, editablecy-6);
							Rectangle r=display.screenrect;
							rect.transform.position=new Vector3(editablex+editablecx/2, r.Height-30f*progscale- editabley+6f);
						}
					}
				}
			}
		}

		int x=(int) (Input.mousePosition.x);
		// Pointer y is flipped so that 0 is the top of the screen, as the layout coordinates
		// expect.
		int y=(int) (display.screenrect.Height-Input.mousePosition.y);
		if(disable)
		{
			x=0;
			y=0;
		}

		// Palette drag-scroll: offset = scrolly − y, clamped to 0 and to maxpalettey − screen
		// bottom.
		if((scrollingpalette!=0) && (lbuttondown!=0))
		{
			Rectangle r=display.screenrect;

			offsetscrollpalettey=scrolly-y;
			if(offsetscrollpalettey<0)
			{
				offsetscrollpalettey=0;
			}
			if(offsetscrollpalettey+r.Bottom>maxpalettey)
			{
				offsetscrollpalettey=maxpalettey-r.Bottom;
			}
			display.pleaseinvalidate++;
		}
		else
		if(((scrollingprogx!=0) || (scrollingprogy!=0)) && (lbuttondown!=0))
		{
			Rectangle r=display.screenrect;
			if(scrollingprogy!=0)
			{
				offsetscrollprogy=scrollprogy-y;
				if(offsetscrollprogy<0)
				{
					offsetscrollprogy=0;
				}
				if(offsetscrollprogy+r.Bottom>maxprogy)
				{
					offsetscrollprogy=maxprogy-r.Bottom;
				}
			}
			if(scrollingprogx!=0)
			{
				// The visible program width is the screen width minus the palette width given by
				// display.palw.
				int vref=r.Right-display.palw(r.Right);
				offsetscrollprogx=scrollprogx-x;
				if(offsetscrollprogx<0)
				{
					offsetscrollprogx=0;
				}
				if(offsetscrollprogx+vref>maxprogx)
				{
					offsetscrollprogx=maxprogx-vref;
				}
			}
			display.pleaseinvalidate++;
		}
		else
		{
			// The palette hit area is the screen rectangle with its right edge scaled and passed
			// through display.palw, and its bottom divided by the scale.
			Rectangle r=display.screenrect;
			r.Right=((int) (r.Right*palettescale));
			r.Bottom=((int) (r.Bottom/palettescale));
			r.Right=display.palw(r.Right);

			if(((x!=0) || (y!=0)) && (r.IsPointInRect(new Point(x,y)) || curselectedpaletteitem!=-1))
			{
				overpalette=1;
			}
			else
			{
				overpalette=0;
			}

			if(lastoverpalette!=overpalette)
			{
				display.pleaseinvalidate++;
				lastoverpalette=overpalette;
			}

			// Snap targets and hovers are reset each frame and recomputed only while the program
			// is not running.
			if(INTER.myiS.runing==0)
			{
				possiblelandingvalueprogitem= -1;
				possiblelandingvalueitem= -1;
				possiblelandingitem= -1;
				possiblelandingitemprog= -1;
				curselectedpalettecat=-1;
				curselectedui=-1;
				
				if(dragingitem!=-1)// drag palette item to program
				{
					// A valueint block snaps to an empty input slot with no options list. The
					// slot's stored position must be within 100 units of the drag point on both
					// axes.
					if(iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.valueint))
					{
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							int n2=iPisP[i].iSus.Count;
							for(int k=0;k<n2;k++)
							{
								if(iPisP[i].iSus[k].type==((int) iscratch.BLOCKISYPE.input) && iPisP[i].iSus[k].options=="" && INTER.myiS._iSis[(int) (ni)].valuesblock.Count>k && INTER.myiS._iSis[(int) (ni)].valuesblock[k]==-1)
								{
									int lx=((int) (iPisP[i].iSus[k].x));
									int ly=((int) (iPisP[i].iSus[k].y));
									if(dragx>=lx-100 && dragx<=lx+100 && dragy>=ly-100 && dragy<=ly+100)
									{
										possiblelandingvalueitem=((int) (ni));
										possiblelandingvaluepositem= k;
										possiblelandingitem= dragingitem;
										possiblelandingx=((int) (iPisP[i].iSus[k].x))-14;
										possiblelandingy=((int) (iPisP[i].iSus[k].y));
										// Setting i to n along with the break ends both loops at
										// the first match.
										i=n;
										break;
									}
								}
							}
						}
					}
					// A valueblock snaps only to an empty inputblock slot.
					if(iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.valueblock))
					{
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							int n2=iPisP[i].iSus.Count;
							for(int k=0;k<n2;k++)
							{
								if(iPisP[i].iSus[k].type==((int) iscratch.BLOCKISYPE.inputblock) && INTER.myiS._iSis[(int) (ni)].valuesblock.Count>k && INTER.myiS._iSis[(int) (ni)].valuesblock[k]==-1)
								{
									int lx=((int) (iPisP[i].iSus[k].x));
									int ly=((int) (iPisP[i].iSus[k].y));
									if(dragx>=lx-100 && dragx<=lx+100 && dragy>=ly-100 && dragy<=ly+100)
									{
										possiblelandingvalueitem=((int) (ni));
										possiblelandingvaluepositem= k;
										possiblelandingitem= dragingitem;
										possiblelandingx=((int) (iPisP[i].iSus[k].x))-14;
										possiblelandingy=((int) (iPisP[i].iSus[k].y));
										i=n;
										break;
									}
								}
							}
						}
					}
					// Chainable blocks try three targets on each layout entry. These are the else
					// area of a statement without an after3, the bottom of a block without a
					// successor, and the body of a container without an after2. For these tests
					// dragx is shifted left by the palette width.
					if(iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.action) || iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.comment) || iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.statement) || iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.evt) || iscratch.iSis[dragingitem].type==((int) iscratch.BLOCKTYPE.loop))
					{
						Rectangle rs=display.screenrect;
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement) && INTER.myiS._iSis[(int) (ni)].after3==-1)
							{
								int lx= iPisP[i].x;
								int ly= iPisP[i].area3y;
								if(dragx-display.palw(rs.Right)>=lx-100 && dragx-display.palw(rs.Right)<=lx+100 && dragy>=ly-100 && dragy<=ly+100)
								{
									possiblelandingbeforeitem=((int) (ni));
									possiblelandingitem= dragingitem;
									possiblelandingitemarea=3;
									possiblelandingx= iPisP[i].x;
									possiblelandingy= iPisP[i].area3y;
									break;
								}
							}
							if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.action) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.comment) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.hat) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.evt))
							{
								if(INTER.myiS._iSis[(int) (ni)].after==-1)
								{
									int lx= iPisP[i].x;
									int ly= iPisP[i].y+iPisP[i].cy-17;
									if(dragx-display.palw(rs.Right)>=lx-100 && dragx-display.palw(rs.Right)<=lx+100 && dragy>=ly-100 && dragy<=ly+100)
									{
										possiblelandingbeforeitem=((int) (ni));
										possiblelandingitem= dragingitem;
										possiblelandingitemarea=1;
										possiblelandingx= lx;
										possiblelandingy= ly;
										break;
									}
								}
							}
							if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.evt) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.comment) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.loop))
							{
								if(INTER.myiS._iSis[(int) (ni)].after2==-1)
								{
									int lx= iPisP[i].x;
									int ly= iPisP[i].area2y;
									if(dragx-display.palw(rs.Right)>=lx-100 && dragx-display.palw(rs.Right)<=lx+100 && dragy>=ly-100 && dragy<=ly+100)
									{
										possiblelandingbeforeitem=((int) (ni));
										possiblelandingitem= dragingitem;
										possiblelandingitemarea=2;
										possiblelandingx= lx;
										possiblelandingy= ly;
										break;
									}
								}
							}
						}
					}
					// The drag position follows the pointer in unscaled units; a redraw is
					// requested only when it changes.
					int cur_x=((int) (x/palettescale));
					int cur_y=((int) (y/palettescale));
					if(dragx!=dragxstart+cur_x-dragmousex || dragy!=dragystart+cur_y-dragmousey)
					{
						dragx=dragxstart+cur_x-dragmousex;
						dragy=dragystart+cur_y-dragmousey;
						display.pleaseinvalidate++;
					}
				}
				else
				if(movingitem!=-1)// drag prog item to prog
				{
					// Moving a value block looks for the same empty slots as a palette drag,
					// skipping the block itself. Slot positions are shifted by the scroll offset
					// divided by progscale, and movex is shifted right by the palette width.
					if(INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.valueint))
					{
						Rectangle rs=display.screenrect;
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							if(movingitem!= ni)
							{
								int n2=iPisP[i].iSus.Count;
								for(int k=0;k<n2;k++)
								{
									if(iPisP[i].iSus[k].type==((int) iscratch.BLOCKISYPE.input) && iPisP[i].iSus[k].options=="" && INTER.myiS._iSis[(int) (ni)].valuesblock.Count>k && INTER.myiS._iSis[(int) (ni)].valuesblock[k]==-1)
									{
										int lx=((int) (iPisP[i].iSus[k].x))+((int) (offsetscrollprogx/progscale));
										int ly=((int) (iPisP[i].iSus[k].y))+((int) (offsetscrollprogy/progscale));
										if(movex+display.palw(rs.Right)>=lx-100 && movex+display.palw(rs.Right)<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingvalueprogitem=((int) (ni));
											possiblelandingvaluepositem= k;
											possiblelandingitem= movingitem;
											possiblelandingxprog=lx-14;
											possiblelandingyprog=ly;
											i=n;
											break;
										}
									}
								}
							}
						}
					}
					if(INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.valueblock))
					{
						Rectangle rs=display.screenrect;
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							if(movingitem!= ni)
							{
								int n2=iPisP[i].iSus.Count;
								for(int k=0;k<n2;k++)
								{
									if(iPisP[i].iSus[k].type==((int) iscratch.BLOCKISYPE.inputblock) && INTER.myiS._iSis[(int) (ni)].valuesblock.Count>k && INTER.myiS._iSis[(int) (ni)].valuesblock[k]==-1)
									{
										int lx=((int) (iPisP[i].iSus[k].x))+((int) (offsetscrollprogx/progscale));
										int ly=((int) (iPisP[i].iSus[k].y))+((int) (offsetscrollprogy/progscale));
										if(movex+display.palw(rs.Right)>=lx-100 && movex+display.palw(rs.Right)<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingvalueprogitem=((int) (ni));
											possiblelandingvaluepositem= k;
											possiblelandingitem= movingitem;
											possiblelandingxprog=lx-14;
											possiblelandingyprog=ly;
											i=n;
											break;
										}
									}
								}
							}
						}
					}
					// A moved chainable block skips every block in its own chain. A target whose
					// link already points at the moved block still counts, so dropping it back in
					// place keeps the link.
					if(INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.action) || INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.comment) || INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.statement) || INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.evt) || INTER.myiS._iSis[movingitem].type==((int) iscratch.BLOCKTYPE.loop))
					{
						int n=iPisP.Count;
						for(int i=0;i<n;i++)
						{
							uint ni=iPisP[i].index;
							if(!issamefamily(movingitem,(int) (ni)))
							{
								if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.action) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.evt) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.comment) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.hat))
								{
									if(INTER.myiS._iSis[(int) (ni)].after==-1 || INTER.myiS._iSis[(int) (ni)].after==movingitem)
									{
										int lx= iPisP[i].x+((int) (offsetscrollprogx/progscale));
										int ly= iPisP[i].y+iPisP[i].cy-17+((int) (offsetscrollprogy/progscale));
										if(movex>=lx-100 && movex<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingitemarea=1;
											possiblelandingbeforeitemprog=((int) (ni));
											possiblelandingitemprog= movingitem;
											possiblelandingxprog= lx;
											possiblelandingyprog= ly;
											break;
										}
									}
								}
								if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.evt) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.comment) || INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.loop))
								{
									if(INTER.myiS._iSis[(int) (ni)].after2==-1 || INTER.myiS._iSis[(int) (ni)].after2==movingitem)
									{
										int lx= iPisP[i].x+((int) (offsetscrollprogx/progscale));
										int ly= iPisP[i].area2y+((int) (offsetscrollprogy/progscale));
										if(movex>=lx-100 && movex<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingbeforeitemprog=((int) (ni));
											possiblelandingitemprog= movingitem;
											possiblelandingitemarea=2;
											possiblelandingx= lx;
											possiblelandingy= ly;
											break;
										}
									}
								}
								if(INTER.myiS._iSis[(int) (ni)].type==((int) iscratch.BLOCKTYPE.statement))
								{
									if(INTER.myiS._iSis[(int) (ni)].after3==-1 || INTER.myiS._iSis[(int) (ni)].after3==movingitem)
									{
										int lx= iPisP[i].x+((int) (offsetscrollprogx/progscale));
										int ly= iPisP[i].area3y+((int) (offsetscrollprogy/progscale));
										if(movex>=lx-100 && movex<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingbeforeitemprog=((int) (ni));
											possiblelandingitemprog= movingitem;
											possiblelandingitemarea=3;
											possiblelandingx= lx;
											possiblelandingy= ly;
											break;
										}
									}
									if(INTER.myiS._iSis[(int) (ni)].after3==-1 || INTER.myiS._iSis[(int) (ni)].after3==movingitem)
									{
										int lx= iPisP[i].x+((int) (offsetscrollprogx/progscale));
										int ly= iPisP[i].area3y+((int) (offsetscrollprogy/progscale));
										if(movex>=lx-100 && movex<=lx+100 && movey>=ly-100 && movey<=ly+100)
										{
											possiblelandingbeforeitemprog=((int) (ni));
											possiblelandingitemprog= movingitem;
											possiblelandingitemarea=3;
											possiblelandingx= lx;
											possiblelandingy= ly;
											break;
										}
									}
								}
							}
						}
					}
					int cur_x=((int) (x/progscale));
					int cur_y=((int) (y/progscale));
					if(movex!=movexstart+cur_x-movemousex || movey!=moveystart+cur_y-movemousey)
					{
						movex=movexstart+cur_x-movemousex;
						movey=moveystart+cur_y-movemousey;
						display.pleaseinvalidate++;
					}
				}
				else
				{
					Rectangle nk=display.screenrect;
					float rx= x;
					float ry= y;
					rx/=palettescale;
					ry/=palettescale;
					int i=0;

					int n=iscratch._iScs.Count;

					if(rx<display.palw(nk.Right))
					{
						for(i=0;i<n;i++)
						{
							if(rx>=iscratch._iScs[i].x- iscratch._iScs[i].cx/2u && rx<=iscratch._iScs[i].x+ iscratch._iScs[i].cx/2u && ry>=iscratch._iScs[i].y- iscratch._iScs[i].cy && ry<=iscratch._iScs[i].y+ iscratch._iScs[i].cy)
							{
								curselectedpalettecat=i;
								break;
							}
						}

						n=iUis.Count;
						for(i=0;i<n;i++)
						{
							if(rx>=iUis[i].x && rx<=iUis[i].x+ iUis[i].cx && ry>=iUis[i].y && ry<=iUis[i].y+ iUis[i].cy)
							{
								curselectedui=i;
								break;
							}
						}
					}
					n=piPis.Count;

					int osc=curselectedpaletteitem;
					curselectedpaletteitem=-1;
					G++;
					// A palette item selected last frame keeps the palette search active even past
					// the palette width.
					if(rx<display.palw(nk.Right) || osc!=-1)
					{
						for(i=0;i<n;i++)
						{
							if(rx>=piPis[i].x && rx<=piPis[i].x+piPis[i].cx && ry>=piPis[i].y && ry<=piPis[i].y+piPis[i].cy)
							{
								curselectedpaletteitem=(int) (piPis[i].index);
								G++;
								break;
							}
						}
					}

					if(lbuttondown==0)
					{
						if(curselectedpaletteitem!=osc)
						{
							display.pleaseinvalidate++;
						}
						if(curselectedpaletteitem!=-1)
						{
							editable=0;

							// i still points at the matching piPis entry because the search loop
							// broke on it.
							int ni=piPis[i].iSus.Count;

							for(int k=0;k<ni;k++)
							{
								int ex= piPis[i].iSus[k].editx;
								int ey= piPis[i].iSus[k].edity;
								int ecx=((int) (piPis[i].iSus[k].editcx));
								int ecy=((int) (piPis[i].iSus[k].editcy));

								// An input slot under the pointer becomes editable 1, with its
								// rectangle converted to screen units.
								if(piPis[i].iSus[k].type==((int) iscratch.BLOCKISYPE.input) && rx>=ex && rx<=ex+ecx && ry>=ey && ry<=ey+ecy)
								{
									editablex=((int) (ex*palettescale));
									editabley=((int) (ey*palettescale));
									editablecx=((int) (ecx*palettescale));
									editablecy=((int) (ecy*palettescale));
									editableitem=((int) (piPis[i].index));
									editableitemvaluepos= k;
									editable=1;
								}
							}
						}
						else
						{
							if(editing==0)
							{
								int prevcurselectedprogitem=curselectedprogitem;
								curselectedprogitem=-1;
								editable=0;	// nothing under the pointer: no slot to open

								n=iPisP.Count;
								rx-=display.palw(nk.Right);

								// When blocks overlap, the one with the deepest enclosedlevel
								// wins. Ties go to the higher valueoflevel, so a nested value wins
								// over its container.
								int minniveau=-2;
								int minvalueof=-2;
								int besti=-1;

								for(i=0;i<n;i++)
								{
									if(rx>=iPisP[i].x && rx<=iPisP[i].x+iPisP[i].cx && ry>=iPisP[i].y && ry<=iPisP[i].y+iPisP[i].cy)
									{
										int itemp=((int) (iPisP[i].index));
										if(itemp>=0 && itemp<INTER.myiS._iSis.Count)
										{
											if(INTER.myiS._iSis[itemp].enclosedlevel>minniveau)
											{
												minniveau=INTER.myiS._iSis[itemp].enclosedlevel;
												curselectedprogitem=itemp;
												besti=i;
											}
											else
											if(INTER.myiS._iSis[itemp].enclosedlevel==minniveau)
											{
												if(INTER.myiS._iSis[itemp].valueoflevel>minvalueof)
												{
													minvalueof=INTER.myiS._iSis[itemp].valueoflevel;
													curselectedprogitem=itemp;
													besti=i;
												}
											}
										}
									}
								}
								i=besti;
								if(curselectedprogitem!=prevcurselectedprogitem)
								{
									display.pleaseinvalidate++;
								}
								if(curselectedprogitem!=-1)
								{
									editable=0;

									int ni=iPisP[i].iSus.Count;

									for(int k=0;k<ni;k++)
									{
										int itemp=((int) (iPisP[i].index));
										int ex= iPisP[i].iSus[k].editx;
										int ey= iPisP[i].iSus[k].edity;
										int ecx=((int) (iPisP[i].iSus[k].editcx));
										int ecy=((int) (iPisP[i].iSus[k].editcy));

										if(iPisP[i].iSus[k].type==((int) iscratch.BLOCKISYPE.input) && INTER.myiS._iSis[itemp].valuesblock.Count>k && INTER.myiS._iSis[itemp].valuesblock[k]==-1)
										{
											// Slot edit rectangles include the palette width, so
											// it is added back to rx before testing.
											if(rx+display.palw(nk.Right)>=ex && rx+display.palw(nk.Right)<=ex+ecx && ry>=ey && ry<=ey+ecy)
											{
												editablex=((int) (ex*progscale));
												editabley=((int) (ey*progscale));
												editablecx=((int) (ecx*progscale));
												editablecy=((int) (ecy*progscale));
												editableitem= itemp;
												editableitemvaluepos= k;
												editable=2;
											}
										}
									}
								}
							}
							if(curselectedpaletteitem!=osc)
							{
								display.pleaseinvalidate++;
							}
						}
					}
				}
			}
		}
		// On press with nothing hovered and nothing in progress, a drag-scroll starts: on the
		// palette only right of a seventh of its width, and on the program only where scrolling is
		// possible. Otherwise the press closes an open text field or starts a drag or move.
		if((disable==false) && Input.GetMouseButtonDown(0))
		{
			lbuttondown=1;
			bool nonscroll=true;
			if((curselectedui==-1)
			&& (curselectedpaletteitem==-1)
			&& (curselectedprogitem==-1)
			&& (curselectedpalettecat==-1)
			&& (movingitem==-1)
			&& (dragingitem==-1)
			&& (editing==0)
			&& (onpeditor==0))
			{
				Rectangle r=display.screenrect;
				if(overpalette!=0)
				{
					if(x>=display.palw(r.Right)/7)
					{
						scrolly=y+offsetscrollpalettey;
						scrollingpalette=1;
						nonscroll=false;
					}
				}
				else
				{
					if(canscrollprogx!=0)
					{
						scrollprogx=x+offsetscrollprogx;
						scrollingprogx=1;
					}
					if(canscrollprogy!=0)
					{
						scrollprogy=y+offsetscrollprogy;
						scrollingprogy=1;
					}
					if(canscrollprogx!=0 || canscrollprogy!=0)
					{
						nonscroll=false;
					}
				}
			}
			if(nonscroll)
			{
				if(INTER.myiS.runing==0)
				{
					if(editing!=0 && over==0)
					{
						// An open drop-down is left for the release handler to close.
						if(editing!=4)
						{
							closeedit(1);
						}
					}
					else
					if(editable==0)
					{
						if(curselectedpaletteitem!=-1)
						{
							int n=piPis.Count;
							int i;
							for(i=0;i<n;i++)
							{
								if((int) (piPis[i].index)==curselectedpaletteitem)
								{
									break;
								}
							}
							if(i<n)
							{
								dragingitem=curselectedpaletteitem;
								curselectedpaletteitem=-1;
								dragxstart=piPis[i].x;
								dragystart=piPis[i].y;
								dragmousex=((int) (x/palettescale));
								dragmousey=((int) (y/palettescale));
								dragx=dragxstart;
								dragy=dragystart;
							}
						}
						else
						if(curselectedprogitem!=-1)
						{
							if(helpmoveblock)
							{
								helpmoveblock.SetActive(false);
							}
							Rectangle r=display.screenrect;
							movingitem=curselectedprogitem;
							iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
							// The moved block is hidden while it follows the pointer and shown
							// again on release.
							_iSi.dontdraw=1;
							INTER.myiS._iSis[movingitem]=_iSi;

							movexstart=INTER.myiS._iSis[curselectedprogitem].x;
							// A block sitting in a value slot has its x shifted left by the
							// palette width at the start of the move.
							if(INTER.myiS._iSis[curselectedprogitem].valueof!=-1)
							{
								movexstart-=display.palw(r.Right);
							}
							moveystart=INTER.myiS._iSis[curselectedprogitem].y;
							movemousex=((int) (x/progscale));
							movemousey=((int) (y/progscale));
							movex=movexstart;
							movey=moveystart;
						}
					}
				}
			}
		}
		// On release the first matching action runs: end a scroll, open the slot editor, close the
		// drop-down, switch category, open a variable dialog, or finish a drop.
		if((disable==false) && Input.GetMouseButtonUp(0))
		{
			display.pleaseinvalidate++;
			lbuttondown=0;
			if(scrollingpalette!=0)
			{
				scrollingpalette=0;
			}
			else
			if(scrollingprogx!=0 || scrollingprogy!=0)
			{
				scrollingprogx=0;
				scrollingprogy=0;
			}
			else
			if(INTER.myiS.runing==0)
			{
				if(editable!=0 && editing==0 && onpeditor==0)
				{
					createedit(false);
				}
				else
				{
					if(editing==4)
					{
						// The drop-down stays open while the pointer is on its scrollbar.
						if(uservalinput.transform.parent.GetComponent<userinput>().overdropdownscrollbar==false)
						{
							userdropdown.SetActive(false);
							editing=0;
						}
					}
					if(curselectedpalettecat!=-1)
					{
						offsetscrollpalettey=0;
						curcat=curselectedpalettecat+1;
						display.pleaseinvalidate++;
					}
					else
					if(curselectedui!=-1)
					{
						if(iUis[curselectedui].id==4096)	// add variable
						{
							variablename.text="";
							addavariableokbutton.SetActive(false);
							addavariable.SetActive(true);
						}
						// Ids above 4096 select a variable by id − 4096 − 1, so 4098 edits
						// _iVis[1].
						if(iUis[curselectedui].id>4096)	// edit variable
						{
							editvariablename.text=INTER.myiS._iVis[iUis[curselectedui].id-4096-1].name;
							oldvariablename.text=editvariablename.text;
							editavariableokbutton.SetActive(false);
							editavariable.SetActive(true);
						}
					}
					else
					{
						if(dragingitem!=-1)// drag palette item to program
						{
							INTER.myiS.modified=1;
							Rectangle r=display.screenrect;
							// A palette block is added only when dropped right of the palette and
							// below the top edge; otherwise the drag is simply dropped.
							if(dragx>=display.palw(r.Right) && dragy>=0)
							{
								addblocktoprog(dragingitem);
								int ni=INTER.myiS._iSis.Count-1;
								// A value-slot target takes precedence over a chaining target.
								if(possiblelandingvalueitem!=-1)
								{
									iscratch._iSi _iSi=INTER.myiS._iSis[ni];
									_iSi.valueof=possiblelandingvalueitem;
									_iSi.posvalueof=possiblelandingvaluepositem;
									_iSi.valueoflevel=INTER.myiS._iSis[possiblelandingvalueitem].valueoflevel+1;
									INTER.myiS._iSis[ni]=_iSi;
									INTER.myiS._iSis[possiblelandingvalueitem].valuesblock[possiblelandingvaluepositem]= ni;
								}
								else
								if(possiblelandingitem!=-1)
								{
									if(possiblelandingitemarea==1)
									{
										iscratch._iSi _iSi=INTER.myiS._iSis[ni];
										_iSi.before= possiblelandingbeforeitem;
										_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel;
										_iSi.beforearea=1;
										INTER.myiS._iSis[ni]=_iSi;

										iscratch._iSi _iSi2=INTER.myiS._iSis[possiblelandingbeforeitem];
										_iSi2.after=ni;
										INTER.myiS._iSis[possiblelandingbeforeitem]=_iSi2;
									}
									if(possiblelandingitemarea==2)
									{
										iscratch._iSi _iSi=INTER.myiS._iSis[ni];
										_iSi.before= possiblelandingbeforeitem;
										_iSi.beforearea=2;
										_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel+1;
										INTER.myiS._iSis[ni]=_iSi;

										iscratch._iSi _iSi2=INTER.myiS._iSis[possiblelandingbeforeitem];
										_iSi2.after2=ni;
										INTER.myiS._iSis[possiblelandingbeforeitem]=_iSi2;
									}
									if(possiblelandingitemarea==3)
									{
										iscratch._iSi _iSi=INTER.myiS._iSis[ni];
										_iSi.before= possiblelandingbeforeitem;
										_iSi.beforearea=3;
										_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitem].enclosedlevel+1;
										INTER.myiS._iSis[ni]=_iSi;

										iscratch._iSi _iSi2=INTER.myiS._iSis[possiblelandingbeforeitem];
										_iSi2.after3=ni;
										INTER.myiS._iSis[possiblelandingbeforeitem]=_iSi2;
									}
								}
								iscratch._iSi _iSi3=INTER.myiS._iSis[ni];
								// Converts the drop point to program coordinates by adding the
								// scroll offsets divided by progscale and subtracting the palette
								// width.
								_iSi3.x=dragx+((int) (offsetscrollprogx/progscale))-display.palw(r.Right);
								_iSi3.y=dragy+((int) (offsetscrollprogy/progscale));
								INTER.myiS._iSis[ni]=_iSi3;

								updatealldeeplevels();
							}
							dragingitem=-1;
						}
						if(movingitem!=-1)// drag prog item to prog
						{
							INTER.myiS.modified=1;
							// Dropping a moved block left of the program area deletes it together
							// with everything reachable from it.
							if(movex<0)
							{
								recursivedelete(movingitem);
								int n=tobedeleted.Count;
								for(int i=0;i<n;i++)
								{
									// After index k is deleted, every later pending index above k
									// drops by one. Example: [5,2,7] deletes 5, then 2, then 5.
									int k= tobedeleted[i];
									for(int l=i +1;l<n;l++)
									{
										if(tobedeleted[l]>k)
										{
											tobedeleted[l]--;
										}
									}
									iscratch.is_deleteblock(ref INTER.myiS, k);
									changed++;
								}
								tobedeleted.Clear();

								movingitem=-1;
							}
							else
							{
								// A move is applied only inside the program area. The block is
								// first detached from any value slot and its levels are recomputed
								// as a free block.
								if(movex>=0 && movey>=0)
								{
									changed++;
									int valueofbefore= INTER.myiS._iSis[movingitem].valueof;
									if(valueofbefore!=-1)
									{
										int posvalueof= INTER.myiS._iSis[movingitem].posvalueof;
										INTER.myiS._iSis[valueofbefore].valuesblock[posvalueof]=-1;
									}
									iscratch._iSi _iSim=INTER.myiS._iSis[movingitem];
									_iSim.valueoflevel= -1;
									INTER.myiS._iSis[movingitem]=_iSim;
									updatealldeeplevels();

									_iSim.valueof= -1;
									INTER.myiS._iSis[movingitem]=_iSim;

									if(possiblelandingvalueprogitem!=-1)
									{
										_iSim.valueof= possiblelandingvalueprogitem;
										_iSim.posvalueof= possiblelandingvaluepositem;
										_iSim.valueoflevel=INTER.myiS._iSis[possiblelandingvalueprogitem].valueoflevel+1;
										INTER.myiS._iSis[movingitem]=_iSim;
										INTER.myiS._iSis[possiblelandingvalueprogitem].valuesblock[possiblelandingvaluepositem]= movingitem;
									}
									else
									if(possiblelandingitemprog!=-1)
									{
										// Before linking to a new predecessor, the old
										// predecessor's link through the remembered area is
										// cleared.
										if(INTER.myiS._iSis[movingitem].before!=-1)
										{
											if(INTER.myiS._iSis[movingitem].beforearea==1)
											{
												iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
												_iSi.after= -1;
												INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
											}
											else
											if(INTER.myiS._iSis[movingitem].beforearea==2)
											{
												iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
												_iSi.after2= -1;
												INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
											}
											else
											{
												iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
												_iSi.after3= -1;
												INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
											}
										}
										if(possiblelandingitemarea==1)
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
											_iSi.before= possiblelandingbeforeitemprog;
											// Levels set in these branches are overwritten by the
											// updatealldeeplevels call at the end.
											_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
											_iSi.beforearea=1;
											INTER.myiS._iSis[movingitem]=_iSi;

											iscratch._iSi _iSi0=INTER.myiS._iSis[possiblelandingbeforeitemprog];
											_iSi0.after= movingitem;
											INTER.myiS._iSis[possiblelandingbeforeitemprog]=_iSi0;
										}
										else
										if(possiblelandingitemarea==2)
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
											_iSi.before= possiblelandingbeforeitemprog;
											_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
											_iSi.beforearea=2;
											INTER.myiS._iSis[movingitem]=_iSi;

											iscratch._iSi _iSi0=INTER.myiS._iSis[possiblelandingbeforeitemprog];
											_iSi0.after2= movingitem;
											INTER.myiS._iSis[possiblelandingbeforeitemprog]=_iSi0;
										}
										else
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
											_iSi.before= possiblelandingbeforeitemprog;
											_iSi.enclosedlevel= INTER.myiS._iSis[possiblelandingbeforeitemprog].enclosedlevel;
											_iSi.beforearea=3;
											INTER.myiS._iSis[movingitem]=_iSi;

											iscratch._iSi _iSi0=INTER.myiS._iSis[possiblelandingbeforeitemprog];
											_iSi0.after3= movingitem;
											INTER.myiS._iSis[possiblelandingbeforeitemprog]=_iSi0;
										}
									}
									else
									if(INTER.myiS._iSis[movingitem].before!=-1)
									{
										if(INTER.myiS._iSis[movingitem].beforearea==1)
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
											_iSi.after= -1;
											INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
										}
										else
										if(INTER.myiS._iSis[movingitem].beforearea==2)
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
											_iSi.after2= -1;
											INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
										}
										else
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before];
											_iSi.after3= -1;
											INTER.myiS._iSis[INTER.myiS._iSis[movingitem].before]=_iSi;
										}
										{
											iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
											_iSi.before= -1;
											_iSi.beforearea=0;
											_iSi.enclosedlevel= -1;
											INTER.myiS._iSis[movingitem]=_iSi;
										}
									}

									{
										iscratch._iSi _iSi=INTER.myiS._iSis[movingitem];
										_iSi.x= movex;
										_iSi.y= movey;
										INTER.myiS._iSis[movingitem]=_iSi;
									}
									
									updatealldeeplevels();
								}
								// Drawing is turned back on even when the drop was outside the
								// program area.
								iscratch._iSi _iSi4=INTER.myiS._iSis[movingitem];
								_iSi4.dontdraw=0;
								INTER.myiS._iSis[movingitem]=_iSi4;
								movingitem=-1;
							}
						}
					}
				}
			}
		}
		// Ends any drag or move once the button is no longer held, including when disable kept the
		// release branch from running.
		if(dragingitem!=-1 || movingitem!=-1)
		{
			if((Input.GetMouseButton(0))==false)
			{
				dragingitem=-1;
				movingitem=-1;
			}
		}
	}

	/// <summary>
	/// Clears the console and hides the completion list. It starts the interpreter only outside
	/// script-only mode and when it is not already running.
	/// </summary>
	public void run()
	{
		if(sconsole)
		{
			sconsole.text="";
		}
		if(completion.complistison)
		{
			completion.hidew();
		}
		if(progmode!=1 && INTER.myiS.runing!=1)
		{
			INTER.run();
		}
	}

	public void stop()
	{
		INTER.stop();
	}

	/// <summary>
	/// Writes len1·len2/2 UTF-16 characters, two bytes each, low byte first; len1 is the byte
	/// count, so "ISCRATCH" with 16 writes 8 characters. Returns len2, the count the callers check
	/// for.
	/// </summary>
	private static int fwrite(string s, int len1, int len2, ref List<byte> f)
	{
		for(int i=0;i<len1*len2/2;i++)
		{
			ushort c= 0;
			c= s[i];
			byte b;
			b=((byte) (c& 0xff));
			f.Add(b);
			b=((byte) (c>>8));
			f.Add(b);
		}
		return len2;
	}

	/// <summary>
	/// Reads len1·len2/2 two-byte characters from pos, low byte first, advancing pos.
	/// </summary>
	private static int fread(ref string s, int len1, int len2, List<byte> f, ref int pos)
	{
		s="";
		for(int i=0;i<len1*len2/2;i++)
		{
			ushort c= 0;
			c=f[pos++];
			c|=((ushort) (f[pos++]<<8));
			s+=((char) (c)).ToString();
		}
		return len2;
	}

	/// <summary>
	/// Writes the character count as four bytes and then the characters. On a little-endian machine
	/// "ab" becomes 02 00 00 00 61 00 62 00. An empty string writes only the count.
	/// </summary>
	private static int writestring(ref List<byte> f, string s)
	{
		uint len2=((uint) (s.Length));
		int r=fwrite(len2,4,1,ref f);
		if(r<0)
		{
			return r;
		}
		if(len2>0)
		{
			r=fwrite(s,s.Length*2,1,ref f);
			if(r<0)
			{
				return r;
			}
		}
		return 0;
	}

	/// <summary>
	/// Reverse of writestring; s is left unchanged when the stored length is 0.
	/// </summary>
	private static int readstring(List<byte> f, ref int pos, ref string s)
	{
		uint len2=0;
		int r=fread(ref len2,4,1,f,ref pos);
		if(r<0)
		{
			return r;
		}
		if(len2>0)
		{
			r=fread(ref s,((int) len2)*2,1,f,ref pos);
			if(r<0)
			{
				return r;
			}
		}
		return 0;
	}

	/// <summary>
	/// Appends the four BitConverter bytes of u; len1 is not used.
	/// </summary>
	private static int fwrite(uint u, int len1, int len2, ref List<byte> f)
	{
		byte[] b1=new byte[4];
		b1=BitConverter.GetBytes(u);
		for(long i=0;i<4;i++)
		{
			f.Add(b1[(int) (i)]);
		}
		return len2;
	}

	private static int fread(ref uint u, int len1, int len2, List<byte> f, ref int pos)
	{
		byte[] b1=new byte[4];
		for(long i=0;i<4;i++)
		{
			b1[(int) (i)]=f[pos++];
		}
		u=BitConverter.ToUInt32(b1,0);
		return len2;
	}

	private static int fread(ref int u, int len1, int len2, List<byte> f, ref int pos)
	{
		byte[] b1=new byte[4];
		for(long i=0;i<4;i++)
		{
			b1[(int) (i)]=f[pos++];
		}
		u= BitConverter.ToInt32(b1,0);
		return len2;
	}

	private static int fwrite(int u, int len1, int len2, ref List<byte> f)
	{
		byte[] b1=new byte[4];
		b1=BitConverter.GetBytes(u);
		for(long i=0;i<4;i++)
		{
			f.Add(b1[(int) (i)]);
		}
		return len2;
	}

	/// <summary>
	/// Version written by iS_save. iS_load accepts older layouts by checking against 101 and 102.
	/// </summary>
	private static uint FILEVERSION=102;

	/// <summary>
	/// Saves the program as lowercase hex, two characters per byte. The layout is the "ISCRATCH"
	/// tag, the version, the variable and block counts, and the variable names. Each block follows
	/// as its id, then name, colors, type and category only for ids at or above iscratch.VAR. Then
	/// come the link fields and x, y, the value count, and each value string with its valuesblock
	/// entry. Returns 0 or a distinct negative code per field.
	/// </summary>
	public static int iS_save(ref iscratch._iS iS, ref string sout)
	{
		List<byte> b=new List<byte>();
		if(fwrite("ISCRATCH",16,1,ref b)!=1)
		{
			return -2;
		}
		if(fwrite(FILEVERSION,4,1,ref b)!=1)
		{
			return -3;
		}
		int nv=(iS._iVis==null)? 0 : iS._iVis.Count;
		int ns=(iS._iSis==null)? 0 : iS._iSis.Count;
		if(fwrite(nv,4,1,ref b)!=1)
		{
			return -4;
		}
		if(fwrite(ns,4,1,ref b)!=1)
		{
			return -5;
		}
		for(int i=0;i<nv;i++)
		{
			if(writestring(ref b,iS._iVis[i].name)<0)
			{
				return -6;
			}
		}

		for(int i=0;i<ns;i++)
		{
			List<iscratch._iSu> iSus=new List<iscratch._iSu>();
			iscratch.iS_parseblockname(iS._iSis[i].name,ref iSus);
			int isuser=1;
			if(FILEVERSION<101)
			{
				if(writestring(ref b,iS._iSis[i].name)<0)
				{
					return -7;
				}
			}
			if(fwrite(iS._iSis[i].id,4,1,ref b)!=1)
			{
				return -8;
			}
			// Built-in blocks store only their id; iS_load takes their name and look from
			// iscratch.iSis.
			if(FILEVERSION>=102)
			{
				if(iS._iSis[i].id>=iscratch.VAR)
				{
					if(writestring(ref b,iS._iSis[i].name)<0)
					{
						return -108;
					}
					isuser=0;
				}
			}
			if((FILEVERSION<101) || (isuser==0))
			{
                                // color is computed and no need to be saved in file version 101 and later
				if(fwrite(iS._iSis[i].pcolor,4,1,ref b)!=1)
				{
					return -9;
				}
				if(fwrite(iS._iSis[i].fcolor,4,1,ref b)!=1)
				{
					return -10;
				}
				if(fwrite(iS._iSis[i].type,4,1,ref b)!=1)
				{
					return -11;
				}
				if(fwrite(iS._iSis[i].cat,4,1,ref b)!=1)
				{
					return -12;
				}
			}
			if(fwrite(iS._iSis[i].before,4,1,ref b)!=1)
			{
				return -13;
			}
			if(fwrite(iS._iSis[i].beforearea,4,1,ref b)!=1)
			{
				return -14;
			}
			if(fwrite(iS._iSis[i].after,4,1,ref b)!=1)
			{
				return -15;
			}
			if(fwrite(iS._iSis[i].after2,4,1,ref b)!=1)
			{
				return -16;
			}
			if(fwrite(iS._iSis[i].after3,4,1,ref b)!=1)
			{
				return -17;
			}
			if(fwrite(iS._iSis[i].valueof,4,1,ref b)!=1)
			{
				return -18;
			}
			if(fwrite(iS._iSis[i].posvalueof,4,1,ref b)!=1)
			{
				return -19;
			}
			if(fwrite(iS._iSis[i].x,4,1,ref b)!=1)
			{
				return -20;
			}
			if(fwrite(iS._iSis[i].y,4,1,ref b)!=1)
			{
				return -21;
			}
			int nj=iS._iSis[i].values.Count;
			if(fwrite(nj,4,1,ref b)!=1)
			{
				return -22;
			}
			for(int j=0;j<nj;j++)
			{
				string s=iS._iSis[i].values[j];
				if(writestring(ref b,s)<0)
				{
					return -23;
				}
				if(fwrite(iS._iSis[i].valuesblock[j],4,1,ref b)!=1)
				{
					return -24;
				}
			}
		}
		sout="";
		for(int i=0;i<b.Count;i++)
		{
			// Each byte becomes two hex digits, e.g. 10 becomes "0a".
			sout+=b[i].ToString("x2");
		}
		return 0;
	}

	/// <summary>
	/// Repairs option values saved under the other language. When a value matches none of the
	/// slot's current options, it switches between "fr" and "en" and rebuilds the block definitions
	/// through talsaromain.initblockandcats. It finds the value's position among that language's
	/// options and stores the current language's option at the same position. The language is then
	/// restored and the definitions rebuilt again. Nothing is changed when o is null.
	/// </summary>
	public static void iS_fixoptions(ref iscratch._iS iS, GameObject o)
	{
		int n=iS._iSis.Count;
		for(int i=0;i<n;i++)
		{
			List<iscratch._iSu> iSus=new List<iscratch._iSu>();
			iscratch.iS_parseblockname(iS._iSis[i].name,ref iSus);
			int n2=iSus.Count;
			for(int k=0;k<n2;k++)
			{
				if(iSus[k].options!=null && iSus[k].options.Length>0 && iS._iSis[i].values.Count>k && iS._iSis[i].values[k]!=null && iS._iSis[i].values[k].Length>0)
				{
					string[] options=iSus[k].options.Split(';');
					int n3=options.Length;
					int i2;
					for(i2=0;i2<n3;i2++)
					{
						if(options[i2]==iS._iSis[i].values[k])
						{
							break;
						}
					}
					if(i2==n3)
					{
						// option not found
						if(o)
						{
							int j;
							for(j=0;j<iscratch.iSis.Count;j++)
							{
								if(iscratch.iSis[j].id==iS._iSis[i].id)
								{
									break;
								}
							}
							if(j<iscratch.iSis.Count)
							{
								string svsname=iscratch.iSis[j].name;
								string svlang=language.newlang;
								if(language.newlang=="fr")
								{
									language.newlang="en";
								}
								else
								{
									language.newlang="fr";
								}
								talsaromain.initblockandcats(o);
								string othername=iscratch.iSis[j].name;
								List<iscratch._iSu> iSu1=new List<iscratch._iSu>();
								iscratch.iS_parseblockname(othername,ref iSu1);
								List<iscratch._iSu> iSu2=new List<iscratch._iSu>();
								iscratch.iS_parseblockname(svsname,ref iSu2);

								// Options are matched by position only when both names parse into
								// the same number of parts.
								if(iSu1.Count==iSu2.Count && iSu1.Count>k)
								{
									if(iSu1[k].options!=null && iSu1[k].options.Length>0)
									{
										string[] otheroptions=iSu1[k].options.Split(';');
										string[] svoptions=iSu2[k].options.Split(';');
										for(int l=0;l<otheroptions.Length;l++)
										{
											if(otheroptions[l]==iS._iSis[i].values[k])
											{
												iS._iSis[i].values[k]=svoptions[l];
											}
										}
									}
								}
								language.newlang=svlang;
								talsaromain.initblockandcats(o);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Loads a hex string written by iS_save, appending to the lists already in iS rather than
	/// replacing them. Two hex digits make one byte, and an odd trailing digit is ignored. Returns
	/// 0, or a negative code for a bad tag. Input that ends early makes a List index throw instead.
	/// </summary>
	public static int iS_load(GameObject o, ref iscratch._iS iS, string sin)
	{
		if(o)
		{
			talsaromain.initblockandcats(o);
		}
		// Bumped so that the next Update regenerates the script text from the loaded blocks.
		changed++;
		int r=0;
		List<byte> b=new List<byte>();
		for(int i = 0; i < sin.Length / 2; i++)
		{
			b.Add(Convert.ToByte(sin.Substring(i * 2, 2), 16));
		}
		string sw="";
		if(fread(ref sw,16,1,b,ref r)!=1)
		{
			return -2;
		}
		if(sw!="ISCRATCH")
		{
			return -3;
		}
		uint v=0;
		if(fread(ref v,4,1,b,ref r)!=1)
		{
			return -4;
		}
		uint nv=0;
		uint ns=0;
		if(fread(ref nv,4,1,b,ref r)!=1)
		{
			return -5;
		}
		if(fread(ref ns,4,1,b,ref r)!=1)
		{
			return -6;
		}
		for(int i=0;i<nv;i++)
		{
			iscratch._iVi _iVi=new iscratch._iVi();
			_iVi.name="";
			if(readstring(b,ref r,ref _iVi.name)<0)
			{
				return -7;
			}
			_iVi.svalue="";
			_iVi.isnum=1;
			_iVi.value=0;
			iS._iVis.Add(_iVi);
		}
		for(uint i=0;i<ns;i++)
		{
			iscratch._iSi s=new iscratch._iSi();
			s.id=0;
			s.name="";
			s.pcolor=0;
			s.fcolor=0;
			s.type=0;
			s.cat=-1;
			s.before=-1;
			s.beforearea=0;
			s.after=-1;
			s.after2=-1;
			s.after3=-1;
			s.valueof=-1;
			s.posvalueof=-1;
			s.x=0;
			s.y=0;
			s.values=new List<string>();
			s.valuesblock=new List<int>();
			s.valueoflevel=-1;
			s.enclosedlevel=-1;
			s.cx=0;
			s.cy=0;
			s.area2x=0;
			s.area2y=0;
			s.area3x=0;
			s.area3y=0;
			s.dontdraw=0;
			s.preview=0;
			s.stat=0;
			s.next=0;
			s.time=0;
			s.curtime=0;
			s.pcvalues=new List<double>();
			s.isnum=new List<int>();
			s.pccvalues=new List<int>();
			s.varindex=new List<int>();
			s.obj=null;
			s.cat=-1;
			s.pcolor=0;
			s.fcolor=0;
			s.id=0;
			s.extradata=0;
			s.extrastatus=0;
			// Files older than version 101 store every block's name ahead of its id.
			if(v<101 && readstring(b,ref r,ref s.name)<0)
			{
				return -8;
			}
			if(fread(ref s.id,4,1,b,ref r)!=1)
			{
				return -9;
			}

			int isuser=1;
			if(v>=102)
			{
				if(s.id>=iscratch.VAR)
				{
					isuser=0;
					if(readstring(b,ref r,ref s.name)<0)
					{
						return -108;
					}
				}
			}

			// From version 101, built-in blocks take their name, colors, type and category from
			// iscratch.iSis by id. An unknown id leaves the name empty and flags
			// postloadprocessrequired.
			if(v>=101 && isuser==1)
			{
				// get from internal list
				int n=iscratch.iSis.Count;
				int j;
				for(j=0;j<n;j++)
				{
					if(iscratch.iSis[j].id==s.id)
					{
						break;
					}
				}
				if(j<n)
				{
					s.name=iscratch.iSis[j].name;
					s.pcolor=iscratch.iSis[j].pcolor;
					s.fcolor=iscratch.iSis[j].fcolor;
					s.type=iscratch.iSis[j].type;
					s.cat=iscratch.iSis[j].cat;
				}
				else
				{
					postloadprocessrequired=10;
				}
			}
			else
			{
				if(fread(ref s.pcolor,4,1,b,ref r)!=1)
				{
					return -10;
				}
				if(fread(ref s.fcolor,4,1,b,ref r)!=1)
				{
					return -11;
				}
				if(fread(ref s.type,4,1,b,ref r)!=1)
				{
					return -12;
				}
				if(fread(ref s.cat,4,1,b,ref r)!=1)
				{
					return -13;
				}
			}
			if(fread(ref s.before,4,1,b,ref r)!=1)
			{
				return -14;
			}
			if(fread(ref s.beforearea,4,1,b,ref r)!=1)
			{
				return -15;
			}
			if(fread(ref s.after,4,1,b,ref r)!=1)
			{
				return -16;
			}
			if(fread(ref s.after2,4,1,b,ref r)!=1)
			{
				return -17;
			}
			if(fread(ref s.after3,4,1,b,ref r)!=1)
			{
				return -18;
			}
			if(fread(ref s.valueof,4,1,b,ref r)!=1)
			{
				return -19;
			}
			if(fread(ref s.posvalueof,4,1,b,ref r)!=1)
			{
				return -20;
			}
			if(fread(ref s.x,4,1,b,ref r)!=1)
			{
				return -21;
			}
			if(fread(ref s.y,4,1,b,ref r)!=1)
			{
				return -22;
			}
			int nj=0;
			if(fread(ref nj,4,1,b,ref r)!=1)
			{
				return -23;
			}
			for(int j=0;j<nj;j++)
			{
				string val="";
				if(readstring(b,ref r,ref val)<0)
				{
					return -24;
				}
				s.values.Add(val);
				int valueblock=0;
				if(fread(ref valueblock,4,1,b,ref r)!=1)
				{
					return -25;
				}
				s.valuesblock.Add(valueblock);
			}

			s.lastdebuginfos="";

			iS._iSis.Add(s);
		}
		return 0;
	}

	/// <summary>
	/// On-screen key handler. It focuses the field and queues the key, and FixedUpdate reapplies
	/// the saved caret for two steps before sending it. clicked lets the caret be recorded once
	/// more afterwards.
	/// </summary>
	public void OnB(string key)
	{
		InputField i=uservalinput.GetComponentInChildren<InputField>();
		i.ActivateInputField();
		pleaseaddstring=key;
		pleaseset=2;
		clicked=1;
	}
	public void OnOver()
	{
		over=1;
	}
	public void OnEndOver()
	{
		over=0;
	}

	/// <summary>
	/// Console line limit used by cout.
	/// </summary>
	private static int maxline=4;

	/// <summary>
	/// Counts lines as newlines plus one, so "" gives 1 and "a\nb\n" gives 3.
	/// </summary>
	private static int howmanylines(string s)
	{
		int l=1;
		int i;
		do
		{
			i=s.IndexOf('\n');
			if(i>=0)
			{
				l++;
				s=s.Substring(i+1);
			}
		} while(i>=0);
		return l;
	}

	/// <summary>
	/// Drops everything up to and including the first newline; text without one is unchanged.
	/// </summary>
	private static void supfirstline(ref string s)
	{
		int i=s.IndexOf('\n');
		if(i>=0)
		{
			s=s.Substring(i+1);
		}
	}

	/// <summary>
	/// Appends s to the console, then removes the first line once per line above maxline. Six lines
	/// become four, counting an empty line after a final newline.
	/// </summary>
	public static void cout(string s)
	{
		if(!sconsole)
		{
			return;
		}
		sconsole.text+=s;

		int l2=howmanylines(sconsole.text);
		for(int i=maxline;i<l2;i++)
		{
			s=sconsole.text;
			supfirstline(ref s);
			sconsole.text=s;
		}
	}

	/// <summary>
	/// Scratch list filled by recursivedelete and cleared after the deletion loop in Update.
	/// </summary>
	private List<int> tobedeleted=new List<int>();

	/// <summary>
	/// Pointer-down and pointer-up handlers for the script editor; they set and clear onpeditor.
	/// </summary>
	public void ondownpeditor()
	{
		onpeditor=1;
	}

	public void onuppeditor()
	{
		onpeditor=0;
	}
}
