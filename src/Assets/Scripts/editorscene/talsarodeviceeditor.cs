/*
 * A scene controller for an editor in which the user spawns prefabs, arranges them with gizmos,
 * and saves or loads the resulting object hierarchy through the xyz component. A static list of
 * mdevice entries mirrors the scene objects with parent indexes, and refreshtree rebuilds the
 * TreeDiagram from that list after each change. Requests go out through xyz, and Update polls its
 * phase fields to read each answer, so every reply is handled on a later frame. Several other
 * actions are also deferred to a later Update by flags or frame countdowns. Status messages slide
 * in and out in FixedUpdate, one at a time, and block scene interaction while shown.
 */
using System.Collections.Generic;
using UnityEngine;
using RLD;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XenStudio.UI;
using TMPro;
using TreeDiagramAndTreeList;
using System.Text;
using CompressString;

public class talsarodeviceeditor : MonoBehaviour
{
    /// <summary>
    /// Pairs a scene object with the position of its parent entry in mdevices, or -1 for a
    /// top-level entry. Because the parent is a list index, removing an entry means shifting every
    /// larger parent index down by one, as removeonesubdevice does.
    /// </summary>
    public struct mdevice
    {
        public int parent;
        public GameObject o;
    }

    /// <summary>
    /// Static so it outlives this component; Start replaces it with an empty list so entries from
    /// an earlier run of the scene do not carry over.
    /// </summary>
    public static List<mdevice> mdevices = new List<mdevice>();
    public static List<GameObject> selectedObjects = new List<GameObject>();

    public xyz xyz;
    public TreeDiagram DeviceTree;
    public props inspector;
    /// <summary>
    /// initspawned and initspawnedcount form a frame countdown: prefabspawned sets the count to 2,
    /// and Update calls spawned() on the object when the count reaches zero, on the second Update
    /// after the spawn.
    /// </summary>
    private GameObject initspawned;
    private int initspawnedcount;
    private System.Globalization.CultureInfo customCulture;
    private bool pleaseinitapp;
    public GameObject colorpicker;
    /// <summary>
    /// Tick-count deadline for the next session check; it starts at 0, so the first Update always
    /// sends one.
    /// </summary>
    private int validatesessiontime;
    /// <summary>
    /// Single slot for a message requested while another is on screen. A newer request overwrites
    /// an older pending one, and FixedUpdate shows it once the current message has slid away.
    /// </summary>
    private GameObject pleaseshowmsg;
    private float pleaseshowmsgduration;
    private string pleaseshowmsginfos;
    public GameObject[] msgs;
    /// <summary>
    /// msg is the message on screen, msgtime the tick count at which it may start to leave, and
    /// posmsg how far it has been raised, in steps of 10.
    /// </summary>
    private GameObject msg;
    private int msgtime;
    private int posmsg;
    public GameObject tobesaved;
    /// <summary>
    /// Dropdown that Update keeps expanded and relabels each frame until one of the dialogs is
    /// closed or cancelled and this is set back to null.
    /// </summary>
    private TMP_Dropdown pleaseopendd;
    public GameObject deletebutton;
    /// <summary>
    /// Compressed icon string of the load entry chosen last; it is decoded into the vignette
    /// texture once the device data arrives.
    /// </summary>
    private string icon;
    /// <summary>
    /// One-shot countdowns set to 1 after a load, so coldstart and initialize run on the next
    /// Update, once the loaded objects are registered.
    /// </summary>
    private int pleasecoldstart;
    private int pleaseinitialize;
    /// <summary>
    /// Object to inspect once pleaseinspectoneobjectcount, set to 2, has been counted down by
    /// Update.
    /// </summary>
    private GameObject pleaseinspectoneobject;
    private int pleaseinspectoneobjectcount;
    public InputField filename;
    public InputField filename2;
    /// <summary>
    /// While true, Update keeps toolbox2 hidden even if exactly one object is selected.
    /// </summary>
    private bool interactdisabled;
    private bool savepanelactivated;
    public GameObject toolbox;
    public GameObject toolbox2;
    public GameObject library;
    public GameObject inspect;
    /// <summary>
    /// Tick counts taken when a device load or a list request starts, used only to log elapsed
    /// times.
    /// </summary>
    private int startloadtime;
    private int startloadlisttime;
    private bool pleasesave;
    private int msgpos;
    /// <summary>
    /// Message animation state: 0 while sliding in, 1 while waiting, 2 while sliding out.
    /// </summary>
    private int msgphase;
    public GameObject playing;
    public GameObject stopped;
    public TMP_Dropdown ldd;
    public TMP_Dropdown sdd;
    public GameObject filesavedlg;
    public GameObject filesaveok;
    public GameObject fileloaddlg;
    public GameObject fileloadok;
    /// <summary>
    /// Set by saveok. Update runs dosave only after msgphase has left 0, that is after the saving
    /// message has fully slid in.
    /// </summary>
    private bool pleasedosave;
    private Gizmo activeGizmo;
    private Gizmo moveGizmo;
    private Gizmo rotationGizmo;
    private Gizmo scaleGizmo;
    private Gizmo boxScaleGizmo;
    private Gizmo universalGizmo;
    private Gizmo extrudeGizmo;
    /// <summary>
    /// Heap size in megabytes seen at the last OnGUI call, used there to trigger forced
    /// collections.
    /// </summary>
    public static int maxheap;

    /// <summary>
    /// Adds one tree series holding every entry whose parent is p, with series id "Main" for -1 and
    /// the parent index otherwise; each item id is the entry's index in mdevices, which
    /// FromTreeSelect and SelectInTree rely on. Entries without an msubsystem are skipped. For
    /// example, parents [-1, 0, 0] give series "Main" with item "0" for p = -1, and series "0" with
    /// items "1" and "2" for p = 0.
    /// </summary>
    private void addserie(int p)
    {
        Series s1 = null;
        for (int i = 0; i < mdevices.Count; i++)
        {
            if (mdevices[i].parent == p)
            {
                msubsystem o = mdevices[(int)i].o.GetComponent<msubsystem>();
                if (o)
                {
                    if (s1 == null)
                    {
                        // The series is only created when a first child is found, so a parent with
                        // no children adds nothing to the tree.
                        s1 = new Series();
                        if (p == -1)
                        {
                            s1.id = "Main";
                        }
                        else
                        {
                            s1.id = p.ToString();
                        }
                    }

                    Data d = new Data();
                    d.id = i.ToString() ;
                    d.name = o.internalname;
                    d.status = "";
                    d.statusColorIndex = 0;
                    d.check = false;
                    d.expend = true;
                    s1.dataList.Add(d);
                }
            }
        }

        if (s1 != null)
        {
            DeviceTree.data.series.Add(s1);
        }
    }

    /// <summary>
    /// Rebuilds the tree data from scratch. The loop from -1 to Count - 1 covers the top level and
    /// every index that could be a parent; an empty list still gets an empty "Main" series.
    /// </summary>
    private void refreshtree()
    {
        DeviceTree.data.series.Clear();
        if (mdevices.Count == 0)
        {
            Series s1 = new Series();
            s1.id = "Main";
            s1.dataList = new List<Data>();
            DeviceTree.data.series.Add(s1);
        }
        else
        {
            for (int i = -1; i < mdevices.Count; i++)
            {
                addserie(i);
            }
        }

        DeviceTree.Refresh();
    }

    /// <summary>
    /// Handles the PrefabSpawned event. If the first selected object is a registered entry, the new
    /// object becomes its child both in mdevices and in the transform hierarchy; otherwise it is a
    /// top-level entry. The local position is reset after parenting, so a child lands on its
    /// parent's origin.
    /// </summary>
    private void prefabspawned(RTPrefab prefab, GameObject spawnedObject)
    {
        mdevice md = new mdevice();
        List<GameObject> l = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        md.parent = -1;
        if (l.Count > 0)
        {
            int i;
            // Linear search; finishing with i equal to Count means the selected object is not
            // registered and the new entry stays top-level.
            for (i = 0; i < mdevices.Count; i++)
            {
                if (mdevices[i].o == l[0])
                {
                    break;
                }
            }

            if (i < mdevices.Count)
            {
                md.parent = i;
                GameObject parent = l[0];

                spawnedObject.transform.SetParent(parent.transform);
            }
        }
        md.o = spawnedObject;
        initspawnedcount = 2;
        initspawned = spawnedObject;

        midevice d = md.o.GetComponent<midevice>();
        if (d)
        {
            d.devicename = (language.newlang == "fr") ? "Nouveau système" : "New system";
        }

        // The entry is added before refreshtree so the new object already shows in the tree.
        mdevices.Add(md);
        refreshtree();


        md.o.transform.localPosition = new Vector3(0, 0, 0);

        // Turns off the move gizmo when it is on but is not the gizmo chosen as active.
        if (activeGizmo != moveGizmo && moveGizmo.IsEnabled)
        {
            moveGizmo.SetEnabled(false);
        }
    }

    /// <summary>
    /// Listener for tree item selection. Only the clicked item stays checked; its id, which
    /// addserie set to an mdevices index, picks the object to inspect and to select in the scene.
    /// </summary>
    private void FromTreeSelect(string s)
    {
        DeviceTree.UnSelectAllItems();

        DeviceTree.currentItem.data.check = true;

        DeviceTree.Refresh();

        string ss = DeviceTree.currentItem.data.id;
        int numero = -1;
        int.TryParse(ss, out numero);
        if (numero >= 0)
        {
            List<GameObject> L = new List<GameObject>();
            L.Add(mdevices[numero].o);
            inspector.inspect(L);
            MonoSingleton<RTObjectSelection>.Get.SetSelectedObjects(L);
        }
    }

    /// <summary>
    /// Highlights the tree item whose id equals the object's index in mdevices; nothing stays
    /// highlighted when the object is not registered.
    /// </summary>
    private void SelectInTree(GameObject o)
    {
        DeviceTree.UnSelectAllItems();
        for (int i = 0; i < mdevices.Count; i++)
        {
            if (mdevices[i].o == o)
            {
                DeviceTree.SelectItem(i.ToString());
                DeviceTree.Refresh();
                break;
            }
        }
    }

    /// <summary>
    /// On a single selection the tree is synced, the universal gizmo is shown, and inspection is
    /// deferred two frames through pleaseinspectoneobject. Any other count, including none, clears
    /// the tree highlight and the inspector and hides the gizmos.
    /// </summary>
    private void OnSelectionChanged(ObjectSelectionChangedEventArgs args)
    {
        selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (selectedObjects.Count == 1)
        {
            SelectInTree(selectedObjects[0]);
            pleaseinspectoneobject = selectedObjects[0];
            pleaseinspectoneobjectcount = 2;
            universal();
        }
        else
        {
            DeviceTree.UnSelectAllItems();
            DeviceTree.Refresh();
            inspector.clearinspector();
            hidegizmos();
        }
    }

    /// <summary>
    /// Resets the static state and turns off automatic physics stepping, which play turns back on.
    /// Event subscriptions wait for the first Update through pleaseinitapp.
    /// </summary>
    private void Start()
    {
        maxheap = 0;
        selectedObjects = new List<GameObject>();
        mdevices = new List<mdevice>();

        colorpicker.SetActive(true);

        Physics.autoSimulation = false;
        talsaromainmenu.mode = 2;
        pleaseinitapp = true;
    }

    /// <summary>
    /// Indexes into the msgs array of message panels.
    /// </summary>
    private static int MSG_LOADOK = 0;
    private static int MSG_SAVEOK = 1;
    private static int MSG_LOADERR = 2;
    private static int MSG_SAVEERR = 3;
    private static int MSG_LOADING = 4;
    private static int MSG_SAVING = 5;
    private static int MSG_CLONEOK = 6;

    private static int MSG_DELETING = 7;
    private static int MSG_DELETEOK = 8;
    private static int MSG_DELETEERR = 9;

    /// <summary>
    /// Shows a message panel for duration seconds, with the translated infos text written into its
    /// Text child. Duration becomes a tick deadline, for example 2 seconds gives now + 2000 ms. If
    /// a message is already on screen, the request goes into the single pending slot instead.
    /// </summary>
    private void showmsg(GameObject themsg, float duration, string infos = "")
    {
        infos = talsaromain.tolanguagespecific2(infos);

        if (msg)
        {
            pleaseshowmsg = themsg;
            pleaseshowmsgduration = duration;
            pleaseshowmsginfos = infos;
            return;
        }

        this.msg = themsg;
        UnityEngine.UI.Text t = this.msg.GetComponentInChildren<UnityEngine.UI.Text>();
        if (t)
        {
            t.text = infos;
        }

        msgtime = Environment.TickCount + (int)(duration * 1000);
    }

    /// <summary>
    /// Opens a confirmation box whose "yes" button runs dodeletefile. loadcancel is called right
    /// after the box is requested, so the load dialog closes and pleaseopendd is cleared.
    /// </summary>
    public void deletefile()
    {
        EasyMessageBox.Show(language.gettranslation("Supprimer ?"), null, null, null, false, null, language.gettranslation("Oui"), () =>
        {
            dodeletefile();
        }, null, language.gettranslation("Non"), null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
        loadcancel();
    }

    /// <summary>
    /// Deletes the entry selected in the load dropdown by its id. The 120-second message ends early
    /// because Update queues the result message once phase25 reaches 3, and a pending message moves
    /// phase 1 on.
    /// </summary>
    public void dodeletefile()
    {
        this.showmsg(this.msgs[MSG_DELETING], 120, "");
        this.xyz.deletedevice(this.lddids[this.ldd.value]);
    }

    /// <summary>
    /// Removes the first entry holding the object, destroys the object and rebuilds the tree;
    /// Update uses it on a newly spawned object whose spawned() call fails.
    /// </summary>
    private void deletethisobject(GameObject o)
    {
        for (int i = 0; i < mdevices.Count; i++)
        {
            if (mdevices[i].o == o)
            {
                mdevices.RemoveAt(i);
                GameObject.Destroy(o);
                break;
            }
        }

        this.refreshtree();
    }

    /// <summary>
    /// Parses a device list into the parallel lists of the given dropdown. Records are separated by
    /// ';' and fields by '%', in the order name, date, owner, id, category, icon; fields after the
    /// sixth are ignored. For example "A%d1%u1%7%c%FF;B%d2%u2%8%c%" gives entries A and B. The save
    /// dropdown keeps only name, date and owner.
    /// </summary>
    private void toddfilelist(ref TMP_Dropdown dd, string s)
    {
        if (dd == ldd)
        {
            lddoptions = new List<string>();
            ldddates = new List<string>();
            lddowners = new List<string>();
            lddcats = new List<string>();
            lddicons = new List<string>();
            lddids = new List<string>();
        }
        else
        {
            sddoptions = new List<string>();
            sdddates = new List<string>();
            sddowners = new List<string>();
        }

        dd.ClearOptions();
        string devname = "";
        string date = "";
        string owner = "";
        string id = "";
        string cat = "";
        // The icon field holds a compressed image, so it is built in a StringBuilder instead of by
        // string concatenation.
        StringBuilder icon2 = new StringBuilder(100000);
        int i;
        int f = 0;
        int f2 = 1;
        for (i = 0; i < s.Length; i++)
        {
            if (s[i] == ';')
            {
                f2++;
                if (dd == ldd)
                {
                    lddoptions.Add(devname);
                    ldddates.Add(date);
                    lddowners.Add(owner);
                    lddcats.Add(cat);
                    lddicons.Add(icon2.ToString());
                    lddids.Add(id);
                }
                else
                {
                    sddoptions.Add(devname);
                    sdddates.Add(date);
                    sddowners.Add(owner);
                }

                devname = "";
                date = "";
                owner = "";
                id = "";
                cat = "";
                icon2 = new StringBuilder(100000);
                // Field counter goes back to the name for the next record.
                f = 0;
            }
            else if (s[i] == '%')
            {
                f++;
            }
            else
            {
                switch (f)
                {
                    case 0:
                        devname += s[i];
                        break;
                    case 1:
                        date += s[i];
                        break;
                    case 2:
                        owner += s[i];
                        break;
                    case 3:
                        id += s[i];
                        break;
                    case 4:
                        cat += s[i];
                        break;
                    case 5:
                        icon2.Append(s[i]);
                        break;
                }
            }
        }

        // A last record without a trailing ';' is kept only if its name is not empty; this also
        // means an empty list string adds no options.
        if (dd == ldd)
        {

            if (devname.Length > 0)
            {
                lddoptions.Add(devname);
                ldddates.Add(date);
                lddowners.Add(owner);
                lddcats.Add(cat);
                lddicons.Add(icon2.ToString());
                lddids.Add(id);
            }

            dd.AddOptions(lddoptions);
            pleaseopendd = dd;
        }

        else
        {
            if (devname.Length > 0)
            {
                sddoptions.Add(devname);
                sdddates.Add(date);
                sddowners.Add(owner);
            }

            dd.AddOptions(sddoptions);
            pleaseopendd = dd;
        }

        // The load button follows whether the dropdown has options; for the load dropdown the
        // first entry is then applied through lddvaluechange.
        this.fileloadok.SetActive((dd.options.Count > 0) ? true : false);

        if ((dd.options.Count > 0) && (dd == ldd))
        {
            lddvaluechange();
        }
    }

    /// <summary>
    /// Enables the load button only when a file name is typed.
    /// </summary>
    public void loadfilenamechange()
    {
        if (filename.text.Length == 0)
        {
            this.fileloadok.SetActive(false);
            return;
        }

        this.fileloadok.SetActive(true);
    }

    /// <summary>
    /// Copies the chosen entry's name, up to the first tab, into the filename field and stores its
    /// icon. The delete button shows only for entries owned by the logged-in user, and stays hidden
    /// when the user's status starts with "5" or "6".
    /// </summary>
    public void lddvaluechange()
    {
        if (ldd.value < 0)
        {
            return;
        }

        string entryname = lddoptions[ldd.value];
        int idx = entryname.IndexOf("\t");
        if (idx >= 0)
        {
            entryname = entryname.Substring(0, idx);
        }
        filename.text = entryname;
        icon = lddicons[ldd.value];
        loadfilenamechange();
        pleaseopendd = ldd;

        if (lddowners[ldd.value] == login.talsarouserid)
        {
            if ((login.talsarouserstatus.Substring(0, 1) == "5") || (login.talsarouserstatus.Substring(0, 1) == "6"))
            {
                deletebutton.SetActive(false);
            }
            else
            {
                deletebutton.SetActive(true);
            }
        }
        else
        {
            deletebutton.SetActive(false);
        }
    }

    /// <summary>
    /// Parallel lists indexed by dropdown option index; toddfilelist replaces each set together so
    /// the indexes stay aligned.
    /// </summary>
    private List<string> lddoptions = new List<string>();
    private List<string> sddoptions = new List<string>();
    private List<string> ldddates = new List<string>();
    private List<string> sdddates = new List<string>();
    private List<string> lddowners = new List<string>();
    private List<string> sddowners = new List<string>();
    private List<string> lddcats = new List<string>();
    private List<string> lddicons = new List<string>();
    private List<string> lddids = new List<string>();

    /// <summary>
    /// Name of the last save that savedevice accepted; save puts it back into the save name field.
    /// </summary>
    string lastsavedevicefilename = "";

    /// <summary>
    /// Polls the xyz request phases, runs the deferred actions and countdowns, and keeps the
    /// frame-time average. Each phase is set back to 0 before its answer is read, so a reply is
    /// handled only once.
    /// </summary>
    private void Update()
    {

        // phase25 at 3 means the delete reply is ready; an answer starting with "*OKI" counts as
        // success.
        if (xyz.phase25 == 3)
        {
            xyz.phase25 = 0;
            if ((xyz.answer25 != null) && (xyz.answer25.Length >= 4) && (xyz.answer25.Substring(0, 4) == "*OKI"))
            {
                this.showmsg(this.msgs[MSG_DELETEOK], 2, "");
            }
            else
            {
                this.showmsg(this.msgs[MSG_DELETEERR], 2, "");
            }
        }

        if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1 && !interactdisabled)
        {
            toolbox2.SetActive(true);
        }
        else
        {
            toolbox2.SetActive(false);
        }

        // Runs once on the first Update: subscribes to selection, spawn and tree events, builds a
        // copy of the current culture with '.' as decimal separator, and hooks each gizmo's drag
        // events.
        if (pleaseinitapp)
        {
            pleaseinitapp = false;

            MonoSingleton<RTObjectSelection>.Get.Changed += OnSelectionChanged;
            MonoSingleton<RTPrefabLibDb>.Get.PrefabSpawned += prefabspawned;
            customCulture = (System.Globalization.CultureInfo)System.Threading.Thread.CurrentThread.CurrentCulture.Clone();
            customCulture.NumberFormat.NumberDecimalSeparator = ".";
            DeviceTree.option.itemSelectEvent.AddListener(FromTreeSelect);
            // During a drag, change refreshes the inspector; at drag end, endchange is called.
            moveGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.MoveGizmo);
            if (moveGizmo != null)
            {
                moveGizmo.PostDragEnd += endchange;
                moveGizmo.PostDragUpdate += change;
            }
            universalGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo);
            if (universalGizmo != null)
            {
                universalGizmo.PostDragEnd += endchange;
                universalGizmo.PostDragUpdate += change;
            }
            rotationGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.RotationGizmo);
            if (rotationGizmo != null)
            {
                rotationGizmo.PostDragEnd += endchange;
                rotationGizmo.PostDragUpdate += change;
            }
            scaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ScaleGizmo);
            if (scaleGizmo != null)
            {
                scaleGizmo.PostDragEnd += endchange;
                scaleGizmo.PostDragUpdate += change;
            }
            boxScaleGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.BoxScaleGizmo);
            if (boxScaleGizmo != null)
            {
                boxScaleGizmo.PostDragEnd += endchange;
                boxScaleGizmo.PostDragUpdate += change;
            }
            universalGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.UniversalGizmo);
            if (universalGizmo != null)
            {
                universalGizmo.PostDragEnd += endchange;
                universalGizmo.PostDragUpdate += change;
            }
            extrudeGizmo = MonoSingleton<RTObjectSelectionGizmos>.Get.GetGizmoById(ObjectSelectionGizmoId.ExtrudeGizmo);
            if (extrudeGizmo != null)
            {
                extrudeGizmo.PostDragEnd += endchange;
                extrudeGizmo.PostDragUpdate += change;
            }
        }

        // Waits until the saving message has slid in before running dosave.
        if (pleasedosave)
        {
            if (msgphase != 0)
            {
                pleasedosave = false;
                this.dosave();
            }
        }

        // Keeps the file dropdown open by calling Show whenever it has collapsed, then writes
        // translated names and dates into each item's "filename" and "date" labels. Item ii is
        // read at child 1 + ii of Content, so the first child is skipped. The count checks guard
        // against lists shorter than the options.
        if (pleaseopendd)
        {
            if (!pleaseopendd.IsExpanded)
            {
                pleaseopendd.Show();
                UnityEngine.Transform listroot = pleaseopendd.gameObject.transform.Find("Dropdown List");
                if (listroot)
                {
                    UnityEngine.Transform viewport = listroot.Find("Viewport");
                    if (viewport)
                    {
                        UnityEngine.Transform content = viewport.Find("Content");
                        if (content)
                        {
                            int ii;
                            for (ii = 0; ii < pleaseopendd.options.Count; ii++)
                            {
                                UnityEngine.Transform item = content.GetChild(1 + ii);

                                if (item)
                                {
                                    UnityEngine.Transform filenametr = item.Find("filename");
                                    if (filenametr)
                                    {
                                        TMP_Text label = filenametr.GetComponent<TMP_Text>();
                                        if (label)
                                        {
                                            if ((pleaseopendd == ldd) && (ldddates.Count > ii))
                                            {
                                                label.text = talsaromain.tolanguagespecific(lddoptions[ii]);
                                            }
                                            if ((pleaseopendd == sdd) && (sdddates.Count > ii))
                                            {
                                                label.text = talsaromain.tolanguagespecific(sddoptions[ii]);
                                            }
                                        }
                                    }

                                    UnityEngine.Transform datetr = item.Find("date");
                                    if (datetr)
                                    {
                                        TMP_Text label = datetr.GetComponent<TMP_Text>();
                                        if (label)
                                        {
                                            if ((pleaseopendd == ldd) && (ldddates.Count > ii))
                                            {
                                                label.text = ldddates[ii];
                                            }
                                            if ((pleaseopendd == sdd) && (sdddates.Count > ii))
                                            {
                                                label.text = sdddates[ii];
                                            }
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
        }

        // phase20 at 3 means the device list reply is ready. Its first five characters, "*OKI*",
        // are stripped before parsing, and the list fills the save dropdown when the save dialog
        // is open, otherwise the load dropdown.
        if (xyz.phase20 == 3)
        {
            xyz.phase20 = 0;
            if ((this.xyz.answer20 != null) && (this.xyz.answer20.Length >= 5) && (this.xyz.answer20.Substring(0, 5) == "*OKI*"))
            {
                Debug.Log("devices list loaded from sever in " + (Environment.TickCount - startloadlisttime).ToString() + " ms, " + this.xyz.answer20.Length.ToString() + " bytes");
                this.showmsg(this.msgs[MSG_LOADOK], 1, "");

                if (this.filesavedlg.activeInHierarchy)
                {
                    toddfilelist(ref sdd, this.xyz.answer20.Substring(5));

                    // An empty save name is filled with the first listed name.
                    if ((filename2.text.Length == 0) && (sddoptions.Count > 0))
                    {
                        filename2.text = sddoptions[0];
                    }

                    sdd.enabled = true;
                }
                else
                {
                    toddfilelist(ref ldd, this.xyz.answer20.Substring(5));
                    ldd.enabled = true;
                }

            }
            else
            {
                this.showmsg(this.msgs[MSG_LOADERR], 2, "");
            }
        }

        // Counts down from 2, so inspection happens on the second Update after it is requested.
        if (pleaseinspectoneobject != null)
        {
            pleaseinspectoneobjectcount--;
            if (pleaseinspectoneobjectcount == 0)
            {
                List<GameObject> L = new List<GameObject>();
                L.Add(pleaseinspectoneobject);
                pleaseinspectoneobject = null;
                inspector.inspect(L);
            }
        }

        // Runs coldstart and then saveinitial on every registered subsystem; the initialize block
        // below runs in the same Update, after it.
        if (pleasecoldstart > 0)
        {
            pleasecoldstart--;
            if (pleasecoldstart == 0)
            {
                for (int i = 0; i < mdevices.Count; i++)
                {
                    msubsystem o = mdevices[(int)i].o.GetComponent<msubsystem>();
                    if (o)
                    {
                        o.coldstart();
                        o.saveinitial();
                    }
                }
            }
        }

        if (pleaseinitialize > 0)
        {
            pleaseinitialize--;
            if (pleaseinitialize == 0)
            {
                for (int i = 0; i < mdevices.Count; i++)
                {
                    msubsystem o = mdevices[(int)i].o.GetComponent<msubsystem>();
                    if (o)
                    {
                        o.initialize();
                    }
                }
            }
        }

        // When the countdown reaches zero, spawned() runs on the new object. A negative result
        // shows and logs its error message, removes the object, hides the gizmos and clears the
        // inspector.
        if (initspawned)
        {
            initspawnedcount--;
            if (initspawnedcount == 0)
            {
                msubsystem o = initspawned.GetComponent<msubsystem>();

                string errormsg;
                if (o)
                {
                    if (o.spawned(out errormsg) < 0)
                    {
                        Debug.LogError(errormsg);
                        EasyMessageBox.Show(errormsg, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                        deletethisobject(initspawned);
                        hidegizmos();
                        inspector.clearinspector();
                    }
                }

                initspawned = null;
            }
        }

        // Sends a session check at most once every 60 seconds.
        if (Environment.TickCount > validatesessiontime)
        {
            validatesessiontime = Environment.TickCount + 60000;
            xyz.sessionvalidatexyz();
        }

        // phase18 at 3 means the save reply is ready; an answer starting with "*OKI" counts as
        // success.
        if (xyz.phase18 == 3)
        {
            xyz.phase18 = 0;
            if ((this.xyz.answer18 != null) && (this.xyz.answer18.Length >= 4) && (this.xyz.answer18.Substring(0, 4) == "*OKI"))
            {
                this.showmsg(this.msgs[MSG_SAVEOK], 2, "");
            }
            else
            {
                this.showmsg(this.msgs[MSG_SAVEERR], 2, "");
            }
        }

        // phase19 at 4 means device data has arrived. The data is decompressed, turned into
        // objects, and each object with an msubsystem is registered. A parent is looked up only
        // among entries added by this load, so a parent listed after its child, or not registered,
        // leaves the entry at -1.
        if (xyz.phase19 == 4)
        {
            xyz.phase19 = 0;
            if ((this.xyz.data19 != null) && (this.xyz.data19.Length != 0))
            {
                int res = -1;
                Debug.Log("data loaded from sever in " + (Environment.TickCount - startloadtime).ToString() + " ms, " + this.xyz.data19.Length.ToString() + " bytes");
                startloadtime = Environment.TickCount;
                byte[] bdata2 = StringCompressor.Decompress(this.xyz.data19);
                if (bdata2 != null)
                {
                    Debug.Log("data decompressed in " + (Environment.TickCount - startloadtime).ToString() + " ms");
                    List<GameObject> l = lands.bytestoobjects(bdata2);
                    res = 0;
                    int oldcount = mdevices.Count;
                    for (int i = 0; i < l.Count; i++)
                    {
                        msubsystem o = l[i].GetComponent<msubsystem>();
                        if (o)
                        {
                            mdevice md;
                            md.o = l[i];
                            md.parent = -1;
                            if (l[i].transform.parent != null)
                            {
                                for (int j = oldcount; j < mdevices.Count; j++)
                                {
                                    if (mdevices[j].o == l[i].transform.parent.gameObject)
                                    {
                                        md.parent = j;
                                        break;
                                    }
                                }
                            }
                            mdevices.Add(md);
                        }
                    }

                    // The icon is a compressed hex string with six characters per pixel, red,
                    // green and blue, and alpha is always 255; for example "FF8000" gives (255,
                    // 128, 0, 255). The texture is 100 by 100, so a full icon is 10000 pixels,
                    // that is 60000 hex characters.
                    if ((icon != null) && (icon.Length > 0))
                    {
                        string iconhex = StringCompressor.DecompressString(icon);
                        int ll = iconhex.Length;
                        Color32[] px = new Color32[ll / 6];
                        for (int i = 0; i < ll; i += 6)
                        {
                            byte r = Convert.ToByte(iconhex.Substring(i, 2), 16);
                            byte g = Convert.ToByte(iconhex.Substring(i + 2, 2), 16);
                            byte b = Convert.ToByte(iconhex.Substring(i + 4, 2), 16);
                            px[i / 6] = new Color32(r, g, b, 255);
                        }
                        subbasicbody.vignette = new Texture2D(100, 100);
                        subbasicbody.vignette.SetPixels32(px);
                        subbasicbody.vignette.Apply();
                    }
                    else
                    {
                        subbasicbody.vignette = null;
                    }
                    refreshtree();
                    pleasecoldstart = 1;
                    pleaseinitialize = 1;
                }

                // res stays -1 only when decompression returns null.
                if (res < 0)
                {
                    this.showmsg(this.msgs[MSG_LOADERR], 2, "");
                }
                else
                {
                    this.showmsg(this.msgs[MSG_LOADOK], 1, "");
                }
            }
            else
            {
                this.showmsg(this.msgs[MSG_LOADERR], 2, "");
            }
        }

        // Exponential average of unscaled frame time with weight 0.1 on each new sample; for
        // example an average of 0.020 and a frame of 0.030 give 0.021. OnGUI displays it.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    /// <summary>
    /// Blocks camera input and click selection and hides the panels; interactdisabled also keeps
    /// Update from showing toolbox2 again.
    /// </summary>
    public void disablesceneinteract()
    {
        interactdisabled = true;
        MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = false;
        inspect.SetActive(false);
        toolbox.SetActive(false);
        toolbox2.SetActive(false);
        library.SetActive(false);
        MonoSingleton<RTObjectSelection>.Get.Settings.CanClickSelect = false;
    }

    /// <summary>
    /// Shows toolbox2 again only when exactly one object is selected.
    /// </summary>
    public void enablesceneinteract()
    {
        interactdisabled = false;
        MonoSingleton<RTFocusCamera>.Get.Settings.CanProcessInput = true;
        inspect.SetActive(true);
        toolbox.SetActive(true);
        if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1)
        {
            toolbox2.SetActive(true);
        }
        library.SetActive(true);
        MonoSingleton<RTObjectSelection>.Get.Settings.CanClickSelect = true;
    }

    /// <summary>
    /// Clears the scene and requests the device named in the filename field; the data is handled
    /// when phase19 reaches 4.
    /// </summary>
    public void loading()
    {

        clear();

        fileloaddlg.SetActive(false);
        enablesceneinteract();
        this.showmsg(this.msgs[MSG_LOADING], 120, language.gettranslation("Chargement du système"));
        startloadtime = Environment.TickCount;
        this.xyz.loaddevice(filename.text, -1);
        filename.text = "";
    }

    /// <summary>
    /// Returns the root objects carrying an msubsystem, leaving out objects tagged
    /// "forzerialization". The result is in the reverse order of the array FindObjectsOfType
    /// returns.
    /// </summary>
    private List<GameObject> gettopdevices()
    {
        msubsystem[] mm = UnityEngine.Object.FindObjectsOfType<msubsystem>();
        List<GameObject> ll = new List<GameObject>();
        if (mm.Length != 0)
        {
            for (int i = mm.Length - 1; i >= 0; i--)
            {
                if ((mm[i].gameObject.transform.parent == null) && (mm[i].gameObject.tag != "forzerialization"))
                {
                    ll.Add(mm[i].gameObject);
                }
            }
        }
        return (ll);
    }

    /// <summary>
    /// Destroys the root devices together with their children, empties mdevices and the tree, and
    /// clears the selection and the vignette.
    /// </summary>
    public void clear()
    {
        subbasicbody.vignette = null;
        List<GameObject> l = gettopdevices();
        for (int i = l.Count - 1; i >= 0; i--)
        {
            Destroy(l[i]);
        }

        mdevices = new List<mdevice>();
        refreshtree();
        MonoSingleton<RTObjectSelection>.Get.ClearSelection();
    }

    /// <summary>
    /// Serializes the root devices, compresses the bytes, and sends them with the category of the
    /// first root's midevice and the icon. A zero return from savedevice only means the request was
    /// sent; the final result is read from phase18. Only local failures show the error message
    /// here.
    /// </summary>
    public void dosave()
    {
        int ok = 0;

        List<GameObject> gr = gettopdevices();
        if (gr.Count > 0)
        {
            byte[] data = lands.objectstobytes(gr);
            if (data != null)
            {
                byte[] bdata = StringCompressor.Compress(data);
                if (bdata != null)
                {
                    midevice d = gr[0].GetComponent<midevice>();
                    string catname = "";
                    if (d)
                    {
                        catname = d.catname;
                    }

                    string icon = "";
                    if (subbasicbody.vignette)
                    {
                        Color32[] pixels = subbasicbody.vignette.GetPixels32();
                        // The builder starts with one space per output character so each pixel can
                        // be written by index; this encoding is the reverse of the one decoded
                        // after a load.
                        icon = new string(' ', pixels.Length * 6);
                        StringBuilder sb = new StringBuilder(icon, pixels.Length * 6);
                        icon = "";
                        for (int i = 0; i < pixels.Length; i++)
                        {
                            string s = pixels[i].r.ToString("X2");
                            sb[i * 6 + 0] = s[0];
                            sb[i * 6 + 1] = s[1];
                            s = pixels[i].g.ToString("X2");
                            sb[i * 6 + 2] = s[0];
                            sb[i * 6 + 3] = s[1];
                            s = pixels[i].b.ToString("X2");
                            sb[i * 6 + 4] = s[0];
                            sb[i * 6 + 5] = s[1];
                        }
                        icon = StringCompressor.CompressString(sb.ToString());
                    }

                    if (this.xyz.savedevice(filename2.text, catname, icon, bdata) == 0)
                    {
                        lastsavedevicefilename = filename2.text;
                        ok = 1;
                    }
                }
            }
        }
        if (ok != 1)
        {
            this.showmsg(this.msgs[MSG_SAVEERR], 2, "");
        }
    }

    /// <summary>
    /// Animates the message panel. Phase 0 raises it 10 units per step until posmsg reaches the
    /// panel height; a height of 45 takes five steps, to 50. Phase 1 waits for the deadline or for
    /// a pending message. Phase 2 lowers it back to 0, restores interaction and promotes any
    /// pending message, which then starts at phase 0.
    /// </summary>
    private void FixedUpdate()
    {
        if (msg)
        {
            RectTransform rt = msg.GetComponent<RectTransform>();
            switch (msgphase)
            {
                case 0:
                    disablesceneinteract();
                    if (posmsg == 0)
                    {
                        msg.SetActive(true);
                    }
                    if (posmsg < rt.rect.height)
                    {
                        posmsg += 10;
                        rt.position = new Vector3(rt.position.x, rt.position.y + 10);
                    }
                    else
                    {
                        msgphase++;
                    }
                    break;
                case 1:
                    if ((msgtime <= Environment.TickCount) || (pleaseshowmsg != null))
                    {
                        msgphase++;
                    }
                    break;
                case 2:
                    if (posmsg > 0)
                    {
                        posmsg -= 10;
                        msg.GetComponent<RectTransform>().position = new Vector3(rt.position.x, rt.position.y - 10);
                        if (posmsg <= 0)
                        {
                            enablesceneinteract();
                            posmsg = 0;
                            msg.SetActive(false);
                            this.msg = null;

                            msgphase = 0;

                            if (pleaseshowmsg != null)
                            {
                                msg = pleaseshowmsg;
                                msgtime = Environment.TickCount + (int)(pleaseshowmsgduration * 1000);
                                pleaseshowmsg = null;
                                UnityEngine.UI.Text t = msg.GetComponentInChildren<UnityEngine.UI.Text>();
                                if (t)
                                {
                                    t.text = pleaseshowmsginfos;
                                }
                            }
                        }
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Saves each subsystem's state before starting it so stop can restore it; the autoSimulation
    /// check makes a second call do nothing.
    /// </summary>
    public void play()
    {
        if (!Physics.autoSimulation)
        {
            for (int i = 0; i < mdevices.Count; i++)
            {
                msubsystem o = mdevices[(int)i].o.GetComponent<msubsystem>();
                if (o)
                {
                    o.saveinitial();
                    o.play();
                }
            }
            Physics.autoSimulation = true;
            playing.SetActive(true);
            stopped.SetActive(false);
        }
    }

    /// <summary>
    /// Turns physics stepping off first, then restores and stops each subsystem.
    /// </summary>
    public void stop()
    {
        if (Physics.autoSimulation)
        {
            Physics.autoSimulation = false;
            for (int i = 0; i < mdevices.Count; i++)
            {
                msubsystem o = mdevices[(int)i].o.GetComponent<msubsystem>();
                if (o)
                {
                    o.restore();
                    o.stop();
                }
            }
            playing.SetActive(false);
            stopped.SetActive(true);
        }
    }

    /// <summary>
    /// Removes the object's entry and then, recursively, its children from last to first.
    /// </summary>
    private static void removeonesubdevice(GameObject o)
    {
        int i;
        for (i = 0; i < mdevices.Count; i++)
        {
            if (mdevices[i].o == o)
            {
                mdevices.RemoveAt(i);
                // Parent indexes above the removed slot move down one so they still name the same
                // entry. For example, with entries A(-1), B(-1), C(1), removing A at 0 changes C's
                // parent from 1 to 0, which is B again.
                for (int j = 0; j < mdevices.Count; j++)
                {
                    mdevice d = mdevices[j];
                    if (d.parent > i)
                    {
                        d.parent--;
                        mdevices[j] = d;
                    }
                }
                break;
            }
        }
        for (i = o.transform.childCount - 1; i >= 0; i--)
        {
            removeonesubdevice(o.transform.GetChild(i).gameObject);
        }
        Destroy(selectedObjects[0]);
    }

    /// <summary>
    /// Deletes the single selected object and its subtree from mdevices, rebuilds the tree and
    /// clears the selection; deleting an object with a midevice also drops the icon.
    /// </summary>
    public void deleteitem()
    {
        selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (selectedObjects.Count == 1)
        {
            if (selectedObjects[0].GetComponent<midevice>())
            {
                subbasicbody.vignette = null;
            }

            removeonesubdevice(selectedObjects[0]);
            refreshtree();
            MonoSingleton<RTObjectSelection>.Get.ClearSelection();
        }
    }

    /// <summary>
    /// After normalizing the mesh, the object is inspected two frames later and its state is saved
    /// as the one stop restores.
    /// </summary>
    public void normalize()
    {
        selectedObjects = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (selectedObjects.Count == 1)
        {
            meshutils.normalize(selectedObjects[0]);
            pleaseinspectoneobject = selectedObjects[0];
            pleaseinspectoneobjectcount = 2;
            msubsystem o = selectedObjects[0].GetComponent<msubsystem>();
            if (o)
            {
                o.saveinitial();
            }
        }
    }

    /// <summary>
    /// Loads the scene at build index 2.
    /// </summary>
    public void quit()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
    }

    /// <summary>
    /// The load dropdown stays disabled until the list reply arrives; Update fills and re-enables
    /// it when phase20 reaches 3.
    /// </summary>
    public void load()
    {
        ldd.enabled = false;
        this.showmsg(this.msgs[MSG_LOADING], 120, language.gettranslation("Chargement de la liste des systèmes"));
        this.xyz.getdeviceslist(login.talsarouserid, true);
        startloadlisttime = Environment.TickCount;
        this.fileloaddlg.SetActive(true);
        disablesceneinteract();
    }

    public void loadok()
    {
        this.loading();
        this.fileloaddlg.SetActive(false);
        this.enablesceneinteract();
    }

    /// <summary>
    /// Clearing pleaseopendd stops Update from re-opening the dropdown.
    /// </summary>
    public void loadcancel()
    {
        this.fileloaddlg.SetActive(false);
        this.enablesceneinteract();
        this.pleaseopendd = null;
    }

    /// <summary>
    /// The save itself is deferred through pleasedosave so it runs only after the saving message is
    /// fully shown.
    /// </summary>
    public void saveok()
    {
        this.showmsg(this.msgs[MSG_SAVING], 120, language.gettranslation("Enregistrement du système"));
        pleasedosave = true;
        this.filesavedlg.SetActive(false);
        this.enablesceneinteract();
        this.pleaseopendd = null;
    }

    /// <summary>
    /// Opens the save dialog and requests the device list that fills the save dropdown; the name
    /// field is set to the last accepted save name.
    /// </summary>
    public void save()
    {
        sdd.enabled = false;
        this.xyz.getdeviceslist(login.talsarouserid, true);
        this.showmsg(this.msgs[MSG_LOADING], 120, language.gettranslation("Chargement de la liste des systèmes"));
        startloadlisttime = Environment.TickCount;
        this.filesavedlg.SetActive(true);
        disablesceneinteract();
        this.filesaveok.SetActive((filename2.text.Length > 0) ? true : false);
        filename2.text = lastsavedevicefilename;
    }

    public void savecancel()
    {
        this.filesavedlg.SetActive(false);
        this.enablesceneinteract();
        this.pleaseopendd = null;
    }

    /// <summary>
    /// Copies the chosen name, up to the first tab, into the save name field and checks it.
    /// </summary>
    public void sddvaluechange()
    {
        if (sdd.value < 0)
        {
            return;
        }

        string entryname = sddoptions[sdd.value];
        int idx = entryname.IndexOf("\t");
        if (idx >= 0)
        {
            entryname = entryname.Substring(0, idx);
        }

        filename2.text = entryname;
        savefilenamechange();
        pleaseopendd = sdd;
    }

    /// <summary>
    /// The save button is disabled for an empty name or one containing any forbidden character; ';'
    /// among them is the record separator that toddfilelist splits on.
    /// </summary>
    public void savefilenamechange()
    {
        char[] forbidden = { '*', '{', '}', '\'', '"', ';' };

        if (filename2.text.IndexOfAny(forbidden) >= 0)
        {
            this.filesaveok.SetActive(false);
            return;
        }

        if (filename2.text.Length == 0)
        {
            this.filesaveok.SetActive(false);
            return;
        }

        this.filesaveok.SetActive(true);
    }

    void endchange(Gizmo gizmo, int handleId)
    {
        if (Physics.autoSimulation)
        {
        }
    }
    /// <summary>
    /// Refreshes the inspector while one object is dragged with a gizmo.
    /// </summary>
    void change(Gizmo gizmo, int handleId)
    {
        List<GameObject> l = MonoSingleton<RTObjectSelection>.Get.SelectedObjects;
        if (l.Count == 1)
        {
            inspector.inspect(l);
        }
    }

    /// <summary>
    /// Makes the universal gizmo active and turns off the move, scale and rotation gizmos.
    /// </summary>
    void universal()
    {
        activeGizmo = universalGizmo;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(true);
        rotationGizmo.SetEnabled(false);
    }

    /// <summary>
    /// Turns off the move, scale, universal and rotation gizmos and clears the active gizmo.
    /// </summary>
    void hidegizmos()
    {
        activeGizmo = null;
        moveGizmo.SetEnabled(false);
        scaleGizmo.SetEnabled(false);
        universalGizmo.SetEnabled(false);
        rotationGizmo.SetEnabled(false);
    }

    /// <summary>
    /// Copies a registered object that has a parent, placing the copy under the same parent; the
    /// new entry reuses the original's parent index.
    /// </summary>
    public void duplicate()
    {
        if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1)
        {
            if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].transform.parent != null)
            {
                for (int i = 0; i < mdevices.Count; i++)
                {
                    if (mdevices[i].o == MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0])
                    {
                        GameObject copy = (GameObject)GameObject.Instantiate(MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0], MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].transform.parent);
                        mdevice newd = mdevices[i];
                        newd.o = copy;
                        mdevices.Add(newd);
                        refreshtree();
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Focuses the camera on the bounding box of the current selection.
    /// </summary>
    public void fittoview()
    {
        MonoSingleton<RTFocusCamera>.Get.Focus(MonoSingleton<RTObjectSelection>.Get.GetWorldAABB());
    }

    /// <summary>
    /// Merges the selected object with its children when it carries a subgeometrycustom.
    /// </summary>
    public void mergewithsubobjects()
    {
        if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count == 1)
        {
            subgeometrycustom o = MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0].GetComponent<subgeometrycustom>();
            if (o)
            {
                o.mergewithchild(MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0]);
            }
        }
    }

    /// <summary>
    /// Draws frame time and frame rate at the top left with a font one hundredth of the screen
    /// height; at 1080 pixels the strip is 21 high and the font size 10. When the heap grows more
    /// than 2 MB past the last reading, for example from 50 to 53, a collection is forced on each
    /// of the next 20 calls and the post-collection size becomes the new reading.
    /// </summary>
    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;
        GUIStyle st = new GUIStyle();

        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        st.alignment = TextAnchor.UpperLeft;
        st.fontSize = h * 2 / 200;

        st.normal.textColor = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);

        int heapsi = (int)(GC.GetTotalMemory(false) / 1000000);
        if (heapsi > maxheap + 2)
        {
            collectcount = 20;
        }

        if (collectcount > 0)
        {
            collectcount--;
            ncollect++;
            GC.Collect();
            maxheap = (int)(GC.GetTotalMemory(false) / 1000000);
            heapsi = maxheap;
        }

        maxheap = heapsi;

        GUI.Label(rect, text, st);
    }

    /// <summary>
    /// Number of forced collections still to run, and a running total of those done.
    /// </summary>
    private int collectcount = 0;
    private int ncollect = 0;
    private float deltaTime = 0.0f;
}
