/*
 * Turns the server's device list into runtime prefab library entries, replaces each spawned
 * placeholder with the real device objects, and defines the components that systems and their
 * subsystems carry. misystems polls the shared xyz object every frame. When phase20 reaches 3 it
 * parses the list into the static prefabs, ids, userids and catnames. When the library spawns one
 * of those prefabs, spawn asks xyz for the device, and once phase19 reaches 4 the returned bytes
 * become objects and the placeholder is destroyed. msystem and msubsystem copy their materials on
 * Start, keep initial transforms for restore, and raise events through which attached scripts
 * handle play, stop, save, load and cloning.
 */
using System.Collections.Generic;

using System.IO;
using System;
using RLD;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using UnityEngine.Networking;

using TMPro;
using UnityEngine;
using UnityEngine.Events;
using SimpleHTTP;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using UnityEngine.UI;
using CompressString;

/// <summary>
/// Holds only a name; Start and Update are empty.
/// </summary>
public class misubdevice: MonoBehaviour {

	public string subdevicename;
    void Start()
    {
        
    }

    // Update is called once per frame

    void Update()
    {
        
    }
}
public class misystems: MonoBehaviour {

    public xyz xyz;
    /// <summary>
    /// Shared by every misystems instance. doload grows prefabs by one per record and appends to
    /// ids, userids and catnames in the same step, so index k of each list describes prefabs[k];
    /// Start clears all four together to keep that pairing.
    /// </summary>
    static public RTPrefab[] prefabs;
	public static List<string> ids = new List<string> ();
    public static List<string> userids = new List<string> ();
    public static List<string> catnames = new List<string> ();
    public GameObject lastspawned;

    public talsaromain MM;

    /// <summary>
    /// Only starts the request and returns 0; the list comes back later through xyz.phase20 and
    /// answer20, which Update hands to doload.
    /// </summary>
    public int load(string user) {
        xyz.getdeviceslist(user,true);
        return 0;
    }
    /// <summary>
    /// Called through PrefabSpawned. Unity names an instance "Name(Clone)", so the suffix is cut
    /// before comparing with the prefab names. On a match the device is requested from xyz and the
    /// object is kept for Update to destroy; otherwise, or while prefabs is null, it returns -1.
    /// </summary>
    public int spawn(GameObject o) {
        int i;
		string n = o.name;
		int ix = n.IndexOf("(Clone)");
		if ( ix >= 0) {
			n = n.Substring(0,ix);
		}
		for (i=0;(prefabs != null) && (i<prefabs.Length);i++) {
            if ( n == prefabs[i].UnityPrefab.name) {
                xyz.loaddevice(n, -1);
                lastspawned = o;
                return 0;
			}
        }
        return -1;
    }
    /// <summary>
    /// Records are separated by ';' and fields by '%'. A record needs at least 6 fields, and
    /// shorter ones are skipped silently. Field 0 is the device name, 2 the user id, 3 the device
    /// id (it must parse as an int), 4 the library name and 5 the compressed preview. For example,
    /// "Arm%x%12%7%Robots%" has 6 fields and an empty preview.
    /// </summary>
    public int doload(string answer) {
		string[] allstr = answer.Split(';');
		foreach(string s in allstr) {
			string[] param = s.Split('%');
			if ( param.Length >= 6) {
				// Array.Resize allocates a longer array and copies the old entries; the new last
				// slot is filled below.
				if ( misystems.prefabs == null) {
					misystems.prefabs = new RTPrefab[1];
				} else {
					Array.Resize(ref misystems.prefabs,misystems.prefabs.Length+1);
				}
				misystems.ids.Add(param[3]);
				misystems.userids.Add(param[2]);
				misystems.catnames.Add(param[4]);
				string imageenc = param[5];
				int libindex;
				int num=MonoSingleton<RTPrefabLibDb>.Get.NumLibs;
				// Selecting each library in turn is the only way to read its name, so the loop
				// leaves _LibIndex on the match. With no match, libindex equals num, a library is
				// created, and the index is set to num, the slot after the libraries counted
				// before creation.
				for(libindex=0;libindex<num;libindex++) {
					MonoSingleton<RTPrefabLibDb>.Get._LibIndex = libindex;
					if ( param[4] == MonoSingleton<RTPrefabLibDb>.Get.Lib.Name) {
						break;
					}
				}
				if (libindex == num) {
					MonoSingleton<RTPrefabLibDb>.Get.CreateLib(param[4]);
					MonoSingleton<RTPrefabLibDb>.Get._LibIndex = libindex;
				}
				misystems.prefabs[misystems.prefabs.Length-1] = new RTPrefab();

				Texture2D preview=null;
				if ( imageenc.Length > 0) {
					// After decompression the preview is hex text, six characters per pixel as
					// RRGGBB, with alpha forced to 255. For example, "FF8000" gives
					// (255,128,0,255). The texture is fixed at 100 by 100, so a full preview is
					// 10000 pixels, or 60000 characters.
					imageenc = StringCompressor.DecompressString(imageenc);
					int i;
					int toti = imageenc.Length;
					Color32[] pixels = new Color32[toti/6];

					for (i=0;i<toti; i+=6) {
						byte red = Convert.ToByte( imageenc.Substring(i,2),16);
						byte green = Convert.ToByte( imageenc.Substring(i+2,2),16);
						byte blue = Convert.ToByte( imageenc.Substring(i+4,2),16);

						pixels[i/6] = new Color32(red, green, blue,255);
					}
					preview = new Texture2D(100,100);
					preview.SetPixels32(pixels);
					preview.Apply();
				} else {
					// An empty preview field still yields a blank 100 by 100 texture, so the entry
					// gets a sprite either way.
					preview = new Texture2D(100,100);
				}

				if ( preview) {
					misystems.prefabs[misystems.prefabs.Length-1].PreviewTexture = preview;
					// The sprite covers the whole texture, with its pivot at the centre.
					misystems.prefabs[misystems.prefabs.Length-1].PreviewSprite = Sprite.Create(preview,new Rect(0.0f, 0.0f, preview.width, preview.height),new Vector2(0.5f,0.5f));
				}
				// The prefab is a new empty scene object named after the device, carrying only a
				// midevice with its name and numeric id. It stands in for the device until spawn
				// and Update bring in the real objects.
				misystems.prefabs[misystems.prefabs.Length-1].UnityPrefab = new GameObject(param[0]);
				if ( misystems.prefabs[misystems.prefabs.Length-1].UnityPrefab) {
					midevice m1 = misystems.prefabs[misystems.prefabs.Length-1].UnityPrefab.AddComponent<midevice>();
					if ( m1) {
						m1.devicename = param[0];
						m1.deviceid = int.Parse(param[3]);
					}
				}
				// Adds the entry to whichever library the search above left selected.
				MonoSingleton<RTPrefabLibDb>.Get.Lib.Add(misystems.prefabs[misystems.prefabs.Length-1]);
			}
		}
        return 0;
    }


    // Start is called before the first frame update
    void Start()
    {
        // Clears the shared lists so that loading the scene again does not keep entries from an
        // earlier run.
        misystems.prefabs =  null;
		misystems.ids = new List<string> ();
        misystems.userids = new List<string> ();
        misystems.catnames = new List<string> ();
        MonoSingleton<RTPrefabLibDb>.Get.PrefabSpawned += (p, o) => { spawn(o); };
    }

    // Update is called once per frame

    void Update()
    {
        // the device list, then the spawned device's bytes: the device from the server, its parts handed to its substub,
        // replaces the spawned entry
        if ( xyz.phase20 == 3) {
            // The phase is reset before handling, so each answer is parsed once; answers without
            // the "*OKI*" prefix are dropped, and the five-character prefix is removed before
            // parsing.
            xyz.phase20 = 0;
            if ( xyz.answer20.StartsWith("*OKI*")) {
                doload(xyz.answer20.Substring(5));
            }
        }
        // This waits until something has been spawned. The first decoded object's substub receives
        // every decoded object that has an msubsystem. The placeholder is destroyed even when no
        // data arrived.
        if ( (xyz.phase19 == 4) && lastspawned) {
            xyz.phase19 = 0;
            if ( (xyz.data19 != null) && (xyz.data19.Length != 0)) {
                List<GameObject> l = lands.bytestoobjects(StringCompressor.Decompress(xyz.data19), MM);
                l[0].GetComponent<substub>().gs = l.FindAll(g => g.GetComponent<msubsystem>());
            }
            Destroy(lastspawned);
        }
    }
}

/// <summary>
/// Each public method raises the matching event when a script has subscribed, so the part's
/// behaviour lives in those subscribers.
/// </summary>
public class msubsystem : MonoBehaviour
{
    public string internalname;
    public string diplayname;

	public Material[] tobeinstanciedmaterials;
	public Renderer[] renderers;

    public Vector3 ipos;
    public Quaternion irot;
    public Vector3 iscale;
    public GameObject ios;
    public Sprite icon;

	public delegate void externcoldstart();
    public delegate void externinitialize();
    public delegate void externrefresh();
    public delegate int externspawned(out string error);
    public delegate void externplay();
    public delegate void externstop();
    public delegate props.prop[] externgetprops();

    public event externplay _externplay;
    public event externstop _externstop;
    /// <summary>
    /// _externrefresh and _externinitialize use the externstop type, which has the same no-argument
    /// void signature.
    /// </summary>
    public event externstop _externrefresh;

    public event externcoldstart _externcoldstart;
    public event externstop _externinitialize;

    public event externspawned _externspawned;
    public event externgetprops _externgetprops;
	
	private float savealpha;


	/// <summary>
	/// Builds a Standard-shader material and copies every property of the given one onto it.
	/// </summary>
	Material CreateMat(Material oldMat)
	{
		Material m= new Material(Shader.Find("Standard"));
		m.CopyPropertiesFromMaterial(oldMat);
		return m;
	}
    bool _visibility=true;
    /// <summary>
    /// Only the Renderer on this object is toggled, not those of its children. The renderer changes
    /// only when the value flips, and the flag is stored even when there is no renderer.
    /// </summary>
    public bool visibility {
        get {
            return _visibility;
        }
        set {
            Renderer r=GetComponent<Renderer>();
            if ( r) {
                if ( value) {
                    if ( _visibility == false) {
                        r.enabled = true;
                    }
                } else {
                    if ( _visibility == true) {
                        r.enabled = false;
                    }
                }
            }
            _visibility = value;
        }
    }
    public void refresh() {
        if ( _externrefresh != null) {
			_externrefresh();
        }
    }
    public void initialize() {
        if ( _externinitialize != null) {
			_externinitialize();
        }
    }
    public void play() {
        if ( _externplay != null) {
			_externplay();
		}
    }
    public void stop() {
        if ( _externstop != null) {
			_externstop();
		}
    }
	/// <summary>
	/// Stores world position and rotation but local scale; restore writes the same three back.
	/// </summary>
	public void saveinitial() {
		ipos = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z);
		irot = new Quaternion(this.transform.rotation.x,this.transform.rotation.y,this.transform.rotation.z,this.transform.rotation.w);
		iscale = new Vector3(this.transform.localScale.x,this.transform.localScale.y,this.transform.localScale.z);
	}
	public void restore() {
		this.transform.position = new Vector3(ipos.x, ipos.y,ipos.z);
		this.transform.rotation=new Quaternion(irot.x,irot.y,irot.z,irot.w);
		this.transform.localScale = new Vector3(iscale.x,iscale.y,iscale.z);
	}
	/// <summary>
	/// Reading Renderer.material makes an instance whose name gains " (Instance)", so the suffix is
	/// cut from both names. For example, "Steel (Instance)" matches "Steel". Either material being
	/// null gives false.
	/// </summary>
	bool issamemat(Material mat1, Material mat2) {
		if ( (mat1 == null) || (mat2 == null)) {
			return false;
		}
		string n1 = mat1.name;
		string n2 = mat2.name;
		int t;
		t = n1.IndexOf(" (Instance)");
		if (t >= 0) {
			n1 = n1.Substring(0,t);
		}
		t = n2.IndexOf(" (Instance)");
		if (t >= 0) {
			n2 = n2.Substring(0,t);
		}
		return n1==n2;

	}

	public void coldstart() {
		if ( _externcoldstart != null) {
			_externcoldstart();
		}
	}
    public props.prop[] getprops() {
        if ( _externgetprops != null) {
            return _externgetprops();
        }
        return null;
    }
    /// <summary>
    /// With no handler it reports 0 and an empty error.
    /// </summary>
    public int spawned(out string error) {
        if ( _externspawned != null) {
            return _externspawned(out error);
        }
        error="";
        return 0;
    }
    /// <summary>
    /// Each template slot becomes a private material copy, so changes on one object do not reach
    /// the shared asset. When renderers[i] is null, every child renderer, inactive ones included,
    /// whose material name matches gets its own copy.
    /// </summary>
    void Start()
    {
		if ( tobeinstanciedmaterials != null) {
			for (int i=0; i<tobeinstanciedmaterials.Length; i++) {
				if ( renderers[i] != null ) {
					renderers[i].material=new Material(tobeinstanciedmaterials[i]);
				} else {
					Renderer[] rs = GetComponentsInChildren<Renderer>(true);
					for (int j=0;j<rs.Length;j++) {
						if ( issamemat(rs[j].material, tobeinstanciedmaterials[i])) {
							rs[j].material = new Material(tobeinstanciedmaterials[i]);
						}
					}
				}
			}
		}
		// Destroys the direct children whose name equals that of ios's parent, keeping only the
		// parent itself. For example, with two children named "Panel", the one that is not ios's
		// parent is removed.
		if ( ios) {
			if ( ios.transform.parent) {
				for (int i=0;i<this.gameObject.transform.childCount;i++) {
					if (this.gameObject.transform.GetChild(i).gameObject != ios.transform.parent.gameObject) {
						if ( this.gameObject.transform.GetChild(i).gameObject.name == ios.transform.parent.gameObject.name) {
							Destroy(this.gameObject.transform.GetChild(i).gameObject);
						}
					}
				}
			}
		}
	}

	// Update is called once per frame

	void Update()
    {
        
    }
}


/// <summary>
/// A top-level system. Beyond the subsystem's copies it records mass, friction and bounciness for
/// restore. It also takes run, clone and load requests as fields that Update acts on in the next
/// frame.
/// </summary>
public class msystem : MonoBehaviour
{ 

    public float defaulthigh;
    public bool isglobal;
	public Material[] tobeinstanciedmaterials;
	public Renderer[] renderers;
	public PhysicMaterial[] tobeinstanciedphysicmaterials;


    public Sprite icon;

 
    public Vector3 ipos;
    public Quaternion irot;
    public Vector3 iscale;
    public float imass;
    public float isfriction;
    public float idfriction;
    public float ibouncing;


    public GameObject prefab;

    public string internalname;
    public string displayname;

    public GameObject ios;
	public GameObject ioscanvas;
	public bool monitoredios;


    public delegate void is_externwarmup();
    public delegate void is_externterminate();
    public delegate void is_externreset();
    public delegate bool is_externsave(ref byte[] buff);
    public delegate bool is_externload(ref byte[] buff,ref int pos);
    public delegate void is_externclone(msystem src);
    public delegate void is_externprogmodechanged(bool running);

    public event is_externwarmup externwarmupeevent;
    public event is_externterminate externterminateevent;
    public event is_externreset externreset;
    public event is_externsave externsave;
    public event is_externload externload;
    public event is_externclone externclone;
    public event is_externprogmodechanged externprogmodechanged;
	
	public byte[] deferedload;
	public float miny;

	public bool cansetmove;
	public bool cansetrotate;
	public bool cansetscale;
	public bool cansetmass;
	public bool cansetfixed;
    public bool cansetphysmat;
    public bool resetneedreload;

    public bool playercanselect;
    public bool playercanusescratch;
    public bool playercanusepython;
    public bool playercanattachcamera;
    



    void Start()
    {
		// Each slot gives the collider a fresh PhysicMaterial filled from the template, and each
		// one replaces the one before, so the last entry's values remain. When cansetphysmat is
		// set, the friction and bounciness read beforehand are written back, so only the combine
		// modes come from the template.
		if (tobeinstanciedphysicmaterials != null) {
			Collider c = GetComponent<Collider>();
			if ( c) {
				int i;
				float si=0;
				float sd=0;
				float sb=0;
				if ( cansetphysmat && c && c.material) {
					si = c.material.staticFriction;
					sd = c.material.dynamicFriction;
					sb = c.material.bounciness;
				}
				for (i=0;i<tobeinstanciedphysicmaterials.Length;i++) {
					c.material = new PhysicMaterial();
					c.material.bounceCombine=tobeinstanciedphysicmaterials[i].bounceCombine;
					c.material.bounciness=tobeinstanciedphysicmaterials[i].bounciness;
					c.material.dynamicFriction=tobeinstanciedphysicmaterials[i].dynamicFriction;
					c.material.staticFriction=tobeinstanciedphysicmaterials[i].staticFriction;
					c.material.frictionCombine=tobeinstanciedphysicmaterials[i].frictionCombine;
				}
				if ( cansetphysmat && c && c.material) {
					c.material.staticFriction=si;
					c.material.dynamicFriction=sd;
					c.material.bounciness=sb;
				}
			}
		}
		if (tobeinstanciedmaterials != null) {
			for (int i=0; i<tobeinstanciedmaterials.Length; i++) {
				if ( renderers[i] != null ) {
					renderers[i].material=new Material(tobeinstanciedmaterials[i]);
				} else {
					Renderer[] rs = GetComponentsInChildren<Renderer>(true);
					for (int j=0;j<rs.Length;j++) {
						if ( issamemat(rs[j].material, tobeinstanciedmaterials[i])) {
							rs[j].material = new Material(tobeinstanciedmaterials[i]);
						}
					}
				}
			}
		}
		// Runs after the copies, so the stored friction is read from the collider's new material.
		saveinitial();
  }
    /// <summary>
    /// The mass is 0 without a Rigidbody, and friction and bounciness are 0 without a collider or
    /// material.
    /// </summary>
    public void saveinitial() {
        ipos = new Vector3(this.transform.position.x,this.transform.position.y,this.transform.position.z);
        irot = new Quaternion(this.transform.rotation.x,this.transform.rotation.y,this.transform.rotation.z,this.transform.rotation.w);
        iscale = new Vector3(this.transform.localScale.x,this.transform.localScale.y,this.transform.localScale.z);
        
        Rigidbody r = GetComponent<Rigidbody>();
        if ( r) {
            imass = r.mass;
        } else {
            imass = 0.0f;
        }
        Collider c=GetComponent<Collider>();
        if ( c && c.material) {
            isfriction = c.material.staticFriction;
            idfriction = c.material.dynamicFriction;
            ibouncing = c.material.bounciness;
        } else {
            isfriction = 0.0f;
            idfriction = 0.0f;
            ibouncing = 0.0f;
        }
    }
    /// <summary>
    /// The transform is always restored; mass only when cansetmass is set, and friction only when
    /// cansetphysmat is set. A negative mass is clamped to 0. Anything below EPSILONMASS (0.00001)
    /// makes the body kinematic, so a stored mass of 0 holds the object fixed.
    /// </summary>
    public void restore() {
        this.transform.position = new Vector3(ipos.x, ipos.y,ipos.z);
        this.transform.rotation=new Quaternion(irot.x,irot.y,irot.z,irot.w);
        this.transform.localScale = new Vector3(iscale.x,iscale.y,iscale.z);
        if ( cansetmass) {
            Rigidbody r = GetComponent<Rigidbody>();
            if ( r) {
                if ( imass < 0.0f) {
                    imass = 0.0f;
                }
                r.mass = imass;
                if (imass < EPSILONMASS) {
                    r.isKinematic=true;
                } else {
                    r.isKinematic=false;
                }
            }
        }
        if ( cansetphysmat) {
            Collider c = GetComponent<Collider>();
            if ( c &&  c.material) {
                c.material.staticFriction = isfriction;
                c.material.dynamicFriction = idfriction;
                c.material.bounciness = ibouncing;
            }
        }
    }
	bool issamemat(Material mat1, Material mat2) {
        if ((mat1 == null) || (mat2 == null)) {
            return false;
        }
		string n1 = mat1.name;
		string n2 = mat2.name;
		int t;
		t = n1.IndexOf(" (Instance)");
		if (t >= 0) {
			n1 = n1.Substring(0,t);
		}
		t = n2.IndexOf(" (Instance)");
		if (t >= 0) {
			n2 = n2.Substring(0,t);
		}
		return n1==n2;

	}
	/// <summary>
	/// getblockdef and getpaldef raise the same event and return the blocks string and the
	/// categories string respectively; with no handler both return "".
	/// </summary>
	public delegate void ip_getscratchblocksandcats(ref string cats, ref string blks);
	public event ip_getscratchblocksandcats getscratchblockandcats;
	public string getblockdef() {
		string rscat="";
		string rsblk="";
		if ( getscratchblockandcats != null) {
			getscratchblockandcats(ref rscat, ref rsblk);
		}
		return rsblk;
	}
	public string getpaldef() {
		string rscat="";
		string rsblk="";
		if ( getscratchblockandcats != null) {
			getscratchblockandcats(ref rscat, ref rsblk);
		}
		return rscat;
	}
	public void warmup() {
        if ( externwarmupeevent != null) {
            externwarmupeevent();
        }
    }
    /// <summary>
    /// Velocities are zeroed before the reset handler runs.
    /// </summary>
    public void reset() {
         Rigidbody r=GetComponent<Rigidbody>();
         if ( r) {
             r.velocity = new Vector3(0.0f,0.0f,0.0f);
             r.angularVelocity = new Vector3(0.0f,0.0f,0.0f);
        }
        if ( externreset != null) {
            externreset();
        }
    }
    /// <summary>
    /// Raises the same event as warmup, then marks the system as running.
    /// </summary>
    public void run() {
        if ( externwarmupeevent != null) {
            externwarmupeevent();
        }
        isruning=true;
    }

    /// <summary>
    /// After the terminate handler, a text3d on this object is shown again.
    /// </summary>
    public void stop() {
        if ( externterminateevent != null) {
            externterminateevent();
        }
        isruning=false;
        text3d textrender= gameObject.GetComponent<text3d>();
        if ( textrender) {
            textrender.show(true);
        }
        
    }
    public bool isruning;
    public TMP_InputField console;
    public GameObject miniconsole;
    bool miniconsolevisible;
    public bool pleaserun;
    
    /// <summary>
    /// The first Text found among this object's children gets the display name.
    /// </summary>
    public void openminiconsole() {
        if ( miniconsole) {
            miniconsole.SetActive(true);
            Text txt = GetComponentInChildren<Text>();
            if ( txt) {
                txt.text = displayname;
            }
            miniconsolevisible = true;
        }
    }
    public void closeminisconsole() {
        if ( miniconsole) {
            miniconsole.SetActive(false);
            miniconsolevisible = false;
        }
    }
    static int maxline = 3;
    /// <summary>
    /// Counts '\n' characters plus one, so a trailing newline starts an empty line. For example,
    /// "a\nb\n" gives 3.
    /// </summary>
    int howmanylines(string s) {
        int i=1;
        int j;
        do {
            j = s.IndexOf('\n');
            if ( j >= 0) {
                i++;
                s = s.Substring(j+1);
            }
        } while ( j >= 0);
        return i;
    }
    void supfirstline(ref string s) {
        int i; 
        i = s.IndexOf('\n');
        if ( i >= 0) {
            s = s.Substring(i+1);
        }
    }
    /// <summary>
    /// Ensures s ends with a newline, appends it, then drops leading lines until no more than
    /// maxline remain. For example, with "a\nb\n" shown, printing "c" gives "a\nb\nc\n", which
    /// counts 4, so one pass removes "a\n".
    /// </summary>
    public void printminiconsole(string s) {
        string provs;
        int i;
        
        if ( console == null) {
            return;
        }
        if ( s.Length > 0) {
            if ( s[s.Length-1] != '\n') {
                s = s + "\n";
            }
        }
        console.text = console.text + s;
        i = howmanylines(console.text);
        int j;
        for (j=maxline;j<i;j++) {
            provs = console.text;
            supfirstline(ref provs);
            console.text = provs;
        }
    }
    float EPSILONMASS=0.00001f;
    /// <summary>
    /// Returns the handler's result. Without one, true is returned after the push.
    /// </summary>
    public bool save(ref byte[] buff) {
        if ( externsave != null) {
            return externsave(ref buff);
        } else {
            talsaromain.push(ref buff,0);  //dont record state
        }
        return true;
    }
    public bool externloadexist() {
        if ( externload != null) {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Without a handler nothing is read, pos is left as it was, and true is returned.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos) {
        if ( externload != null) {
            return externload(ref buff,ref pos);
        }
        return true;
    }
    /// <summary>
    /// Only stores the source; the next Update passes its msystem to externclone and clears the
    /// request.
    /// </summary>
    public void clone(msystem src) {
        pleaseclone = src.gameObject;
    }
    GameObject saveo,pleaseclone;
    public void progmondechange(bool running) {
        if ( externprogmodechanged != null) {
            externprogmodechanged(running);
        }
    }

    // Update is called once per frame

    void Update()
    {
        // Lets other code ask for run from outside the frame loop; it runs once in the next
        // Update.
        if ( pleaserun) {
            pleaserun = false;
            run();
        }
        if ( pleaseclone) {
            if ( externclone != null) {
                externclone(pleaseclone.GetComponent<msystem>());
            }
            pleaseclone = null;
        }
		// Deferred state is read from offset 0 and then dropped; load's result is not checked.
		if ( deferedload != null) {
			int pos=0;
            load(ref deferedload,ref pos);
            deferedload = null;
		}
        if ( miniconsolevisible) {
            Vector3 pos;
            pos = Camera.main.WorldToScreenPoint(this.gameObject.transform.position);
            // A NaN coordinate fails pos.x == pos.x, so the console is left where it is.
            if ( (pos.x == pos.x) && (pos.y == pos.y)) {
                RectTransform r=console.GetComponent<RectTransform>();
                float nx = pos.x-50;
                float ny = pos.y+50;
                // The console sits 50 px left of and above the object's screen point. If it is
                // more than 100 px away on either axis it jumps there; otherwise it moves a
                // twentieth of the way each frame. For example, from x 0 toward 40 it moves to 2.
                if ( ((Math.Abs(r.position.x-nx)) > 100) || ((Math.Abs(r.position.y-ny)) > 100) ) {
                    r.position = new Vector3(nx,ny);
                } else {
                    r.position = new Vector3((r.position.x*19+nx)/20,(r.position.y*19+ny)/20);
                }
            }
        }
    }
}
