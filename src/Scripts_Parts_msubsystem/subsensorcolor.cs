/*
 * Implements a colour sensor part that tracks nearby objects and reports the colour of the closest
 * one. Trigger callbacks record each touching object that carries an msystem component, along with
 * its distance from the sensor origin. getshortest picks the closest of them and reads the red,
 * green and blue of its material's _Color. Those channels are offered as three Scratch value
 * blocks, as three Python functions answered by Apply, as debug strings, and on UI texts and
 * inverted sliders. Start hooks the msubsystem lifecycle callbacks, and Update later hooks the
 * substub on the root. getscratchblockandcats fixes the block ids, addpfunctions builds the names
 * that getrkeywords and Apply rely on, and importloaded must fire before Apply answers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Runtime.InteropServices;
using PythonSharp.Language;
using PythonSharp.Exceptions;

using UnityEngine.UI;

using UnityEngine;

/// <summary>
/// Apply is the IFunction entry point; the Python machine reaches it through the names that
/// addpfunctions registers with this object.
/// </summary>
public class subsensorcolor : MonoBehaviour , IFunction
{
    /// <summary>
    /// Owning subsystem whose extern events Start subscribes to; when it is null no lifecycle
    /// callback is hooked.
    /// </summary>
    public msubsystem mbs;
    /// <summary>
    /// Topmost ancestor found in Start; it is never recorded as a contact, and Update looks on it
    /// for the substub.
    /// </summary>
    public GameObject root;
    /// <summary>
    /// First of three consecutive block ids: this value is red, +1 is green and +2 is blue,
    /// assigned in getscratchblockandcats.
    /// </summary>
    private int scratchblockid = 0;

    /// <summary>
    /// Python machine received in addpfunctions.
    /// </summary>
    private PythonSharp.Machine machine;
    /// <summary>
    /// Underscore-joined function names in the order red, green, blue; they are registered in the
    /// machine and compared against in Apply.
    /// </summary>
    private string[] fname;
    /// <summary>
    /// Dotted forms of the same three names, used as the original side of the renaming keywords.
    /// </summary>
    private string[] fname2;
    /// <summary>
    /// Set to 1 in Start and counted down in Update; while it is nonzero the substub hooks are not
    /// yet attached.
    /// </summary>
    private int pleaselinktostub;

    /// <summary>
    /// Written by touis2 with one minus each channel.
    /// </summary>
    public Slider SLR;
    public Slider SLG;
    public Slider SLB;
    /// <summary>
    /// Written by touis with each channel to two decimals.
    /// </summary>
    public Text TXTR;
    public Text TXTG;
    public Text TXTB;
    
    /////////////////////
    // Initialise
    /////////////////////

    props.prop[] props =
    {
        new props.prop { type=typeof(misubdevice), propertyname="subdevicename", name_fr="Nom", name_en="Name", prefabindex=3,linkedpropindex=-1 },

        new props.prop { type=typeof(msubsystem), propertyname="visibility", name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex=0 },


        new props.prop { type=typeof(Transform), propertyname="localPosition", name_fr="Position (m)", name_en="Position (m)",prefabindex=0,linkedpropindex=-1 },
        new props.prop { type=typeof(Transform), propertyname="localRotation", name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex=-1 },
        new props.prop { type=typeof(Transform), propertyname="localScale", name_fr="Echelle", name_en="Scale",prefabindex=0,special=1,linkedpropindex=3 },
        new props.prop { type=typeof(Transform), propertyname="localScale", name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0,special=3,linkedpropindex=2 },

    
    };

    /// <summary>
    /// Returns the same array that Start filled with this gameObject, so the caller sees those go
    /// assignments.
    /// </summary>
    private props.prop[] getprops()
    {
        return props;
    }

    /// <summary>
    /// Empty; spawned calls it after the parent check, and it is also subscribed on mbs.
    /// </summary>
    private void coldstart()
    {
    }

    private void play()
    {
        // Both lists are replaced together so their indices stay aligned and no contact survives
        // from before play.
        incontact = new List<GameObject>();
        distances = new List<float>();
    }

    private void stop()
    {
        // Same reset as play, leaving no stale contact after stopping.
        incontact = new List<GameObject>();
        distances = new List<float>();
    }
    private void refresh()
    {
    }

    private void initialize()
    {
    }

    /////////////////////////////////
    // Interfaces with substub
    /////////////////////////////////


    private void sdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
    {
        // Each branch recomputes the nearest contact and formats one channel, e.g. 0.5 becomes
        // "0.50"; any other id leaves result untouched.
        if (id == scratchblockid)
        {
            float dist;
            float r;
            float g;
            float b;
            // With nothing in contact every channel reads 0.
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            result = r.ToString("0.00");
        }

        if (id == scratchblockid + 1)
        {
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            result = g.ToString("0.00");
        }
        if (id == scratchblockid + 2)
        {
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            result = b.ToString("0.00");
        }
    }

    /// <summary>
    /// Same id mapping as sdebuginfos, but writes the raw channel into v as a double; v is left
    /// unchanged for ids outside the three.
    /// </summary>
    private void svalue(interpretor INTER, uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos)
    {
        if (id == scratchblockid)
        {
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            v = r;
        }

        if (id == scratchblockid + 1)
        {
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            v = g;
        }
        if (id == scratchblockid + 2)
        {
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
                g = 0;
                b = 0;
            }

            v = b;
        }
    }

    /// <summary>
    /// Refuses placement unless the sensor has a direct parent with a Rigidbody, returning -1 with
    /// a translated message; otherwise runs coldstart and returns 0 with an empty error.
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
    /// Appends three block definitions separated by CRLF and consumes three ids. For example,
    /// blkids 10 gives ids "a", "b" and "c", sets scratchblockid to 10 and leaves blkids at 13 for
    /// the next device.
    /// </summary>
    private void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        scratchblockid = blkids;
        misubdevice mis = GetComponent<misubdevice>();

        // The newline is added only when earlier definitions exist, so the text never starts with
        // a blank line.
        if (blks.Length > 0)
        {
            blks = blks + "\r\n";
        }
        // Fields are separated by '#'; the id is written in hexadecimal.
        blks = blks + "value#2#" + blkids.ToString("x") + "#"; // scratchblockid = 0
        blks = blks + language.gettranslation("Composante rouge") + " ";

        // The label gets a suffix only when the subdevice has a non-empty name.
        if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0 && (mis.subdevicename != ""))
        {
            String sname = talsaromain.tolanguagespecific2(mis.subdevicename);
            // A converted name starting with a digit follows after just a space; any other name is
            // preceded by the translated word "pour".
            if (sname[0] < '0' || sname[0] > '9')
            {
                blks = blks + " " + language.gettranslation("pour") + " ";
            }
            else
            {
                blks = blks + " ";

            }
            blks = blks + sname;
        }
        blks = blks + "#706025#e6bf4c";
        // Advanced after each block so the green and blue blocks get the next two ids.
        blkids++;

        // blks is never empty at this point, so the separator is always added.
        if (blks.Length > 0)
        {
            blks = blks + "\r\n";
        }
        blks = blks + "value#2#" + blkids.ToString("x") + "#";
        blks = blks + language.gettranslation("Composante verte") + " ";

        if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0 && (mis.subdevicename != ""))
        {
            string sname = talsaromain.tolanguagespecific2(mis.subdevicename);
            if (sname[0] < '0' || sname[0] > '9')
            {
                blks = blks + " " + language.gettranslation("pour") + " ";
            }
            else
            {
                blks = blks + " ";

            }
            blks = blks + sname;
        }
        blks = blks + "#706025#e6bf4c";
        blkids++;

        if (blks.Length > 0)
        {
            blks = blks + "\r\n";
        }
        blks = blks + "value#2#" + blkids.ToString("x") + "#";
        blks = blks + language.gettranslation("Composante bleue") + " ";

        if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0 && (mis.subdevicename != ""))
        {
            string sname = talsaromain.tolanguagespecific2(mis.subdevicename);
            if (sname[0] < '0' || sname[0] > '9')
            {
                blks = blks + " " + language.gettranslation("pour") + " ";
            }
            else
            {
                blks = blks + " ";

            }
            blks = blks + sname;
        }
        blks = blks + "#706025#e6bf4c";
        blkids++;
    }


    /// <summary>
    /// Appends three commented-out example calls, each of the form "# device.Class.redcomponent()"
    /// ending in a newline, with the class part present only when the subdevice is named.
    /// </summary>
    private void getstartprog(ref string startprog, string devicename)
    {
        {
            startprog = startprog + "# " + devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                // The global language is forced to English so the class name is built in English,
                // then restored right after; skipping the restore would change the language for
                // everything else.
                string sl = language.newlang; language.newlang = "en";
                startprog = startprog + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                startprog = startprog + ".";
            }
            startprog = startprog + "redcomponent";
            startprog = startprog + "()\n";
        }
        {
            startprog = startprog + "# " + devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                startprog = startprog + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                startprog = startprog + ".";
            }
            startprog = startprog + "greencomponent";
            startprog = startprog + "()\n";
        }
        {
            startprog = startprog + "# " + devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                startprog = startprog + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                startprog = startprog + ".";
            }
            startprog = startprog + "bluecomponent";
            startprog = startprog + "()\n";
        }
    }

    /// <summary>
    /// Builds and registers the three function names. For example, device "robot" with no subdevice
    /// name gives fname "robot_redcomponent" and fname2 "robot.redcomponent"; a named subdevice
    /// inserts its class name in both.
    /// </summary>
    private void addpfunctions(ref PythonSharp.Machine _machine, string devicename)
    {
        fname = new string[3];
        fname2 = new string[3];
        fname[0] = "";
        fname2[0] = "";
        machine = _machine;
        misubdevice mis = GetComponent<misubdevice>();
        if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
        {
            string sl = language.newlang; language.newlang = "en";
            fname[0] = fname[0] + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
            language.newlang = sl;
            fname2[0] = fname[0];
            fname[0] = fname[0] + "_";
            fname2[0] = fname2[0] + ".";
        }

        fname[0] = fname[0] + "redcomponent";
        fname2[0] = fname2[0] + "redcomponent";
        fname[0] = devicename + "_" + fname[0];
        fname2[0] = devicename + "." + fname2[0];
        // Binds the underscore name to this object, so calls to it arrive in Apply with that name.
        machine.environment.SetValue(fname[0], this);
        {
            fname[1] = "";
            fname2[1] = "";
            machine = _machine;
            misubdevice m = GetComponent<misubdevice>();
            if (m != null && m.subdevicename != null && m.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                fname[1] = fname[1] + substub.nametopythonclass(talsaromain.tolanguagespecific2(m.subdevicename));
                language.newlang = sl;
                fname2[1] = fname[1];
                fname[1] = fname[1] + "_";
                fname2[1] = fname2[1] + ".";
            }
            fname[1] = fname[1] + "greencomponent";
            fname2[1] = fname2[1] + "greencomponent";
            fname[1] = devicename + "_" + fname[1];
            fname2[1] = devicename + "." + fname2[1];
            machine.environment.SetValue(fname[1], this);
        }
        {
            fname[2] = "";
            fname2[2] = "";
            machine = _machine;
            misubdevice m = GetComponent<misubdevice>();
            if (m != null && m.subdevicename != null && m.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                fname[2] = fname[2] + substub.nametopythonclass(talsaromain.tolanguagespecific2(m.subdevicename));
                language.newlang = sl;
                fname2[2] = fname[2];
                fname[2] = fname[2] + "_";
                fname2[2] = fname2[2] + ".";
            }
            fname[2] = fname[2] + "bluecomponent";
            fname2[2] = fname2[2] + "bluecomponent";
            fname[2] = devicename + "_" + fname[2];
            fname2[2] = devicename + "." + fname2[2];
            machine.environment.SetValue(fname[2], this);
        }
    }

    /// <summary>
    /// Single import flag at index 0, set by importloaded; Apply refuses every call until it is 1.
    /// </summary>
    private int[] _importloaded = new int[1];

    private void importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }


    /// <summary>
    /// Adds two entries per channel, the call text and a help text, so the array grows by six in
    /// all.
    /// </summary>
    private void getpwords(ref string[] pwords, string devicename)
    {
        {
            String s = devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                s = s + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                s = s + ".";
            }
            s = s + "redcomponent";
            Array.Resize(ref pwords, pwords.Length + 2);
            pwords[pwords.Length - 2] = s + "()";
            // Checked after the language was restored, so the help text is French only when the
            // current language is "fr" and English otherwise.
            if (language.newlang == "fr")
            {
                pwords[pwords.Length - 1] = s + "()\nRetourne la composante rouge du capteur de couleur entre 0 et 1";
            }
            else
            {
                pwords[pwords.Length - 1] = s + "()\nReturn color sensor red component between 0 and 1";
            }
        }
        {
            String s = devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                s = s + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                s = s + ".";
            }
            s = s + "greencomponent";
            Array.Resize(ref pwords, pwords.Length + 2);
            pwords[pwords.Length - 2] = s + "()";
            if (language.newlang == "fr")
            {
                pwords[pwords.Length - 1] = s + "()\nRetourne la composante verte du capteur de couleur entre 0 et 1";
            }
            else
            {
                pwords[pwords.Length - 1] = s + "()\nReturn color sensor green component between 0 and 1";
            }
        }
        {
            String s = devicename + ".";
            misubdevice mis = GetComponent<misubdevice>();
            if (mis != null && mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string sl = language.newlang; language.newlang = "en";
                s = s + substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = sl;
                s = s + ".";
            }
            s = s + "bluecomponent";
            Array.Resize(ref pwords, pwords.Length + 2);
            pwords[pwords.Length - 2] = s + "()";
            if (language.newlang == "fr")
            {
                pwords[pwords.Length - 1] = s + "()\nRetourne la composante bleue du capteur de couleur entre 0 et 1";
            }
            else
            {
                pwords[pwords.Length - 1] = s + "()\nReturn color sensor blue component between 0 and 1";
            }
        }
    }

    /// <summary>
    /// Each entry maps a dotted name to its underscore name; fname and fname2 must already be
    /// filled by addpfunctions.
    /// </summary>
    private void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        // class renaming
        Array.Resize(ref rkeywords, rkeywords.Length + 3);
        rkeywords[rkeywords.Length - 3].o = fname2[0];
        rkeywords[rkeywords.Length - 3].n = fname[0];
        rkeywords[rkeywords.Length - 2].o = fname2[1];
        rkeywords[rkeywords.Length - 2].n = fname[1];
        rkeywords[rkeywords.Length - 1].o = fname2[2];
        rkeywords[rkeywords.Length - 1].n = fname[2];
    }





    /// <summary>
    /// Checks the import flag, matches the name against fname, rejects any argument and returns the
    /// channel as a boxed float; an unmatched name returns null.
    /// </summary>
    public object Apply(String name, UnityEngine.MonoBehaviour MB,IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        
        if (_importloaded[0] == 0)
        {
            throw new TypeError("no module imported for " + name);
        }
        if (name == fname[0])
        {
            // Null argument collections count as no arguments.
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[0] + " expect no argument");
            }
            float dist;
            float r;
            float g;
            float b;
            // With no contact the channel is 0.
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                r = 0;
            }
            return r;
        }
        if (name == fname[1])
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[1] + " expect no argument");
            }
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                g = 0;
            }
            return g;
        }
        if (name == fname[2])
        {
            if ((arguments != null && arguments.Count != 0) || (namedArguments != null && namedArguments.Count != 0))
            {
                throw new TypeError(fname[2] + " expect no argument");
            }
            float dist;
            float r;
            float g;
            float b;
            if (getshortest(out dist, out r, out g, out b) == false)
            {
                b = 0;
            }
            return b;
        }
        return null;
    }





    /// <summary>
    /// Component types handed to landsdef in Start.
    /// </summary>
    private static Type[] componentstobesaved = {
        typeof(midevice),
        typeof(misubdevice),
        typeof(msubsystem),
        typeof(Transform),
        typeof(Rigidbody),
        typeof(MeshFilter),
        typeof(MeshCollider),
    };

    private void Start()
    {
        // Only set when a landsdef component is present.
        landsdef la = gameObject.GetComponent<landsdef>();

        if (la)
        {
            la.componentstobesaved = componentstobesaved;
        }

        // Walks up the parents to the topmost ancestor.
        root = gameObject;
        while (root.transform.parent != null)
        {
            root = root.transform.parent.gameObject;
        }

        // Ties every property entry to this gameObject before msubsystem can request them through
        // getprops.
        for (int i = 0; i < props.Length; i++)
        {
            props[i].go = gameObject;
        }

        if (mbs)
        {
            // refresh and initialize are wrapped in the externstop delegate type, which matches
            // their void, no-argument signature.
            mbs._externspawned += new msubsystem.externspawned(spawned);
            mbs._externcoldstart += new msubsystem.externcoldstart(coldstart);
            mbs._externgetprops += new msubsystem.externgetprops(getprops);
            mbs._externplay += new msubsystem.externplay(play);
            mbs._externstop += new msubsystem.externstop(stop);
            mbs._externrefresh += new msubsystem.externstop(refresh);
            mbs._externinitialize += new msubsystem.externstop(initialize);
        }

        // Linking to the substub is left to Update.
        pleaselinktostub = 1;






    }

    private void sim()
    {
    }

    private void simnoprog()
    {

    }

   
    /// <summary>
    /// Parallel to distances: distances[i] is the last measured distance of incontact[i].
    /// </summary>
    public List<GameObject> incontact = new List<GameObject>();
    public List<float> distances = new List<float>();

    /// <summary>
    /// Ignores the direct parent, any object without msystem and the root; otherwise it updates the
    /// distance of a known object or appends a new one.
    /// </summary>
    private void addtolist(ref List<GameObject> l, GameObject o, float distance)
    {
        if (transform.parent != null)
        {
            if (transform.parent == o.transform)
            {
                return;
            }
        }

        if (o.GetComponent<msystem>() == null)
        {
            return;
        }
        if (o == root)
        {
            return;
        }
        // A match updates the distance in place; otherwise the loop ends with i equal to Count and
        // the object is appended to both lists.
        int i = 0;
        for (; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                distances[i] = distance;
                break;
            }
        }
        if (i == l.Count)
        {
            l.Add(o);
            distances.Add(distance);
        }
    }

    /// <summary>
    /// Removes the object and its distance at the same index, keeping both lists aligned.
    /// </summary>
    private void removefromlist(ref List<GameObject> l, GameObject o)
    {
        if (o.GetComponent<msystem>() == null)
        {
            return;
        }
        if (o == root)
        {
            return;
        }

        for (int i = 0; i < l.Count; i++)
        {
            if (l[i] == o)
            {
                l.RemoveAt(i);
                distances.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Linear scan for the smallest distance, where only a strictly smaller value replaces the
    /// current best. For example, distances [0.3, 0.1, 0.1] pick index 1. Returns whether any
    /// contact exists.
    /// </summary>
    private bool getshortest(out float dist, out float r, out float g, out float b)
    {
        r = 0;
        g = 0;
        b = 0;
        int i;
        bool found = false;
        int ifound = -1;
        // This value survives only when the list is empty.
        dist = 10000000000000.0f;
        for (i = 0; i < incontact.Count; i++)
        {
            if (!found)
            {
                dist = distances[i];
                found = true;
                ifound = i;
            }
            else
            {
                if (distances[i] < dist)
                {
                    dist = distances[i];
                    ifound = i;
                }
            }
        }
        // Scales the distance by the sensor's local x scale, e.g. 0.2 with scale 0.5 gives 0.4;
        // this also runs when nothing was found, and a zero scale yields infinity.
        dist = dist / gameObject.transform.localScale.x;
        if (found)
        {
            // The channels stay 0 when the nearest object has no Renderer or no material; alpha is
            // never read.
            Renderer mr = incontact[ifound].GetComponent<Renderer>();
            if (mr)
            {
                Material mt = mr.material;
                if (mt)
                {
                    r = mt.GetColor("_Color").r;
                    g = mt.GetColor("_Color").g;
                    b = mt.GetColor("_Color").b;
                }
            }
        }
        return found;
    }

    /// <summary>
    /// Refreshes the distance on every physics step while the collider overlaps the trigger.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        // World position of the sensor origin.
        Vector3 sensorpos = gameObject.transform.TransformPoint(new Vector3(0.0f, 0.0f, 0.0f));
        // When the origin lies inside the other collider the closest point is the origin itself,
        // so the distance is 0.
        Vector3 otherpoint = other.ClosestPoint(sensorpos);
        float dist = Vector3.Distance(sensorpos, otherpoint);

        addtolist(ref incontact, other.gameObject, dist);

    }

    /// <summary>
    /// Same measurement as OnTriggerStay, so a contact is recorded as soon as it starts.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        Vector3 sensorpos = gameObject.transform.TransformPoint(new Vector3(0.0f, 0.0f, 0.0f));
        Vector3 otherpoint = other.ClosestPoint(sensorpos);
        float dist = Vector3.Distance(sensorpos, otherpoint);

        addtolist(ref incontact, other.gameObject, dist);

    }

    private void OnTriggerExit(Collider other)
    {
        // Drops the object and its distance once it leaves the trigger.
        removefromlist(ref incontact, other.gameObject);
    }

    /// <summary>
    /// Writes each channel to two decimals; with nothing in contact all three show "0.00".
    /// </summary>
    private void touis()
    {
        float dist;
        float r=0;
        float g=0;
        float b=0;
        if (getshortest(out dist, out r, out g, out b) == false)
        {
            dist = 1;
        }
        TXTR.text = "R=" + r.ToString("0.00");
        TXTG.text = "G=" + g.ToString("0.00");
        TXTB.text = "B=" + b.ToString("0.00");
    }

    /// <summary>
    /// Sliders show one minus each channel, e.g. red 0.25 sets SLR to 0.75; with no contact every
    /// slider is 1.
    /// </summary>
    private void touis2()
    {
        float dist;
        float r=0;
        float g=0;
        float b=0;
        getshortest(out dist, out r, out g, out b);
        SLR.value = 1-r;
        SLG.value = 1-g;
        SLB.value = 1 - b;

    }

    



    private void Update()
    {
        // I do not use Start becuase may be that substub `start` function may be executed before this Start event
        if (pleaselinktostub > 0)
        {
            // Polled every frame until the root carries a substub.
            substub si = root.GetComponent<substub>();
            if (si)
            {
                // The counter reaches zero only once, so each delegate is added a single time.
                if (--pleaselinktostub == 0)
                {
                    si.sgetscratchblockandcats += new substub.ips_getscratchblocksandcats(getscratchblockandcats);
                    si.sexterndebuginfos += new substub.is_externdebuginfos(sdebuginfos);
                    si.sexternvalue += new substub.ips_externvalue(svalue);

                    si.sexternsimnoprog += new substub.ips_externsimnoprog(simnoprog);
                    si.sexternsim += new substub.ips_externsim(sim);
                    si.sgetstartprog += new substub.ips_getstartprog(getstartprog);
                    si.saddpfunctions += new substub.ips_addpfunctions(addpfunctions);

                    si.simportloaded += new substub.ips_importloaded(importloaded);
                    si.sgetpwords += new substub.ips_getpwords(getpwords);
                    si.sgetrkeywords += new substub.ips_getrkeywords(getrkeywords);

                    // Both UI updates hang on the same sexterntouis2 event, so one raise refreshes
                    // the texts and the sliders.
                    si.sexterntouis2 += new substub.ips_externtouis2(touis2);
                    si.sexterntouis2 += new substub.ips_externtouis2(touis);
                }
            }
        }
        
    }
}
