/*
 * Simulates an mBot robot for block programs run by interpretor and for Python scripts run through
 * ipython. Block cycles and Python calls to Apply set LED colors at once, but they only store
 * motor commands in glm and grm. FixedUpdate turns those commands into hinge motor velocities in
 * automatic mode and mirrors the sensors and motors onto the monitor UI. Sensor readings come from
 * the mbotussensor and mbotlinesensor components. The msystem events drive the run: warmup clears
 * state and starts it, terminate stops it, reset stills the rigidbody, and load, save and clone
 * carry the body color.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using VLB;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using _iS = iscratch._iS;
using _iSi = iscratch._iSi;


public class mbot : MonoBehaviour, IFunction {
	/// <summary>
	/// Block ids matched by the interpretor callbacks; the same values appear as hex ids in
	/// frblockdef, so the two must change together.
	/// </summary>
	private const uint mbot_usdist_id=0xe000000;
	private const uint mbot_rightlinesensor_id=0xe000001;
	private const uint mbot_leftlinesensor_id=0xe000002;
	private const uint mbot_mot_id=0xe000008;
	private const uint mbot_rightled_id=0xe000009;
	private const uint mbot_leftled_id=0xe00000a;
	private msystem M;
	public HingeJoint lwheel;
	public HingeJoint rwheel;
	public mbotussensor us;
	public mbotlinesensor ls;
	public Renderer ledr;
	public Renderer ledl;
	public VolumetricLightBeam vlr;
	public VolumetricLightBeam vll;
	public AudioSource audiomotors;
	private bool playingmotorsound;
	public GameObject manualimage;
	public GameObject autoimage;
	/// <summary>
	/// Motor commands in percent, clamped to -100..100 before they are stored here.
	/// </summary>
	private int glm=0;
	private int grm=0;
	/// <summary>
	/// Components are percentages from 0 to 100, divided by 100 for Unity's 0..1 color range, so
	/// 50,0,100 gives (0.5,0,1); the same color goes to emission, base color and the light beam.
	/// </summary>
	private void setledr(float r,float g,float b) {
		ledr.material.SetColor("_EmissionColor",new Color(r/100f,g/100f,b/100f));
		ledr.material.SetColor("_Color",new Color(r/100f,g/100f,b/100f));
		vlr.color=new Color(r/100f,g/100f,b/100f);
	}
	private void setledl(float r,float g,float b) {
		ledl.material.SetColor("_EmissionColor",new Color(r/100f,g/100f,b/100f));
		ledl.material.SetColor("_Color",new Color(r/100f,g/100f,b/100f));
		vll.color=new Color(r/100f,g/100f,b/100f);
	}
	/// <summary>
	/// Manual mode lets the user drive the wheels from the two scrollbars, so they are enabled;
	/// setauto disables them because FixedUpdate then writes their values itself.
	/// </summary>
	public void setmanual() {
		manual=true;
		autoimage.SetActive(false);
		manualimage.SetActive(true);
		sclm.enabled=true;
		scrm.enabled=true;
	}
	public void setauto() {
		manual=false;
		autoimage.SetActive(true);
		manualimage.SetActive(false);
		sclm.enabled=false;
		scrm.enabled=false;
	}
	/// <summary>
	/// Prepares a fresh run. Import flags are cleared so Apply rejects calls until the script
	/// imports mbot again, motor commands and wheel velocities go to zero, sensors return to 400
	/// and false, LEDs turn off, and auto mode is selected before run is set.
	/// </summary>
	private void is_externwarmup() {
		for(int n=0;n<_importloaded.Length;n++)
                        _importloaded[n]=0;
		glm=0;
		grm=0;
		var hm=lwheel.motor;
                hm.targetVelocity=0;
                lwheel.motor=hm;
		hm=rwheel.motor;
                hm.targetVelocity=0;
                rwheel.motor=hm;
		us.distance=400;
		ls.rstat=false;
		ls.lstat=false;
		setledl(0f,0f,0f);
		setledr(0f,0f,0f);
		setauto();
		whenrun.SetActive(true);
		anytime.SetActive(!talsaromain.playermode);
		run=true;
	}
	/// <summary>
	/// Zeroes linear and angular velocity so the reset pose is not carried off by leftover motion.
	/// </summary>
	private void is_externreset() {
		Rigidbody rb=GetComponent<Rigidbody>();
		if(rb) {
			rb.velocity=new Vector3(0,0,0);
			rb.angularVelocity=new Vector3(0,0,0);
		}
	}
	/// <summary>
	/// Also called at the end of Start, so the robot begins idle with its LEDs off and its panels
	/// hidden.
	/// </summary>
	private void is_externterminate() {
		setledl(0f,0f,0f);
		setledr(0f,0f,0f);
		run=false;
		autoimage.SetActive(false);
		manualimage.SetActive(false);
		whenrun.SetActive(false);
	}
	/// <summary>
	/// Formats a readable value for the three sensor block ids; any other id leaves result
	/// unchanged.
	/// </summary>
	private void is_debuginfos(uint id,ref List<_iSi> piS,uint pos,ref string result) {
		switch(id) {
			case mbot_usdist_id:
				result=us.distance.ToString()+" cm";
				return;
			case mbot_rightlinesensor_id:
				result=ls.rstat?_True:_False;
				return;
			case mbot_leftlinesensor_id:
				result=ls.lstat?_True:_False;
				return;
			default:
				break;
		}
	}
	/// <summary>
	/// Only the ultrasonic id is answered; for other ids v keeps the value it came with.
	/// </summary>
	private void is_externvalue(uint id,ref _iS piS,ref double v,uint pos,uint poscvalue) {
		switch(id) {
			case mbot_usdist_id:
				v=us.distance;
				return;
		}
	}
	private void is_externbvalue(uint id,ref _iS piS,ref bool v,uint pos,uint poscvalue) {
		switch(id) {
			case mbot_rightlinesensor_id:
				v=ls.rstat;
				return;
			case mbot_leftlinesensor_id:
				v=ls.lstat;
				return;
		}
	}
	/// <summary>
	/// Runs one action block. When a successor exists, it becomes the next block to activate; the
	/// inputs are computed and clamped; then the block's stat is set to 0 on a copy of its entry,
	/// which is stored back into piS._iSis.
	/// </summary>
	private void is_externcycle(uint id,ref _iS piS,ref int tobeactivated,int next,int count) {
		switch(id) {
			case mbot_rightled_id:
				if(next!=-1)
					tobeactivated=next;
				// Inputs are read at positions 1, 3 and 5 of the block at count, in red, green,
				// blue order.
				float r=(float)INTER.computevalue(ref piS,(uint)count,1);
				float g=(float)INTER.computevalue(ref piS,(uint)count,3);
				float b=(float)INTER.computevalue(ref piS,(uint)count,5);
				if(r>100) r=100;
				if(r<0) r=0;
				if(g>100) g=100;
				if(g<0) g=0;
				if(b>100) b=100;
				if(b<0) b=0;
				setledr(r,g,b);
				var li=piS._iSis[count];
				INTER.setstat(ref li.stat,0);
				piS._iSis[count]=li;
				break;
			case mbot_leftled_id:
				if(next!=-1)
					tobeactivated=next;
				r=(float)INTER.computevalue(ref piS,(uint)count,1);
				g=(float)INTER.computevalue(ref piS,(uint)count,3);
				b=(float)INTER.computevalue(ref piS,(uint)count,5);
				if(r>100) r=100;
				if(r<0) r=0;
				if(g>100) g=100;
				if(g<0) g=0;
				if(b>100) b=100;
				if(b<0) b=0;
				setledl(r,g,b);
				var li2=piS._iSis[count];
				INTER.setstat(ref li2.stat,0);
				piS._iSis[count]=li2;
				break;			
			case mbot_mot_id:
				if(next!=-1)
					tobeactivated=next;
				// Right is read before left, in the order of the block label; values are truncated
				// to int and clamped to -100..100, so 130 becomes 100.
				int right=(int)INTER.computevalue(ref piS,(uint)count,1);
				int left=(int)INTER.computevalue(ref piS,(uint)count,3);
				if(right>100) right=100;
				if(right<-100) right=-100;
				if(left>100) left=100;
				if(left<-100) left=-100;
				glm=left;
				grm=right;
				var li3=piS._iSis[count];
				INTER.setstat(ref li3.stat,0);
				piS._iSis[count]=li3;
				break;
		}
	}
	/// <summary>
	/// Handles every mbot Python call, dispatched on the underscore name registered in
	/// ip_addpfunctions. Calls throw TypeError until ip_importloaded has marked the import, and
	/// each function checks its own argument count; setter calls return null.
	/// </summary>
	public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments) {
		if(_importloaded[0]==0)
			throw new TypeError("no mbot module imported");
		float r;
		float g;
		float b;
		switch(name) {
			case "mbot_rightlinesensor":
				if((arguments!=null && arguments.Count!=0) || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.rightlinesensor expect no argument");
				return ls.rstat;
			case "mbot_leftlinesensor":
				if((arguments!=null && arguments.Count!=0) || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.leftlinesensor expect no argument");
				return ls.lstat;				
			case "mbot_usdist":
				if((arguments!=null && arguments.Count!=0) || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.usdist expect no argument");
				return us.distance;
			case "mbot_rightled":
				if(arguments==null || arguments.Count!=3 || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.rightled expect 3 arguments");
				r=0;
				// An argument that does not parse leaves its component at 0, since TryParse
				// outputs 0 on failure; values are then clamped to 0..100, so 150 gives 100.
				float.TryParse(arguments[0].ToString(),out r);
				g=0;
				float.TryParse(arguments[1].ToString(),out g);
				b=0;
				float.TryParse(arguments[2].ToString(),out b);
				if(r>100) r=100;
				if(r<0) r=0;
				if(g>100) g=100;
				if(g<0) g=0;
				if(b>100) b=100;
				if(b<0) b=0;
				setledr(r,g,b);
				break;
			case "mbot_leftled":
				if(arguments==null || arguments.Count!=3 || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.leftled expect 3 arguments");
				r=0;
				float.TryParse(arguments[0].ToString(),out r);
				g=0;
				float.TryParse(arguments[1].ToString(),out g);
				b=0;
				float.TryParse(arguments[2].ToString(),out b);
				if(r>100) r=100;
				if(r<0) r=0;
				if(g>100) g=100;
				if(g<0) g=0;
				if(b>100) b=100;
				if(b<0) b=0;
				setledl(r,g,b);
				break;			
			case "mbot_mot":
				if(arguments==null || arguments.Count!=2 || (namedArguments!=null && namedArguments.Count!=0))
					throw new TypeError("mbot.mot expect 2 arguments");
				float rightarg=0,leftarg=0;
				int right=0,left=0;
				// Arguments go through float and then int, so 55.9 becomes 55 and -20.5 becomes
				// -20 before clamping to -100..100.
				float.TryParse(arguments[0].ToString(),out rightarg);
				float.TryParse(arguments[1].ToString(),out leftarg);
				right=(int)rightarg;
				left=(int)leftarg;
				if(right>100) right=100;
				if(right<-100) right=-100;
				if(left>100) left=100;
				if(left<-100) left=-100;
				glm=left;
				grm=right;
				break;
		}
		return null;
	}
	/// <summary>
	/// Binds each underscore name to this object in the Python environment so any of these calls
	/// reaches Apply with its name; the machine is kept as well.
	/// </summary>
	private void ip_addpfunctions(ref Machine _machine) {
		machine=_machine;
		machine.environment.SetValue("mbot_mot",this);
		machine.environment.SetValue("mbot_rightled",this);
		machine.environment.SetValue("mbot_leftled",this);
		machine.environment.SetValue("mbot_usdist",this);
		machine.environment.SetValue("mbot_rightlinesensor",this);
		machine.environment.SetValue("mbot_leftlinesensor",this);
	}
	/// <summary>
	/// Supplies the translated category and block definition strings to msystem's
	/// getscratchblockandcats event.
	/// </summary>
	private void ip_getscratchblocksandcats(ref string cats,ref string blks) {
		cats=language.gettranslation(frcatdef);
		blks=language.gettranslation(frblockdef);
	}
	private void ip_getrkeywords(ref ipython.keyword[] rkeywords) {
		rkeywords=keywords;
	}
	private void ip_getimports(ref string[] imports) {
		imports=_imports;
	}
	/// <summary>
	/// Marks import slot pos as loaded; _imports has one entry, so slot 0 is the one Apply checks.
	/// </summary>
	private void ip_importloaded(int pos) {
		_importloaded[pos]=1;
	}
	private void ip_getpwords(ref string[] pwords) {
		// French help text is chosen only when the language is exactly "fr"; every other language
		// gets English.
		if(language.newlang=="fr") {
			pwords=pwordsfr;
			return;
		}
		pwords=pwordsen;
	}
	private void ip_getstartprog(ref string startprog) {
		if(language.newlang=="fr") {
			startprog=startpythonfr;
			return;
		}
		startprog=startpythonen;
	}
	/// <summary>
	/// Maps each dotted name a script writes to the underscore name registered in ip_addpfunctions
	/// and switched on in Apply.
	/// </summary>
	public static ipython.keyword[] keywords = {
		new ipython.keyword(){o="mbot.mot",n="mbot_mot"},
		new ipython.keyword(){o="mbot.rightled",n="mbot_rightled"},
		new ipython.keyword(){o="mbot.leftled",n="mbot_leftled"},
		new ipython.keyword(){o="mbot.usdist",n="mbot_usdist"},
		new ipython.keyword(){o="mbot.rightlinesensor",n="mbot_rightlinesensor"},
		new ipython.keyword(){o="mbot.leftlinesensor",n="mbot_leftlinesensor"}
	};
	/// <summary>
	/// Each line holds '#'-separated fields: block kind, a number, the hex id matching the
	/// constants above, a label with {V:default} input slots, and two further fields.
	/// </summary>
	private string frblockdef="regular#2#e000008#Mot. droit {V:100}% et Mot. gauche {V:100}%#f06080#f0bfff\r\n"+
		"regular#2#e000009#Led droite R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\n"+
		"regular#2#e00000a#Led gauche R{V:100}% V{V:0}% B{V:0}%#f06080#f0bfff\r\n"+
		"bvalue#2#e000001#Capteur de ligne droit#706025#e6bf4c\r\n"+
		"bvalue#2#e000002#Capteur de ligne gauche#706025#e6bf4c\r\n"+
		"value#2#e000000#Distance capteur us en cm#706025#e6bf4c";
	private string frcatdef="mBot#2#ff6699";
	/// <summary>
	/// Entries come in pairs: a name or call example, then its help text.
	/// </summary>
	string[] pwordsfr={"mbot","Bibilothèque pour mBot",
				"mbot.mot(50,50)","mbot.mot(<droite>,<gauche>)\nParamètres: défini la puissance des moteurs droit et gauche entre -100 et 100",
				"mbot.rightled(100,0,0)","mbot.rightled(<rouge>,<vert>,<bleu>)\nParamètres: défini la couleur de la led de droite par les trois comosantes rouge, vert et bleu entre 0 et 100",
				"mbot.leftled(100,0,0)","mbot.leftled(<rouge>,<vert>,<bleu>)\nParamètres: défini la couleur de la led de gauche par les trois comosantes rouge, vert et bleu entre 0 et 100",
				"mbot.usdist()","Retourne la distance mesurée par le capteur Ultra Son en cm",
				"mbot.rightlinesensor()","Retourne l'état vrai ou faux du capteur de ligne droit",
				"mbot.leftlinesensor()","Retourne l'état vrai ou faux du capteur de ligne gauche"};

	string[] pwordsen={"mbot","mBot library",
				"mbot.mot(50,50)","mbot.mot(<right>,<left>)\nArguments: set the right and left motors power between -100 and 100",
				"mbot.rightled(100,0,0)","mbot.rightled(<red>,<green>,<blue>)\nArguments: set the right led color by defining the 3 basic colors red, green and blue between 0 and 100",
				"mbot.leftled(100,0,0)","mbot.leftled(<red>,<green>,<blue>)\nArguments: set the left led color by defining the 3 basic colors red, green and blue between 0 and 100",
				"mbot.usdist()","Return ultrasonic sensor distance in cm",
				"mbot.rightlinesensor()","Return the right line sensor stat: True or False",
				"mbot.leftlinesensor()","Return the left line sensor stat: True or False"};

	string[] _imports={"mbot"};
	string startpythonfr="#Script Python associé au robot mBot\n\n# mbot.mot(<droite>,<gauche>)\n# mbot.rightled(<rouge>,<vert>,<bleu>)\n# mbot.leftled(<rouge>,<vert>,<bleu>)\n"+
		"# mbot.usdist()\n# mbot.rightlinesensor()\n# mbot.leftlinesensor()\n\n\n"+
		"import mbot\n\n";
	string startpythonen="#Python script for the mBot robot\n\n# mbot.mot(<right>,<left>)\n# mbot.rightled(<red>,<green>,<blue>)\n# mbot.leftled(<red>,<green>,<blue>)\n"+
		"# mbot.usdist()\n# mbot.rightlinesensor()\n# mbot.leftlinesensor()\n\n\n"+
		"import mbot\n\n";
	/// <summary>
	/// One flag per entry in _imports, set to 1 once the import is loaded and cleared at each
	/// warmup.
	/// </summary>
	int[] _importloaded=new int[1];
	/// <summary>
	/// Set when the body color may have changed, so FixedUpdate refreshes the bodycolor swatch
	/// once.
	/// </summary>
	private bool uidirty;
	public Image bodycolor;
	private bool run;
	private bool manual;
	public GameObject whenrun;
	public GameObject anytime;
	public Scrollbar sclm;
	public Scrollbar scrm;
	public Text tlm;
	public Text trm;
	public Image lled;
	public Image rled;
	public Slider usdistance;
	public Text textdistance;
	public GameObject rlinesensor;
	public GameObject llinesensor;
	private ipython IPY;
	private interpretor INTER;
	private PythonSharp.Machine machine;
	private string _True = "True";
	private string _False = "False";
	Color32 saveColor;
	bool progrunning;
	public GameObject link;
	public GameObject unlink;
	/// <summary>
	/// Translates the True/False strings used in debug output, finds components on the same
	/// GameObject and subscribes to each one's events only if that component exists.
	/// </summary>
	private void Start () {
		_True=language.gettranslation("Vrai");
		_False=language.gettranslation("Faux");
		uidirty=true;
		IPY=gameObject.GetComponent<ipython>();
		INTER=gameObject.GetComponent<interpretor>();
		M=gameObject.GetComponent<msystem>();
		if(M) {
			M.externprogmodechanged+=ip_externprogmodechanged;
			M.getscratchblockandcats+=ip_getscratchblocksandcats;
			M.externwarmupeevent += is_externwarmup;
			M.externterminateevent += is_externterminate;
			M.externreset+=is_externreset;
			M.externload+=load;
			M.externsave+=save;
			M.externclone+=clone;
		}
		if(INTER) {
			INTER.externcycleevent += is_externcycle;
			INTER.externvalueevent += is_externvalue;
			INTER.externbvalueevent += is_externbvalue;
			INTER.externdebuginfosevent += is_debuginfos;
		}
		if(IPY) {
			IPY.externgetpwords += ip_getpwords;
			IPY.externgetstartprog+=ip_getstartprog;
			IPY.externgetimports+=ip_getimports;
			IPY.externimportloaded+=ip_importloaded;
			IPY.externaddpfunctions += ip_addpfunctions;
			IPY.externgetrkeywords+=ip_getrkeywords;
		}
		is_externterminate();
	}
	/// <summary>
	/// Confirmed picker choice: applies the color and flags the scene as changed, while
	/// OnColorChange only previews and OnColorCancel restores the color saved by setbodycolor.
	/// </summary>
	public void OnColorChanged(Color32 col) {
		dosetbodycolor(col);
		talsaromain.scenechanged=true;
		talsaromain.pleaseenableinteract=true;
	}
	public void OnColorChange(Color32 col) {
		dosetbodycolor(col);
	}
	public void OnColorCancel() {
		dosetbodycolor(saveColor);
		talsaromain.pleaseenableinteract=true;
	}
	public void setbodycolor() {
		// Keeps the current color for cancel and disables interaction while the picker is open;
		// the confirm and cancel callbacks both re-enable it.
		saveColor=getbodycolor();
		talsaromain.pleasedisableinteract=true;
		SixThreeZero.UI.UI_ColorPicker.Display(saveColor, true, false,OnColorChanged, OnColorChange, OnColorCancel);
	}
    public void ip_externprogmodechanged(bool running) {
		progrunning=running;
    }
	public void onlink() {
		link.SetActive(true);
		unlink.SetActive(false);
	}
	public void onunlink() {
		link.SetActive(false);
		unlink.SetActive(true);
	}
	/// <summary>
	/// When the motors are linked, the other scrollbar follows; the inequality test ends the
	/// mirroring once both values agree.
	/// </summary>
	public void onscrmchange() {
		if(link.activeInHierarchy && sclm.value!=scrm.value)
			sclm.value=scrm.value;
	}
	public void onsclmchange() {
		if(link.activeInHierarchy && sclm.value!=scrm.value)
			scrm.value=sclm.value;
	}
	void FixedUpdate () {
		if(uidirty) {
			bodycolor.color=getbodycolor();
			uidirty=false;
		}
		if(run) {
			// UI mirroring, like manual driving below, happens only while monitoredios is set.
			if(M.monitoredios) {
				usdistance.value=us.distance;
				rlinesensor.SetActive(ls.rstat);
				llinesensor.SetActive(ls.lstat);
				rled.color=ledr.material.GetColor("_Color");
				lled.color=ledl.material.GetColor("_Color");
				// Target velocity is twice the percentage, so halving it shows the command again:
				// 120 shows 60%.
				tlm.text=((int)(lwheel.motor.targetVelocity/2))+"%";
				trm.text=((int)(rwheel.motor.targetVelocity/2))+"%";
				textdistance.text=us.distance.ToString()+" cm";
			}
			if(manual) {
				if(M.monitoredios) {
					var hm=lwheel.motor;
					// Maps the scrollbar's 0..1 to -200..200, the same range as glm*2; 0.75 gives
					// 100, shown as 50%.
					hm.targetVelocity=(sclm.value-0.5f)*200.0f*2.0f;
					lwheel.motor=hm;
					hm=rwheel.motor;
					hm.targetVelocity=(scrm.value-0.5f)*200.0f*2.0f;
					rwheel.motor=hm;
				}
			} else {
				// With no program running, the LEDs are forced off and the motor commands zeroed
				// on every step, so the robot stops once a program ends.
				if(!progrunning) {
					setledl(0f,0f,0f);
					setledr(0f,0f,0f);
					glm=0;
					grm=0;
				}
				var hm=lwheel.motor;
				hm.targetVelocity=glm*2;
				lwheel.motor=hm;				
				hm=rwheel.motor;
				hm.targetVelocity=grm*2;
				rwheel.motor=hm;
				if(M.monitoredios) {					
					sclm.enabled=true;
					// Shows the command as 0.5+glm/200, so 50 gives 0.75, the inverse of the
					// manual mapping; each bar is enabled only while its value is written.
					sclm.value=1.0f-(0.5f-glm/200f);
					sclm.enabled=false;
					scrm.enabled=true;
					scrm.value=1.0f-(0.5f-grm/200f);
					scrm.enabled=false;
				}
			}
		}
    }
	void Update () {
	}
	/// <summary>
	/// Unity gives instanced materials an " (Instance)" suffix, which is stripped before the name
	/// is compared with name2.
	/// </summary>
	private bool issamemat(Material mat1,string name2) {
		if(mat1==null)
			return false;
		string name1=mat1.name;
		int p=name1.IndexOf(" (Instance)");
		if(p>=0)
			name1=name1.Substring(0,p);
		return name1==name2;
	}
	/// <summary>
	/// Reads the first child renderer, inactive ones included, whose material is named body; with
	/// none, it returns opaque black.
	/// </summary>
	private Color32 getbodycolor() {
		var rl=GetComponentsInChildren<Renderer>(true);
		int l;
		for(l=0;l<rl.Length;l++) {
			if(issamemat(rl[l].material,"body"))
				break;
		}
		Color32 col=new Color32(0,0,0,255);
		if(l<rl.Length) {
			col=(Color32)rl[l].material.GetColor("_Color");
		}
		return col;
	}
	public bool save(ref byte[] buff) {
		// Appends a byte 4 and then the body color to buff, and always reports success.
		talsaromain.push(ref buff,(byte)4);
		var col=getbodycolor();
		talsaromain.push(ref buff,col);
		return true;
	}
	private void dosetbodycolor(Color32 col) {
		uidirty=true;
		// Recolors every matching body renderer, while getbodycolor reads only the first.
		var rl=GetComponentsInChildren<Renderer>(true);
		for(int l=0;l<rl.Length;l++) {
			if(issamemat(rl[l].material,"body")) {
				rl[l].material.SetColor("_Color",col);
			}
		}
	}
	/// <summary>
	/// Returns false and leaves the color untouched when the buffer cannot supply a color.
	/// </summary>
	public bool load(ref byte[] buff,ref int pos) {
		Color32 col=new Color32(0,0,0,0);
		if(!talsaromain.pop(ref buff,ref pos,ref col))
			return false;
		dosetbodycolor(col);
		return true;
	}
    /// <summary>
    /// Copies the body color from the mbot component on the other msystem's GameObject.
    /// </summary>
    public void clone(msystem m) {
		dosetbodycolor(m.gameObject.GetComponent<mbot>().getbodycolor());
		uidirty=true;
    }
    /// <summary>
    /// Declares one vector and three quaternions to send, with no floats or ints; writenetwork
    /// allocates arrays of those sizes.
    /// </summary>
    private void getnetworkvars(out int nv3,out int nq,out int nf,out int ni) {
        nv3=1;
        nq=3;
        nf=0;
        ni=0;
    }
    /// <summary>
    /// Writes the current position as the single vector and allocates the three-entry quaternion
    /// array.
    /// </summary>
    private void writenetwork(out Vector3[] v3,out Quaternion[] q) {
        v3=new Vector3[1];
        v3[0]=new Vector3(transform.position.x,transform.position.y,transform.position.z);
        q=new Quaternion[3];
	}
}
