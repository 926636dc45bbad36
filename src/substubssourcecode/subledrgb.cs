/*
 * Drives an RGB LED by holding a Color32 and copying it onto a renderer's _Color and
 * _EmissionColor and, when present, onto a volumetric light beam. A set-color command is exposed
 * to both a block-programming interpreter and a Python-like script machine, and each path clamps
 * red, green and blue to 0–100 before writing ledcolor. Start registers lifecycle callbacks on the
 * msubsystem. The first Update that finds a substub on the root object then subscribes the block,
 * script and slider callbacks. Script calls reach Apply, which needs importloaded to have set its
 * flag and addpfunctions to have built the function names first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using PythonSharp.Runtime;
using RG = Antlr.Runtime;
using UnityEngine.UI;
using TMPro;
using VLB;

public class subledrgb : MonoBehaviour , IFunction
{
    //  Subsystem part
    static Type[] componentstobesaved = { typeof(midevice), typeof(misubdevice), typeof(msubsystem), typeof(Transform),typeof(MeshFilter), typeof(MeshCollider) };

    public msubsystem mbs;
    public GameObject root;
    /// <summary>
    /// Editable property table returned through getprops; Start fills each entry's go with this
    /// object.
    /// </summary>
    props.prop[] props = { new props.prop() { type = typeof(misubdevice), propertyname = "subdevicename", name_fr = "Nom", name_en = "Name", prefabindex = 3, linkedpropindex = -1} ,
                            new props.prop() { type = typeof(msubsystem), propertyname = "visibility", name_fr = "Visible", name_en = "Visible", prefabindex = 2,special = 0,linkedpropindex = 0},
                            new props.prop() { type = typeof(Transform), propertyname = "localPosition", name_fr = "Position (m)", name_en = "Position (m)", prefabindex = 0 ,linkedpropindex = -1},
                            new props.prop() { type = typeof(Transform), propertyname = "localRotation", name_fr = "Rotation (degrés)", name_en = "Rotation (degrees)", prefabindex = 0 ,linkedpropindex = -1},
                            new props.prop() { type = typeof(Transform), propertyname = "localScale", name_fr = "Echelle", name_en = "Scale", prefabindex = 0 ,special = 1,linkedpropindex = 3} ,
                            new props.prop() { type = typeof(Transform), propertyname = "localScale", name_fr = "Dimension (m)", name_en = "Size (m)", prefabindex = 0 ,special = 3,linkedpropindex = 2}
    };
    props.prop[] getprops() { return props; }
    void initialize()
    {
        // Forces the stored colour to full opacity before the LED is blacked out.
        if (ledcolor.a != 255) ledcolor.a = 255;
        if (vl) vl.color = Color.black;
        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color", Color.black);
        // Acts only when the object has exactly two children, and destroys the second one.
        if (gameObject.transform.childCount == 2) Destroy(gameObject.transform.GetChild(1).gameObject);
    }
    void refresh()
    {
        if (vl) vl.color = ledcolor;
        led.material.SetColor("_Color", ledcolor);
        led.material.SetColor("_EmissionColor", ledcolor);
    }
    /// <summary>
    /// Play starts from black; scripts or blocks then change ledcolor, and sim pushes it to the
    /// material.
    /// </summary>
    void play()
    {
        ledcolor = Color.black;
        refresh();
    }
    /// <summary>
    /// Unlike play, this blacks out the material and beam directly instead of going through
    /// refresh.
    /// </summary>
    void stop()
    {
        ledcolor = Color.black;
        if (vl) vl.color = Color.black;
        led.material.SetColor("_EmissionColor", Color.black);
        led.material.SetColor("_Color", Color.black);
    }

    void coldstart()
    {
    }
    /// <summary>
    /// Spawning succeeds (returns 0) only when the parent carries a Rigidbody; otherwise it returns
    /// -1 with a translated error.
    /// </summary>
    int spawned(out string error)
    {
        if (transform.parent == null || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Une led doit avoir un objet parent");
            return -1;
        }
        coldstart();
        error = "";
        return 0;
    }
    /// <summary>
    /// Runs only for the block whose id getscratchblockandcats stored. Inputs are read from
    /// argument slots 1, 3 and 5, truncated to int and clamped, so red 150 becomes 100 and then
    /// 1.0, which is stored as 255 in the Color32.
    /// </summary>
    void externcycle(interpretor INTER, uint id ,ref iscratch._iS piS ,ref int tobeactivated , int next , int count)    // scratch part
    {
        if (id == scratchblockid)
        {
            if (next != -1) tobeactivated = next;
            int red = (int)INTER.computevalue(ref piS, (uint)count, 1);
            if (red > 100) red = 100;
            if (red < 0) red = 0;
            int green = (int)INTER.computevalue(ref piS, (uint)count, 3);
            if (green > 100) green = 100;
            if (green < 0) green = 0;
            int blue = (int)INTER.computevalue(ref piS, (uint)count, 5);
            if (blue > 100) blue = 100;
            if (blue < 0) blue = 0;
            // The block entry is copied out, its stat set to 0 and the copy written back into the
            // array.
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
            ledcolor = new Color((float)red / 100, (float)green / 100, (float)blue / 100);
        }
    }
    int scratchblockid;
    /// <summary>
    /// Appends one block definition "regular#2#&lt;hex
    /// id&gt;#&lt;label&gt;#&lt;colour&gt;#&lt;colour&gt;", with a CRLF before it when blks already
    /// has text. For example blkids 26 gives id "1a"; the id is kept for externcycle and blkids is
    /// advanced for the next device.
    /// </summary>
    void getscratchblockandcats(ref int blkids, ref string cats, ref string blks)
    {
        misubdevice mis = this.GetComponent<misubdevice>();
        if (blks.Length > 0) blks += "\r\n";
        blks += "regular#2#" + blkids.ToString("x") + "#";

        blks += language.gettranslation("Défini la couleur") + " ";
        if (mis != null)
        {
            if (mis.subdevicename != null && mis.subdevicename.Length > 0 && mis.subdevicename != "")
            {
                blks += " " + language.gettranslation("pour") + " ";
                blks += talsaromain.tolanguagespecific2(mis.subdevicename);
            }
        }

        blks += " " + language.gettranslation("Rouge {V:100}%, Vert {V:100}%, Bleu {V:100}%");

        blks += "#f06080";
        blks += "#f0bfff";
        scratchblockid = blkids;
        blkids++;
    }
    /// <summary>
    /// Appends a sample line such as "# dev.Name.setcolor(&lt;red&gt;,&lt;green&gt;,&lt;blue&gt;)",
    /// leaving out the middle part when there is no subdevice name.
    /// </summary>
    void getstartprog(ref string startprog, string devicename)
    {
        startprog += "# " + devicename + ".";
        misubdevice mis = this.GetComponent<misubdevice>();
        if (mis != null)
        {
            if (mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                // The language is switched to English only for the name conversion and then
                // restored.
                string oldlang = language.newlang; language.newlang = "en";

                startprog += substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = oldlang;
                startprog += ".";
            }
        }

        startprog += "setcolor";
        startprog += "(<red>,<green>,<blue>)\n";
    }
    string fname, fname2;
    PythonSharp.Machine machine;
    /// <summary>
    /// Builds two names, "dev_Name_setcolor" and "dev.Name.setcolor", or "dev_setcolor" and
    /// "dev.setcolor" without a subdevice name. Only the underscore form is bound in the machine
    /// environment, with this object as the callable. getrkeywords and Apply read these fields, so
    /// this must run before them.
    /// </summary>
    void addpfunctions(ref PythonSharp.Machine _machine, string devicename) // script part (pseudo IfronPython functions callable by scripts -> calls local functions
    {
        fname = ""; fname2 = "";
        machine = _machine;

        misubdevice mis = this.GetComponent<misubdevice>();
        if (mis != null)
        {
            if (mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string oldlang = language.newlang; language.newlang = "en";

                fname += substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = oldlang;
                fname2 = fname;
                fname += "_";
                fname2 += ".";
            }
        }

        fname += "setcolor";
        fname2 += "setcolor";
        fname = devicename + "_" + fname; 
        fname2 = devicename + "." + fname2;

        machine.environment.SetValue(fname, this);

    }
    /// <summary>
    /// Single-slot flag; Apply throws until importloaded sets it to 1.
    /// </summary>
    int[] _importloaded = new int[1] { 0 };
    void importloaded(int pos) { _importloaded[pos] = 1; }
    /// <summary>
    /// Grows the word list by two: a sample call with red at 100, then a help text in French when
    /// the language is "fr" and in English otherwise.
    /// </summary>
    void getpwords(ref string[] pwords, string devicename)
    {
        string saddmethodname = devicename + ".";
        misubdevice mis = this.GetComponent<misubdevice>();
        if (mis != null)
        {
            if (mis.subdevicename != null && mis.subdevicename.Length > 0)
            {
                string oldlang = language.newlang; language.newlang = "en";

                saddmethodname += substub.nametopythonclass(talsaromain.tolanguagespecific2(mis.subdevicename));
                language.newlang = oldlang;
                saddmethodname += ".";

            }
        }
        saddmethodname += "setcolor";

        Array.Resize<string>(ref pwords, pwords.Length + 2);
        pwords[pwords.Length - 2] = saddmethodname + "(100,0,0)";
        if (language.newlang == "fr") pwords[pwords.Length - 1] = saddmethodname + "(<R (de 0 à 100>,G (de 0 à 100), B (de 0 à 100))\nParamètre: défini la couleur de la led par ses trois composantes rouge, vert et bleu";
        else pwords[pwords.Length - 1] = saddmethodname + "(< R(from 0 to 100 >, G(from 0 to 100), B(from 0 to 100))\nArguments: set the led color by defining the 3 components red, green and blue";


    }
    /// <summary>
    /// Adds one keyword that maps the dotted name to the underscore name bound in the environment.
    /// </summary>
    void getrkeywords(ref ipython.keyword[] rkeywords, string devicename)
    {
        Array.Resize<ipython.keyword>(ref rkeywords, rkeywords.Length + 1);
        rkeywords[rkeywords.Length - 1].o = fname2;
        rkeywords[rkeywords.Length - 1].n = fname;

    }

    /// <summary>
    /// Only the underscore name built by addpfunctions does anything; any other name just returns
    /// null. Exactly three positional arguments are required, each turned to text and parsed as a
    /// float, then clamped to 0–100 and scaled to 0–1.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        if (_importloaded[0] == 0) throw new TypeError("no module imported for " + fname);

        if (name == fname)
        {
            if (arguments == null || arguments.Count != 3 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError(fname + " expect 3 argument");
            var red = 0f;
            var redok = float.TryParse(arguments[0].ToString(), out red);
            var green = 0f;
            var greenok = float.TryParse(arguments[1].ToString(), out green);
            var blue = 0f;
            var blueok = float.TryParse(arguments[2].ToString(), out blue);
            if (!redok || !greenok || !blueok) throw new TypeError(fname + " expect 3 numeric argument");
            if (red > 100) red = 100;
            if (red < 0) red = 0;
            if (green > 100) green = 100;
            if (green < 0) green = 0;
            if (blue > 100) blue = 100;
            if (blue < 0) blue = 0;
            ledcolor = new Color(red / 100, green / 100, blue / 100);
        }

        return null;
    }

    /// <summary>
    /// Finds the topmost ancestor, which Update searches for the substub.
    /// </summary>
    void Start()
    {
        landsdef ld = GetComponent<landsdef>();
        if (ld) ld.componentstobesaved = subledrgb.componentstobesaved;
        root = gameObject;
        while (root.transform.parent != null) root = root.transform.parent.gameObject;

        for (int i = 0; i < props.Length; i++) props[i].go = gameObject;
        if (mbs) { mbs._externspawned += spawned; mbs._externcoldstart += coldstart; mbs._externgetprops += getprops; mbs._externplay += play; mbs._externstop += stop; mbs._externrefresh += refresh; mbs._externinitialize += initialize; }
        // Defers linking to the substub until Update, when it can be found on the root.
        pleaselinktostub = 1;
    }

    /// <summary>
    /// Blacks out the material only; the beam and ledcolor are left as they are.
    /// </summary>
    void simnoprog()
    {
        led.material.SetColor("_Color", Color.black);
        led.material.SetColor("_EmissionColor", Color.black);
    }

    void sim()
    {
        if (vl) vl.color = ledcolor;
        led.material.SetColor("_Color", ledcolor);
        led.material.SetColor("_EmissionColor", ledcolor);
    }
    /// <summary>
    /// Slider values are used directly as 0–1 colour components and shown on the material; ledcolor
    /// is not changed.
    /// </summary>
    void fromuis()
    {
        Color c = new Color(SLR.value, SLG.value, SLB.value);
        led.material.SetColor("_Color", c);
        led.material.SetColor("_EmissionColor", c);
    }
    void touis()
    {
    }
    /// <summary>
    /// Sliders are enabled for the write and then all three get SLR's earlier enabled state back.
    /// Byte components are divided by 255, so 255 shows as 1.
    /// </summary>
    void touis2()
    {
        bool wasenabled = SLR.enabled; SLR.enabled = true; SLG.enabled = true; SLB.enabled = true;
        SLR.value = (float)ledcolor.r / 255 ; SLG.value = (float)ledcolor.g / 255; SLB.value = (float)ledcolor.b / 255;
        SLR.enabled = wasenabled; SLG.enabled = wasenabled; SLB.enabled = wasenabled;

    }
    /// <summary>
    /// Manual mode lets the user move the sliders; setauto locks them again.
    /// </summary>
    void setmanu()
    {
        SLR.enabled = true; SLG.enabled = true; SLB.enabled = true;
    }
    void setauto()
    {
        SLR.enabled = false; SLG.enabled = false; SLB.enabled = false;
    }

    int pleaselinktostub;
    /// <summary>
    /// The counter falls to zero only on a frame where the substub exists, so the subscriptions
    /// happen once.
    /// </summary>
    void Update()
    {
        if (pleaselinktostub > 0)
        {
            substub ss = root.GetComponent<substub>();
            if (ss) if (--pleaselinktostub == 0)
                {
                    ss.sgetscratchblockandcats += getscratchblockandcats;
                    ss.sexterncycle += externcycle;
                    ss.sexternsimnoprog += simnoprog;
                    ss.sexternsim += sim;
                    ss.sgetstartprog += getstartprog;
                    ss.saddpfunctions += addpfunctions;
                    ss.simportloaded += importloaded;
                    ss.sgetpwords += getpwords;
                    ss.sgetrkeywords += getrkeywords;
                    ss.sexterntouis += touis;
                    ss.sexterntouis2 += touis2;
                    ss.sexternfromuis += fromuis;
                    ss.ssetauto += setauto;
                    ss.ssetmanu += setmanu;
                }
        }
    }

    // End of subsystem pard
    public Color32 ledcolor;
    public Slider SLR, SLG, SLB;
    public Renderer led;

    public VolumetricLightBeam vl;
}
