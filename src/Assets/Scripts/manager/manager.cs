/*
 * Lets block programs and Python scripts on this object control the other simulated systems in the
 * scene, found by a prefix of their display name, and report the progress or failure of a
 * challenge. In Start it attaches handlers to events of the msystem, interpretor and ipython
 * components on the same GameObject. Block ids arrive in is_externcycle (action blocks) and
 * is_externvalue (value blocks), while Python calls reach Apply by name. Both routes lead to the
 * same scene helpers, which scan every msystem on each call. Python calls work only after the
 * "manager" module has been imported since the last warm-up.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using PythonSharp.Language;
using PythonSharp.Exceptions;
using RLD;

public class manager : MonoBehaviour, IFunction
{
    /// <summary>
    /// The msystem on this GameObject, fetched in Start. Its events deliver block definitions,
    /// warm-up, terminate, load, save and clone to this component.
    /// </summary>
    private msystem M;
    public GameObject manualimage;
    public GameObject autoimage;
    /// <summary>
    /// The block interpreter on this GameObject. It is used to evaluate block inputs as strings or
    /// numbers and to reset a block's stat.
    /// </summary>
    private interpretor INTER;
    private ipython IPY;
    /// <summary>
    /// The Python machine handed over in ip_addpfunctions, where the manager functions are
    /// registered on its environment.
    /// </summary>
    private PythonSharp.Machine machine = null;
    public GameObject whenrun;
    /// <summary>
    /// Set in Start and in clone and cleared in the next FixedUpdate; nothing else reads it.
    /// </summary>
    private bool uidirty = false;
    /// <summary>
    /// True between is_externwarmup and is_externterminate.
    /// </summary>
    private bool run;
    private bool manual;


    /// <summary>
    /// Marks manual mode and shows only the manual image. Each image is optional and skipped when
    /// unassigned.
    /// </summary>
    public void setmanual()
    {
        manual = true;
        if (autoimage) autoimage.SetActive(false);
        if (manualimage) manualimage.SetActive(true);
    }

    /// <summary>
    /// Marks automatic mode and shows only the automatic image; is_externwarmup calls it so every
    /// run starts in automatic mode.
    /// </summary>
    public void setauto()
    {
        manual = false;

        if (autoimage) autoimage.SetActive(true);
        if (manualimage) manualimage.SetActive(false);
    }

    /// <summary>
    /// Runs when a program starts. Clearing every _importloaded slot first means a script must
    /// import the module again before Apply accepts calls.
    /// </summary>
    private void is_externwarmup()
    {
        for (int i = 0; i < _importloaded.Length; i++) _importloaded[i] = 0;

        setauto();
        if (whenrun) whenrun.SetActive(true);

        run = true;
    }

    /// <summary>
    /// Stops the run and hides both mode images and the whenrun object. Start calls it as well, so
    /// the scene opens in the stopped state.
    /// </summary>
    private void is_externterminate()
    {
        run = false;

        if (autoimage) autoimage.SetActive(false);
        if (manualimage) manualimage.SetActive(false);

        if (whenrun) whenrun.SetActive(false);
    }

    /// <summary>
    /// Debug-info handler for the interpreter; for id 0xe0000000 it sets the result to an empty
    /// string, and for every other id it leaves the result as it was.
    /// </summary>
    private void is_debuginfos(uint id, ref List<iscratch._iSi> piS, uint pos, ref string result)
    {
        if (id == 0xe0000000)
        {
            result = "";
        }
    }

    /// <summary>
    /// Case-sensitive prefix test. The length check stops Substring from throwing when model is
    /// longer than s. Example: "robot" matches "robot2" but not "Robot2" or "rob".
    /// </summary>
    private bool isnamematch(string s,string model)
    {
        if(model.Length>s.Length) return false;
        if (s.Substring(0, model.Length) == model) return true;
        return false;
    }

    /// <summary>
    /// Starts (run true) or stops (run false) every running msystem whose display name begins with
    /// s; an empty s selects all of them. A system that has at least one block is driven through
    /// its interpretor. Otherwise its ipython is used, provided it holds a non-empty program. The
    /// state checks skip systems that are already in the requested state, so a running program is
    /// not restarted.
    /// </summary>
    private void setsystemsmode(string s,bool run)
    {
        bool empty = false;
        if (s.Length == 0) empty = true;

        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>() ;
        for(int i=0;i<systems.Length;i++)
        {
            // Systems whose isruning is false are skipped.
            if(systems[i].isruning)
            {
                if (empty || isnamematch(systems[i].displayname,s))
                {
                    GameObject go = systems[i].gameObject;
                    interpretor inter = go.GetComponent<interpretor>();
                    ipython py = go.GetComponent<ipython>();
                    // Blocks take priority: the Python branch is used only when there is no
                    // interpretor or it has no blocks.
                    if (inter && inter.myiS._iSis.Count > 0)
                    {
                        if(run)
                        {
                            if (inter.myiS.runing == 0) inter.run();
                        }
                        else
                        {
                            if (inter.myiS.runing == 1) inter.stop();
                        }
                    }
                    else if (py && py.prog!=null && py && py.prog.Length > 0)
                    {
                        if (run)
                        {
                            if (!py.pythonhasrun) py.run();
                        }
                        else
                        {
                            // A script that has run or is still running is stopped.
                            if (py.pythonhasrun || py.pythonruning) py.stop();
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// Replaces the current runtime selection with every msystem whose name begins with s; an empty
    /// s selects all of them, and when nothing matches the list passed is empty. The second
    /// argument to SetSelectedObjects is passed as false.
    /// </summary>
    private void selectsystems(string s)
    {
        bool empty = false;
        if (s.Length == 0) empty = true;

        List<GameObject> objs = new List<GameObject>();

        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (empty || isnamematch(systems[i].displayname, s))
            {
                GameObject go = systems[i].gameObject;
                objs.Add(go);
            }
        }

        RTObjectSelection.Get.SetSelectedObjects(objs, false);
    }

    /// <summary>
    /// Shows or hides the text3d of each matching system. Matching systems without a text3d are
    /// ignored.
    /// </summary>
    private void showsystems(string s,bool show)
    {
        bool empty = false;
        if (s.Length == 0) empty = true;

        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (empty || isnamematch(systems[i].displayname, s))
            {
                GameObject go = systems[i].gameObject;
                text3d text = go.GetComponent<text3d>();
                if(text) text.show(show);
            }
        }
    }

    /// <summary>
    /// Returns one coordinate of the world position of the first matching system, divided by 10.
    /// prop 0, 1 and 2 give x, y and z. Example: a system at y = 25 with prop 1 returns 2.5. When
    /// no system matches, or prop is outside 0..2, the result is 0.
    /// </summary>
    private double getobjectsproperty(string s,int prop)
    {
        double x = 0.0f;

        bool empty = false;
        if (s.Length == 0) empty = true;

        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (empty || isnamematch(systems[i].displayname, s))
            {
                switch(prop)
                {
                    case 0:
                        x = systems[i].gameObject.transform.position.x / 10.0f;
                        break;
                    case 1:
                        x = systems[i].gameObject.transform.position.y / 10.0f;
                        break;
                    case 2:
                        x = systems[i].gameObject.transform.position.z / 10.0f;
                        break;
                }
                // This break leaves the loop after the first match, whatever prop is, so later
                // systems with the same prefix are ignored.
                break;
            }
        }

        return x;
    }

    /// <summary>
    /// Counts pairs of zone and system. The zones are contact managers on systems whose name begins
    /// with s2, and the systems are those whose name begins with s and are currently in that zone's
    /// entered list. Example: two zones match s2 and each has the same one s-system inside, so the
    /// result is 2. Empty strings match every zone or system.
    /// </summary>
    private int getobjectsthathaveacollision(string s, string s2)
    {
        int n = 0;

        bool empty = false;
        if (s.Length == 0) empty = true;

        bool empty2 = false;
        if (s2.Length == 0) empty2 = true;


        contactmanager[] contactmanagers = UnityEngine.Object.FindObjectsOfType<contactmanager>();
        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();

        for (int j=0;j<contactmanagers.Length;j++)
        {
            contactmanager cc = contactmanagers[j].gameObject.GetComponent<contactmanager>();
            // The zone's name is taken from the msystem on the same GameObject as the contact
            // manager.
            msystem zonesystem = cc.gameObject.GetComponent<msystem>();
            if (empty2 || isnamematch(zonesystem.displayname , s2))
            {
                for (int i = 0; i < systems.Length; i++)
                {
                    if (empty || isnamematch(systems[i].displayname, s))
                    {
                        if (cc.isinlist(cc.entered, systems[i].gameObject)) n++;
                    }
                }
            }
        }

        return n;
    }

    /// <summary>
    /// Counts the running systems whose name begins with s and whose program is active. For blocks
    /// that means runing == 1; with no blocks it means a non-empty Python program with pythonhasrun
    /// set. The tests are the same as in setsystemsmode, so a system counted here is one that
    /// setsystemsmode would stop.
    /// </summary>
    private int getstartedobjects(string s)
    {
        int n = 0;

        bool empty = false;
        if(s.Length==0) empty = true;

        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            if (systems[i].isruning)
            {
                if (empty || isnamematch(systems[i].displayname, s))
                {
                    GameObject go = systems[i].gameObject;
                    interpretor inter = go.GetComponent<interpretor>();
                    ipython py = go.GetComponent<ipython>();
                    if (inter && inter.myiS._iSis.Count > 0 && inter.myiS.runing == 1) n++;
                    else if (py && py.prog != null && py && py.prog.Length > 0 && py.pythonhasrun) n++;
                }
            }
        }

        return n;
    }

    /// <summary>
    /// Evaluates the value blocks in frblockdef (ids e000000, e000003, e00000a) and writes the
    /// result into v. Any other id leaves v as it was.
    /// </summary>
    private void is_externvalue(uint id, ref iscratch._iS piS, ref double v, uint pos, uint poscvalue)
    {
        if (id == 0x0e000000)
        {
            v = getstartedobjects(INTER.computestrvalue(ref piS, pos, 1));
        }
        else if (id == 0x0e000003)
        {
            // The block has two list inputs. computestrvalue is asked for input 1 (the systems)
            // and input 3 (the zone systems).
            v = getobjectsthathaveacollision(INTER.computestrvalue(ref piS, pos, 1),INTER.computestrvalue(ref piS, pos,3));
        }
        else if (id == 0x0e00000a)
        {
            // The system name is read from input 3. The property index is read straight from
            // pccvalues[1], which holds the chosen entry of the X/Y/Z choice list.
            v = getobjectsproperty(INTER.computestrvalue(ref piS, pos, 3),piS._iSis[(int)pos].pccvalues[1]);
        }
    }

    /// <summary>
    /// Boolean-value handler: it handles no ids, so every boolean request leaves v as it was.
    /// </summary>
    private void is_externbvalue(uint id, ref iscratch._iS piS, ref bool v, uint pos, uint poscvalue)
    {

    }

    /// <summary>
    /// Runs the action blocks in frblockdef (ids e000001, e000002 and e000004 to e000009). Each
    /// branch reads the block's first input and performs its action. It then sets tobeactivated to
    /// next when next is not -1, so the program moves to the following block. Last, it copies the
    /// element at count out of the list, sets its stat to 0 through setstat and stores it back at
    /// the same index.
    /// </summary>
    private void is_externcycle(uint id, ref iscratch._iS piS, ref int tobeactivated, int next, int count)
    {

        if (id == 0x0e000001)
        {
            setsystemsmode(INTER.computestrvalue(ref piS, (uint)count, 1), true);
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000002)
        {
            setsystemsmode(INTER.computestrvalue(ref piS, (uint)count, 1), false);
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000004)
        {
            selectsystems(INTER.computestrvalue(ref piS, (uint)count, 1));
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000005)
        {
            showsystems(INTER.computestrvalue(ref piS, (uint)count, 1), false);
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000006)
        {
            showsystems(INTER.computestrvalue(ref piS, (uint)count, 1), true);
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000007)
        {
            // The first input is evaluated as a number and truncated to an int, which becomes the
            // number of challenge steps.
            challengehandle.initialize((int)INTER.computevalue(ref piS, (uint)count, 1));
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000008)
        {
            // Step numbers are given from 1 and passed on minus one, so step 1 reaches endstep as
            // 0.
            challengehandle.endstep((int)INTER.computevalue(ref piS, (uint)count, 1)-1);
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
        else if (id == 0x0e000009)
        {
            // The text of the first input is passed to abort as the message to display.
            challengehandle.abort(INTER.computestrvalue(ref piS, (uint)count, 1));
            if (next != -1) tobeactivated = next;
            iscratch._iSi si = piS._iSis[count];
            INTER.setstat(ref si.stat, 0);
            piS._iSis[count] = si;
        }
    }

    /// <summary>
    /// Python entry point for every manager function. The registered name selects the operation.
    /// Each case accepts only the stated number of positional arguments and no named ones;
    /// otherwise it throws a TypeError. Count queries return an int, systemproperty returns a
    /// double, and actions return null.
    /// </summary>
    public object Apply(string name, MonoBehaviour MB, IContext context, IList<object> arguments, IDictionary<string, object> namedArguments)
    {
        // Slot 0 is set by ip_importloaded when the script imports "manager" and cleared by
        // is_externwarmup.
        if (_importloaded[0] == 0) throw new TypeError("no manager module imported");

        switch (name)
        {
            case "manager_abort":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.abort expect 1 argument");
                challengehandle.abort((string)arguments[0]);
                break;
            case "manager_setstepnumbers":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.setstepnumbers expect 1 argument");
                // The unboxing cast succeeds only when the argument is a boxed int.
                challengehandle.initialize((int)arguments[0]);
                break;
            case "manager_endstep":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.endstep expect 1 argument");
                // As with the endstep block, step 1 becomes index 0.
                challengehandle.endstep((int)arguments[0]-1);
                break;
            case "manager_startedsystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.startedsystems expect 1 argument");
                return getstartedobjects(arguments[0].ToString());
            case "manager_numberofobjectscomeintocontact":
                if (arguments == null || arguments.Count != 2 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.numberofobjectscomeintocontact expect 2 arguments");
                return getobjectsthathaveacollision(arguments[0].ToString(),arguments[1].ToString());
            case "manager_systemproperty":
                if (arguments == null || arguments.Count != 2 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.systemproperty expect 2 arguments");
                // Argument order is (property, name), the reverse of the helper's parameters.
                // Example: systemproperty(1, "arm") returns the y position of "arm" divided by 10.
                return getobjectsproperty(arguments[1].ToString(), (int)arguments[0]);
            case "manager_startsystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.startsystems expect 1 argument");
                setsystemsmode(arguments[0].ToString(), true);
                break;
            case "manager_stopsystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.stopsystems expect 1 argument");
                setsystemsmode(arguments[0].ToString(),false);
                break;
            case "manager_selectsystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.selectsystems expect 1 argument");
                selectsystems(arguments[0].ToString());
                break;
            case "manager_showsystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.showsystems expect 1 argument");
                showsystems(arguments[0].ToString(),true);
                break;
            case "manager_hidesystems":
                if (arguments == null || arguments.Count != 1 || (namedArguments != null && namedArguments.Count != 0)) throw new TypeError("manager.hidesystems expect 1 argument");
                showsystems(arguments[0].ToString(), false);
                break;
        }

        return null;
    }

    /// <summary>
    /// Binds each manager function name in the Python environment to this object, so that a call on
    /// any of them arrives in Apply with that name. The names must match the n values in keywords
    /// and the cases in Apply.
    /// </summary>
    private void ip_addpfunctions(ref PythonSharp.Machine _machine)
    {
        machine = _machine;

        machine.environment.SetValue("manager_startedsystems", this);
        machine.environment.SetValue("manager_startsystems", this);
        machine.environment.SetValue("manager_stopsystems", this);
        machine.environment.SetValue("manager_selectsystems", this);
        machine.environment.SetValue("manager_showsystems", this);
        machine.environment.SetValue("manager_hidesystems", this);
        machine.environment.SetValue("manager_setstepnumbers", this);
        machine.environment.SetValue("manager_endstep", this);


        machine.environment.SetValue("manager_abort", this);
        machine.environment.SetValue("manager_numberofobjectscomeintocontact", this);
        machine.environment.SetValue("manager_systemproperty", this);
    }

    /// <summary>
    /// Replaces every '#' with "$SHARP$". Each block definition line is split on '#', so a literal
    /// '#' inside a spliced-in system name would create an extra field. Example: "a#b" becomes
    /// "a$SHARP$b".
    /// </summary>
    private string replacesharp(string s)
    {
        while(true)
        {
            int ps = s.IndexOf('#');
            if (ps < 0) break;
            s = s.Substring(0, ps) + "$SHARP$" + s.Substring(ps+1);
        }
        return s;
    }

    /// <summary>
    /// Builds a ';'-separated choice list: the translated "(édition...)" entry first, then every
    /// system display name in sorted order. The list then replaces each "$syslist$" in s. Example:
    /// systems "B" and "A" give "&lt;translation&gt;;A;B".
    /// </summary>
    private string replacesyslist(string s)
    {
        string syslist = language.gettranslation("(édition...)");
 
        msystem[] systems = UnityEngine.Object.FindObjectsOfType<msystem>();
        int i;

        List<string> names = new List<string>();
        for (i = 0; i < systems.Length; i++)  names.Add(systems[i].displayname);
        names.Sort();
        for (i = 0; i < names.Count; i++)
        {
            if (syslist.Length > 0) syslist += ";";
            syslist += names[i];
        }
 
        while (true)
        {
            int pos = s.IndexOf("$syslist$");
            if (pos < 0) break; 
            // 9 is the length of "$syslist$". The inserted text cannot contain that marker, but a
            // system name containing it would keep the loop going.
            s = s.Substring(0, pos) + replacesharp(syslist) + s.Substring(pos + 9);
        }


        return s;
    }

    /// <summary>
    /// Gives the msystem the translated category and block definitions. The system list is inserted
    /// after translation, so system names are never translated.
    /// </summary>
    private void ip_getscratchblocksandcats(ref string cats, ref string blks)
    {
        cats = language.gettranslation(frcatdef);
        blks = language.gettranslation(frblockdef);
        blks = replacesyslist(blks);
    }

    private void ip_getrkeywords(ref ipython.keyword[] rkeywords)
    {
        rkeywords = keywords;
    }

    private void ip_getimports(ref string[] imports)
    {
        imports = _imports;
    }

    /// <summary>
    /// pos indexes _importloaded in the same order as _imports.
    /// </summary>
    private void ip_importloaded(int pos)
    {
        _importloaded[pos] = 1;
    }

    /// <summary>
    /// Auto-completion words: French when the language is "fr", English for every other language.
    /// </summary>
    private void ip_getpwords(ref string[] pwords)
    {
        if (language.newlang == "fr") pwords = pwordsfr;
        else pwords = pwordsen;
    }

    /// <summary>
    /// Starting script offered for a new program, chosen by the same language test as ip_getpwords.
    /// </summary>
    private void ip_getstartprog(ref string startprog)
    {
        if (language.newlang == "fr") startprog = startpythonfr;
        else startprog = startpythonen;
    }

    /// <summary>
    /// One block per line, with '#'-separated fields. The third field matches the low bits of the
    /// ids tested in is_externcycle and is_externvalue, e.g. e000001 ↔ 0x0e000001. The "value"
    /// lines are answered by is_externvalue and the "regular" lines by is_externcycle. Each
    /// $syslist$ is replaced by replacesyslist.
    /// </summary>
    private string frblockdef =
"value#2#e000000#Nombre de systèmes démarrés dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000001#Démarrer des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000002#Stopper des systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000004#Sélectionner les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000005#Cacher les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000006#Montrer les systèmes dans {V[$syslist$]}#202020#c0c0c0\r\n" +
"value#2#e000003#Nombre de systèmes dans {V[$syslist$]} entrés en contact avec {V[$syslist$]}#202020#c0c0c0\r\n" +
"regular#2#e000007#Définir le nombre d'étapes à {V:1}#202020#c0c0c0\r\n" +
"regular#2#e000008#Définir le niveau {V:1} comme terminé#202020#c0c0c0\r\n" +
"regular#2#e000009#Définir le défi comme perdu et afficher {V}#202020#c0c0c0\r\n" +
"value#2#e00000a#Propriété {V[Position X;Position Y;Position Z]:Position Y} pour le système {V[$syslist$]}#202020#c0c0c0"
;
/// <summary>
/// The category definition passed to the msystem with the blocks, '#'-separated like the block
/// lines.
/// </summary>
private string frcatdef =
@"Manager#2#ffffff"
;

    /// <summary>
    /// Pairs of entries: the text to insert, then the help shown for it. The French and English
    /// arrays list the same calls in the same order.
    /// </summary>
    private string[] pwordsfr = new string[]
{
"manager","Bibilothèque pour le manager de mode player",
"manager.startedsystems(\"\")","manager.startedsystems(<liste>)\nRetourne le nombre de systèmes appartenant à la liste et possédant un programme et démarrés\nParamètre: début du nom des systèmes (vide=tout)",
"manager.startsystems(\"\")","manager.startsystems(<liste>)\nDémarre les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
"manager.stopsystems(\"\")","manager.stopsystems(<liste>)\nArrête les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
"manager.selectsystems(\"\")","manager.selectsystems(<liste>)\nSélectionne les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
"manager.showsystems(\"\")","manager.showsystems(<liste>\nMontre les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
"manager.hidesystems(\"\")","manager.hidesystems(<liste>)\nCache les systèmes appartenant à la liste\nParamètre: début du nom des systèmes (vide=tout)",
"manager.numberofobjectscomeintocontact(\"\",\"\")","manager.numberofobjectscomeintocontact(<liste>,<objet2>)\nRetourne le nombre de systèmes appartenant à la liste et possédant un programme entrés en contact avec l'objet 2\nParamètres: début du nom des systèmes (vide=tout), nom du deuxième système",
"manager.systemproperty(<property num>,\"\")","manager.systemproperty(1,<nom du système>)\nRetourne la propriété d'un système\nParamètres: propriété (0,posx, 1=posy,2=posz), nom d'un système",
"manager.setstepnumbers(1)","manager.setstepnumbers(<valeyr>)\nDéfini le nombre d'étapes du défi\nParamètre: nombre d'étapes du défi",
"manager.endstep(1)","manager.endstep(<valeur>)\nMarque l'étape comme terminée\nParamètre: numéro de l'étape",
"manager.abort(\"\")","manager.abort(<message>)\nSignale le défi comme perdu et affiche un message\nParamètres: message"
};

    private string[] pwordsen = new string[]
{
"manager","Library for the player mode manager",
"manager.startedsystems(\"\")","manager.startedsystems(<list>)\nReturn the number of systems belonging to the list and having a program and started\nArguments: begining of the systems name (void=all)",
"manager.startsystems(\"\")","manager.startsystems(<list>)\nStart systems belonging to the list\nArguments: begining of the systems name (void=all)",
"manager.stopsystems(\"\")","manager.stopsystems(<list>)\nStop systems belonging to the list\nArguments: begining of the systems name (void=all)",
"manager.selectsystems(\"\")","manager.selectsystems(<list>)\nSelect systems belonging to the list\nArguments: begining of the systems name (void=all)",
"manager.showsystems(\"\")","manager.showsystems(<list>)\nShow systems belonging to the list\nArguments: begining of the systems name (void=all)",
"manager.hidesystems(\"\")","manager.hidesystems(<list>)\nHide systems belonging to the list\nArguments: begining of the systems name (void=all)",
"manager.numberofobjectscomeintocontact(\"\",\"\")","manager.numberofobjectscomeintocontact(<list>,<object2>)\nReturn number of systems belonging to the list and having a program which had a concact with object2\nArguments: begining of the systems name (void=all), name of 2nd system",
"manager.systemproperty(<property num>,\"\")","manager.systemproperty(1,<object name>)\nReturn a system property\nArguments: property (0,posx, 1=posy,2=posz), system name",
"manager.setstepnumbers(1)","manager.setstepnumbers(<value>)\nDefine the number of steps for the challenge\nArgument: number of steps",
"manager.endstep(1)","manager.endstep(<value>)\nSet the step as terminated\nArgument: step number",
"manager.abort(\"\")","manager.abort(<message>)\nSet the challenge as lost and display a message\nArgument: message"
};

    /// <summary>
    /// Starting script with example calls commented out, ending with the import that lets Apply
    /// accept calls.
    /// </summary>
    private string startpythonfr =
"#Script Python associé au manager de mode player\n" +
"\n" +
"# manager.startedsytems(\"\")\n" +
"# manager.startsystems(\"\")\n" +
"# manager.stopsystems(\"\")\n" +
"# manager.selectsystems(\"\")\n" +
"# manager.showsystems(\"\")\n" +
"# manager.hidesystems(\"\")\n" +
"# manager.numberofobjectscomeintocontact(\"\",\"myobject\")\n" +
"# manager.setstepnumbers(1)\n" +
"# manager.endstep(1)\n" +
"\n" +
"\n" +
"import manager\n" +
"\n";

    private string startpythonen =
"#Python script for the player mode manager\n" +
"\n" +
"# manager.startedsystems(\"\")\n" +
"# manager.startsystems(\"\")\n" +
"# manager.stopsystems(\"\")\n" +
"# manager.selectsystems(\"\")\n" +
"# manager.showsystems(\"\")\n" +
"# manager.hidesystems(\"\")\n" +
"# manager.numberofobjectscomeintocontact(\"\",\"myobject\")\n" +
"# manager.setstepnumbers(1)\n" +
"# manager.endstep(1)\n" +
"\n" +
"import manager\n" +
"\n";

    /// <summary>
    /// One flag per entry in _imports: 0 means not imported since the last warm-up and 1 means
    /// imported.
    /// </summary>
    private int[] _importloaded = new int[1];
    private string[] _imports = new string[] { "manager" };

    /// <summary>
    /// Maps each dotted script name (o) to the environment name (n) registered in ip_addpfunctions
    /// and dispatched in Apply. An entry missing from any of the three makes that call unusable.
    /// </summary>
    public static ipython.keyword[] keywords =
    {
    new ipython.keyword {o="manager.startedsystems", n="manager_startedsystems"},
     new ipython.keyword {o="manager.startsystems", n="manager_startsystems"},
     new ipython.keyword {o="manager.stopsystems", n="manager_stopsystems"},     
    new ipython.keyword {o="manager.selectsystems", n="manager_selectsystems"},
     new ipython.keyword {o="manager.showsystems", n="manager_showsystems"},
     new ipython.keyword {o="manager.hidesystems", n="manager_hidesystems"},
    new ipython.keyword {o="manager.setstepnumbers", n="manager_setstepnumbers"},
     new ipython.keyword {o="manager.endstep", n="manager_endstep"}, 
     new ipython.keyword {o="manager.abort", n="manager_abort"}, 
        new ipython.keyword {o="manager.numberofobjectscomeintocontact", n="manager_numberofobjectscomeintocontact"}, 
     new ipython.keyword {o="manager.systemproperty", n="manager_systemproperty"}, 
    };



    /// <summary>
    /// Gets the sibling components and subscribes the handlers. Each component is optional, and the
    /// handlers for a missing component are skipped. It ends in the terminated state with the
    /// images and whenrun hidden.
    /// </summary>
    void Start()
    {

        uidirty = true;

        IPY=GetComponent<ipython>();
        INTER = GetComponent<interpretor>();
        M = this.gameObject.GetComponent<msystem>();

        if (M)
        {
            M.getscratchblockandcats += ip_getscratchblocksandcats;
            M.externwarmupeevent += is_externwarmup;
            M.externterminateevent += is_externterminate;
            M.externload += load;
            M.externsave += save;
            M.externclone += clone;
        }

        if(INTER)
        {
            INTER.externcycleevent += is_externcycle;
            INTER.externvalueevent += is_externvalue;
            INTER.externbvalueevent += is_externbvalue;
            INTER.externdebuginfosevent +=is_debuginfos;
        }

        if (IPY)
        {
            IPY.externgetpwords += ip_getpwords;
            IPY.externgetstartprog += ip_getstartprog;
            IPY.externgetimports += ip_getimports;
            IPY.externimportloaded += ip_importloaded;
            IPY.externaddpfunctions += ip_addpfunctions;
            IPY.externgetrkeywords += ip_getrkeywords;
        }

        is_externterminate();

    }

    /// <summary>
    /// Clears the uidirty flag set by Start and clone.
    /// </summary>
    void FixedUpdate()
    {
        if (uidirty)
        {
            uidirty = false;
        }
    }


    /// <summary>
    /// Hides this object's renderer in player mode and shows it otherwise, checked every frame. It
    /// assumes a Renderer is on the GameObject.
    /// </summary>
    void Update()
    {
        if (talsaromain.playermode)
        {
            gameObject.GetComponent<Renderer>().enabled = false;
        }
        else
        {
            gameObject.GetComponent<Renderer>().enabled = true;
        }
    }

    /// <summary>
    /// Save handler for the msystem: it calls talsaromain.push with 0 on the buffer and always
    /// reports success.
    /// </summary>
    public bool save(ref byte[] buff)
    {
        talsaromain.push(ref buff, 0);
        return true;
    }

    /// <summary>
    /// Load handler: it reads nothing from the buffer, leaves pos unchanged and always reports
    /// success.
    /// </summary>
    public bool load(ref byte[] buff, ref int pos)
    {
        return true;
    }

    /// <summary>
    /// Clone handler: it only sets uidirty and copies no state from m.
    /// </summary>
    public void clone(msystem m)
    {
        uidirty = true;
    }
}
