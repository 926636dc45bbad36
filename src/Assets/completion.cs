/*
 * Gives a code editor keyword autocompletion and a coloured syntax-highlight copy of its text. The
 * static words table feeds both parts. Update runs the work: it ranks keywords by length, redraws
 * the highlight field from tosyntaxrtf, and reads the letters left of the caret. It then lists the
 * keywords those letters begin and shows them in a popup placed near the word. Arrow keys move the
 * selection, Escape closes the popup for the current word, and Enter replaces the typed prefix
 * with the chosen keyword. Text positions move between (column, line) pairs and flat caret indices
 * through postocp and cptopos.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class completion : MonoBehaviour
{
	/// <summary>
	/// Stored in pairs: words[2*i] is a keyword and words[2*i+1] is the help text shown while that
	/// keyword is selected.
	/// </summary>
	public static string[] words;
	/// <summary>
	/// Pair indices into words, sorted by keyword length from longest to shortest. It is filled
	/// once in Update while empty, and init clears it so it is rebuilt.
	/// </summary>
	List<int> wordsbylength=new List<int>();
	List<string> curkeywords;
	/// <summary>
	/// Index of the highlighted entry in curkeywords; nkw holds the count of the current list and
	/// is the limit for the Down key.
	/// </summary>
	int compos;
	int nkw;

	public GameObject completionwindow;

	public TMP_Text complist;
	public TMP_InputField prog;
	public TMP_InputField syntaxhl;
	public TMP_Text help;
	public static bool complistison=false;
	string lastprog;
	RectTransform lastrecttransform;
	int lastcaretpos;
	
	int posxstartkeyword;
	int posystartkeyword;
	/// <summary>
	/// Last list with plain newlines, so the selection goes back to the top only when the set of
	/// matches changes.
	/// </summary>
	string lastbrutlist="";
	bool updown;
	bool downdown;
	bool tabdown;
	static bool shide=false;

	string keyw="";
	/// <summary>
	/// Flat position of a word start whose popup was closed with Escape; it stays hidden until the
	/// caret moves to a different word start.
	/// </summary>
	int dontshowforthispos=-1;
	/// <summary>
	/// Flat positions of letters that must be uppercased on the next processed frame, after the
	/// keyword has been typed in.
	/// </summary>
	List<int> pleaseupper=new List<int>();

	/// <summary>
	/// Count of extra frames Update still processes while no navigation key is held.
	/// </summary>
	public static int progchanged=0;

	public static bool pleaseinit;

	public void init()
	{
		shide=false;
		wordsbylength=new List<int>();
	}

	// Start is called before the first frame update
	void Start()
	{
		init();
	}

	/// <summary>
	/// Turns column x on line y into a flat index. For "ab\ncd", (1,1) gives 3+1=4, which is 'd'.
	/// It returns -1 for a missing line or for x past the line length. x equal to the line length
	/// is allowed.
	/// </summary>
	int postocp(int x,int y)
	{
		int i;
		int cp=0;
		string[] lines;

		lines=prog.text.Split('\n');
		
		for(i=0;i<y && i<lines.Length;i++)
		{
			cp+=lines[i].Length+1;
		}
		if(i!=y)return -1;
		if(x>lines[i].Length)return -1;
		cp+=x;
		return cp;
	}
	char getcharat(int x,int y)
	{
		char r='\x0';
		int cp;

		cp=postocp(x,y);
		if(cp>=0)r=prog.text[cp];
		return r;
	}
	void setcharat(int x,int y,char newc)
	{
		int cp;

		cp=postocp(x,y);
		if(cp>=0)
		{
			prog.text=prog.text.Substring(0,cp)+newc.ToString()+prog.text.Substring(cp+1);
		}
	}
	void inscharat(int x,int y,char newc)
	{
		int cp;

		cp=postocp(x,y);
		if(cp>=0)
		{
			prog.text=prog.text.Substring(0,cp)+newc.ToString()+prog.text.Substring(cp);
		}
	}
	void cptopos(int cp,out int x,out int y)
	{
		string[] lines=prog.text.Split('\n');

		x=0;y=0;
		while(y<lines.Length && cp>lines[y].Length)
		{
			cp-=lines[y].Length+1;
			y++;
		}
		
		if(y>=lines.Length)return;

		if(cp>lines[y].Length)
		{
			x=0;
			y=0;
			return;
		}
		x=cp;
	}
	public static void hidew()
	{
		shide=true;
	}
	/// <summary>
	/// Reads prog.text, not s, and wraps spans in TextMeshPro colour tags.
	/// </summary>
	string tosyntaxrtf(string s)
	{
		string r;
		int i;
		int j;
		bool inquote=false;
		bool instring=false;
		bool incom=false;
		bool inkw=false;

		r="";
		for(i=0;i<prog.text.Length;i++)
		{
			if(!incom)
			{
				if(prog.text[i]=='\"')
				{
					inquote=!inquote;
				}
			}
			if(!inquote)
			{
				if(prog.text[i]=='#')
				{
					incom=true;
				}
			}
			if(incom)
			{
				if(prog.text[i]=='\n')
				{
					incom=false;
				}
			}
			// wordsbylength is ordered longest first, so a longer keyword wins over a shorter one
			// that starts the same way.
			for(j=0;j<wordsbylength.Count;j++)
			{
				string curkeyw="";
				int m;
				int mylen=words[2*wordsbylength[j]].Length;
				for(m=0;m<mylen;m++)
				{
					// Only the leading run of identifier characters, dot included, is matched, so
					// help-like suffixes such as "(" are left out.
					if("0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ._".IndexOf(words[2*wordsbylength[j]][m])<0)break;
					curkeyw+=words[2*wordsbylength[j]][m];
				}
				int mylenc=curkeyw.Length;
				string identchars="0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_";	// a keyword counts only as a whole identifier
				if(prog.text.Length-i>=mylenc)
				{
					if(curkeyw==prog.text.Substring(i,mylenc) && (i==0 || identchars.IndexOf(prog.text[i-1])<0)
						&& (i+mylenc==prog.text.Length || identchars.IndexOf(prog.text[i+mylenc])<0))
					{
						if(!instring && !incom)
						{
							r+="<color=#006000ff>";
							r+=curkeyw;
							r+="</color>";
							i+=mylenc-1;
							break;
						}
					}
				}
			}
			// Used when no keyword matched or inside a comment or quote. The character goes out
			// alone: string text in black, digits in orange, letters, dot and underscore in
			// purple, comment text in olive.
			if(j==wordsbylength.Count || incom || inquote)
			{
				bool dec=false;
				bool var=false;
				if(!instring)
				{
					if("0123456789".IndexOf(prog.text[i])>=0)
					{
						dec=true;
					}
					else if("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ._".IndexOf(prog.text[i])>=0)
					{
						var=true;
					}
				}
				bool endquot=false;
				if(instring && prog.text[i]=='\"')
				{
					instring=false;
					endquot=true;
				}
				bool forced=false;
				if(!incom)
				{
					if(instring){r+="<color=#000000ff>";forced=true;}
					if(dec){r+="<color=#c06000ff>";forced=true;}
					if(var){r+="<color=#8000ffff>";forced=true;}
					// String state is switched after the colour is chosen, so neither the opening
					// nor the closing quote mark is coloured black.
					if(!endquot && !instring && prog.text[i]=='\"')instring=true;
				}else
				{
					r+="<color=#404000ff>";forced=true;
				}
				r+=prog.text[i].ToString();
				if(forced) r+="</color>";
			}
		}

		return r;
	}


	void Update()
	{
		if(pleaseinit)
		{
			pleaseinit=false;
			init();
		}
		// Unless a navigation key is held, the rest only runs while progchanged is above zero, one
		// frame per count.
		if(!Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow) && !Input.GetKey(KeyCode.Escape) &&
			!Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter) && !Input.GetKey(KeyCode.Tab))
		{
			downdown=false;
			updown=false;
			if(progchanged==0)return;
			progchanged--;
		}
		if(wordsbylength.Count==0 && words!=null)
		{
			int i;

			// Bubble sort that restarts after each swap, ordering by descending keyword length.
			for(i=0;i<words.GetLength(0)/2;i++)
			{
				wordsbylength.Add(i);
			}

			bool swapped=true;
			while(swapped)
			{
				swapped=false;
				for(i=0;i<wordsbylength.Count-1;i++)
				{
					if(words[2*wordsbylength[i]].Length<words[2*wordsbylength[i+1]].Length)
					{
						int save=wordsbylength[i];
						wordsbylength[i]=wordsbylength[i+1];
						wordsbylength[i+1]=save;
						swapped=true;
						break;
					}
				}
			}
		}
		if(shide)
		{
			if(completionwindow)completionwindow.SetActive(false);
			complistison=false;
			return;
		}
		if(syntaxhl)
		{
			syntaxhl.text=tosyntaxrtf(prog.text);
			// Copies the editor's text offsets so the highlight overlay scrolls in step with the
			// input field.
			syntaxhl.textComponent.GetComponent<RectTransform>().offsetMin=prog.textComponent.GetComponent<RectTransform>().offsetMin;
			syntaxhl.textComponent.GetComponent<RectTransform>().offsetMax=prog.textComponent.GetComponent<RectTransform>().offsetMax;
		}
		if(help)help.text="";
		// Uppercases the recorded letters, then resets the text and caret offsets to zero.
		if(pleaseupper.Count>0)
		{
			int j;
			for(j=0;j<pleaseupper.Count;j++){
				prog.text=prog.text.Substring(0,pleaseupper[j])+prog.text.Substring(pleaseupper[j],1).ToUpper()+prog.text.Substring(pleaseupper[j]+1);
			}
			pleaseupper=new List<int>();
			prog.textComponent.GetComponent<RectTransform>().offsetMin=new Vector2(0.0f,0.0f);
			prog.textComponent.GetComponent<RectTransform>().offsetMax=new Vector2(0.0f,0.0f);
			GameObject pic=null;
			if(prog.transform.GetChild(0).Find("prog Input Caret"))pic=prog.transform.GetChild(0).Find("prog Input Caret").gameObject;
			if(pic)
			{
				pic.GetComponent<RectTransform>().offsetMin=new Vector2(0.0f,0.0f);
				pic.GetComponent<RectTransform>().offsetMax=new Vector2(0.0f,0.0f);
			}
		}
		if(complist){
			complist.text="";
		}
		// Records the word start so the popup does not reopen for this same word.
		if(Input.GetKey(KeyCode.Escape))
		{
			if(completionwindow)completionwindow.SetActive(false);
			complistison=false;
			dontshowforthispos=postocp(posxstartkeyword,posystartkeyword);
			prog.ActivateInputField();
			return;
		}else if(Input.GetKey(KeyCode.DownArrow))
		{
			if(complistison)
			{
				// Puts the caret back where it was before the arrow key moved it inside the input
				// field. downdown makes one step per key press.
				prog.caretPosition=lastcaretpos;
				if(!downdown)
				{
					if(compos<nkw-1)compos++;
					downdown=true;
				}
			}
		}else{
			downdown=false;
		}
		if(Input.GetKey(KeyCode.UpArrow))
		{
			if(complistison)
			{
				prog.caretPosition=lastcaretpos;
				if(!updown && compos>0)compos--;
				updown=true;
			}
		}else{
			updown=false;
		}
		if(Input.GetKey(KeyCode.Return)||Input.GetKey(KeyCode.KeypadEnter))
		{
			// Restores the text and caret saved before Enter changed them. It removes the typed
			// prefix with backspaces, then types the chosen keyword one key at a time.
			if(complistison)
			{
				iseditor.disablescriptwarning=1;
				prog.text=lastprog;
				prog.caretPosition=lastcaretpos;
				int i;
				int max=keyw.Length;
				for(i=0;i<max;i++)
				{
					prog.ProcessEvent(Event.KeyboardEvent("backspace"));
				}
				max=curkeywords[compos].Length;
				for(i=0;i<max;i++)
				{
					string key;
					key=curkeywords[compos].Substring(i,1);
					if(key[0]>='A' && key[0]<='Z')
					{
						pleaseupper.Add(postocp(posxstartkeyword+i,posystartkeyword));
					}
					prog.ProcessEvent(Event.KeyboardEvent(key));
				}
				prog.ForceLabelUpdate();
				complist.text="";
				if(completionwindow)completionwindow.SetActive(false);
				complistison=false;
			}
			return;
		}
		keyw="";
		lastprog=prog.text;
		lastcaretpos=prog.caretPosition;
		lastrecttransform=prog.textComponent.GetComponent<RectTransform>();
		int caretx,carety;
		cptopos(prog.caretPosition,out caretx,out carety);
		posystartkeyword=carety;
		// Walks left from the caret over letters and dots to collect the typed prefix and its
		// starting column.
		for(int j=caretx-1;j>=0;j--)
		{
			char refc=getcharat(j,carety);
			if("ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz.".IndexOf(refc)>=0)
			{

				posxstartkeyword=j;
				keyw=refc+keyw;
			}else
			{
				break;
			}
		}

		if(dontshowforthispos==postocp(posxstartkeyword,carety))
		{
			return;
		}
		dontshowforthispos=-1;
		curkeywords=new List<string>();
		if(keyw.Length>0 && words!=null)
		{
			string list="";
			int i;
			int max=words.Length/2;
			int len=keyw.Length;
			int nfound=0;
			string brutlist="";

			for(i=0;i<max;i++)
			{
				// Prefix match ignores case. An exact, case-sensitive match closes the popup,
				// since there is nothing left to complete.
				if(words[2*i].Length>=len && string.Equals(keyw,words[2*i].Substring(0,len),StringComparison.CurrentCultureIgnoreCase))
				{
					if(words[2*i]==keyw) {
						if(completionwindow)completionwindow.SetActive(false);
						complistison=false;
						return;
					}
					if(compos==nfound){
						if(help)help.text=words[2*i+1];
						list+="<color=#00c000ff>";
					}
					list+=words[2*i];
					brutlist+=words[2*i];
					curkeywords.Add(words[2*i]);
					if(compos==nfound){
						list+="</color>";
					}
					brutlist+="\n";
					list+="\n";
					nfound++;
				}
			}
			nkw=nfound;
			if(list.Length>0)
			{
				complist.text=list;
				// A changed set of matches moves the selection back to the first entry.
				if(lastbrutlist!=brutlist)
				{
					compos=0;
				}
			}
			lastbrutlist=brutlist;
		}

		if((completionwindow.activeInHierarchy||(!Input.GetKey(KeyCode.DownArrow) && !Input.GetKey(KeyCode.UpArrow)))
			 && complist!=null && complist.text.Length>0)
		{
			// Positions the popup only as it opens: it sits to the right of the word's first
			// character and is offset vertically by half its height.
			if(!complistison)
			{
				int cp=postocp(posxstartkeyword,carety);
				if(cp<0)return;
				
				float cpx=prog.textComponent.textInfo.characterInfo[cp].bottomLeft.x;
				float cpy=prog.textComponent.textInfo.characterInfo[cp].bottomLeft.y;


				float dx=250.0f;
				float dy=200.0f;
				
				if(completionwindow){
					completionwindow.GetComponent<RectTransform>().localPosition=new Vector3((cpx+dx),(cpy-dy/2.0f)+prog.textComponent.GetComponent<RectTransform>().offsetMin.y,0.0f);
				}

				if(completionwindow)completionwindow.SetActive(true);
				complistison=true;
				return;
			}
		}else
		{
			if(completionwindow)completionwindow.SetActive(false);
			complistison=false;
		}
	}
	public void progchange()
	{
	}
}
