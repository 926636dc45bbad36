/*
 * Turns this object's trigger collider into a line detector that reports true while at least one
 * system object is inside it. It exposes this to block programs as a boolean block and to Python
 * as a no-argument function. Enter and exit callbacks keep a set-like list of overlapping objects,
 * and every reader only checks whether that list is non-empty. Start hooks the lifecycle callbacks
 * into the owning msubsystem. Update subscribes to the root's substub once it appears.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class subsensorline : MonoBehaviour, PythonSharp.Language.IFunction
{

    public msubsystem mbs;
    public GameObject root;

    /// <summary>
    /// Hex id of this sensor's block; sdebuginfos and sbvalue answer only for it.
    /// </summary>
    private int scratchblockid;
    
    private PythonSharp.Machine machine;
    private string fname;
    private string fname2;
    
    /// <summary>
    /// Editable property rows; Start points each row's go at this object.
    /// </summary>
    private props.prop[] props = new props.prop[] {
        new props.prop() { type = typeof(misubdevice), propertyname = "subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, linkedpropindex=-1 },      
        new props.prop() { type = typeof(msubsystem), propertyname = "visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2, special = 0, linkedpropindex=0},
        new props.prop() { type = typeof(Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0 , linkedpropindex=-1},
        new props.prop() { type = typeof(Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0, linkedpropindex=-1 },
        new props.prop() { type = typeof(Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0 , special = 1,linkedpropindex=3},
        new props.prop() { type = typeof(Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0 , special = 3, linkedpropindex=2},
    };
            
    private props.prop[] getprops()
    {
        return props;
    }

    private void coldstart()
    {
    }
    private void play()
    {
    }
    private void stop()
    {
    }
    private void refresh()
    {
    }
    private void initialize()
    {
    }
    /// <summary>
    /// Debug text is the translated true or false word prepared in Start.
    /// </summary>
    private void sdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref String result)
    {
        if (id == scratchblockid)
        {
            result = incontact.Count>0?_True:_False;
        }
    }

    /// <summary>
    /// Fills the boolean block value with whether anything is in contact.
    /// </summary>
    private void sbvalue(interpretor INTER, uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos)
    {
        if (id == scratchblockid)
        {
            v = incontact.Count > 0;
        }
    }

    /// <summary>
    /// Placement needs a parent that has a Rigidbody; otherwise it returns -1 with a translated
    /// message.
    /// </summary>
    private int spawned(out string error) 
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Un capteur doit avoir un objet parent"); 
            return -1;
        }
        coldstart();
        error = "";
        return 0; 
    }

    
    /// <summary>
    /// Adds a "bvalue" line, a boolean block, with the id in hex and the colours. It records the id
    /// and then advances the shared counter.
    /// </summary>
    private void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice mid = GetComponent<misubdevice>();
    
        if (blks.Length>0) blks += "\r\n";
        blks += "bvalue#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Ligne détectée");
        if (mid != null && mid.subdevicename!=null && mid.subdevicename.Length>0 && mid.subdevicename!="")
        {
            // Unlike the distance sensor, the name is always joined with "pour", whatever its
            // first character.
            blks += " " + language.gettranslation("pour") + " ";
            blks += talsaromain.tolanguagespecific2(mid.subdevicename);
        }
        blks += "#706025#e6bf4c";
        scratchblockid = blkids;
        blkids++;
    }
    
    /// <summary>
    /// Appends a Python comment line such as "# dev.Arm.islinedetected()".
    /// </summary>
    private void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# "+devicename+".";
        misubdevice mid = GetComponent<misubdevice>();
        if (mid != null)
        {
            if (mid.subdevicename != null && mid.subdevicename.Length > 0)
            {
                // The name is converted with the language set to "en", so the identifier is the
                // same in every UI language, and the language is then restored.
                string oldlang = language.newlang;
                language.newlang = "en";
                startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(mid.subdevicename));
                language.newlang = oldlang;                
                startprog += "."; 
            }
        }
        startprog += "islinedetected";
        startprog += "()\n";
    }
    
    /// <summary>
    /// With device "robot" and subdevice "Arm" this gives "robot_Arm_islinedetected", which is
    /// bound to this object, and "robot.Arm.islinedetected".
    /// </summary>
    private void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        fname = "";
        fname2 = "";
        machine = _machine;
        misubdevice mid = GetComponent<misubdevice>();
        if (mid != null)
        {
            if (mid.subdevicename != null && mid.subdevicename.Length > 0)
            {
                string oldlang = language.newlang;
                language.newlang = "en";
                fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(mid.subdevicename));
                language.newlang = oldlang;                
                fname2 = fname;
                fname += "_";
                fname2 += ".";
            }
        }
        fname += "islinedetected";
        fname2 += "islinedetected";
        
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;
        machine.environment.SetValue(fname, this);
    }

    /// <summary>
    /// Apply throws until importloaded(0) sets this flag; any other pos is out of range.
    /// </summary>
    int[] _importloaded = new int[1];
    private void importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }

    private void getpwords(ref string[] pwords, string devicename)
    {
        string msg = devicename + ".";
        misubdevice mid = GetComponent<misubdevice>();
        if (mid != null)
        {
            if (mid.subdevicename != null && mid.subdevicename.Length > 0)
            {
                string oldlang = language.newlang;
                language.newlang = "en";
                msg += substub.nametopythonclass(talsaromain.tolanguagespecific2(mid.subdevicename));
                language.newlang = oldlang;                
                msg += ".";
            }
        }
        msg += "islinedetected";
        
        // Adds the call text and a second entry holding the call plus a help line in French or
        // English.
        Array.Resize(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = msg + "()";
        if (language.newlang == "fr")
            pwords[pwords.Length - 1] = msg + "()\n" + "Retourne l'état du capteur de ligne";
        else
            pwords[pwords.Length - 1] = msg + "()\n" + "Return line sensor stat";             
    }

    

    /// <summary>
    /// Relies on fname and fname2 from addpfunctions, so it must run after it.
    /// </summary>
    private void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;
    }


    /// <summary>
    /// Translated words shown in debug text; set in Start before any debug request can use them.
    /// </summary>
    private string _True;
    private string _False;

    /// <summary>
    /// Component types given to a landsdef on this object, if present.
    /// </summary>
    private static
    System.Type[] componentstobesaved = new System.Type[] {
                    typeof(midevice),
                    typeof(misubdevice),
                    typeof(msubsystem),
                    typeof(UnityEngine.Transform),
                    typeof(UnityEngine.Rigidbody),
                    typeof(UnityEngine.MeshFilter),
                    typeof(UnityEngine.MeshCollider),
            };
    /// <summary>
    /// Only the registered name with no arguments of either kind is accepted; any other name
    /// returns null.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, PythonSharp.Language.IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0) throw new PythonSharp.Exceptions.TypeError("no module imported for " + fname);
        
        if (name == fname)
        {
            if (((arguments != null) && arguments.Count > 0)
                || ((namedArguments != null) && namedArguments.Count > 0))
                throw new PythonSharp.Exceptions.TypeError(fname + " expect no argument");
            // Returns a bool directly, not the translated text.
            return incontact.Count > 0;
        }
        return null;
    }


    void Start()
    {
        _True = language.gettranslation("Vrai");
        _False = language.gettranslation("Faux");


        landsdef mld = GetComponent<landsdef>();
        if (mld)
        {
            mld.componentstobesaved = componentstobesaved;
        }


        // Finds the topmost ancestor, where Update looks for the substub.
        root = gameObject;
        while (root.transform.parent != null)
            root = root.transform.parent.gameObject;
        for (int i = 0; i < props.Length; i++)
            props[i].go = gameObject;
        // Subsystem callbacks are wired only when mbs is set.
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

        // Arms the one-time substub link performed in Update.
        pleaselinktostub = 1;

    }
    private void sim()
    {
    }
    private void simnoprog()
    {
    }
    
  
    /// <summary>
    /// Objects currently inside the trigger, each at most once; only its emptiness is read.
    /// </summary>
    public List<GameObject> incontact = new List<GameObject>();
    /// <summary>
    /// Skips objects without an msystem and ignores repeated entries. Unlike the distance sensor it
    /// does not exclude the root.
    /// </summary>
    private void addtolist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;
        for (int i = 0; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                return;
            }
        }
        l.Add(o);
    }
    /// <summary>
    /// Removes the first matching entry; unknown objects are ignored.
    /// </summary>
    private void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;
        for (int i = 0; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                l.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Only enter and exit update the list, so an object counts from entry until it leaves.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        addtolist(ref incontact, other.gameObject);
    }

    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }

    public Toggle TG;
    
   
    /// <summary>
    /// The toggle mirrors whether the list is non-empty.
    /// </summary>
    private void touis2()
    {
        TG.isOn = incontact.Count>0;
    }

    int pleaselinktostub;
    // Update is called once per frame
    void Update()
    {
        // Polls each frame until the root has a substub; decrementing to 0 makes the subscriptions
        // happen once.
        if (pleaselinktostub > 0 )
        {
            substub ss = root.GetComponent<substub>();
            if (ss)
            {
                if (--pleaselinktostub == 0)
                {
                    ss.sgetscratchblockandcats += getscratchblockandcats;
                    ss.sexterndebuginfos += sdebuginfos;
                    ss.sexternbvalue += sbvalue;
                    ss.sexternsimnoprog += simnoprog;
                    ss.sexternsim += sim;
                    ss.sgetstartprog += getstartprog;
                    ss.saddpfunctions += addpfunctions;
                    ss.simportloaded += importloaded;
                    ss.sgetpwords += getpwords;
                    ss.sgetrkeywords += getrkeywords;
                    ss.sexterntouis2 += touis2;
                }
            }
        }
    }
}
