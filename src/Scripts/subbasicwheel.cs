/*
 * Drives a wheel's HingeJoint motor from a power value clamped to -100..100, which comes from a
 * visual program block (externcycle) or a script call (Apply) and is turned into a target velocity
 * by sim. Start registers the editor and run callbacks on msubsystem and finds the top of the
 * hierarchy. Update then subscribes the programming callbacks on that root's substub once it
 * exists. addpfunctions must run before getrkeywords and Apply, because it builds the names they
 * use. Apply also needs importloaded(0) to have been called first. Almost every programming
 * callback does nothing when usemotor is false.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;

public class subbasicwheel: MonoBehaviour, IFunction
{
	/// <summary>
	/// Editable properties, each naming a component type and one of its members, handed out through
	/// getprops; Start points each entry's go at this game object.
	/// </summary>
	private props.prop[] props =
	{
		new props.prop
		{
			type = typeof(misubdevice),
			propertyname = "subdevicename",
			name_fr = "Nom",
			name_en = "Name",
			prefabindex = 3,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(msubsystem),
			propertyname = "visibility",
			name_fr = "Visible",
			name_en = "Visible",
			prefabindex = 2,
			special = 0,
			linkedpropindex = 0
		},
		new props.prop
		{
			type = typeof(Transform),
			propertyname = "localPosition",
			name_fr = "Position (m)",
			name_en = "Position (m)",
			prefabindex = 0,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(Transform),
			propertyname = "localRotation",
			name_fr = "Rotation (degrés)",
			name_en = "Rotation (degrees)",
			prefabindex = 0,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(Transform),
			propertyname = "localScale",
			name_fr = "Echelle",
			name_en = "Scale",
			prefabindex = 0,
			special = 1,
			linkedpropindex = 3
		},		
		new props.prop
		{
			type = typeof(Transform),
			propertyname = "localScale",
			name_fr = "Dimension (m)",
			name_en = "Size (m)",
			prefabindex = 0,
			special = 3,
			linkedpropindex = 2
		},
		new props.prop
		{
			type = typeof(Rigidbody),
			propertyname = "mass",
			name_fr = "Masse (kg)",
			name_en = "Mass (kg)",
			prefabindex = 1,
			special = 0,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(subbasicwheel),
			propertyname = "usemotor",
			name_fr = "Motorisé",
			name_en = "Use motor",
			prefabindex = 2,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(subbasicwheel),
			propertyname = "maxspeed",
			name_fr = "Vitesse maximale (degrés/s)",
			name_en = "Maximum speed (degrees/s)",
			prefabindex = 1,
			linkedpropindex = -1 
		},
		new props.prop
		{
			type = typeof(subbasicwheel),
			propertyname = "maxtorque",
			name_fr = "Couple net global (N)",
			name_en = "Torque (N)",
			prefabindex = 1,
			linkedpropindex = -1 
		},
	}; 
	
	/// <summary>
	/// Start hands this list to a landsdef component if one is present.
	/// </summary>
	private static Type[] componentstobesaved = {
			typeof(midevice), typeof(misubdevice), typeof(msubsystem),
			typeof(Transform), typeof(Rigidbody), 
			typeof(HingeJoint), typeof(MeshFilter), typeof(MeshCollider)};

	/// <summary>
	/// Every programming callback checks this flag, so a wheel without a motor adds no block,
	/// script function or keyword.
	/// </summary>
	public bool usemotor;
	/// <summary>
	/// Motor limits in degrees/s and newtons; the defaults are 360 and 1.
	/// </summary>
	public float maxspeed = 360, maxtorque = 1;
	public msubsystem mbs;
	public GameObject root;
	public msystem M;
	/// <summary>
	/// Set by getscratchblockandcats and compared in externcycle, so only this wheel's own block
	/// changes its power.
	/// </summary>
	int scratchblockid;
	/// <summary>
	/// Percentage of maxspeed in -100..100; play, stop and simnoprog reset it to 0.
	/// </summary>
	int power = 0;
	Machine machine;
	string fname;
	string fname2;
	/// <summary>
	/// Set to 1 by Start; Update subscribes to substub when it counts this down to 0, so it
	/// subscribes only once.
	/// </summary>
	int pleaselinktostub = 0;
	substub sbs;
	public Scrollbar scm;
	public Text tm;
	/// <summary>
	/// Apply throws until importloaded sets slot 0.
	/// </summary>
	private int[] _importloaded = new int[1];

	private props.prop[] getprops()
	{
		return props;
	}

	/// <summary>
	/// Copies the hinge motor into the fields, the reverse of refresh.
	/// </summary>
	private void initialize()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			usemotor = hj.useMotor;

			JointMotor m = hj.motor;
			maxtorque = m.force;
			maxspeed = m.targetVelocity;
		}
	}

	/// <summary>
	/// JointMotor is a struct, so it is copied, changed and assigned back.
	/// </summary>
	private void refresh()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			hj.useMotor = usemotor;

			JointMotor m = hj.motor;
			m.force = maxtorque;
			m.targetVelocity = maxspeed;
			hj.motor = m;
		}
	}

	/// <summary>
	/// Clears power, sets the anchor to an offset and back to its saved value, zeroes the motor
	/// target and the body's velocities. refresh then rewrites the motor from the fields, so the
	/// target ends at maxspeed until sim sets it from power.
	/// </summary>
	private void play()
	{
		power = 0;
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			Vector3 savedanchor = new Vector3(hj.anchor.x, hj.anchor.y, hj.anchor.z);
			hj.anchor = new Vector3(hj.anchor.x, hj.anchor.y+10f, hj.anchor.z);
			hj.anchor = savedanchor;

			JointMotor m = hj.motor;
			m.targetVelocity = 0;
			hj.motor = m;
			Rigidbody R = GetComponent<Rigidbody>();
			if (R)
			{
				R.velocity = new Vector3(0, 0, 0);
				R.angularVelocity = new Vector3(0, 0, 0);
			}
		}
		refresh();
	}

	/// <summary>
	/// Sets the motor target back to maxspeed and clears power.
	/// </summary>
	private void stop()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			JointMotor m = hj.motor;
			hj.motor = m;
			m.targetVelocity = maxspeed;
			hj.motor = m;
		}
		power = 0;
	}


	/// <summary>
	/// Copies the visible mesh into the collider and connects the hinge to the parent's Rigidbody.
	/// </summary>
	void coldstart()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		MeshCollider mc = GetComponent<MeshCollider>();
		if (mf && mc)
		{
			mc.sharedMesh = mf.mesh;
		}
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			hj.connectedBody = transform.parent.gameObject.GetComponent<Rigidbody>();
		}

	}

	/// <summary>
	/// Returns -1 with a translated message when there is no parent or the parent has no Rigidbody;
	/// otherwise it runs coldstart and returns 0.
	/// </summary>
	int spawned(out string error)
	{
		if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
		{
			error = language.gettranslation("Une roue doit avoir un objet parent");
			return -1;
		}
		coldstart();
		error = "";
		return 0;
	}



	/// <summary>
	/// Acts only on this wheel's block: it makes next the block to activate, reads input 1 and sets
	/// power. For example, 150 becomes 100 and -37.8 becomes -37.
	/// </summary>
	void externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
	{
		if (!usemotor)
		{
			return;
		}
		if (id == scratchblockid)
		{
			if (next != -1)
				tobeactivated = next;

			int a = (int)INTER.computevalue(ref piS, (uint)count, 1);
			if (a > 100)
				a = 100;
			if (a < -100)
				a = -100;
			power = a;

			// The block entry is read into a local, its stat is reset and the entry is stored
			// back.
			iscratch._iSi p = piS._iSis[count];
			INTER.setstat(ref p.stat, 0);
			piS._iSis[count] = p;
		}
	}

	/// <summary>
	/// Appends one block line whose fields are split by '#': kind, number, hex id, label and two
	/// colours. It claims blkids as its id and increments the counter, so an id of 10 is written as
	/// "a" and the next device gets 11.
	/// </summary>
	void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
	{
		if (!usemotor)
		{
			// Without a motor, the msubsystem's ios is cleared and no block is added.
			msubsystem ms = GetComponent<msubsystem>();
			if (ms)
				ms.ios = null;
			return;
		}

		misubdevice mis = GetComponent<misubdevice>();

		if (blks.Length > 0)
			blks = blks + "\r\n";
		blks = blks + "regular#2#" + blkids.ToString("x") + "#";
		blks = blks + language.gettranslation ("Défini la puissance du moteur");
		// The wheel's name appears in the label only when it is non-empty.
		if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0 && mis.subdevicename != "")
		{
			blks = blks + " " + language.gettranslation ("pour") + " ";
			blks = blks + talsaromain.tolanguagespecific2 (mis.subdevicename);
		}
		blks = blks + " " + language.gettranslation ("à") + " {V:100}%";
		blks = blks + "#f06080#f0bfff";
		scratchblockid = blkids;
		blkids = blkids + 1;
	}

	/// <summary>
	/// Appends a commented example call line, such as "# robot.setpower(&lt;power (from -100 to
	/// 100)&gt;)" when the wheel has no name.
	/// </summary>
	void getstartprog(ref string startprog, string devicename)
	{
		if (!usemotor)
		{
			return;
		}
		startprog = startprog + "# " + devicename + ".";
		misubdevice mis = GetComponent<misubdevice>();
		if ( mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
		{
			// The language is switched to English while the class name is built and then restored,
			// so the result does not depend on the current interface language.
			string curlang = language.newlang;
			language.newlang = "en";
			startprog = startprog + substub.nametopythonclass (talsaromain.tolanguagespecific2 (mis.subdevicename));
			language.newlang = curlang;
			startprog = startprog + ".";
		}
		startprog = startprog + "setpower";
		if (language.newlang == "fr")
			startprog = startprog + "(<puissance (de -100 à 100)>)\n";
		else
			startprog = startprog + "(<power (from -100 to 100)>)\n";
	}

	/// <summary>
	/// Builds two names for the same function: fname joined by underscores, such as
	/// "robot_setpower", which is registered in the machine environment, and fname2 joined by dots,
	/// such as "robot.setpower". getrkeywords uses both.
	/// </summary>
	void addpfunctions(ref Machine _machine, string devicename)
	{
		if (!usemotor)
		{
			return;
		}
		fname = "";
		fname2 = "";
		machine = _machine;
		misubdevice mis = GetComponent<misubdevice>();
		if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
		{
			string curlang = language.newlang;
			language.newlang = "en";
			fname = fname + substub.nametopythonclass (talsaromain.tolanguagespecific2 (mis.subdevicename));
			language.newlang = curlang;
			fname2 = fname;
			fname = fname + "_";
			fname2 = fname2 + ".";
		}

		fname = fname + "setpower";
		fname2 = fname2 + "setpower";

		fname = devicename + "_" + fname;
		fname2 = devicename + "." + fname2;

		machine.environment.SetValue(fname, this);
	}

	void importloaded(int pos)
	{
		_importloaded[pos] = 1;
	}

	/// <summary>
	/// Adds two entries: an example call with 100 and a signature with help text in the current
	/// language.
	/// </summary>
	void getpwords(ref string[] pwords, string devicename)
	{
		if (!usemotor)
		{
			return;
		}
		string dn = devicename + ".";
		misubdevice mis = GetComponent<misubdevice>();
		if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
		{
			string curlang = language.newlang;
			language.newlang = "en";
			dn = dn + substub.nametopythonclass (talsaromain.tolanguagespecific2 (mis.subdevicename));
			language.newlang = curlang;
			dn = dn + ".";
		}
		dn = dn + "setpower";
		Array.Resize<string>(ref pwords, pwords.Length + 2);
		pwords[pwords.Length - 2] = dn + "(100)";
		if (language.newlang == "fr")
			pwords[pwords.Length - 1] += dn + "(<puissance (de -100 à 100)>)\nParamètre: défini la puissance du moteur entre -100 et 100";
		else
			pwords[pwords.Length - 1] = dn + "(<power (from -100 to 100)>)\nArgument: set the motor power from -100 to 100";
	}

	/// <summary>
	/// Adds a keyword that maps the dotted name o to the underscore name n built by addpfunctions.
	/// </summary>
	void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
	{
		if (!usemotor)
		{
			return;
		}
		Array.Resize<ipython.keyword>(ref rkeywords, rkeywords.Length + 1);
		rkeywords[rkeywords.Length - 1].o = fname2;
		rkeywords[rkeywords.Length - 1].n = fname;
	}

	/// <summary>
	/// Always returns null. A call is accepted only when it has exactly one positional argument
	/// whose text parses as a float. The value is truncated and clamped, so "55.9" gives 55 and
	/// "-250" gives -100.
	/// </summary>
	public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments,
		IDictionary<string, object> namedArguments)
	{
		if (!usemotor)
		{
			return null;
		}
		if (_importloaded[0] == 0)
			throw new TypeError ("no module imported for " + fname);
		if (name == fname)
		{
			if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0))
			{
				throw new TypeError (fname + " expect 1 argument");
			}
			float x = 0;
			if (!float.TryParse (arguments [0].ToString (), out x))
				throw new TypeError (fname + " expect 1 numeric argument");
			int a = (int)x;
			if (a > 100)
				a = 100;
			if (a < -100)
				a = -100;
			power = a;
		}
		return null;
	}

	void Start()
	{
		landsdef ld = GetComponent<landsdef>();
		if (ld)
			ld.componentstobesaved = componentstobesaved;
		
		// Walks up to the top of the hierarchy, where Update looks for substub and msystem.
		root = gameObject;
		while (root.transform.parent != null)
			root = root.transform.parent.gameObject;

		for (int i=0; i<props.Length; i++)
			props [i].go = gameObject;

		if (mbs)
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

	void simnoprog()
	{
		power = 0;
	}

	/// <summary>
	/// Applies the settings and scales the target velocity by power. For example, power 50 with
	/// maxspeed 360 gives 180.
	/// </summary>
	void sim()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj)
		{
			hj.useMotor = usemotor;
			JointMotor m = hj.motor;
			m.force = maxtorque;
			m.targetVelocity = power * maxspeed / 100;
			hj.motor = m;
		}
	}

	/// <summary>
	/// Maps the scrollbar's 0..1 range to -maxspeed..maxspeed. For example, 0.75 with maxspeed 360
	/// gives 180.
	/// </summary>
	void fromuis()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		JointMotor m = hj.motor;
		m.targetVelocity = (scm.value - 0.5f) * 2 * maxspeed;
		hj.motor = m;
	}

	/// <summary>
	/// Shows the target as a percentage of maxspeed, so 180 out of 360 shows "50%". It is skipped
	/// when maxspeed is 0 to avoid dividing by zero.
	/// </summary>
	void touis()
	{
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj != null && maxspeed != 0)
		{
			tm.text = ((int)(100 * hj.motor.targetVelocity / maxspeed)).ToString() + "%";
		}
	}

	/// <summary>
	/// Inverse of fromuis, giving 0.5 + target/(2*maxspeed), so 180 out of 360 gives 0.75. The
	/// scrollbar is left disabled afterwards.
	/// </summary>
	void touis2()
	{
		scm.enabled = true;
		HingeJoint hj = GetComponent<HingeJoint>();
		if (hj && maxspeed != 0)
		{
			scm.value = 1 - (0.5f - hj.motor.targetVelocity / (maxspeed * 2));
		}
		scm.enabled = false;
	}
	void setmanu()
	{
		scm.enabled = true;
	}
	void setauto()
	{
		scm.enabled = false;
	}

	void Update()
	{
		// Keeps retrying on each frame until the root has a substub.
		if (pleaselinktostub > 0)
		{
			sbs = root.GetComponent<substub>();
			M = root.GetComponent<msystem>();

			if (sbs)
			{
				if (--pleaselinktostub == 0)
				{
					sbs.sgetscratchblockandcats += getscratchblockandcats;
					sbs.sexterncycle += externcycle;
					sbs.sexternsimnoprog += simnoprog;
					sbs.sexternsim += sim;
					sbs.sgetstartprog += getstartprog;
					sbs.saddpfunctions += addpfunctions;
					sbs.simportloaded += importloaded;
					sbs.sgetpwords += getpwords;
					sbs.sgetrkeywords += getrkeywords;
					sbs.sexterntouis += touis;
					sbs.sexterntouis2 += touis2;
					sbs.sexternfromuis += fromuis;
					sbs.ssetauto += setauto;
					sbs.ssetmanu += setmanu;
				}
			}
		}
	}
}
