/*
 * Connects a simulated two-wheeled robot with a turning head, eye display and distance sensor to
 * block programs run by the interpretor component and to Python scripts run through the ipython
 * component. Start subscribes handlers to events of the msystem, interpretor and ipython
 * components on the same GameObject. The block handlers and the Python Apply entry point only
 * clamp and store motor, head and eye targets in glm, grm, gah and ge. FixedUpdate then applies
 * those targets to the hinge motors, head and eyes, or in manual mode takes them from the UI
 * scrollbars, and mirrors state to the monitoring UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using PythonSharp;
using PythonSharp.Exceptions;
using PythonSharp.Language;
using PythonSharp.Evaluate.Evaluators;
using PythonSharp.Parsing.Tree;

public class dashanddot : MonoBehaviour, IFunction
	{
	msystem M;

	public HingeJoint lwheel, rwheel;
	public dashdotsensor sensor;
	public dashanddothead head;
	public dashdoteyes eyes;

	/// <summary>
	/// Requested left and right motor power in percent (-100..100) and eye level (0..7), written by
	/// the block and Python handlers and applied each FixedUpdate in auto mode.
	/// </summary>
	int glm, grm, ge;
	/// <summary>
	/// Requested head angle in degrees, kept in -90..90 by every writer.
	/// </summary>
	float gah;
	/// <summary>
	/// Set by warmup and cleared by terminate; FixedUpdate does nothing while false.
	/// </summary>
	bool run;

	interpretor INTER;
	ipython IPY;

	Machine machine;
	bool uidirty;

	/// <summary>
	/// True while the on-screen scrollbars drive the robot instead of the program.
	/// </summary>
	bool manual;
	public GameObject manualimage, autoimage;
	public GameObject whenrun, anytime;
	public Scrollbar sclm, scrm;
	public Slider usdistance;
	public Text textdistance;
	public Text tlm, trm;
	public Scrollbar sch, sce;
	public Text th, te;

	public Rigidbody[] rbs;

	/// <summary>
	/// One flag per entry of _imports at the same index, set to 1 by ip_importloaded once the
	/// script imports that module; Apply rejects every call while flag 0 is still 0.
	/// </summary>
	int [] _importloaded=new int [1];
	string [] _imports = new string []
		{
		"dash",
		};

	/// <summary>
	/// Maps each dotted Python name to the flat name registered in ip_addpfunctions, which is also
	/// the name Apply switches on.
	/// </summary>
	public static ipython.keyword[] keywords = new ipython.keyword[]
		{
		new ipython.keyword { o = "dash.mot", n = "dash_mot" },
		new ipython.keyword { o = "dash.dist", n = "dash_dist"},
		new ipython.keyword { o = "dash.headangle", n = "dash_headangle"},
		new ipython.keyword { o = "dash.showeye", n = "dash_showeye"},
		};

	/// <summary>
	/// Before a run, clears the import flags and all targets and stops both wheels, so a new script
	/// starts at rest and must import dash again; the anytime panel is shown only outside player
	/// mode.
	/// </summary>
	void is_externwarmup()
		{
		// Reset module import table
		for (int i=0;i<_importloaded.Length;i++)
			{
			_importloaded [i] = 0;
			}

		glm = 0;
		grm = 0;
		ge = 0;
		gah = 0;

		// The motor is read into a local, changed and assigned back, because HingeJoint.motor
		// returns a JointMotor struct copy.
		JointMotor jml = lwheel.motor;
		jml.targetVelocity = 0;
		lwheel.motor = jml;
		JointMotor jmr = rwheel.motor;
		jmr.targetVelocity = 0;
		rwheel.motor = jmr;

		// 400 is the no-hit reading, the same value dashdotsensor reports on a miss.
		sensor.distance = 400;

		run = true;
		setauto ();
		whenrun.SetActive (true);
		anytime.SetActive (!talsaromain.playermode);
		}

	/// <summary>
	/// Puts the robot back at rest by clearing the eye and head components directly, stopping the
	/// wheels and zeroing linear and angular velocity of every listed rigidbody; glm, grm, ge and
	/// gah are left as they are.
	/// </summary>
	void is_externreset()
		{
		eyes.activeeyese = 0;
		head.hangle = 0;
		JointMotor jml = lwheel.motor;
		jml.targetVelocity = 0;
		lwheel.motor = jml;
		JointMotor jmr = rwheel.motor;
		jmr.targetVelocity = 0;
		rwheel.motor = jmr;
		sensor.distance = 400;

		for (int i = 0; i < rbs.Length; i++)
			{
			rbs [i].velocity = new Vector3 (0, 0, 0);
			rbs [i].angularVelocity = new Vector3 (0, 0, 0);
			}

		}

	void is_externterminate()
		{
		run = false;
		autoimage.SetActive (false);
		manualimage.SetActive (false);
		whenrun.SetActive (false);
		}


	void ip_getscratchblocksandcats(ref string cats, ref string blks)
		{
		cats = language.gettranslation (frcatdef);
		blks = language.gettranslation (frblockdef);
		}

	/// <summary>
	/// Only the distance value block has debug text: a reading of 123 shows as "123 cm"; other ids
	/// leave result untouched.
	/// </summary>
	void is_debuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
		{
		if (id == 0xe000000)
			{
			result = sensor.distance.ToString () + " cm";
			}
		}

	/// <summary>
	/// Supplies the number for the distance value block; other ids leave v unchanged.
	/// </summary>
	void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint poscvalue)
		{
		if (id == 0xe000000)
			v = sensor.distance;
		}

	void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint poscvalue)
		{

		}

	/// <summary>
	/// Runs the three command blocks declared in frblockdef: each passes control to the following
	/// block if there is one, reads its inputs through INTER.computevalue, clamps and stores the
	/// target, then writes its entry back with stat set to 0 through INTER.setstat. Unknown ids do
	/// nothing.
	/// </summary>
	void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
		{
		int right, left;
		switch (id)
			{
			case 0xe000008:
			// -1 means there is no following block, so tobeactivated keeps its value.
			if (next != -1)
				{
				tobeactivated = next;
				}
			// Input slots 1 and 3 hold right and left power, in the order of the block text; 150
			// is stored as 100 and -130 as -100.
			right = (int)INTER.computevalue (ref piS, (uint)count, 1);
			left = (int)INTER.computevalue (ref piS, (uint)count, 3);
			if (right > 100)
				right = 100;
			if (right < -100)
				right = -100;
			if (left > 100)
				left = 100;
			if (left < -100)
				left = -100;
			glm = left;
			grm = right;
			// The entry is taken out, its stat updated, and stored back at the same index.
			iscratch._iSi sdce = piS._iSis[count];
			INTER.setstat (ref sdce.stat, 0);
			piS._iSis[count] = sdce;
			break;
			case 0xe000007:
			if (next != -1)
				{
				tobeactivated = next;
				}
			gah = (float)INTER.computevalue (ref piS, (uint)count, 1);
			if (gah < -90)
				gah = -90;
			if (gah > 90)
				gah = 90;
			iscratch._iSi sdce2 = piS._iSis[count];
			INTER.setstat (ref sdce2.stat, 0);
			piS._iSis[count] = sdce2;
			break;
			case 0xe000006:
			if (next != -1)
				{
				tobeactivated = next;
				}
			// Eye level is truncated to int and clamped, so 9.6 gives 7 and -2 gives 0.
			ge = (int)INTER.computevalue (ref piS, (uint)count, 1);
			if (ge < 0)
				ge = 0;
			if (ge > 7)
				ge = 7;
			iscratch._iSi sdce1 = piS._iSis[count];
			INTER.setstat (ref sdce1.stat, 0);
			piS._iSis[count] = sdce1;
			break;
			}
		}

	/// <summary>
	/// Handles the Python functions bound in ip_addpfunctions, dispatched on the flat name. Wrong
	/// argument counts raise TypeError; values are parsed from their string form, and one that
	/// fails to parse becomes 0 because TryParse writes 0 on failure. Returns the distance for
	/// dash_dist and null for the rest.
	/// </summary>
	public object Apply (string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
		{
		if (_importloaded [0] == 0)
			throw new TypeError ("no dash module imported");
		
		switch (name)
			{
			case "dash_mot":
			if (arguments == null || arguments.Count != 2 || namedArguments != null && namedArguments.Count != 0)
				throw new TypeError ("dash.mot expect 2 arguments");
			float rightarg = 0, leftarg = 0;
			// First argument is the right motor, second the left; dash.mot(50.9, -120) stores grm
			// 50 and glm -100 after truncation and clamping.
			float.TryParse (arguments [0].ToString (), out rightarg);
			float.TryParse (arguments [1].ToString (), out leftarg);

			int right = (int)rightarg;
			int left = (int)leftarg;
			if (right > 100)
				right = 100;
			if (right < -100)
				right = -100;
			if (left > 100)
				left = 100;
			if (left < -100)
				left = -100;
			
			glm = left;
			grm = right;

			break;

			case "dash_dist":
			// A null argument list counts as no arguments here.
			if (arguments != null && arguments.Count != 0 || namedArguments != null && namedArguments.Count != 0)
				throw new TypeError ("dash.dist expect no argument");
			return sensor.distance;

			case "dash_headangle":
			if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
				throw new TypeError ("dash.headangle expect 1 arguments");
			// Parses straight into gah, so an unparsable argument sets the head target to 0.
			float.TryParse (arguments [0].ToString (), out gah);			
			if (gah < -90)
				gah = -90;
			if (gah > 90)
				gah = 90;
			
			break;

			case "dash_showeye":
			if (arguments == null || arguments.Count != 1 || namedArguments != null && namedArguments.Count != 0)
				throw new TypeError ("dash.showeye expect 1 arguments");
			float fe = 0;
			float.TryParse (arguments [0].ToString (), out fe);
			ge = (int)fe;
			if (ge < 0)
				ge = 0;
			if (ge > 7)
				ge = 7;

			break;
			}
		
		return null;
		}

	void ip_addpfunctions(ref Machine _machine)
		{
		// Binds this object as the callable for all four flat names; Apply tells them apart by
		// name.
		machine = _machine;
		machine.environment.SetValue ("dash_mot", this);
		machine.environment.SetValue ("dash_dist", this);
		machine.environment.SetValue ("dash_headangle", this);
		machine.environment.SetValue ("dash_showeye", this);
		}


	void ip_getrkeywords(ref ipython.keyword [] rkeywords)
		{
		rkeywords = keywords;
		}
	void ip_getimports(ref string [] imports)
		{
		imports = _imports;
		}
	void ip_importloaded(int pos)
		{
		_importloaded [pos] = 1;
		}

	/// <summary>
	/// The arrays alternate a module name or call example with its help text.
	/// </summary>
	void ip_getpwords(ref string[] pwords)
		{
		if (language.newlang == "fr")
			pwords = pwordsfr;
		else
			pwords = pwordsen;
		}

	void ip_getstartprog(ref string startprog)
		{
		if (language.newlang == "fr")
			startprog = startpythonfr;
		else
			startprog = startpythonen;
		}

	/// <summary>
	/// One block definition per line with '#'-separated fields; the hex id in each line is the id
	/// that is_externcycle, is_externvalue and is_debuginfos switch on.
	/// </summary>
	string frblockdef = "regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n"
			+ "regular#2#e000007#Tourner la tête à {V:0} degrés#f06080#f0bfff\r\n"
			+ "regular#2#e000006#Afficher oeil {V:7}#f06080#f0bfff\r\n"
			+ "value#2#e000000#Distance capteur en cm#706025#e6bf4c"
			;
	string frcatdef = "Dash#2#ff6699";
	string [] pwordsfr = new string []
		{
		// Commands and parameters
		"dash",
		"Bibilothèque pour Dash",
		
		"dash.mot(50,50)",
		"dash.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
		
		"dash.dist()",
		"Retourne la distance mesurée par le capteur en cm",

		"dash.headangle(90)",
		"dash.headangle(<angle>)\nParamètre: défini l'angle de la tête en degrés entre -90 et 90",

		"dash.showeye(7)",
		"dash.showeye(<v>)\nParamètre: défini la hauteur d'affichage des segments de l'oeil entre 0 et 7",
		};
	string [] pwordsen = new string []
		{
		// Commands and parameters
		"dash",
		"Dash library",
		
		"dash.mot(50,50)",
		"dash.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",

		"dash.dist()",
		"Return sensor distance in cm",

		"dash.headangle(90)",
		"dash.headangle(<angle>)\nArgument: set the head angle in degrees between -90 and 90",

		"dash.showeye(7)",
		"dash.showeye(<v>)\nArgument: set the eye segments display between 0 and 7",
		};

	/// <summary>
	/// Starter script for a new program; it already contains import dash, which Apply requires
	/// before any call.
	/// </summary>
	string startpythonfr = "#Script Python associé au robot Dash\n\n"
			+ "# dash.mot(<droite>,<gauche>)\n"
			+ "# dash.headangle(<angle>)\n"
			+ "# dash.showeye(<v>)\n"
			+ "# dash.dist()\n\n\n"
			+ "import dash\n\n"
		;
	string startpythonen = "#Python script for the Dash robot\n\n"
			+ "# dash.mot(<right>,<left>)\n"
			+ "# dash.headangle(<angle>)\n"
			+ "# dash.showeye(<v>)\n"
			+ "# dash.dist()\n\n\n"
			+ "import dash\n\n"
		;

	/// <summary>
	/// Hooks each handler to whichever sibling components exist, then runs terminate so the run UI
	/// starts hidden.
	/// </summary>
	void Start()
		{
		uidirty = true;
		IPY = gameObject.GetComponent<ipython> ();
		INTER = gameObject.GetComponent<interpretor> ();
		M = gameObject.GetComponent<msystem> ();
		if (M)
			{
			
			M.externprogmodechanged += new msystem.is_externprogmodechanged (ip_externprogmodechanged);

			M.getscratchblockandcats += new msystem.ip_getscratchblocksandcats (ip_getscratchblocksandcats);
			M.externwarmupeevent += new msystem.is_externwarmup (is_externwarmup);
			M.externterminateevent += new msystem.is_externterminate (is_externterminate);
			M.externreset += new msystem.is_externreset (is_externreset);
			}
		if (INTER)
			{
			INTER.externcycleevent += new interpretor.is_externcycle (is_externcycle);
			INTER.externvalueevent += new interpretor.is_externvalue (is_externvalue);
			INTER.externbvalueevent += new interpretor.is_externbvalue (is_externbvalue);
			INTER.externdebuginfosevent += new interpretor.is_externdebuginfos (is_debuginfos);
			}
		if (IPY)
			{
			IPY.externgetpwords += new ipython.ip_getpwords (ip_getpwords);
			IPY.externgetstartprog += new ipython.ip_getstartprog (ip_getstartprog);
			IPY.externgetimports += new ipython.ip_getimports (ip_getimports);
			IPY.externimportloaded += new ipython.ip_importloaded (ip_importloaded);
			IPY.externaddpfunctions += new ipython.ip_addpfunctions (ip_addpfunctions);
			IPY.externgetrkeywords += new ipython.ip_getrkeywords (ip_getrkeywords);
			}
		is_externterminate ();
		}

	/// <summary>
	/// Enables the four scrollbars so motors, eyes and head can be driven by hand.
	/// </summary>
	public void setmanual()
		{
		manual = true;
		autoimage.SetActive (false);
		manualimage.SetActive (true);
		sclm.enabled = true;
		scrm.enabled = true;
		sce.enabled = true;
		sch.enabled = true;
		}

	public void setauto()
		{
		manual = false;
		autoimage.SetActive (true);
		manualimage.SetActive (false);
		sclm.enabled = false;
		scrm.enabled = false;
		sce.enabled = false;
		sch.enabled = false;
		}
	bool progrunning;

	/// <summary>
	/// Records whether a program is running; in auto mode FixedUpdate zeroes all targets while it
	/// is false.
	/// </summary>
	public void ip_externprogmodechanged(bool running)
		{
		progrunning = running;
		}

	
	/// <summary>
	/// Each physics step while running, refreshes the monitor, then applies either scrollbar values
	/// (manual) or the stored targets (auto) to wheels, eyes and head.
	/// </summary>
	void FixedUpdate()
		{
		if (uidirty)
			{
			uidirty = false;

			}
		if (run)
			{
			if (M.monitoredios)
				{

				usdistance.value = sensor.distance;
				// Target velocity is ten times the percent, so dividing by 10 shows a percent
				// again: 550 shows as 55%.
				tlm.text = ((int)(lwheel.motor.targetVelocity / 10)).ToString () + "%";
				trm.text = ((int)(rwheel.motor.targetVelocity / 10)).ToString() + "%";
				th.text = ((int)(head.hangle)).ToString () + "°";
				te.text = (eyes.activeeyese).ToString ();
				textdistance.text = sensor.distance.ToString () + " cm";
				if (sce.value < 0)
					sce.value = 0;
				}
			if (manual)
				{
				if (M.monitoredios)
					{
					JointMotor jml = lwheel.motor;
					// Scrollbar 0..1 maps to -1000..1000 centred at 0.5; 0.75 gives 500, the same
					// as 50% from a program.
					jml.targetVelocity = (sclm.value - 0.5f) * 2000f;
					lwheel.motor = jml;
					JointMotor jmr = rwheel.motor;
					jmr.targetVelocity = (scrm.value - 0.5f) * 2000f;
					rwheel.motor = jmr;

					// Truncation gives level 3 at 0.5 and 7 only at 1.
					eyes.activeeyese = (int)(sce.value * 7);
					// Head scrollbar 0..1 maps to -90..90 degrees.
					head.hangle = (sch.value - 0.5f) * 180;
					}
				} else
				{
				if (!progrunning)
					{
					glm = 0;
					grm = 0;
					ge = 0;
					gah = 0;
					}

				JointMotor jml = lwheel.motor;
				// Percent times 10 is the target velocity, so 100% gives 1000.
				jml.targetVelocity = glm * 10;
				lwheel.motor = jml;
				JointMotor jmr = rwheel.motor;
				jmr.targetVelocity = grm * 10;
				rwheel.motor = jmr;
				eyes.activeeyese = ge;
				head.hangle = gah;
				if (M.monitoredios)
					{
					// Each scrollbar is enabled only for the assignment and disabled again, so it
					// shows the program's value while staying non-interactive; 1 - (0.5 - glm/200)
					// equals 0.5 + glm/200, mapping -100..100 to 0..1, so 50 gives 0.75.
					sclm.enabled = true;
					sclm.value = 1f - (0.5f -  glm / 200f);
					sclm.enabled = false;
					scrm.enabled = true;
					scrm.value = 1f - (0.5f - grm / 200f);
					scrm.enabled = false;

					sce.enabled = true;
					sce.value = ge / 7f;
					sce.enabled = false;
					sch.enabled = true;
					sch.value = 1f - (0.5f -  gah / 180f);
					sch.enabled = false;
					}
				}
			}
		}
	public GameObject link, unlink;

	public void onlink()
		{
		link.SetActive (true);
		unlink.SetActive (false);
		}

	public void onunlink()
		{
		link.SetActive (false);
		unlink.SetActive (true);
		}

	/// <summary>
	/// Copies one motor scrollbar to the other while link is active; the inequality check ends the
	/// back-and-forth once both match.
	/// </summary>
	public void onscrmchange()
		{
		if (link.activeInHierarchy && sclm.value != scrm.value)
			sclm.value = scrm.value;
		}

	public void onsclmchange()
		{
		if (link.activeInHierarchy&& sclm.value != scrm.value)
			scrm.value = sclm.value;
		}

	void Update()
		{
		
		}
	}
