using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

// Main controller of the simulation scene: runs and stops every system with its program, builds the Scratch
// palette of a system, keeps the scene's shared state and writes/reads the systems' saved states.
public class talsaromain : MonoBehaviour
{
	public GameObject[] msubprefabs;	// sub-part prefabs, by msubsystem.internalname (lands)
	public Button runbutton;
	public Button stopbutton;
	public iseditor editor;	// the program editor: blocks drawn by display, Python script helped by completion
	public display blocks;

	public static bool playermode;
	public static bool globalrun;
	public static bool scenechanged;
	public static bool pleaseenableinteract;
	public static bool pleasedisableinteract;
	public static bool pleaserefreshpanelobject;
	public static int openscratchtime;	// Environment.TickCount when the Scratch editor was opened
	public static uint scratchcycles;
	public static List<GameObject> selectedObjects = new List<GameObject>();
	static bool interact = true;

	// play: every system saves its initial pose and starts, then its Python program or else its block program;
	// physics runs
	public void run()
	{
		if (globalrun) return;
		globalrun = true;
		// a script written in the editor (pure script mode) is the edited system's Python program
		if (iseditor.purescript && editor && selectedObjects.Count > 0) selectedObjects[0].GetComponent<ipython>().prog = editor.pythonprog.text;
		foreach (msystem m in FindObjectsOfType<msystem>())
		{
			m.saveinitial();
			m.run();
			ipython p = m.GetComponent<ipython>();
			interpretor I = m.GetComponent<interpretor>();
			if (p && p.hasprogram()) p.run();
			else if (I && I.hasprogram()) I.run();
		}
		Physics.autoSimulation = true;
		refreshpanel();
	}

	// stop: physics paused, every program, then every system, back at its initial pose and reset
	public void stop()
	{
		if (!globalrun) return;
		globalrun = false;
		Physics.autoSimulation = false;
		foreach (msystem m in FindObjectsOfType<msystem>())
		{
			ipython p = m.GetComponent<ipython>();
			interpretor I = m.GetComponent<interpretor>();
			if (p) p.stop();
			if (I) I.stop();
			m.stop();
			m.restore();
			m.reset();
		}
		refreshpanel();
	}

	// >0 when the object runs a program (1 per running Python or block program)
	public static int hasruningprogram(GameObject o)
	{
		int r = 0;
		ipython p = o ? o.GetComponent<ipython>() : null;
		interpretor I = o ? o.GetComponent<interpretor>() : null;
		if (p && p.isrunning()) r++;
		if (I && I.isrunning()) r++;
		return r;
	}

	// the editor opens on the system o: its block program (one interpretor for the editor, its drawing and the live
	// values), its palette and its Python words
	public void openeditor(GameObject o)
	{
		selectedObjects = new List<GameObject> { o };
		iscratch.INTER = editor.INTER = blocks.INTER = o.GetComponent<interpretor>();
		initblockandcats(o);
		string[] words = null;
		o.GetComponent<ipython>().getpwords(ref words);
		completion.words = words;
		completion.pleaseinit = true;
		openscratchtime = Environment.TickCount;
		display.pleaseinvalidate++;
	}

	// the Scratch palette for o in the current language: the base categories and blocks, then the system's own
	public static void initblockandcats(GameObject o)
	{
		string cats = basedef(10000);
		string blocks = basedef(10001);
		msystem m = o ? o.GetComponent<msystem>() : null;
		if (m)
		{
			string c = m.getpaldef();
			string b = m.getblockdef();
			if (c.Length > 0) cats += "\r\n" + c;
			if (b.Length > 0) blocks += "\r\n" + b;
		}
		iscratch.init(cats, blocks);
	}

	static string basedef(int i)
	{
		foreach (language.langitem l in language.langitems)
			if (l._i == i) return language.gettranslation(l.fr);
		return "";
	}

	// a name given in several languages, "fr:Texte|en:Text": the part of the current language (else English, else
	// the first); any other text is returned as it is
	public static string tolanguagespecific2(string s)
	{
		if (string.IsNullOrEmpty(s)) return s;
		string[] parts = s.Split('|');
		string en = null;
		foreach (string p in parts)
		{
			int i = p.IndexOf(':');
			string l = i > 0 ? p.Substring(0, i) : "";
			if (l != "fr" && l != "en" && l != "cn" && l != "sp" && l != "cl") return s;
			if (l == language.newlang) return p.Substring(i + 1);
			if (l == "en") en = p.Substring(i + 1);
		}
		return en ?? parts[0].Substring(parts[0].IndexOf(':') + 1);
	}

	public static string tolanguagespecific(string s)
	{
		return tolanguagespecific2(s);
	}

	// the systems' saved states: int, float and Color32 take 4 bytes, a string its length (int) then UTF-16 units
	static void append(ref byte[] buff, byte[] b)
	{
		int l = buff == null ? 0 : buff.Length;
		Array.Resize(ref buff, l + b.Length);
		Array.Copy(b, 0, buff, l, b.Length);
	}
	public static bool push(ref byte[] buff, int v) { append(ref buff, BitConverter.GetBytes(v)); return true; }
	public static bool push(ref byte[] buff, float v) { append(ref buff, BitConverter.GetBytes(v)); return true; }
	public static bool push(ref byte[] buff, Color32 v) { append(ref buff, new byte[] { v.r, v.g, v.b, v.a }); return true; }
	public static bool push(ref byte[] buff, string v)
	{
		push(ref buff, v.Length);
		append(ref buff, Encoding.Unicode.GetBytes(v));
		return true;
	}

	// false, pos unchanged, when the data is missing
	static bool has(byte[] buff, int pos, int n) { return buff != null && pos >= 0 && n >= 0 && pos + n <= buff.Length; }
	public static bool pop(ref byte[] buff, ref int pos, ref float v)
	{
		if (!has(buff, pos, 4)) return false;
		v = BitConverter.ToSingle(buff, pos);
		pos += 4;
		return true;
	}
	public static bool pop(ref byte[] buff, ref int pos, ref Color32 v)
	{
		if (!has(buff, pos, 4)) return false;
		v = new Color32(buff[pos], buff[pos + 1], buff[pos + 2], buff[pos + 3]);
		pos += 4;
		return true;
	}
	public static bool pop(ref byte[] buff, ref int pos, ref string v)
	{
		if (!has(buff, pos, 4)) return false;
		int n = BitConverter.ToInt32(buff, pos);
		if (n < 0 || !has(buff, pos + 4, n * 2)) return false;
		v = Encoding.Unicode.GetString(buff, pos + 4, n * 2);
		pos += 4 + n * 2;
		return true;
	}

	// a colour picked for a material; not opaque: transparent mode, as lands loads such materials
	public static void applymatcol(Material m, Color32 col)
	{
		bool t = col.a != 255;
		m.SetColor("_Color", col);
		m.SetFloat("_Mode", t ? 3 : 0);
		m.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
		m.SetInt("_DstBlend", (int)(t ? UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha : UnityEngine.Rendering.BlendMode.Zero));
		m.SetInt("_ZWrite", t ? 0 : 1);
		if (t) m.EnableKeyword("_ALPHAPREMULTIPLY_ON");
		else m.DisableKeyword("_ALPHAPREMULTIPLY_ON");
		m.renderQueue = t ? 3000 : -1;
	}

	// the play/stop buttons: the one that applies, none while a dialog (colour picker) is open
	void refreshpanel()
	{
		if (runbutton) runbutton.interactable = interact && !globalrun;
		if (stopbutton) stopbutton.interactable = interact && globalrun;
	}

	void Awake()
	{
		globalrun = false;
		interact = true;
		scenechanged = pleaseenableinteract = pleasedisableinteract = pleaserefreshpanelobject = false;
		selectedObjects = new List<GameObject>();
	}

	void Start()
	{
		Physics.autoSimulation = false;
		refreshpanel();
	}

	void Update()
	{
		if (pleasedisableinteract) { pleasedisableinteract = false; interact = false; pleaserefreshpanelobject = true; }
		if (pleaseenableinteract) { pleaseenableinteract = false; interact = true; pleaserefreshpanelobject = true; }
		if (pleaserefreshpanelobject) { pleaserefreshpanelobject = false; refreshpanel(); }
	}
}
