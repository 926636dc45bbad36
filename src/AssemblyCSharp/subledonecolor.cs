/*
 * Drives a single-colour LED that shows ledcolor on a renderer's material, and on an optional
 * volumetric beam, when on and black when off. Its on/off state can be switched by Scratch-style
 * blocks, by Python scripts and by a UI toggle. Start registers the lifecycle hooks on msubsystem
 * and finds the topmost ancestor; Update then waits for that root's substub and subscribes the
 * block, Python and UI callbacks to it once. stat is the shared state: externcycle and Apply set
 * it, play, stop and simnoprog clear it, and sim and touis2 read it.
 */
using PythonSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VLB;

public class subledonecolor : MonoBehaviour, PythonSharp.Language.IFunction
{
	private props.prop[] getprops(){ return props;}
	private props.prop[] props = new props.prop[]{
			new props.prop { type=typeof(misubdevice), propertyname="subdevicename",
				name_fr="Nom", name_en="Name", prefabindex=3, linkedpropindex=-1},
			new props.prop { type=typeof(msubsystem), propertyname="visibility",
				name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex=0},
			new props.prop { type=typeof(Transform), propertyname="localPosition",
				name_fr="Position (m)", name_en="Position (m)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localRotation",
				name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Echelle", name_en="Scale", prefabindex=0, special=1, linkedpropindex=3},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0, special=3, linkedpropindex=2},
			new props.prop { type=typeof(subledonecolor), propertyname="ledcolor",
				name_fr="Couleur", name_en="Color", prefabindex=6, special=0, linkedpropindex=0 },
	};

	public msubsystem						mbs;
	public GameObject						root;
	public Color32							ledcolor;
	public bool								stat;
	static Type[] componentstobesaved = new Type[]{
			typeof(midevice),
			typeof(misubdevice),
			typeof(msubsystem),
			typeof(Transform),
			typeof(MeshFilter),
			typeof(MeshCollider),
			typeof(subledonecolor),
	};
	/// <summary>
	/// The first of two consecutive block ids assigned in getscratchblockandcats: this id turns the
	/// LED on and the next one turns it off.
	/// </summary>
	private int								scratchblockid;
	private Machine							machine;
	private string							fname;
	private string							fname2;
	/// <summary>
	/// A single slot set by importloaded; Apply refuses to run while it is 0, and any pos other
	/// than 0 throws out of range.
	/// </summary>
	private int								[]_importloaded = new int[1];
	/// <summary>
	/// Set to 1 by Start and counted down in Update once the root's substub is found.
	/// </summary>
	private int								pleaselinktostub;
	public Renderer							led;
	public VolumetricLightBeam				vl;
	public Toggle							TG;
	private void initialize()
	{
		// Alpha is forced to 255 so the LED colour is always opaque.
		if (ledcolor.a!=255)
		{
			ledcolor.a = 255;
		}
		if (vl) vl.color = Color.black;
		led.material.SetColor( "_EmissionColor", Color.black);
		led.material.SetColor( "_Color", Color.black);
		// When exactly two children exist, the second one is destroyed.
		if (gameObject.transform.childCount==2)
		{
			Destroy( gameObject.transform.GetChild(1).gameObject);
		}
	}
	private void refresh()
	{
		if (vl) vl.color = ledcolor;
		led.material.SetColor( "_Color", ledcolor);
		led.material.SetColor( "_EmissionColor", ledcolor);
	}
	private void play()
	{
		stat = false;
		refresh();
	}
	private void stop()
	{
		stat = false;
		if (vl) vl.color = Color.black;
		led.material.SetColor( "_EmissionColor", Color.black);
		led.material.SetColor( "_Color", Color.black);
	}

	private void coldstart()
	{
	}
	private int spawned( out string error)
	{
		// The LED must be mounted directly on a parent that has a Rigidbody, such as a body; a
		// parent without one is rejected as well.
		if ((transform.parent==null)||(transform.parent.gameObject.GetComponent<Rigidbody>()==null))
		{
			error = language.gettranslation("Une led doit avoir un objet parent");
			return -1;
		}
		coldstart();
		error = "";
		return 0;
	}
	/// <summary>
	/// A matching id sets stat (true for scratchblockid, false for scratchblockid+1), hands control
	/// to next unless it is -1, and resets this block's stat entry; the entry is copied out,
	/// updated and stored back.
	/// </summary>
	private void externcycle( interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
	{
		if (id==scratchblockid)
		{
			if (next!=-1) tobeactivated = next;
			stat = true;
			iscratch._iSi iS = piS._iSis[count];
			INTER.setstat( ref iS.stat, 0);
			piS._iSis[count] = iS;
		}
		if (id==scratchblockid+1) // stop
		{
			if (next!=-1) tobeactivated = next;
			stat = false;
			iscratch._iSi iS = piS._iSis[count];
			INTER.setstat( ref iS.stat, 0);
			piS._iSis[count] = iS;
		}
	}
	/// <summary>
	/// Appends two block definitions. With blkids 0x10 and no subdevice name, blks gets
	/// "regular#2#10#" plus the translated "Allume " and the colours, then "regular#2#11#" plus the
	/// translated "Eteint "; blkids becomes 0x12. cats is left unchanged.
	/// </summary>
	private void getscratchblockandcats( ref int blkids, ref string cats, ref string blks)
	{
		misubdevice misd = GetComponent<misubdevice>();
		if (blks.Length>0) blks += "\r\n";
		blks += "regular#2#"+blkids.ToString("x")+"#";
		blks += language.gettranslation("Allume")+" ";
		if ((misd!=null)&&(misd.subdevicename!=null)&&(misd.subdevicename.Length>0)&&(misd.subdevicename!=""))
			blks += talsaromain.tolanguagespecific2(misd.subdevicename);
		blks += "#f06080#f0bfff";
		// blks is never empty at this point, so the second definition always starts on a new line.
		if (blks.Length>0) blks += "\r\n";
		blks += "regular#2#"+(blkids+1).ToString("x")+"#";
		blks += language.gettranslation("Eteint")+" ";
		if ((misd!=null)&&(misd.subdevicename!=null)&&(misd.subdevicename.Length>0)&&(misd.subdevicename!=""))
			blks += talsaromain.tolanguagespecific2(misd.subdevicename);
		blks += "#f06080#f0bfff";
		scratchblockid = blkids;
		blkids += 2;
	}
	/// <summary>
	/// Adds a commented usage hint; for device robot with no subdevice name it appends "#
	/// robot.turnlight(&lt;stat (true or false)&gt;)\n".
	/// </summary>
	private void getstartprog( ref string startprog, string devicename)
	{
		startprog += "# "+devicename+".";
		misubdevice misd = GetComponent<misubdevice>();
		if ((misd!=null)&&(misd.subdevicename!=null)&&(misd.subdevicename.Length>0))
		{
			// The language is switched to English only while the subdevice name is converted, then
			// restored; the same pattern recurs below.
			string _lg = language.newlang;
			language.newlang = "en";
			startprog += substub.nametopythonclass( talsaromain.tolanguagespecific2(misd.subdevicename));
			language.newlang = _lg;
			startprog += ".";
		}
		startprog += "turnlight";
		startprog += "(<stat (true or false)>)\n";
	}
	/// <summary>
	/// Builds two spellings of the same function: for device robot with no subdevice name, fname is
	/// "robot_turnlight" and fname2 is "robot.turnlight". Apply matches calls against fname.
	/// </summary>
	private void addpfunctions( ref Machine _machine, string devicename)
	{
		fname = "";
		fname2 = "";
		machine = _machine;
		misubdevice misd = GetComponent<misubdevice>();
		if ((misd!=null)&&(misd.subdevicename!=null)&&(misd.subdevicename.Length>0))
		{
			string _lg = language.newlang;
			language.newlang = "en";
			fname += substub.nametopythonclass( talsaromain.tolanguagespecific2(misd.subdevicename));
			language.newlang = _lg;
			fname2 = fname;
			fname += "_";
			fname2 += ".";
		}
		fname += "turnlight";
		fname2 += "turnlight";
		fname = devicename+"_"+fname; fname2 = devicename+"."+fname2;
		// Binds the underscore name to this object, so Python calls to it reach Apply.
		machine.environment.SetValue(fname, this);
	}
	private void importloaded(int pos)
	{
		_importloaded[pos] = 1;
	}
	private void getpwords( ref string []pwords, string devicename)
	{
		string dottedname = devicename+".";
		misubdevice misd = GetComponent<misubdevice>();
		if ((misd!=null)&&(misd.subdevicename!=null)&&(misd.subdevicename.Length>0))
		{
			string _lg = language.newlang;
			language.newlang = "en";
			dottedname += substub.nametopythonclass( talsaromain.tolanguagespecific2(misd.subdevicename));
			language.newlang = _lg;
			dottedname += ".";
		}
		dottedname += "turnlight";
		// Adds two entries: a sample call, then a signature with a help text in French or English.
		System.Array.Resize<string>(ref pwords, pwords.Length+2);
		pwords[pwords.Length-2] = dottedname+"(true)";
		if (language.newlang=="fr")
			pwords[pwords.Length-1] += dottedname+"(<état (true ou false)>)\nParamètre: défini l'état allumé ou éteint";
		else pwords[pwords.Length-1] = dottedname+"(<stat (true or false)>)\nArgument: set light on or off";
	}
	/// <summary>
	/// Maps the dotted name (o) to the underscore name (n); both come from addpfunctions and are
	/// empty or null if it has not run.
	/// </summary>
	private void getrkeywords( ref ipython.keyword []rkeywords, string devicename)
	{
		System.Array.Resize<ipython.keyword>(ref rkeywords, rkeywords.Length+1);
		rkeywords[rkeywords.Length-1].o = fname2;
		rkeywords[rkeywords.Length-1].n = fname;
	}
	/// <summary>
	/// Throws if no module import was recorded. A call whose name differs from fname returns null
	/// without effect. Otherwise it needs exactly one positional argument and no named ones.
	/// </summary>
	public object Apply(string name, MonoBehaviour MB, PythonSharp.Language.IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
	{
		if (_importloaded[0]==0)
			throw new PythonSharp.Exceptions.TypeError("no module imported for "+this.fname);
		if (name == this.fname)
		{
			if ((arguments==null)||(arguments.Count!=1)||((namedArguments!=null)&&(namedArguments.Count!=0)))
				throw new PythonSharp.Exceptions.TypeError(this.fname+" expect 1 argument");
			bool b = false;
			// The argument is parsed from its text: "True" or "true" turns the LED on, but 1 gives
			// "1", which fails to parse and leaves stat false.
			bool.TryParse( arguments[0].ToString(), out b);
			stat = b;
		}
		return null;
    }

	// Start is called before the first frame update
	void Start()
    {
		landsdef ld = GetComponent<landsdef>(); 
		if (ld!=null) ld.componentstobesaved = componentstobesaved;
		// root ends at the topmost ancestor, whose substub Update looks for.
		root = gameObject;
		while (root.transform.parent!=null) root = root.transform.parent.gameObject;
		for (int i=0; i<props.Length; i++) props[i].go = gameObject;
		if (mbs!=null)
		{
			mbs._externspawned += spawned;
			mbs._externcoldstart += coldstart;
			mbs._externgetprops += getprops;
			mbs._externplay += play;
			mbs._externstop += stop;
			mbs._externrefresh += refresh;
			mbs._externinitialize += initialize;
		}
		pleaselinktostub = 1;
	}
	private void simnoprog()
	{
		stat = false;
	}
	/// <summary>
	/// Pushes stat to the visuals, using black when off.
	/// </summary>
	private void sim()
	{
		if (stat==false)
		{
			if (vl) vl.color = Color.black;
			led.material.SetColor( "_Color", Color.black);
			led.material.SetColor( "_EmissionColor", Color.black);
			return;
		}
		if (vl) vl.color = ledcolor;
		led.material.SetColor( "_Color", ledcolor);
		led.material.SetColor( "_EmissionColor", ledcolor);
	}
	/// <summary>
	/// Takes the state straight from the toggle, without changing stat.
	/// </summary>
	private void fromuis()
	{
		if (!TG.isOn)
		{
			if (vl) vl.color = Color.black;
			led.material.SetColor( "_Color", Color.black);
			led.material.SetColor( "_EmissionColor", Color.black);
			return;
		}
		if (vl) vl.color = ledcolor;
		led.material.SetColor( "_Color", ledcolor);
		led.material.SetColor( "_EmissionColor", ledcolor);
	}
	private void touis()
	{
	}
	private void touis2()
	{
		// Mirrors the simulated state onto the toggle.
		TG.isOn = stat;
	}
	private void setmanu()
	{
		// The toggle is interactive only in manual mode; setauto disables it.
		TG.enabled = true;
	}
	private void setauto()
	{
		TG.enabled = false;
	}
    // Update is called once per frame
    void Update()
    {
		// Until the root has a substub the check repeats every frame; the first time one is found
		// the counter reaches 0 and the callbacks are subscribed exactly once.
		if (pleaselinktostub>0)
		{
			substub ssubstub = root.GetComponent<substub>();
			if (ssubstub!=null)
			{
				if (--pleaselinktostub==0)
				{
					ssubstub.sgetscratchblockandcats += getscratchblockandcats;
					ssubstub.sexterncycle += externcycle;
					ssubstub.sexternsimnoprog += simnoprog;
					ssubstub.sexternsim += sim;
					ssubstub.sgetstartprog += getstartprog;
					ssubstub.saddpfunctions += addpfunctions;
					ssubstub.simportloaded += importloaded;
					ssubstub.sgetpwords += getpwords;
					ssubstub.sgetrkeywords += getrkeywords;
					ssubstub.sexterntouis += touis;
					ssubstub.sexterntouis2 += touis2;
					ssubstub.sexternfromuis += fromuis;
					ssubstub.ssetauto += setauto;
					ssubstub.ssetmanu += setmanu;
				}
			}
		}
	}
}
