/*
 * Implements a proximity sensor part that reports whether any object carrying msystem overlaps its
 * trigger. It exposes that state in three ways: as a boolean block for the block editor, as a
 * Python function, and through a UI toggle. Start registers the lifecycle callbacks on mbs and
 * arms pleaselinktostub. Update keeps retrying until the root has a substub, then subscribes the
 * programming callbacks once. addpfunctions builds the underscored function name and its dotted
 * alias; getrkeywords and Apply rely on those names having been built. Apply refuses calls until
 * importloaded has marked the module as imported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static midevice;
using static msubsystem;

public class subsensorproximity : MonoBehaviour, IFunction
{
    public msubsystem mbs;
    public GameObject root;
    /// <summary>
    /// Block id recorded in getscratchblockandcats; sdebuginfos and sbvalue answer only for this
    /// id.
    /// </summary>
    private int scratchblockid;
    Machine machine;
    /// <summary>
    /// Underscored Python function name bound in the machine environment, and its dotted alias in
    /// fname2.
    /// </summary>
    string fname;
    string fname2;
    private string _True;
    private string _False;

    /// <summary>
    /// Countdown armed in Start; Update decrements it only when substub is found, and subscribes at
    /// zero, so linking happens exactly once.
    /// </summary>
    int pleaselinktostub = 0;

    public Toggle TG;

    private props.prop[] getprops()
    {
        return props;
    }
    private void coldstart()
    {
    }

    /// <summary>
    /// Both play and stop replace the contact list so contacts from a previous run are not counted.
    /// </summary>
    private void play()
    {
        incontact = new List<GameObject>();
    }
    private void stop()
    {
        incontact = new List<GameObject>();
    }

    private void refresh()
    {
    }

    private void initialize()
    {
    }

    /// <summary>
    /// Leaves result untouched for other ids so other subscribers can answer for their own blocks.
    /// </summary>
    private void sdebuginfos(interpretor INTER, UInt32 id, ref List<iscratch._iSi> piS, UInt32 pos, ref string result)
    {
        if (id == scratchblockid)
        {
            result = (incontact.Count > 0) ? _True : _False;
        }
    }
    private void sbvalue(interpretor INTER, UInt32 id, ref iscratch._iS piS, ref bool v, UInt32 pos, UInt32 valuepos)
    {
        if (id == scratchblockid)
        {
            v = (incontact.Count > 0) ? true : false;
        }
    }
    
    private int spawned(out string error)
    {
        if (transform.parent == null
        || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Un capteur doit avoir un objet parent");
            return -1;
        }
        coldstart();
        error = "";
        return 0;
    }
    /// <summary>
    /// Appends one '#'-separated block line to blks, with a CRLF before it if blks is not empty;
    /// the id is written in hex, so a blkids of 26 becomes "1a". The id is saved and then
    /// incremented so the next subscriber gets a fresh one.
    /// </summary>
    void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice MID = GetComponent<misubdevice>();
        if (blks.Length > 0) { blks += "\r\n"; };
        blks += "bvalue#2#" + blkids.ToString("x") + "#";
        blks += language.gettranslation("Objet détecté");
        if (MID != null && MID.subdevicename != null && MID.subdevicename.Length > 0 && MID.subdevicename != "")
        {
            string objname = talsaromain.tolanguagespecific2(MID.subdevicename);
            // The translated connecting word is inserted only when the converted name does not
            // start with a digit; otherwise only a space is added.
            if (objname[0] < '0' || objname[0] > '9') { blks += " " + language.gettranslation("pour") + " "; }
            else { blks += " "; }
            blks += objname;
        }
        blks += "#706025#e6bf4c";
        scratchblockid = blkids;
        blkids++;
    }
    /// <summary>
    /// Appends a Python comment line such as "# dev.Name.isobjectdetected()\n", and omits the name
    /// segment when the part has no name.
    /// </summary>
    void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";
        misubdevice MID = GetComponent<misubdevice>();
        if (MID != null && MID.subdevicename != null && MID.subdevicename.Length > 0)
        {
            // The language is switched to "en" only for the conversion and is restored afterward,
            // so the Python identifier does not depend on the UI language.
            string oldlang = language.newlang; language.newlang = "en";
            startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(MID.subdevicename));
            language.newlang = oldlang;
            startprog += ".";
        }
        startprog += "isobjectdetected";
        startprog += "()\n";
    }
    /// <summary>
    /// With devicename "robot" and a part name converting to "Sensor", fname becomes
    /// "robot_Sensor_isobjectdetected" and fname2 becomes "robot.Sensor.isobjectdetected". Without
    /// a part name they become "robot_isobjectdetected" and "robot.isobjectdetected". Both are
    /// reset first because this runs again for each program.
    /// </summary>
    void addpfunctions(ref Machine _machine, string devicename)
    {
        fname = "";
        fname2 = "";
        machine = _machine;
        misubdevice MID = GetComponent<misubdevice>();
        if (MID != null && MID.subdevicename != null && MID.subdevicename.Length > 0)
        {
            string oldlang = language.newlang; language.newlang = "en";
            fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(MID.subdevicename));
            language.newlang = oldlang;
            fname2 = fname;
            fname += "_";
            fname2 += ".";
        }
        fname += "isobjectdetected";
        fname2 += "isobjectdetected";
        fname = devicename + "_" + fname;
        fname2 = devicename + "." + fname2;
        // Binding this object under fname is what routes Python calls of that name into Apply.
        machine.environment.SetValue(fname, this);
    }
    
    /// <summary>
    /// Single flag slot; importloaded sets slot 0 from substub, and Apply throws until it is set.
    /// </summary>
    int[] _importloaded = new int[1];
    void importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }
    /// <summary>
    /// Grows the array by two: the call text, then the call text followed by a description line
    /// whose wording depends on the current language.
    /// </summary>
    void getpwords(ref string[] pwords, string devicename)
    {
        string dottedname;
        dottedname  = devicename; dottedname += ".";
        misubdevice MID = GetComponent<misubdevice>();
        if (MID != null && MID.subdevicename != null && MID.subdevicename.Length > 0)
        {
            string oldlang = language.newlang; language.newlang = "en";
            dottedname += substub.nametopythonclass(talsaromain.tolanguagespecific2(MID.subdevicename));
            language.newlang = oldlang;
            dottedname += ".";
        }
        dottedname += "isobjectdetected";
        Array.Resize(ref pwords, pwords.Length+2);
        pwords[pwords.Length - 2] = dottedname + "()";
        if (language.newlang == "fr")
            pwords[pwords.Length - 1] += dottedname + "()"+"\nRetourne l'état du capteur de proximité";
        else
            pwords[pwords.Length - 1] = dottedname + "()" + "\nReturn proximity sensor stat";
    }
    /// <summary>
    /// Appends one entry holding fname2 and fname, so addpfunctions must have run first to build
    /// them.
    /// </summary>
    void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        
        Array.Resize(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;
    }

    /// <summary>
    /// Objects carrying msystem currently inside the trigger, with no duplicates; the sensor is
    /// "detecting" whenever this list is not empty.
    /// </summary>
    public List<GameObject> incontact = new List<GameObject>();

    /// <summary>
    /// Throws TypeError before import or when any positional or named argument is given. For fname
    /// it returns the detection boolean, and for any other name it returns null.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0)
        {
            // no import: this module was not called !!
            throw new TypeError("no module imported for " + fname);
        }

        if (name == fname)
        {
            if ((arguments != null && arguments.Count != 0)
            || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname + " expect no argument");
            }
            return (incontact.Count > 0) ? true : false;
        }
        return null;
    }
    void Start()
    {
        _True = language.gettranslation("Vrai");
        _False = language.gettranslation("Faux");
        landsdef landdef = GetComponent<landsdef>();
        if (landdef) { landdef.componentstobesaved = componentstobesaved; }
        root = gameObject;
        while (root.transform.parent != null)
        {
            root = root.transform.parent.gameObject;
        }
        for (int i = 0; i < props.Length; i++)
        {
            props[i].go = gameObject;
        }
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
        // Defers substub linking to Update, which retries every frame until the root has a
        // substub.
        pleaselinktostub = 1;
    }

    void sim()
    {
    }
    void simnoprog()
    {
    }

    /// <summary>
    /// Ignores objects without msystem and skips duplicates, so a second enter for the same object
    /// adds nothing.
    /// </summary>
    void addtolist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;
        int i; for (i = 0; i < l.Count; ++i)
        {
            if (l[i] == o) break;
        }
        if (i == l.Count) { l.Add(o); }
    }

    /// <summary>
    /// Applies the same msystem filter as addtolist and removes only the first match.
    /// </summary>
    void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null) return;
        for (int i = 0; i < l.Count; ++i)
        {
            if (l[i] == o) { l.RemoveAt(i); break; }
        }
    }

    /// <summary>
    /// Unity trigger events keep incontact in step with overlaps as they begin and end.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        addtolist(ref incontact, other.gameObject);
    }
    void OnTriggerExit(Collider other)
    {
        removefromlist(ref incontact, other.gameObject);
    }
    /// <summary>
    /// Mirrors the detection state into the toggle TG.
    /// </summary>
    void touis2()
    {
        TG.isOn = (incontact.Count > 0) ? true : false;
    }
    // Update is called once per frame
    void Update()
    {
        if (pleaselinktostub > 0)
        {
            substub s = root.GetComponent<substub>();
            if (s)
            {
                pleaselinktostub--;
                if (pleaselinktostub == 0)
                {
                    s.sgetscratchblockandcats += getscratchblockandcats;
                    s.sexterndebuginfos += sdebuginfos;
                    s.sexternbvalue += sbvalue;
                    s.sexternsimnoprog += simnoprog;
                    s.sexternsim += sim;
                    s.sgetstartprog += getstartprog;
                    s.saddpfunctions += addpfunctions;
                    s.simportloaded += importloaded;
                    s.sgetpwords += getpwords;
                    s.sgetrkeywords += getrkeywords;
                    s.sexterntouis2 += touis2;
                }
            }
        }
    }
    /// <summary>
    /// Same rows as the basic sphere part, except there is no mass entry.
    /// </summary>
    props.prop[] props = new props.prop[]{
        new props.prop(){type=typeof(misubdevice),
            propertyname="subdevicename",
            name_fr="Nom",name_en="Name",prefabindex=3,linkedpropindex=-1},
        new props.prop(){type=typeof(msubsystem),
            propertyname="visibility",
            name_fr="Visible",name_en="Visible",prefabindex=2,special=0,linkedpropindex=0},
        new props.prop(){type=typeof(Transform),
            propertyname="localPosition",
            name_fr="Position (m)",name_en="Position (m)",prefabindex=0,linkedpropindex=-1},
        new props.prop(){type=typeof(Transform),
            propertyname="localRotation",
            name_fr="Rotation (degrés)",name_en="Rotation (degrees)",prefabindex=0,linkedpropindex=-1},
        new props.prop(){type=typeof(Transform),
            propertyname="localScale",
            name_fr="Echelle",name_en="Scale",prefabindex=0,special=1,linkedpropindex=3},
        new props.prop(){type=typeof(Transform),
            propertyname="localScale",
            name_fr="Dimension (m)",name_en="Size (m)",prefabindex=0,special=3,linkedpropindex=2}
    };

    /// <summary>
    /// Unlike the basic sphere, this list includes no FixedJoint.
    /// </summary>
    private static Type[] componentstobesaved =
{
        typeof(midevice),
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(Transform),
        typeof(Rigidbody),
        typeof(MeshFilter),
        typeof(MeshCollider) };
}
