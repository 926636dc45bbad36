/*
 * Connects a device GameObject to the Python and block-program machinery and drives its simulation
 * each physics step. Start finds or adds the ipython and interpretor components, then subscribes
 * to their hooks and to msystem's events; every hook derives names from the midevice device name
 * and re-raises its own event so other components can add to the result. Update counts down frames
 * to cold-start and then initialize the subsystems in gs, and merges each child subsystem's UI
 * items into this device's two panels. Warm-up sets run; FixedUpdate then raises the auto- or
 * manual-mode events until terminate clears run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PythonSharp;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Python hooks answer through ref parameters: each fills in a default from the device name, then
/// lets subscribers to the matching public event change it before the caller sees it.
/// </summary>
public class substub : MonoBehaviour, IFunction {
    /// <summary>
    /// One flag per entry of _imports; warm-up resets it to 0 and ip_importloaded sets it to 1.
    /// </summary>
    private int[] _importloaded = new int[1];
    /// <summary>
    /// Holds exactly one module name, the device's own, so every valid import position is 0.
    /// </summary>
    private string[] _imports = new string[1];

    /// <summary>
    /// Subsystem objects to cold-start and initialize; entries whose Unity objects were destroyed
    /// are removed before each pass.
    /// </summary>
    public List<GameObject> gs;

    private interpretor INTER;
    private ipython IPY;
    private msystem M;

    private Machine machine;


    /// <summary>
    /// Update frames that must still see a non-null gs before the cold start; Start sets 1, so it
    /// runs on the first such frame.
    /// </summary>
    private int pleasedocoldstart;
    /// <summary>
    /// Set to 3 in Start, so initialization runs on the third Update with gs set, two such frames
    /// after the cold start.
    /// </summary>
    private int pleaseinitialize;


    public bool run;
    public bool manual;
    /// <summary>
    /// Set by msystem through ip_externprogmodechanged; in auto mode, false makes FixedUpdate also
    /// raise sexternsimnoprog.
    /// </summary>
    public bool progrunning;

    public GameObject whenrun;
    public GameObject anytime;
    public GameObject manualimage;
    public GameObject autoimage;

    public delegate void ips_terminate();
    public event ips_terminate sterminate;
    /// <summary>
    /// Raises sterminate before clearing run, so subscribers still see run as true; then hides the
    /// mode icons and the when-run panel.
    /// </summary>
    private void is_externterminate()
    {
        if (this.sterminate != null)
        {
            this.sterminate();
        }
        this.run = false;
        if (this.autoimage)
        {
            this.autoimage.SetActive(false);
        }
        if (this.manualimage)
        {
            this.manualimage.SetActive(false);
        }
        if (this.whenrun)
        {
            this.whenrun.SetActive(false);
        }
    }

    public delegate void ips_getstartprog(ref string startprog, string classname);
    public event ips_getstartprog sgetstartprog;
    /// <summary>
    /// Lowercases the name and keeps only ASCII letters and digits, e.g. "Robot Arm-2" gives
    /// "robotarm2" and "Bras élévateur" gives "braslvateur". The same result serves as import name,
    /// word-list entry and event argument, so the program header and imports agree.
    /// </summary>
    public static string nametopythonclass(string name)
    {
        string pname = "";
        name = name.ToLower();
        for (int i = 0; i < name.Length; i++)
        {
            if ("abcdefghijklmnopqrstuvwxyz0123456789".IndexOf(name[i]) >= 0)
            {
                pname += name[i].ToString();
            }
        }
        return (pname);
    }
    /// <summary>
    /// Appends to the text it receives: a language-specific comment header, then whatever
    /// subscribers add, then the import line; for a device named "Robot Arm" it ends with "\nimport
    /// robotarm\n".
    /// </summary>
    private void ip_getstartprog(ref string startprog)
    {
        midevice D = this.GetComponent<midevice>();
        if (language.newlang == "fr")
        {
            startprog += "#Script Python associé à " + talsaromain.tolanguagespecific2(D.devicename) + "\n\n";
        }
        else
        {
            startprog += "#Python script for " + talsaromain.tolanguagespecific2(D.devicename) + "\n\n";
        }
        if (this.sgetstartprog != null)
        {
            this.sgetstartprog(ref startprog, nametopythonclass(talsaromain.tolanguagespecific2(D.devicename)));
        }
        startprog += "\nimport " + nametopythonclass(talsaromain.tolanguagespecific2(D.devicename)) + "\n";
    }

    public delegate void ips_addpfunctions(ref Machine _machine, string devicename);
    public event ips_addpfunctions saddpfunctions;
    /// <summary>
    /// Adds no functions itself; the ref lets subscribers register functions on the caller's
    /// Machine under the device's module name.
    /// </summary>
    private void ip_addpfunctions(ref Machine _machine)
    {
        midevice D = this.GetComponent<midevice>();
        if (this.saddpfunctions != null)
        {
            this.saddpfunctions(ref _machine, nametopythonclass(talsaromain.tolanguagespecific2(D.devicename)));
        }
    }
    /// <summary>
    /// Returns the shared _imports array, not a copy, refreshed with the current device name on
    /// each call.
    /// </summary>
    private void ip_getimports(ref string[] imports)
    {
        midevice D = this.GetComponent<midevice>();
        this._imports[0] = nametopythonclass(talsaromain.tolanguagespecific2(D.devicename));
        imports = this._imports;
    }
    public delegate void ips_importloaded(int pos);
    public event ips_importloaded simportloaded;
    /// <summary>
    /// pos indexes the one-entry _importloaded array, so only 0 is in range; the flag is set before
    /// subscribers are told.
    /// </summary>
    private void ip_importloaded(int pos)
    {
        this._importloaded[pos] = 1;
        if (this.simportloaded != null)
        {
            this.simportloaded(pos);
        }
    }

    public delegate void ips_getpwords(ref string[] pwords, string devicename);
    public event ips_getpwords sgetpwords;
    /// <summary>
    /// Always replaces the caller's array with two entries, module name then a localized
    /// description; subscribers may then swap in a larger array.
    /// </summary>
    private void ip_getpwords(ref string[] pwords)
    {
        midevice D = this.GetComponent<midevice>();
        pwords = new string[2];
        pwords[0] = nametopythonclass(talsaromain.tolanguagespecific2(D.devicename));
        if (language.newlang == "fr")
        {
            pwords[1] = "Bibilothèque pour " + talsaromain.tolanguagespecific2(D.devicename);
        }
        else
        {
            pwords[1] = "Library for " + talsaromain.tolanguagespecific2(D.devicename);
        }
        if (this.sgetpwords != null)
        {
            this.sgetpwords(ref pwords, nametopythonclass(talsaromain.tolanguagespecific2(D.devicename)));
        }
    }

    public delegate void ips_getrkeywords(ref ipython.keyword[] rkeywordsn, string devicename);
    public event ips_getrkeywords sgetrkeywords;
    /// <summary>
    /// Starts from an empty array so that, with no subscribers, no keywords are reported.
    /// </summary>
    private void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        midevice D = this.GetComponent<midevice>();
        rkeywords = new ipython.keyword[0];
        if (this.sgetrkeywords != null)
        {
            this.sgetrkeywords(ref rkeywords, nametopythonclass(talsaromain.tolanguagespecific2(D.devicename)));
        }
    }

    /// <summary>
    /// Components are fetched before being added, so an existing ipython or interpretor keeps its
    /// state; msystem is only looked up, never added, and its events are skipped when it is absent.
    /// </summary>
    void Start()
    {
        this.pleasedocoldstart = 1;
        this.pleaseinitialize = 3;
        this.IPY = this.gameObject.GetComponent<ipython>();
        if (this.IPY == null)
        {
            this.IPY = this.gameObject.AddComponent<ipython>();
        }
        this.INTER = this.gameObject.GetComponent<interpretor>();
        if (this.INTER == null)
        {
            this.INTER = this.gameObject.AddComponent<interpretor>();
        }
        this.M = this.gameObject.GetComponent<msystem>();
        if (this.M)
        {
            this.M.externprogmodechanged += this.ip_externprogmodechanged;
            this.M.getscratchblockandcats += this.ip_getscratchblocksandcats;
            this.M.externwarmupeevent += this.is_externwarmup;
            this.M.externterminateevent += this.is_externterminate;
        }
        if (this.INTER)
        {
            this.INTER.externcycleevent += this.is_externcycle;
            this.INTER.externbvalueevent += this.is_externbvalue;
            this.INTER.externvalueevent += this.is_externvalue;
            this.INTER.externdebuginfosevent += this.is_debuginfos;
        }
        if (this.IPY)
        {
            this.IPY.externgetpwords += this.ip_getpwords;
            this.IPY.externgetstartprog += this.ip_getstartprog;
            this.IPY.externgetimports += this.ip_getimports;
            this.IPY.externimportloaded += this.ip_importloaded;
            this.IPY.externaddpfunctions += this.ip_addpfunctions;
            this.IPY.externgetrkeywords += this.ip_getrkeywords;
        }
    }

    public void ip_externprogmodechanged(bool running)
    {
        this.progrunning = running;
    }

    public delegate void ips_externsimnoprog();
    public event ips_externsimnoprog sexternsimnoprog;
    public delegate void ips_externsim();
    public event ips_externsim sexternsim;
    public delegate void ips_externtouis();
    public event ips_externtouis sexterntouis;
    public delegate void ips_externfromuis();
    public event ips_externfromuis sexternfromuis;
    public delegate void ips_externtouis2();
    public event ips_externtouis2 sexterntouis2;
    /// <summary>
    /// Runs only between warm-up and terminate. UI-monitoring events bracket the step: sexterntouis
    /// first, sexterntouis2 last in auto mode. In auto mode sexternsimnoprog precedes sexternsim
    /// when no program runs; manual mode skips simulation and raises only sexternfromuis.
    /// </summary>
    void FixedUpdate()
    {

        if (this.run == false)
        {
            return;
        }

        if (this.M.monitoredios)
        {
            if (this.sexterntouis != null)
            {
                this.sexterntouis();
            }
        }
        if (this.manual == false)
        {
            if (this.progrunning == false)
            {
                if (this.sexternsimnoprog != null)
                {
                    this.sexternsimnoprog();
                }
            }
            if (this.sexternsim != null)
            {
                this.sexternsim();
            }
            if (this.M.monitoredios)
            {
                if (this.sexterntouis2 != null)
                {
                    this.sexterntouis2();
                }
            }
            // Returning here keeps the manual-mode sexternfromuis from firing in auto mode.
            return;
        }

        if (this.M.monitoredios)
        {
            if (this.sexternfromuis != null)
            {
                this.sexternfromuis();
            }
        }
    }

    /// <summary>
    /// Unity's overloaded == reports a destroyed object as null while ReferenceEquals still sees a
    /// live reference, so this is true only for destroyed, not unassigned, objects.
    /// </summary>
    private bool IsDestroyed(GameObject gameObject)
    {
        return gameObject == null && !ReferenceEquals(gameObject, null);
    }

    public delegate void ips_warmup();
    public event ips_warmup swarmup;
    /// <summary>
    /// Order matters: import flags are cleared and auto mode set, raising ssetauto, before run
    /// becomes true and swarmup fires. The anytime panel stays hidden in player mode.
    /// </summary>
    private void is_externwarmup()
    {
        for (int i = 0; i < this._importloaded.Length; i++)
        {
            this._importloaded[i] = 0;
        }
        this.setauto();
        if (this.whenrun)
        {
            this.whenrun.SetActive(true);
        }
        if (this.anytime)
        {
            this.anytime.SetActive(!talsaromain.playermode);
        }
        this.run = true;
        if (this.swarmup != null)
        {
            this.swarmup();
        }
    }

    public delegate void ips_externsetmanu();
    public event ips_externsetmanu ssetmanu;
    public delegate void ips_externsetauto();
    public event ips_externsetauto ssetauto;

    /// <summary>
    /// Called from the auto icon's pointer-down trigger set up in Update, so clicking the auto icon
    /// switches to manual.
    /// </summary>
    public void setmanual()
    {
        this.manual = true;
        this.autoimage.SetActive(false);
        this.manualimage.SetActive(true);
        if (this.ssetmanu != null)
        {
            this.ssetmanu();
        }
    }
    /// <summary>
    /// Null checks let warm-up call this before Update has found the icons.
    /// </summary>
    public void setauto()
    {
        this.manual = false;
        if (this.autoimage) this.autoimage.SetActive(true);
        if (this.manualimage) this.manualimage.SetActive(false);
        if (this.ssetauto != null)
        {
            this.ssetauto();
        }
    }
    void Update()
    {
        // The countdown advances only while gs is assigned, so a null gs delays both passes
        // indefinitely.
        if (this.pleasedocoldstart > 0)
        {
            if (this.gs != null)
            {
                this.pleasedocoldstart--;
                if (this.pleasedocoldstart == 0)
                {
                    // Removal walks backwards so RemoveAt does not shift entries not yet checked.
                    for (int i = this.gs.Count - 1; i >= 0; i--)
                    {
                        if (this.IsDestroyed(this.gs[i]))
                        {
                            this.gs.RemoveAt(i);
                        }
                    }
                    for (int i = 0; i < this.gs.Count; i++)
                    {
                        if (this.gs[i])
                        {
                            if (this.IsDestroyed(this.gs[i]) == false)
                            {
                                msubsystem S = this.gs[i].GetComponent<msubsystem>();
                                if (S)
                                {
                                    S.coldstart();
                                }
                            }
                        }
                    }
                }
            }
        }

        if (this.pleaseinitialize > 0)
        {
            if (this.gs != null)
            {
                this.pleaseinitialize--;
                if (this.pleaseinitialize == 0)
                {
                    for (int i = this.gs.Count - 1; i >= 0; i--)
                    {
                        if (this.IsDestroyed(this.gs[i]))
                        {
                            this.gs.RemoveAt(i);
                        }
                    }
                    // initialisation
                    for (int i = 0; i < this.gs.Count; i++)
                    {
                        if (this.gs[i])
                        {
                            if (this.IsDestroyed(this.gs[i]) == false)
                            {
                                msubsystem S = this.gs[i].GetComponent<msubsystem>();
                                if (S)
                                {
                                    S.initialize();
                                }
                            }
                        }
                    }

                    // The collected category and block strings are not used further within this
                    // method.
                    String cats = "";
                    String blocs = "";
                    this.ip_getscratchblocksandcats(ref cats, ref blocs);

                    msubsystem SS = this.gameObject.GetComponent<msubsystem>();
                    // Only runs when this object has its own msubsystem with an ios panel; msystem
                    // then takes that panel as its UI root.
                    if (this.M && SS && SS.ios)
                    {
                        this.M.ios = SS.ios;
                        // Vertical offset applied to the next child subsystem's items; it drops by
                        // each subsystem's panel height, e.g. heights 50 then 80 give offsets 200,
                        // 150, 70.
                        float pos = 200.0f;
                        GameObject wr = null;
                        GameObject everytime = null;
                        bool linked = false;


                        // Child 0 of the UI root is the when-run panel and child 1 the anytime
                        // panel.
                        if (this.M.ios.transform.childCount >= 1)
                        {
                            wr = this.M.ios.transform.GetChild(0).gameObject;
                        }
                        if (this.M.ios.transform.childCount >= 2)
                        {
                            everytime = this.M.ios.transform.GetChild(1).gameObject;
                        }

                        this.anytime = everytime;
                        this.whenrun = wr;
                        for (int j = 0; j < this.gameObject.transform.childCount; j++)
                        {
                            GameObject g = this.gameObject.transform.GetChild(j).gameObject;
                            msubsystem S2 = g.GetComponent<msubsystem>();
                            if (S2 && S2.ios)
                            {
                                float deltav = 0;
                                RectTransform RT = S2.ios.GetComponent<RectTransform>();
                                if (RT)
                                {
                                    deltav = RT.sizeDelta.y;
                                }
                                if (S2.ios.transform.childCount >= 1 && wr)
                                {
                                    GameObject f = S2.ios.transform.GetChild(0).gameObject;
                                    // Walks backwards because SetParent removes each item from f,
                                    // which would shift the indices of the remaining children.
                                    for (int k = f.transform.childCount - 1; k >= 0; k--)
                                    {
                                        RectTransform f2 = f.transform.GetChild(k).gameObject.GetComponent<RectTransform>();
                                        // An item named "(itemname)" gets its Text replaced with
                                        // the child subsystem's localized name.
                                        if (f.transform.GetChild(k).name == "(itemname)")
                                        {
                                            Text text = f.transform.GetChild(k).GetComponent<Text>();
                                            if (text)
                                            {
                                                misubdevice SBD = g.GetComponent<misubdevice>();
                                                if (SBD)
                                                {
                                                    text.text = talsaromain.tolanguagespecific2(SBD.subdevicename);
                                                }
                                            }
                                        }
                                        f.transform.GetChild(k).transform.SetParent(wr.transform);
                                        f2.anchoredPosition = new Vector2(f2.anchoredPosition.x, f2.anchoredPosition.y + pos);
                                    }
                                }
                                if (S2.ios.transform.childCount >= 2 && everytime)
                                {
                                    GameObject f = S2.ios.transform.GetChild(1).gameObject;
                                    for (int k = f.transform.childCount - 1; k >= 0; k--)
                                    {
                                        RectTransform f2 = f.transform.GetChild(k).gameObject.GetComponent<RectTransform>();
                                        if (f.transform.GetChild(k).name == "(itemname)")
                                        {
                                            Text text = f.transform.GetChild(k).GetComponent<Text>();
                                            if (text)
                                            {
                                                misubdevice SBD = g.GetComponent<misubdevice>();
                                                if (SBD)
                                                {
                                                    text.text = talsaromain.tolanguagespecific2(SBD.subdevicename); 
                                                }
                                            }
                                        }
                                        f.transform.GetChild(k).transform.SetParent(everytime.transform);
                                        f2.anchoredPosition = new Vector2(f2.anchoredPosition.x, f2.anchoredPosition.y + pos);
                                    }

                                }
                                // Icons come from the when-run panel: child 0 is the manual icon,
                                // child 1 the auto icon.
                                if (whenrun && whenrun.transform.childCount >= 1)
                                {
                                    this.manualimage = whenrun.transform.GetChild(0).gameObject;
                                }
                                if (whenrun && whenrun.transform.childCount >= 2)
                                {
                                    this.autoimage = whenrun.transform.GetChild(1).gameObject;
                                }
                                // linked limits listener setup to the first child subsystem with
                                // an ios panel, so each icon gets one pointer-down entry however
                                // many children exist.
                                if (this.autoimage && !linked)
                                {
                                    UnityEngine.EventSystems.EventTrigger ts = this.autoimage.GetComponent<UnityEngine.EventSystems.EventTrigger>();
                                    UnityEngine.EventSystems.EventTrigger.Entry te = new UnityEngine.EventSystems.EventTrigger.Entry();
                                    te.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
                                    te.callback.AddListener((data) => { this.setmanual(); });
                                    ts.triggers.Add(te);
                                }
                                if (this.manualimage && !linked)
                                {
                                    UnityEngine.EventSystems.EventTrigger ts = this.manualimage.GetComponent<UnityEngine.EventSystems.EventTrigger>();
                                    UnityEngine.EventSystems.EventTrigger.Entry te = new UnityEngine.EventSystems.EventTrigger.Entry();
                                    te.eventID = UnityEngine.EventSystems.EventTriggerType.PointerDown;
                                    te.callback.AddListener((data) => { this.setauto(); });
                                    ts.triggers.Add(te);
                                }
                                linked = true;
                                // Stacks the next subsystem's items below this one by the height
                                // of this subsystem's ios panel.
                                pos -= deltav;
                            }
                        }
                    }
                }
            }
        }
    }
    public delegate void is_externdebuginfos(interpretor INTER, uint id, ref List<iscratch._iSi> piS, uint pos, ref string result);
    public event is_externdebuginfos sexterndebuginfos;
    /// <summary>
    /// Forwards interpreter debug requests, adding the interpretor instance so subscribers know
    /// which one asked; result passes back by ref.
    /// </summary>
    private void is_debuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
    {
        if (this.sexterndebuginfos != null)
        {
            this.sexterndebuginfos(this.INTER, id, ref piS, pos, ref result);
        }
    }
    public delegate void ips_externvalue(interpretor INTER, uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos);
    public event ips_externvalue sexternvalue;
    /// <summary>
    /// Numeric value lookups from the interpretor; subscribers write the value into v by ref.
    /// </summary>
    private void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint valuepos)
    {
        if (this.sexternvalue != null)
        {
            this.sexternvalue(this.INTER, id, ref piS, ref v, pos, valuepos);
        }
    }
    public delegate void ips_externbvalue(interpretor INTER, uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos);
    public event ips_externbvalue sexternbvalue;
    /// <summary>
    /// Same forwarding as is_externvalue, for boolean values.
    /// </summary>
    private void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint valuepos)
    {
        if (this.sexternbvalue != null)
        {
            this.sexternbvalue(this.INTER, id, ref piS, ref v, pos, valuepos);
        }
    }
    public delegate void ips_externcycle(interpretor INTER, uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count);
    public event ips_externcycle sexterncycle;
    /// <summary>
    /// Cycle notifications from the interpretor; subscribers may change tobeactivated by ref.
    /// </summary>
    private void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {
        if (this.sexterncycle != null)
        {
            this.sexterncycle(this.INTER, id, ref piS, ref tobeactivated, next, count);
        }
    }

    public event ips_getscratchblocksandcats sgetscratchblockandcats;
    public delegate void ips_getscratchblocksandcats(ref int blkid, ref string cats, ref string blks);
    /// <summary>
    /// Without a midevice both outputs keep the caller's values. Otherwise the category starts as
    /// the device name plus a fixed suffix, blocks start empty, and subscribers receive a starting
    /// block id by ref along with both strings.
    /// </summary>
    private void ip_getscratchblocksandcats(ref string cats, ref string blks)
    {

        midevice D = this.GetComponent<midevice>();
        if (D)
        {
            cats = talsaromain.tolanguagespecific2(D.devicename) + "#2#ff6699";
            blks = "";
            int blkid = 234881024;
            if (this.sgetscratchblockandcats != null)
            {
                this.sgetscratchblockandcats(ref blkid, ref cats, ref blks);
            }
        }
    }

    /// <summary>
    /// Returns null for every call, whatever the name or arguments.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, System.Collections.Generic.IList<object> arguments, System.Collections.Generic.IDictionary<string, object> namedArguments)
    {
        return (null);
    }
}
