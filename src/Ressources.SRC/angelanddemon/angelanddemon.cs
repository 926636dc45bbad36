/*
 * Connects the angel-and-demon robot to a block interpreter and a Python interpreter. Start
 * subscribes handlers to the msystem, interpretor and ipython components on the same object, which
 * call back for block definitions, keywords, imports, help text, start scripts and the aandd
 * functions. Blocks 0xE000005 to 0xE000008 and the Python functions share one state: requested
 * motor powers in glm and grm, the two sensor distances, and launch.launch. FixedUpdate applies
 * the stored powers, or the scrollbars in manual mode, and mirrors values to the UI when
 * monitoredios is set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using PythonSharp.Language;
using System.Collections.Generic;
using PythonSharp;
using PythonSharp.Exceptions;

public class angelanddemon : MonoBehaviour, IFunction {
	/// <summary>
	/// Set to 1 through ip_importloaded once a script imports aandd. Apply refuses calls while it
	/// is 0, and warmup resets it for each run.
	/// </summary>
	private int [] _importloaded= new int[] {
		0
	};
	/// <summary>
	/// Maps each dotted Python name to the flat name that ip_addpfunctions registers and Apply
	/// dispatches on.
	/// </summary>
	public static ipython.keyword [] keywords = new ipython.keyword [] {
		new ipython.keyword () { o = "aandd.mot", n = "aandd_mot"},
		new ipython.keyword () { o = "aandd.shoot", n = "aandd_shoot"},
		new ipython.keyword () { o = "aandd.disttoenemy", n = "aandd_disttoenemy"},
		new ipython.keyword () { o = "aandd.disttonotanenemy", n = "aandd_disttonotanenemy"}
	};
	private string [] _imports = new string [] {
		"aandd"	
	};

	private msystem M;

	public Angelanddemonussensor se,sne;
	public Driving driving;
	public aandlaunch launch;
	public GameObject manualimage,autoimage;
	private int glm,grm;


	/// <summary>
	/// Passed through language.gettranslation. The ids e000005 to e000008 match the cases in
	/// is_externvalue, is_externcycle and is_debuginfos.
	/// </summary>
	private string frblockdef =
		"regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\nregular#2#e000007#Tirer un projectile#f06080#f0bfff\r\nvalue#2#e000006#Distance à un ennemi en cm#f06080#f0bfff\r\nvalue#2#e000005#Distance à autre chose qu'un ennemi en cm#f06080#f0bfff";
	private string frcatdef = "Anges et démons#2#ff6699";
	/// <summary>
	/// Alternates entry and help text, and ip_getpwords chooses this array or pwordsen by
	/// language.newlang.
	/// </summary>
	private string[] pwordsfr = new string [] { 
		"aandd",
		"Bibilothèque pour angel and daemon",
		"aandd.mot(50,50)",
		"aandd.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
		"aandd.shoot()",
		"Tire un projectile",
		"aandd.disttoenemy()",
		"Retourne la distance à un enemmi en cm",
		"aandd.disttonotanenemy()",
		"Retourne la distance en cm à autre chose qu'un ennemi"
	};
	
	private string[] pwordsen = new string [] { 
		"aandd",
		"angel and daemon library",
		"aandd.mot(50,50)",
		"aandd.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",
		"aandd.shoot()",
		"Fire a projectile",
		"aandd.disttoenemy()",
		"Return the distance to an enemy in cm",
		"aandd.disttonotanenemy()",
		"Return the distance to something else than an enemy in cm"
	};
	private string startpythonfr =
		"#Script Python associé au robot Angel and Daemon\n\n" +
			"# aandd.mot(<droite>,<gauche>)\n# aandd.shoot()\n" +
			"# aandd.disttoenemy()\n# aandd.disttonotanenemy()\n\n\nimport aandd\n\n";
	private string startpythonen =
		"#Python script for the angel and daemon robot\n\n" +
			"# aandd.mot(<right>,<left>)\n# aandd.shoot()\n" +
			"# aandd.disttoenemy()\n# aandd.distnotanenemy()\n\n\nimport aandd\n\n";

	private interpretor INTER;
	private ipython IPY;
	private Machine machine;
	
	public GameObject whenrun;
	public Scrollbar sclm,scrm;
	public Text tlm,trm;
	public Text textedistance,textnedistance;
	public Slider edistance,nedistance;
	public Button fire;
	/// <summary>
	/// Manual mode enables both scrollbars so FixedUpdate drives from their positions.
	/// </summary>
	public void setmanual() {
		manual = true;
		autoimage.SetActive (false);
		manualimage.SetActive (true);
		sclm.enabled = true;
		scrm.enabled = true;
	}
	
	public void setauto() {
		manual = false;
		autoimage.SetActive (true);
		manualimage.SetActive (false);
		sclm.enabled = false;
		scrm.enabled = false;
	}


	/// <summary>
	/// Run start: clears the import flag and stored powers, stops the motors, and resets both
	/// sensors to their no-hit value 400. It then enters auto mode and shows the run panel.
	/// </summary>
	private void is_externwarmup() {
		for (int i = 0; i < _importloaded.Length; i++)
			_importloaded [i] = 0;
		glm = 0;
		grm = 0;
		driving.Drive (0, 0);
		se.distance = 400;
		sne.distance = 400;
		setauto ();
		whenrun.SetActive (true);
		run = true;
	}
	
	private void is_externterminate() {
		// Start also calls this method, so the mode images and run panel begin hidden.
		run = false;
		autoimage.SetActive (false);
		manualimage.SetActive (false);
		whenrun.SetActive (false);
	}
	
	/// <summary>
	/// Gives debug text for the two distance value blocks. Other ids leave result untouched.
	/// </summary>
	private void is_debuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result) {

		if (id == 0xE000005) {
			result = sne.distance.ToString () + " cm";
		} else if (id == 0xE000006) {
			 result = se.distance.ToString () + " cm";
		}

	}
	
	/// <summary>
	/// Value blocks read the current sensor distances. Unknown ids leave v unchanged.
	/// </summary>
	private void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint poscvalue) {
		switch (id) {
		case 0xE000005:
			v = sne.distance;
			break;
		case 0xE000006:
			{
				v = se.distance;
				break;
			}
		default:
			break;
		}
		return;
	}
	
	private void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint poscvalue) {
		return;
	}
	
	/// <summary>
	/// Command blocks only record requests: shoot sets launch.launch, and mot stores clamped powers
	/// that FixedUpdate applies to Driving. In both cases the status of the element at count is set
	/// to 0 and stored back.
	/// </summary>
	private	void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next,int count) {
		switch (id) {
		case 0xE000007:
			//argC = 0
			{
				launch.launch = true;
				if (next != -1) {tobeactivated = next;} ;
				var pi =  piS._iSis [count];
				INTER.setstat (ref pi.stat, 0);
				piS._iSis [count] = pi;
				break;
			}
		case 0xE000008:
			//argC = 2
			{
				if (next != -1) {tobeactivated = next;} ;
				// The two arguments are read at offsets 1 and 3 of the block. For example, 150
				// clamps to 100 and -120 to -100.
				int right = (int)INTER.computevalue (ref piS, (uint)count, 1u);
				int left = (int)INTER.computevalue (ref piS, (uint)count, 3u);
				if (right >100) {right = 100;}
				if (right < -100) {right = -100;}
				if (left >100) {left = 100;}
				if (left < -100) {left = -100;}
				glm = left;
				grm = right;

				var pi =  piS._iSis [count];
				INTER.setstat (ref pi.stat, 0);
				piS._iSis [count] = pi;
				break;
			}			
		default:
			break;
		}
		return;
	}
	
	/// <summary>
	/// Runs an aandd Python call after the module has been imported. mot and shoot return null, and
	/// the distance functions return the sensor value.
	/// </summary>
	public object Apply(string name,
	                    MonoBehaviour MB,
	                    IContext context,
	                    IList<object> arguments,
	                    IDictionary<string, object> namedArguments) {
		if (_importloaded [0] == 0) {
			throw new PythonSharp.Exceptions.TypeError("no aandd module imported");
		}
		switch (name) {
		case "aandd_mot":
		
			if (arguments == null || arguments.Count != 2 ||
			    (namedArguments != null && namedArguments.Count != 0)) {
				throw new TypeError("aandd.mot expect 2 arguments");
			}

			{
				float rightarg = 0;
				// A non-numeric argument stays 0 because TryParse fails, and 72.8 becomes 72 after
				// the int cast.
				float.TryParse (arguments[0].ToString(), out rightarg);
				float leftarg = 0;
				float.TryParse (arguments[1].ToString(), out leftarg);
				int right, left;
				right = (int)rightarg;
				left = (int)leftarg;
				if (right >100) {right = 100;}
				if (right < -100) {right = -100;}
				if (left >100) {left = 100;}
				if (left < -100) {left = -100;}
				glm = left;
				grm = right;
				// Unlike the block path, the Python call drives the motors immediately as well as
				// storing the powers.
				driving.Drive (grm, glm);
			}
			break;
			case "aandd_shoot":
			{
			if (arguments != null && arguments.Count != 0 ||
			    (namedArguments != null && namedArguments.Count != 0)) {
				throw new TypeError("aandd.shoot expect no arguments");
			}
			launch.launch = true;
			}
			break;
		case "aandd_disttoenemy":
			{
				if (arguments != null	&& (arguments.Count != 0) ||
				    (namedArguments != null && namedArguments.Count != 0)) {
					throw new TypeError("aandd.disttoenemy expect no argument");
				}                          
				// The distance is in tenths of ray units, with 400 meaning no hit within range.
				return se.distance;      
			}  
		case "aandd_disttonotanenemy":
			{
				if (arguments != null	&& (arguments.Count != 0) ||
				    (namedArguments != null && namedArguments.Count != 0)) {
					throw new TypeError("aandd.disttonotanenemy expect no argument");
				}
				return sne.distance;      
			}
			 
		default:
			break;
		}
		return null;
	}
	/// <summary>
	/// This one object serves all four names, and Apply tells them apart by name.
	/// </summary>
	private void ip_addpfunctions(ref Machine _machine) {
		machine = _machine;
		machine.environment.SetValue ("aandd_mot", this);
		machine.environment.SetValue ("aandd_shoot", this);
		machine.environment.SetValue ("aandd_disttoenemy", this);
		machine.environment.SetValue ("aandd_disttonotanenemy", this);
	}
	
	private void ip_getscratchblocksandcats(ref string cats, ref string blks) {
		cats = language.gettranslation (frcatdef);
		blks = language.gettranslation (frblockdef);		
	}
	
	private void ip_getrkeywords(ref ipython.keyword[] rkeywords) {
		rkeywords = keywords;
	}
	
	private void ip_getimports(ref string[] imports) {
		imports = _imports;
	}
	
	/// <summary>
	/// Only index 0 exists, matching the single entry in _imports.
	/// </summary>
	private void ip_importloaded(int pos) {
		_importloaded [pos] = 1;
	}
	
	private void ip_getpwords(ref string[] pwords) {
		if (language.newlang == "fr")
			pwords = pwordsfr;
		else
			pwords = pwordsen;
	}
	
	private void ip_getstartprog(ref string startprog) {
		if (language.newlang == "fr")
			startprog = startpythonfr;
		else
			startprog = startpythonen;
	}

	/// <summary>
	/// Handlers are attached only for the components actually present on this object.
	/// </summary>
	void Start () {
		uidirty = true;
		IPY = this.gameObject.GetComponent<ipython> ();
		INTER = this.gameObject.GetComponent<interpretor> ();
		M = this.gameObject.GetComponent<msystem> ();		
		if (M) {
			M.getscratchblockandcats += new msystem.ip_getscratchblocksandcats (ip_getscratchblocksandcats);
			M.externwarmupeevent+= new msystem.is_externwarmup(is_externwarmup);
			M.externterminateevent+= new msystem.is_externterminate(is_externterminate);
			M.externclone+= new msystem.is_externclone(clone);
		}
		if (INTER) {
			INTER.externcycleevent+=new interpretor.is_externcycle(is_externcycle);
			INTER.externvalueevent += new interpretor.is_externvalue(is_externvalue);
			INTER.externbvalueevent += new interpretor.is_externbvalue(is_externbvalue);
			INTER.externdebuginfosevent += new interpretor.is_externdebuginfos(is_debuginfos);
		}
		if (IPY) {
			IPY.externgetpwords += new ipython.ip_getpwords(ip_getpwords);
			IPY.externgetstartprog += new ipython.ip_getstartprog(ip_getstartprog);
			IPY.externgetimports += new ipython.ip_getimports(ip_getimports);
			IPY.externimportloaded += new ipython.ip_importloaded(ip_importloaded);
			IPY.externaddpfunctions += new ipython.ip_addpfunctions(ip_addpfunctions);
			IPY.externgetrkeywords += new ipython.ip_getrkeywords(ip_getrkeywords);
		}
		is_externterminate();
	}
	
	void FixedUpdate () {
		if (uidirty) {uidirty = false;}
		// FixedUpdate reads M without a null check, so running assumes msystem is present.
		if (run) {
			if (M.monitoredios) {
				float tr=0,tl=0;
				driving.getvelocity(ref tr,ref tl);
				// getvelocity returns the Drive input and the display halves it again, so
				// Drive(100, 100) shows 50%.
				tlm.text = (tl/2.0f).ToString()+"%" ;
				trm.text = (tr/2.0f).ToString()+"%" ;
				edistance.value = se.distance;
				textedistance.text = se.distance.ToString()+" cm" ;
				nedistance.value = sne.distance;
				textnedistance.text = sne.distance.ToString()+" cm" ;
			}
			if (manual) { 
				if (M.monitoredios) {
					// The scrollbar value maps to (value - 0.5) * 400, so 0.75 gives 100, 1.0
					// gives 200 and 0 gives -200.
					driving.Drive ((int)((scrm.value-0.5f)*400.0f), (int)((sclm.value-0.5f)*400.0f));
				}
			} else {
				driving.Drive (grm, glm);
				if (M.monitoredios) {
					sclm.enabled = true;
					// This equals 0.5 + glm/200, so power 100 puts the bar at 1.0, -100 at 0.0 and
					// 0 at 0.5. The scrollbars stay disabled outside this write, as setauto left
					// them.
					sclm.value =1.0f- (0.5f-glm/200.0f);
					sclm.enabled = false;
					scrm.enabled = true;
					scrm.value =1.0f- (0.5f-grm/200.0f);
					scrm.enabled = false;
				}
			}
		}
	}
	// Update is called once per frame
	void Update () {

	}

	public void clone(msystem m) {
		// Only marks the UI dirty, and FixedUpdate clears the flag without other effect.
		uidirty = true;
	}

	public void dofire() {
		// The fire button launches only in manual mode.
		if (manual) {launch.launch = true;}
	}

	public GameObject link,unlink;
	public void onlink() {
		link.SetActive (true);
		unlink.SetActive (false);
	}

	public void onunlink() {
		link.SetActive (false);
		unlink.SetActive (true);
	}

	public void onscrmchange() {
		// While linked, each scrollbar copies the other. The inequality check ends the exchange
		// once both values match.
		if (link.activeInHierarchy) {
			if (sclm.value != scrm.value) {sclm.value = scrm.value;}
		}
	}

	public void onsclmchange() {
		if (link.activeInHierarchy) {
			if (sclm.value != scrm.value) {scrm.value = sclm.value;}
		}
	}

	/// <summary>
	/// run is set by warmup and terminate, and manual by setmanual and setauto.
	/// </summary>
	private bool run,manual,uidirty;
}
