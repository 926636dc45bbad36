/*
 * Shows and edits a table of sub-accounts belonging to the logged-in account. It asks a server
 * endpoint for the list, builds one row of input fields and buttons per entry, and sends add,
 * update, delete, delete-all and filter requests. Each request string is packed by CryptString
 * into the "r" query parameter and sent by a coroutine. The coroutine stores the decoded reply in
 * a per-operation answer field and sets that operation's phase to 3; Update polls those phases
 * every frame and shows a message or rebuilds the table. The static GOS grid and the add queues
 * are shared with the static import and export callbacks; Update drains the queue that doimport
 * fills, one add request at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using XenStudio.UI;



/// <summary>
/// Unity calls Start once and then Update every frame; all server replies reach the UI only through
/// that Update polling.
/// </summary>
public class mainscript : MonoBehaviour
{
    /// <summary>
    /// Parent of the row objects; reset destroys all its children, and the list handler sets its
    /// height to 32 units per server line.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// Holds one header field per column from createcols; updatecoltitlepos lines header i up with
    /// cell i of the first row.
    /// </summary>
    public GameObject colcontent;
    public GameObject colnamemodel;
    public GameObject linemodel;
    public GameObject ifmodel;
    /// <summary>
    /// Stays false until the first Update, which sets it and requests the initial list, so the list
    /// is never requested from Start.
    /// </summary>
    private bool logged;
    /// <summary>
    /// Receives the string that Start builds with xyz.CryptString from the account name and last
    /// password.
    /// </summary>
    public InputField subuserscode;
    public xyz xyz;

    /// <summary>
    /// Set to 1 while a queued import add is waiting for its reply; Update sends the next queued
    /// entry only when it is back to 0. It is static because the static doimport resets it.
    /// </summary>
    private static int addinprogress = 0;

    /// <summary>
    /// Parallel queues filled by doimport, with index 0 being the entry currently sent; they are
    /// always added to and removed from together, so their counts stay equal.
    /// </summary>
    private static List<string> addnames;
    private static List<string> addpasswords;

    public GameObject loading;
    public GameObject licensemodel;

    /// <summary>
    /// Grid of rows+1 by 7 objects built from a successful list reply: columns 0-5 are input
    /// fields, column 6 is the button block, and the last row is the blank row for a new entry.
    /// reset sets it back to null, and it is static so doexport can read it.
    /// </summary>
    public static GameObject[,] GOS=null;
    /// <summary>
    /// Server id, the first field of each list line, indexed by row; it has no slot for the blank
    /// entry row. updatesubuser and deletesubuser take their id from here.
    /// </summary>
    private string[] ids = null;
    /// <summary>
    /// Frame countdown set to 10 when a list reply is handled; the fields are filled only when it
    /// reaches 0, so filling happens ten Update calls after the row objects are created.
    /// </summary>
    private int pleasefill = 0;

    public InputField filter;


    /// <summary>
    /// These four statics are set by onseeclick just before scene 3 loads; static fields keep their
    /// values across a scene load.
    /// </summary>
    public static string pleaseopensubusername = null;
    public static string pleaseopensubuserid = null;
    public static string pleaseopensceneid = null;
    public static string pleaseopensubusedchallenge = null;


    /// <summary>
    /// Button block with validate and delete buttons, used for normal rows and for the blank entry
    /// row.
    /// </summary>
    public GameObject buttonsemodel;
    /// <summary>
    /// Button block with a single open button, used for existing rows whose second field is empty.
    /// </summary>
    public GameObject buttonsemodel2;


    /// <summary>
    /// While true, Update returns at once and does no polling at all.
    /// </summary>
    private bool inlogin = false;

    /// <summary>
    /// Shows the name currently being imported; it is visible while the import queue is being
    /// worked through.
    /// </summary>
    public Text Immporting = null;

    /// <summary>
    /// One column: its header text and its width in pixels. The width also sets each cell's
    /// LayoutElement width and the header's x offset.
    /// </summary>
    public struct data
    {
        public string title;
        public int cx;
    };

    /// <summary>
    /// Six columns; index j is also column j of GOS. The widths add up to 200+150+200+200+200+200 =
    /// 1150.
    /// </summary>
    private data[] datas = new data[] {
        new data {title= language.gettranslation("Nom"), cx=200},
        new data {title= language.gettranslation("Mot de passe"), cx=150},
        new data {title= language.gettranslation("Défi"), cx=200},
        new data {title= language.gettranslation("Dernier essai"), cx=200},
        new data {title= language.gettranslation("Nombre d'essais"), cx=200},
        new data {title= language.gettranslation("Niveau atteint"), cx=200}
    };


    /// <summary>
    /// Drops the grid and ids and destroys every row object, walking the children from last to
    /// first.
    /// </summary>
    void reset()
    {
        mainscript.GOS = null;
        this.ids = null;
        for (int i = content.transform.childCount - 1; i >= 0; i -= 1)
        {
            Destroy(content.transform.GetChild(i).gameObject);
        }
    }

    /// <summary>
    /// Creates the header fields from left to right, with each one starting where the previous one
    /// ended. For example, the second header is placed at x=200 and the third at 200+150=350. The
    /// pivot (0,0) makes anchoredPosition the header's bottom-left corner.
    /// </summary>
    void createcols()
    {
        int i = 0;
        float x=0;
        for (i = 0; i < datas.Length; i++)
        {
            GameObject go = Instantiate(colnamemodel, colcontent.transform);
            InputField txt = go.GetComponent<InputField>();
            go.SetActive(true);
            RectTransform r = go.GetComponent<RectTransform>();
            r.pivot = new Vector2(0,0);
            r.anchoredPosition = new Vector2(x, -15);
            r.sizeDelta= new Vector2(datas[i].cx, r.sizeDelta.y);
            // The title was already run through language.gettranslation when datas was
            // initialised, and is passed through talsaromain.tolanguagespecific2 here.
            txt.text = talsaromain.tolanguagespecific2(datas[i].title);
            x += datas[i].cx;
        }
    }


    /// <summary>
    /// Fills the code field and the headers only; the list request waits for the first Update.
    /// </summary>
    void Start()
    {
        // Joins the account name and the last password with a § separator before packing them.
        string combined = login.talsarousername + "§" + login.lastpassword;
        string s="";
        // Calls xyz's own CryptString overload with an extra numeric argument, not the
        // two-argument CryptString defined in this class.
        this.xyz.CryptString(combined, ref s, 12345);
        this.subuserscode.text = s;
        createcols();
        return;
    }




    /// <summary>
    /// Copies the world x of each of the first row's six cells onto the matching header, keeping
    /// the header's own y. It does nothing when there are no rows, or when the first row has fewer
    /// than seven children (six cells and the button block).
    /// </summary>
    void updatecoltitlepos()
    {
        int i;
        float x;

        if (this.content.transform.childCount == 0) {
            return; 
        }
        if (this.content.transform.GetChild(0).childCount < 7) {
            return; 
        }


        for (i = 0; i < 6; i++)
        {
            // Stops at the first missing child, which leaves any remaining headers where they
            // were.
            if (this.content.transform.GetChild(0).GetChild(i) == null) { break;  }
            x = this.content.transform.GetChild(0).GetChild(i).position.x;
            colcontent.transform.GetChild(i).position = new Vector3(x, colcontent.transform.GetChild(i).position.y);
        }
    }


    /// <summary>
    /// Listener for every cell. It finds the row through the dataref on the currently selected
    /// object and shows that row's validate button (GOS[line,6]), so any edit makes saving
    /// possible, including on the blank row where the button starts hidden.
    /// </summary>
    void IFonValueChanged(string s)
    {
        buts b = null;
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (go) { 
            dataref dr = go.GetComponent<dataref>();
            if (dr) { 
                if (GOS != null && GOS[dr.line,6])
                {
                    b = GOS[dr.line, 6].GetComponent<buts>();
                }
            }
        }
        if (b) {
            b.val.SetActive(true);
        }
    }

    /// <summary>
    /// Same effect as IFonValueChanged for a dropdown, whose dataref sits four parents above the
    /// selected object.
    /// </summary>
    void DDChanged(int v)
    {
        buts b = null;
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (go)
        {
            dataref dr = go.transform.parent.parent.parent.parent.gameObject.GetComponent<dataref>();
            if (dr)
            {
                if (GOS != null && GOS[dr.line, 6])
                {
                    b = GOS[dr.line, 6].GetComponent<buts>();
                }
            }
        }
        if (b)
        {
            b.val.SetActive(true);
        }
    }



    /// <summary>
    /// Clears the table, then requests either the full list or the list filtered by the filter
    /// field's text. The reply is handled later in Update once listphase reaches 3.
    /// </summary>
    public void refresh() {

        reset();
        if (filter.text.Length == 0)
        {
            this.getsubuserlist(login.talsarouserid);
        }
        else {
            this.getfiltereduserlist(login.talsarouserid, filter.text);
        }
    }


    /// <summary>
    /// Handler of the open button on rows with an empty second field. It records column 2 as the
    /// challenge and column 1 as the scene id, then walks up to the nearest row above with a
    /// non-empty name and takes that row's name and column 2. For example, if row 0 is the account
    /// "Ana" and rows 1-2 are its entries, clicking row 2 skips row 1, whose name is empty, and
    /// opens scene 3 with Ana. If no row above has a name, nothing is loaded.
    /// </summary>
    void onseeclick()
    {
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        int line = -1;
        if (go) {
            dataref d = go.transform.parent.GetComponent<dataref>();
            if (d) {
                line = d.line;
                // Set before any scene decision; it stays set even when the upward walk finds no
                // named row.
                talsaromainmenu.mode = 0;
                mainscript.pleaseopensubusedchallenge = GOS[line, 2].GetComponent<InputField>().text;
                mainscript.pleaseopensceneid = GOS[line, 1].GetComponent<InputField>().text;
                line--;
                while (line>=0)
                {
                    if (GOS[line, 0].GetComponent<InputField>().text.Length>0)
                    {
                        mainscript.pleaseopensubusername = GOS[line, 0].GetComponent<InputField>().text;
                        mainscript.pleaseopensubuserid = GOS[line, 2].GetComponent<InputField>().text;
                        SceneManager.LoadScene(3);
                        return;
                    }
                    line--;
                }
            }
        }
    }

    /// <summary>
    /// Handler of the validate button. It checks, in order, that the name is not empty, that no
    /// other row has exactly the same name (the comparison is case-sensitive), and that the
    /// password is not empty; the first failing check shows a message and stops. The blank last row
    /// becomes an add, and any other row becomes an update by its id.
    /// </summary>
    void onvalclick()
    {
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        int line = -1;
        if (go)
        {
            dataref d = go.transform.parent.GetComponent<dataref>();
            if (d)
            {
                line = d.line;
                string name = GOS[line, 0].GetComponent<InputField>().text;
                string password = GOS[line, 1].GetComponent<InputField>().text;
                if (name.Length < 1) {

                    EasyMessageBox.Show(language.gettranslation("La zone Nom ne peut pas être vide"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                            Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);

                    return;
                }
                // The upper bound leaves out the blank last row, so a name typed into the blank
                // row is compared against every existing row but never against itself.
                for (int i = 0; i < GOS.GetLength(0) - 1; i++) {
                    if (i != line) {
                        if (GOS[i, 0] && GOS[i, 0].GetComponent<InputField>() && GOS[i, 0].GetComponent<InputField>().text == name)
                        {
                            EasyMessageBox.Show(language.gettranslation("Ce nom existe déjà"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                                    Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                            return;
                        }
                    }
                }
                if (password.Length<1) {
                    EasyMessageBox.Show(language.gettranslation("La zone Mot de passe ne peut pas être vide"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                            Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                    return;
                }
                // Only the last grid row has no entry in ids, which is why it must go to
                // addsubuser and not to updatesubuser.
                if (line == GOS.GetLength(0) - 1) {
                    this.addsubuser(name, password);
                    return;
                }
                this.updatesubuser(this.ids[line], name, password);
            }
        }
    }

    /// <summary>
    /// Handler of the delete button. It asks for confirmation with the row's name, and only the Yes
    /// callback sends the delete. The lambda captures the line and reads ids[line] at the moment
    /// Yes is pressed.
    /// </summary>
    void ondelclick()
    {
        GameObject go = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        int line = -1;
        if (go)
        {
            dataref d = go.transform.parent.GetComponent<dataref>();
            if (d)
            {
                line = d.line;
                string name = GOS[line, 0].GetComponent<InputField>().text;
                EasyMessageBox.Show(language.gettranslation("Effacer définitivement l'utilisateur") + " " + GOS[line, 0].GetComponent<InputField>().text + " ?", null, null, null, false, null, language.gettranslation("Oui"), ()=> {
                                    this.deletesubuser(this.ids[line]);
                                }, null, language.gettranslation("Non"), null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            }
        }
    }


    /// <summary>
    /// Rewrites a "YYYY-MM-DD" string as "DD/MM/YYYY" by taking the characters at 8-9, 5-6 and 0-3.
    /// Only the length is checked, not the separators; input shorter than 10 characters returns
    /// null.
    /// </summary>
    private string fromsqldate(string s) {
        string res="";
        if (s.Length < 10) {
            return null; 
        }
        res = res + s.Substring(8, 2);
        res = res + "/";
        res = res + s.Substring(5, 2);
        res = res + "/";
        res = res + s.Substring(0, 4);
        return res;
    }

    /// <summary>
    /// Same rearrangement as fromsqldate, but everything from index 10 on (for example a time part)
    /// is kept after the date unchanged.
    /// </summary>
    private string fromsqldatetime(string s)
    {
        string res = "";
        if (s.Length < 10)
        {
            return null;
        }
        res = res + s.Substring(8, 2);
        res = res + "/";
        res = res + s.Substring(5, 2);
        res = res + "/";
        res = res + s.Substring(0, 4);
        res = res + s.Substring(10);
        return res;
    }

    /// <summary>
    /// Inverse of fromsqldate: "DD/MM/YYYY" becomes "YYYY-MM-DD". It returns null when the input is
    /// shorter than 10 characters or has no '/' at index 2 and index 5, and it drops any characters
    /// after index 9.
    /// </summary>
    private string tosqldate(string s)
    {
        string res = "";
        if (s.Length < 10)
        {
            return null;
        }
        if (s.Substring(2, 1) != "/")
        {
            return null;
        }
        if (s.Substring(5, 1) != "/")
        {
            return null;
        }
        res = res + s.Substring(6, 4);
        res = res + "-";
        res = res + s.Substring(3, 2);
        res = res + "-";
        res = res + s.Substring(0, 2);
        return res;
    }




    /// <summary>
    /// Polling loop run every frame. In order, it does the initial refresh, starts the next queued
    /// import add, counts down the fill delay, and then handles any reply whose phase is 3. The
    /// list reply is handled last because it rebuilds the grid.
    /// </summary>
    void Update()
    {
        int i, j;
        if (inlogin) { 
            return;
        }
        if (!this.logged) {
            this.logged = true;
            refresh();
            return;
        }

        // A new add starts only when none is in flight, which keeps the import to one request and
        // one reply at a time.
        if (mainscript.addnames != null && mainscript.addnames.Count > 0 && mainscript.addpasswords.Count > 0 && mainscript.addinprogress == 0) {
            mainscript.addinprogress = 1;
            this.Immporting.gameObject.SetActive(true);
            this.Immporting.text = mainscript.addnames[0];
            this.addsubuser(mainscript.addnames[0], mainscript.addpasswords[0]);
        }


        // When the countdown reaches zero, the cells are filled from listanswer, which still holds
        // the last list reply.
        if (pleasefill > 0) {
            pleasefill--;
            if (pleasefill == 0) { 
                // If the list failed, GOS is null, there are no lines and nothing is filled.
                // Substring(5) skips the four-character status and the one character after it.
                string[] lines = GOS == null ? new string[0] : listanswer.Substring(5).Split('§');
                for (i = 0; i < lines.Length; i++)
                {
                    // Once the row's layout group is disabled, it stops repositioning the cells,
                    // so the cells hidden below leave gaps instead of shifting the remaining
                    // columns left.
                    if (GOS[i, 0] && GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>()) {
                        GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false; 
                    }
                    string[] cols = lines[i].Split('^');
                    // A line whose second field is empty is shown as an entry row: name and
                    // password are hidden and columns 2-5 become read-only. Any other line is an
                    // account row, where columns 2-5 are hidden and only name and password show.
                    if (cols.Length > 6)
                    {

                        if (cols[1].Length == 0)
                        {
                            GOS[i, 0].SetActive(false);
                            GOS[i, 1].SetActive(false);
                            GOS[i, 2].GetComponent<InputField>().enabled = false;
                            GOS[i, 3].GetComponent<InputField>().enabled = false;
                            GOS[i, 4].GetComponent<InputField>().enabled = false;
                            GOS[i, 5].GetComponent<InputField>().enabled = false;
                        }
                        else
                        {
                            GOS[i, 2].SetActive(false);
                            GOS[i, 3].SetActive(false);
                            GOS[i, 4].SetActive(false);
                            GOS[i, 5].SetActive(false);
                        }
                    }
                    // Only lines with exactly seven fields are written. Field j+1 goes to column j
                    // because field 0 is the id kept in ids, and column 3 is reformatted with
                    // fromsqldatetime.
                    for (j = 0; j < 6; j += 1)
                    {
                        if (cols.Length == 7) {
                            string dd = cols[j + 1];
                            if (j == 0 || j == 1 || j == 2 || j == 4 || j == 5 || j == 6)
                            {
                                GOS[i, j].GetComponent<InputField>().text = dd;
                            }
                            else if (j == 3)
                            {
                                GOS[i, j].GetComponent<InputField>().text = fromsqldatetime(dd);
                            }

                        }
                    }
                }
                // The cells now have their final positions, so the headers are aligned to them
                // here.
                this.loading.SetActive(false);
                this.updatecoltitlepos();
            }
        }
        // Reply to an add. Success is a reply that starts with "*OKI"; anything else, including
        // "err", counts as failure.
        if (addphase == 3)
        {
            addphase = 0;
            string erreur="";
            if (addanswer.Length >= 4) {
                erreur = addanswer.Substring(0, 4);
            }
            if (erreur == "*OKI")
            {
                // During an import addinprogress is 1, so the per-entry success message and
                // refresh are skipped; one refresh happens when the queue becomes empty.
                if (mainscript.addinprogress <= 0) {
                    EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                            Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                    this.refresh();
                }


            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + addanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
                // On failure during an import, the queue is emptied, which abandons the remaining
                // entries; the block below then finds an empty queue and does nothing.
                if (mainscript.addnames != null && mainscript.addnames.Count > 0)
                {
                    mainscript.addinprogress = 0;
                    mainscript.addnames = new List<string>();
                    mainscript.addpasswords = new List<string>();
                    this.Immporting.gameObject.SetActive(false);
                }
            }
            // On success during an import, the finished entry is removed from both queues. An
            // empty queue hides the progress label and refreshes, and clearing addinprogress lets
            // the next Update send the next entry.
            if (mainscript.addnames != null && mainscript.addnames.Count > 0) {
                mainscript.addnames.RemoveAt(0);
                mainscript.addpasswords.RemoveAt(0);
                if (mainscript.addnames.Count == 0)
                {
                    this.Immporting.gameObject.SetActive(false);
                    this.refresh();
                }
                mainscript.addinprogress = 0;
            }

        }


        // Reply to an update. A success message or the server's answer is shown, and the table is
        // refreshed in both cases.
        if (updatephase == 3)
        {
            updatephase = 0;
            string erreur = "";
            if (updateanswer.Length >= 4) {
                erreur = updateanswer.Substring(0, 4);
            }
            if (erreur == "*OKI")
            {
                EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + updateanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
        }

        // Reply to delete-all, handled the same way as an update: message, then refresh.
        if (deleteallphase == 3)
        {
            deleteallphase = 0;
            string erreur = "";
            if (deleteallanswer.Length >= 4) {
                erreur = deleteallanswer.Substring(0, 4);
            }
            if (erreur == "*OKI")
            {
                EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + deleteallanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
        }




        // Reply to a single delete, handled the same way as an update: message, then refresh.
        if (deletephase == 3)
        {
            deletephase = 0;
            string erreur = "";
            if (deleteanswer.Length >= 4) {
                erreur = deleteanswer.Substring(0, 4);
            }
            if (erreur == "*OKI")
            {
                EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + deleteanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                this.refresh();
            }
        }


        // Reply to a list request. The grid is rebuilt from scratch, and pleasefill is started
        // whether or not the request succeeded.
        if (listphase == 3)
        {
            this.reset();
            listphase = 0;
            string erreur = listanswer.Length >= 4 ? listanswer.Substring(0,4) : "";
            this.pleasefill = 10;
            if (erreur == "*OKI")
            {
                // Server lines are separated by § and their fields by ^. The height counts 32 per
                // server line, without the blank entry row.
                string[] lines = listanswer.Substring(5).Split('§');
                RectTransform r = this.content.GetComponent<RectTransform>();
                r.sizeDelta = new Vector2(r.sizeDelta.x, (lines.Length)*32);
                // One grid row more than the number of lines, for the blank entry row; ids keeps
                // one slot per server line only.
                mainscript.GOS = new GameObject[lines.Length+1, 7];
                this.ids = new string[lines.Length];
                // The loop runs one step past the last line to build the blank entry row.
                for (i = 0; i <= lines.Length; i+=1)
                {
                    GameObject go = Instantiate(linemodel, content.transform);
                    go.SetActive(true);
                    string[] cols;
                    if (i == lines.Length) {
                        // Six '^' characters split into seven empty fields, so the blank row
                        // passes the seven-field check below.
                        cols = "^^^^^^".Split('^');
                    }
                    else { 
                        cols = lines[i].Split('^');
                    }
                    // A line with any other number of fields still gets a row object, but no cells
                    // or buttons, and its GOS row stays null.
                    if (cols.Length == 7) {

                        if (i < this.ids.Length) {
                            this.ids[i] = cols[0];
                        }
                        for (j = 0; j < cols.Length; j += 1) {
                            // Column index 6 of a line gets no cell; only columns 0-5 become input
                            // fields, each with its row and column stored in dataref.
                            if (j >= 0 && j <= 5)
                            {
                                GameObject go2 = Instantiate(ifmodel, go.transform);
                                dataref d = go2.GetComponent<dataref>();
                                d.line = i;
                                d.col = j;
                                mainscript.GOS[i, j] = go2;
                                InputField extxt = go2.GetComponent<InputField>();
                                go2.SetActive(true);
                                extxt.onValueChanged.AddListener(IFonValueChanged);
                                // Column 2 is always read-only. In the blank row, columns 2-5 are
                                // read-only too, so a new entry takes only a name and a password.
                                if (j == 2)
                                {
                                    extxt.enabled = false;
                                }
                                if (i == lines.Length)
                                {
                                    if (j >= 2)
                                    {
                                        extxt.enabled = false;
                                    }
                                }
                                LayoutElement le = go2.GetComponent<LayoutElement>();
                                // The cell width comes from the same datas entry as the header,
                                // which keeps cells and headers the same size.
                                le.minWidth = datas[j].cx;
                                le.preferredWidth = datas[j].cx; 
                            }
                        }


                        // Only existing rows with an empty second field get the open block; the
                        // blank row always gets the validate/delete block.
                        bool budel = true;
                        if (cols[1].Length == 0 && i < lines.Length)
                        {
                            budel = false;
                        }

                        GameObject bu;
                        if (budel == false)
                        {
                            bu = Instantiate(buttonsemodel2, go.transform);
                        }
                        else
                        {
                            bu = Instantiate(buttonsemodel, go.transform);
                        }
                        dataref d2 = bu.GetComponent<dataref>();
                        buts b = bu.GetComponent<buts>(); 
                        if (b) {
                            // In the blank row both buttons start hidden; validate comes back
                            // through IFonValueChanged once something is typed.
                            if (i == lines.Length)
                            {
                                if (b != null && b.del != null)
                                {
                                    b.del.SetActive(false);
                                }
                                if (b != null && b.val != null)
                                {
                                    b.val.SetActive(false);
                                }
                            }
                            if (budel)
                            {
                                b.val.GetComponent<Button>().onClick.AddListener(this.onvalclick);
                                b.del.GetComponent<Button>().onClick.AddListener(this.ondelclick);
                                b.val.GetComponentInChildren<Text>().text = language.gettranslation("Valider");
                                b.del.GetComponentInChildren<Text>().text = language.gettranslation("Supprimer");
                            }
                            else {
                                b.val.GetComponent<Button>().onClick.AddListener(this.onseeclick);
                                b.val.GetComponentInChildren<Text>().text = language.gettranslation("Ouvrir");
                            }
                        }
                        // The block's dataref gets this row and column 6; the click handlers read
                        // it through the button's parent to find the row.
                        d2.line = i;
                        d2.col = 6;
                        mainscript.GOS[i, 6] = bu;
                        bu.SetActive(true);
                        LayoutElement le2 = bu.GetComponent<LayoutElement>();
                        // The button block has a fixed width of 160, while the cells take their
                        // widths from datas.
                        le2.minWidth = 160;
                        le2.preferredWidth = 160;
                    }
                }
            }
        }
    }



    /// <summary>
    /// 16-bit CRC with starting value 0xFFFF and reflected polynomial 0xA001, and no final XOR.
    /// Each character's full UTF-16 value is XORed in before its eight shift steps. Dividing by 2
    /// as a float and casting back is an exact one-bit right shift, because every ushort fits in a
    /// float exactly. CryptString appends this value and DecryptString checks it.
    /// </summary>
    private ushort _crc16(string buff, uint len)
    {
        uint i;
        ushort j;
        ushort crc;
        ushort output;
        crc = 65535;
        for (i = 0; i < len; i++)
        {
            crc = (ushort)(crc ^ (ushort)buff[(int)(i)]);
            for (j = 0; j < 8; j++)
            {
                output = ((0x0001 & (crc)) != 0) ? (ushort)1 : (ushort)0;
                crc = (ushort)((crc / (float)2));
                if (output != 0)
                {
                    crc = (ushort)(crc ^ 0xA001);
                }
            }
        }
        return crc;
    }

    /// <summary>
    /// Writes a non-negative value in the base given by the number of characters, most significant
    /// digit first. The do-while makes 0 produce baseChars[0]. With the 36 characters used by
    /// CryptString, 31 gives "V" and 36 gives "10"; CryptString only passes 0-31, so it always gets
    /// a single character.
    /// </summary>
    public static string IntToString(int value, char[] baseChars)
    {
        string result = string.Empty;
        int targetBase = baseChars.Length;

        do
        {
            result = baseChars[value % targetBase] + result;
            value = value / targetBase;
        }
        while (value > 0);

        return result;
    }

    /// <summary>
    /// Packs a request string into 0-9 and A-V. First each character is XORed with the low six bits
    /// of one of the two key characters, chosen by whether the index is even or odd. Then the
    /// two-character key and a four-digit lowercase hex CRC16 are appended. Finally the low eight
    /// bits of each character are read least significant bit first, five at a time, and each 5-bit
    /// group becomes one character. The output length is ceil(8n/5): for example, n=10 characters
    /// give 80 bits and 16 output characters. The result contains only letters and digits, so it
    /// goes into the URL without escaping.
    /// </summary>
    void CryptString(string ToCrypt, ref string Crypted)
    {
        uint i = 0; /* Octet */
        uint j = 0; /* Bit dans l'octet */
        uint v;
        string s = "";
        string s2;

        string key = "";

        UnityEngine.Random.InitState(System.Environment.TickCount);
        key += "A";
        key += "A";
        uint k;
        uint token_len = (uint)ToCrypt.Length;
        string masked = "";
        for (k = 0; k < token_len; k++)
        {
            // Key index k & 1 alternates between the two key characters: 0 for even positions, 1
            // for odd.
            masked += ((char)(ToCrypt[(int)(k)] ^ (key[(int)((k) & 1)] & 0x3f))).ToString();
        }
        ToCrypt = masked;
        ToCrypt += key;
        s2 = _crc16(ToCrypt, (uint)ToCrypt.Length).ToString("x4");
        ToCrypt += s2;
        // Each pass takes five bits and moves to the next character after bit 7. Bits past the end
        // read as zero, so a single character (8 bits) gives two groups, the second holding three
        // real bits and two zero bits.
        while (i < ToCrypt.Length)
        {
            v = 0;
            int masque;
            masque = 1;
            masque = masque << (int)(j);
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)(i)] & masque) != 0))
            {
                v |= 1;
            }
            if (++j == 8)
            {
                i++;
                j = 0;
            }
            masque = 1;
            masque = masque << (int)(j);
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)(i)] & masque) != 0))
            {
                v |= 2;
            }
            if (++j == 8)
            {
                i++;
                j = 0;
            }
            masque = 1;
            masque = masque << (int)(j);
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)(i)] & masque) != 0))
            {
                v |= 4;
            }
            if (++j == 8)
            {
                i++;
                j = 0;
            }
            masque = 1;
            masque = masque << (int)(j);
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)(i)] & masque) != 0))
            {
                v |= 8;
            }
            if (++j == 8)
            {
                i++;
                j = 0;
            }
            masque = 1;
            masque = masque << (int)(j);
            if ((i < ToCrypt.Length) && ((ToCrypt[(int)(i)] & masque) != 0))
            {
                v |= 16;
            }
            if (++j == 8)
            {
                i++;
                j = 0;
            }
            char[] charlist = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };
            s += IntToString((int)v, charlist);
        }
        s = s.ToUpper();
        Crypted = s;
    }


    /// <summary>
    /// A reply may hold several packed chunks separated by '$'. Each chunk is decoded and the
    /// results are joined in order. A failing chunk before the last one returns false at once. A
    /// failing last chunk returns false but leaves the earlier text in DeCrypted. Empty input
    /// returns false with an empty result.
    /// </summary>
    bool DecryptString2(string Crypted, ref string DeCrypted)
    {
        DeCrypted = "";
        bool ok = false;
        string s2 = "";
        for (; ; )
        {
            int j = Crypted.IndexOf('$');
            if (j < 0)
            {
                break;
            }
            string s = Crypted.Substring(0, j);
            Crypted = Crypted.Substring(j + 1);
            ok = this.DecryptString(s, ref s2);
            if (!ok)
            {
                return false;
            }
            DeCrypted = DeCrypted + s2;
        }
        if (Crypted.Length > 0)
        {
            ok = this.DecryptString(Crypted, ref s2);
            if (ok)
            {
                DeCrypted = DeCrypted + s2;
            }
        }

        return ok;

    }



    /// <summary>
    /// Reverses CryptString. Each character becomes a 5-bit value ('0'-'9' give 0-9, 'A'-'V' give
    /// 10-31), and its bits are ORed into s least significant bit first, with k counting bytes. s
    /// starts as that many NUL characters, which is more than the 5/8 of a byte needed per
    /// character. Input is expected in the uppercase form CryptString produces.
    /// </summary>
    bool DecryptString(string Crypted, ref string DeCrypted)
    {
        string t;
        string DeCrypted2 = "";
        string s = new string('\x00', Crypted.Length);
        uint p;
        uint i = 0;		/* Octet */
        uint j = 0;		/* Bit dans l'octet */
        uint k = 0;
        for (; Crypted.Length > i; i++)
        {
            byte b = (byte)Crypted[(int)i];
            if (b<=57) { 
                b -= 48;
            }
            else
            {
                b-=( 'A' - 10);
            }

            if ((b & 1) != 0)
            {
                string tt;
                tt = "";
                if (k > 0)
                {
                    tt += s.Substring(0, (int)(k));
                }
                if (s.Length <= k)
                {
                    return false;
                }
                byte bb = (byte)s[(int)(k)];
                bb |= (byte)(1 << (int)(j));
                tt+=((char)bb).ToString();
                tt+=s.Substring((int)(k + 1));
                s = tt;
            }
            if (++j == 8)
            {
                k++;
                j = 0;
            }
            if ((b & 2) != 0)
            {
                string tt;
                tt = "";
                if (k > 0)
                {
                    tt += s.Substring(0, (int)(k));
                }
                if (s.Length <= k)
                {
                    return false;
                }
                byte bb = (byte)s[(int)(k)];
                bb |= (byte)(1 << (int)(j));
                tt += ((char)bb).ToString();
                tt += s.Substring((int)(k + 1));
                s = tt;
            }
            if (++j == 8)
            {
                k++;
                j = 0;
            }
            if ((b & 4) != 0)
            {
                string tt;
                tt = "";
                if (k > 0)
                {
                    tt += s.Substring(0, (int)(k));
                }
                if (s.Length <= k)
                {
                    return false;
                }
                byte bb = (byte)s[(int)(k)];
                bb |= (byte)(1 << (int)(j));
                tt += ((char)bb).ToString();
                tt += s.Substring((int)(k + 1));
                s = tt;
            }
            if (++j == 8)
            {
                k++;
                j = 0;
            }
            if ((b & 8) != 0)
            {
                string tt;
                tt = "";
                if (k > 0)
                {
                    tt += s.Substring(0, (int)(k));
                }
                if (s.Length <= k)
                {
                    return false;
                }
                byte bb = (byte)s[(int)(k)];
                bb |= (byte)(1 << (int)(j));
                tt += ((char)bb).ToString();
                tt += s.Substring((int)(k + 1));
                s = tt;
            }
            if (++j == 8)
            {
                k++;
                j = 0;
            }
            if ((b & 0x10) != 0)
            {
                string tt;
                tt = "";
                if (k > 0)
                {
                    tt += s.Substring(0, (int)(k));
                }
                if (s.Length <= k)
                {
                    return false;
                }
                byte bb = (byte)s[(int)(k)];
                bb |= (byte)(1 << (int)(j));
                tt += ((char)bb).ToString();
                tt += s.Substring((int)(k + 1));
                s = tt;
            }
            if (++j == 8)
            {
                k++;
                j = 0;
            }
        }
        // After the loop, k is one more than the real character count n, both when the last byte
        // ends exactly and when it is partial padding. For example, 16 input characters give 80
        // bits, k=10, then k=11; the CRC hex sits at 6-9, the key at 4-5 and the payload at 0-3.
        k++;
        // Fewer than four real characters cannot even hold the CRC, so the input is rejected.
        if (k < 5)
        {
            return false;
        }
        p = Convert.ToUInt16(s.Substring((int)(k) - 5, 4),16) ;   
        s = s.Substring(0,(int)(k) - 5);
        // The CRC covers the masked payload plus the key, exactly as CryptString computed it, so
        // any changed character makes this fail.
        if (this._crc16(s, k - 5) != p)
        {
            return false;
        }
        t = "";
        // The two key characters sit just before the CRC; the text before them is un-XORed with
        // them using the same even/odd pattern as CryptString.
        t += s[(int)(k) - 7];
        t += s[(int)(k) - 6];
        s = s.Substring(0,(int)(k) - 7);
        uint l;
        uint token_len = (uint)s.Length;
        DeCrypted2 = "";
        for (l = 0; l < token_len; l++)
        {
            byte b = (byte)s[(int)(l)];
            b ^= (byte)(t[(int)((l) & 1)] & 0x3f);
            DeCrypted2 += ((char)b).ToString();
        }

        DeCrypted = DeCrypted2;
        return true;
    }




    /// <summary>
    /// Builds the list request "T*" plus the account id, packs it, and starts the coroutine.
    /// Clearing listanswer and listphase first means Update sees only this reply. It always returns
    /// 0.
    /// </summary>
    public int getsubuserlist(string userid)
    {
        this.loading.SetActive(true);
        listphase = 0;
        string s0 = "T*" + userid;
        string s = "";
        CryptString(s0, ref s);

        this.listanswer = "";
        StartCoroutine(GetRequestList(xyz.endpoint+"?r=" + s));
        return 0;
    }




    /// <summary>
    /// Same as getsubuserlist but with the "5*" request, and the filter text added after another
    /// '*'.
    /// </summary>
    public int getfiltereduserlist(string userid, string filter)
    {
        this.loading.SetActive(true);
        listphase = 0;
        string s0 = "5*" + userid + "*"+filter;
        string s = "";
        CryptString(s0, ref s);

        this.listanswer = "";
        StartCoroutine(GetRequestList(xyz.endpoint + "?r=" + s));
        return 0;
    }


    /// <summary>
    /// FormD splits an accented letter into its base letter plus combining marks, the
    /// NonSpacingMark characters are dropped, and FormC recombines what is left. For example, "é"
    /// becomes "e"; characters that do not decompose pass through unchanged.
    /// </summary>
    private static string RemoveDiacritics(string text)
    {
        string normalized = text.Normalize(System.Text.NormalizationForm.FormD);
        System.Text.StringBuilder cleaned = new System.Text.StringBuilder();
        foreach (char c in normalized)
        {
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) !=
                System.Globalization.UnicodeCategory.NonSpacingMark)
            {
                cleaned.Append(c);
            }
        }

        // Recomposition des caractères accentués
        return cleaned.ToString().Normalize(System.Text.NormalizationForm.FormC);
    }


    /// <summary>
    /// Sends an add request "t*" with the account id, name and password. Both the manual add from
    /// onvalclick and each queued import entry come through here. onvalclick's duplicate-name check
    /// runs on the text as typed, before accents are removed here.
    /// </summary>
    public int addsubuser(string name, string password)
    {
        // Supprime les accents avant CryptString()
        name = RemoveDiacritics(name);
        password = RemoveDiacritics(password);


        this.loading.SetActive(true);
        addphase = 0;
        string s0 = "t*" + login.talsarouserid + "*" + name + "*" + password;
        string s = "";
        CryptString(s0, ref s);

        this.addanswer = "";
        StartCoroutine(GetRequestAdd(xyz.endpoint + "?r=" + s));
        return 0;
    }


    /// <summary>
    /// Sends an update request "Q*" with the row's server id, name and password, with accents
    /// removed the same way as in addsubuser.
    /// </summary>
    public int updatesubuser(string id,string name, string password)
    {
        // Supprime les accents avant CryptString(), comme addsubuser
        name = RemoveDiacritics(name);
        password = RemoveDiacritics(password);

        this.loading.SetActive(true);
        updatephase = 0;
        string s0 = "Q*" + id +"*"+name + "*" + password;
        string s = "";
        CryptString(s0, ref s);

        this.updateanswer = "";
        StartCoroutine(GetRequestUpdate(xyz.endpoint + "?r=" + s));
        return 0;
    }


    /// <summary>
    /// Sends a delete request "q*" with the row's server id; the reply comes back through
    /// deletephase.
    /// </summary>
    public int deletesubuser(string id)
    {
        this.loading.SetActive(true);

        deletephase = 0;
        string s0 = "q*" + id;
        string s = "";
        CryptString(s0, ref s);

        this.deleteanswer = "";
        StartCoroutine(GetRequestDelete(xyz.endpoint + "?r=" + s));
        return 0;
    }


    /// <summary>
    /// Sends a delete-all request "4*" with the account id; only ondeleteall's confirmed choice
    /// calls it.
    /// </summary>
    public int deleteallsubuser(string userid)
    {
        this.loading.SetActive(true);

        deleteallphase = 0;
        string s0 = "4*" + userid;
        string s = "";
        CryptString(s0, ref s);

        this.deleteallanswer = "";
        StartCoroutine(GetRequestDeleteAll(xyz.endpoint + "?r=" + s));
        return 0;
    }

    /// <summary>
    /// The only phase values used are 0 (sent or idle) and 3 (reply ready); Update puts the phase
    /// back to 0 before acting on the reply.
    /// </summary>
    private int listphase = 0;
    private string listanswer;
    /// <summary>
    /// Waits for the GET to finish. isNetworkError covers connection failures only, so HTTP error
    /// pages go through the same body check. A body of at least three characters that starts with
    /// '!' and ends with '?' has its inner part decoded. Any other body gives "err", while a decode
    /// that fails part-way leaves whatever DecryptString2 produced. The phase is always set to 3,
    /// so Update always receives a result.
    /// </summary>
    IEnumerator GetRequestList(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {

            yield return webRequest.SendWebRequest();
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError)
            {
                listanswer = "err";
            }
            else
            {
                int l = webRequest.downloadHandler.text.Length;
                char c1 = '\x00';
                char c2 = '\x00';
                if (l > 0) { c1 = webRequest.downloadHandler.text[0]; }
                if (l > 1) { c2 = webRequest.downloadHandler.text[l - 1]; }
                listanswer = "err";
                if (l > 2 && c1 == '!' && c2 == '?') 
                {
                    this.DecryptString2(webRequest.downloadHandler.text.Substring(1, webRequest.downloadHandler.text.Length - 2), ref listanswer);
                }
            }
            listphase = 3;
        }
    }

    private int addphase = 0;
    private string addanswer;
    /// <summary>
    /// Same framing and decoding as GetRequestList, for add replies.
    /// </summary>
    IEnumerator GetRequestAdd(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {

            yield return webRequest.SendWebRequest();
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError)
            {
                addanswer = "err";
            }
            else
            {
                int l = webRequest.downloadHandler.text.Length;
                char c1 = '\x00';
                char c2 = '\x00';
                if (l > 0) { c1 = webRequest.downloadHandler.text[0]; }
                if (l > 1) { c2 = webRequest.downloadHandler.text[l - 1]; }
                addanswer = "err";
                if (l > 2 && c1 == '!' && c2 == '?')
                {
                    this.DecryptString2(webRequest.downloadHandler.text.Substring(1, webRequest.downloadHandler.text.Length - 2), ref addanswer);
                }
            }
            addphase = 3;
        }
    }




    private int updatephase = 0;
    private string updateanswer;
    /// <summary>
    /// Same framing and decoding as GetRequestList, for update replies.
    /// </summary>
    IEnumerator GetRequestUpdate(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {

            yield return webRequest.SendWebRequest();
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError)
            {
                updateanswer = "err";
            }
            else
            {
                int l = webRequest.downloadHandler.text.Length;
                char c1 = '\x00';
                char c2 = '\x00';
                if (l > 0) { c1 = webRequest.downloadHandler.text[0]; }
                if (l > 1) { c2 = webRequest.downloadHandler.text[l - 1]; }
                updateanswer = "err";
                if (l > 2 && c1 == '!' && c2 == '?')
                {
                    this.DecryptString2(webRequest.downloadHandler.text.Substring(1, webRequest.downloadHandler.text.Length - 2), ref updateanswer);
                }
            }
            updatephase = 3;
        }
    }

    private int deletephase = 0;
    private string deleteanswer;
    /// <summary>
    /// Same framing and decoding as GetRequestList, for single-delete replies.
    /// </summary>
    IEnumerator GetRequestDelete(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {

            yield return webRequest.SendWebRequest();
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError)
            {
                deleteanswer = "err";
            }
            else
            {
                int l = webRequest.downloadHandler.text.Length;
                char c1 = '\x00';
                char c2 = '\x00';
                if (l > 0) { c1 = webRequest.downloadHandler.text[0]; }
                if (l > 1) { c2 = webRequest.downloadHandler.text[l - 1]; }
                deleteanswer = "err";
                if (l > 2 && c1 == '!' && c2 == '?')
                {
                    this.DecryptString2(webRequest.downloadHandler.text.Substring(1, webRequest.downloadHandler.text.Length - 2), ref deleteanswer);
                }
            }
            deletephase = 3;
        }
    }


    private int deleteallphase = 0;
    private string deleteallanswer;
    /// <summary>
    /// Same framing and decoding as GetRequestList, for delete-all replies.
    /// </summary>
    IEnumerator GetRequestDeleteAll(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {

            yield return webRequest.SendWebRequest();
            string[] pages = uri.Split('/');
            int page = pages.Length - 1;

            if (webRequest.isNetworkError)
            {
                deleteallanswer = "err";
            }
            else
            {
                int l = webRequest.downloadHandler.text.Length;
                char c1 = '\x00';
                char c2 = '\x00';
                if (l > 0) { c1 = webRequest.downloadHandler.text[0]; }
                if (l > 1) { c2 = webRequest.downloadHandler.text[l - 1]; }
                deleteallanswer = "err";
                if (l > 2 && c1 == '!' && c2 == '?')
                {
                    this.DecryptString2(webRequest.downloadHandler.text.Substring(1, webRequest.downloadHandler.text.Length - 2), ref deleteallanswer);
                }
            }
            deleteallphase = 3;
        }
    }



    public void quit() {
        // Leaves this screen by loading the scene at build index 5.
        SceneManager.LoadScene(5);
    }


    ///////////////////////////// import/export /////////////

    public static string randomstring() {
        // Builds an 8-digit decimal string from a cryptographic random generator. Bytes of 250 or
        // more are thrown away and redrawn, so the 250 values that remain map evenly onto the ten
        // digits (25 each); doimport uses it for missing passwords.
        string s = "0123456789";
        string news = "";
        int i;
        byte[] buf = new byte[1];
        using (System.Security.Cryptography.RandomNumberGenerator rng = System.Security.Cryptography.RandomNumberGenerator.Create())
        {
            for (i = 0; i < 8; i++) {
                do
                {
                    rng.GetBytes(buf);
                }
                while (buf[0] >= 250);
                news += s[buf[0] % s.Length];
            }
        }
        return news;
    }

    /// <summary>
    /// Writes one "name;password" line per grid row, taken from the current field text, so edits
    /// not yet saved are included. The blank last row and rows with an empty name (the entry rows)
    /// are skipped. A write error is shown in a message box instead of being thrown.
    /// </summary>
    public static void doexport(string path) {
        int i;
        List<string> lines = new List<string>();
        for (i = 0; mainscript.GOS != null && i < mainscript.GOS.GetLength(0) - 1; i++) {
            if (mainscript.GOS[i, 0] != null && mainscript.GOS[i, 0].GetComponent<InputField>() != null && mainscript.GOS[i, 1] != null && mainscript.GOS[i, 1].GetComponent<InputField>() != null)
            {
                string name = mainscript.GOS[i, 0].GetComponent<InputField>().text;
                string password = mainscript.GOS[i, 1].GetComponent<InputField>().text;
                if (name.Length > 0) lines.Add(name + ";" + password);
            }
        }
        try
        {
            System.IO.File.WriteAllLines(path, lines);
        }
        catch (Exception ex) {
            EasyMessageBox.Show(ex.Message, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
        }
    }

    /// <summary>
    /// Reads a text file into the import queues that Update then sends one by one. Each line is
    /// split on ';' if it has one, otherwise on ',', otherwise the whole line is the name. Double
    /// quotes around the first two fields are removed, extra fields are ignored, and lines with an
    /// empty name are skipped. For example, "Ana","x1" gives Ana with password x1, and Ben alone
    /// gives Ben with an 8-digit random password. A read error empties the queues and shows the
    /// message.
    /// </summary>
    public static void doimport(string path) {
        mainscript.addinprogress = 0;
        mainscript.addnames = new List<string>();
        mainscript.addpasswords = new List<string>();
        try
        {
            string[] lines = System.IO.File.ReadAllLines(path);
            int i;
            for (i = 0; i < lines.Length; i++)
            {
                string[] cols;
                if (lines[i].IndexOf(';')>=0) {
                    cols = lines[i].Split(';');
                }
                else if (lines[i].IndexOf(',') >= 0)
                {
                    cols = lines[i].Split(',');
                }
                else { 
                    cols=new string[1];
                    cols[0]=lines[i];
                }
                // Strips the quotes only when the field both starts and ends with one and is at
                // least two characters long.
                if (cols[0].Length >= 2 && cols[0][0] == '"' && cols[0][cols[0].Length-1] == '"') {
                    cols[0] = cols[0].Substring(1, cols[0].Length-2);
                }

                // A line with no separator gets an empty second field here, which leads to the
                // random password below.
                if (cols.Length < 2) {
                    System.Array.Resize(ref cols, 2);
                    cols[1]="";
                }

                if (cols[1].Length >= 2 && cols[1][0] == '"' && cols[1][cols[1].Length-1] == '"') {
                    cols[1] = cols[1].Substring(1, cols[1].Length-2);
                }

                string name = cols[0];
                string password = cols[1];
                if (name.Length > 0)
                {
                    if (password.Length == 0) {
                        password = mainscript.randomstring();
                    }
                    mainscript.addnames.Add(name);
                    mainscript.addpasswords.Add(password);
                }
            }
            
        }
        catch (Exception ex)
        {
            mainscript.addnames = new List<string>();
            mainscript.addpasswords = new List<string>();
            EasyMessageBox.Show(ex.Message, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null,
                                        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
        }
    }

    /// <summary>
    /// Resets the file browser, allows picking files only, limits it to .txt and .csv, and opens a
    /// load dialog whose result goes to doimport.
    /// </summary>
    public void onimport() {
        string[] filter = { ".txt", ".csv" };
        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
        SimpleFileBrowser.FileBrowser.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
        SimpleFileBrowser.FileBrowser.SetFilters(false, filter);
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(mainscript.doimport, null, false, null, language.gettranslation("Chargement d'un fichier texte"), language.gettranslation("Sélectionner"));
    }

    /// <summary>
    /// Asks for confirmation. The first button only closes the box; the second sends delete-all for
    /// the logged-in account, whose reply is handled in Update.
    /// </summary>
    public void ondeleteall() { 
        EasyMessageBox.Show(language.gettranslation("Tout effacer")+"?", null, null, null, false, null, language.gettranslation("Annuler"), ()=> {
            return;
        }, null, language.gettranslation("Oui"), ()=> {
            this.deleteallsubuser(login.talsarouserid);
            return;
        }, null, null, null, null, null, false, null, null, null,
        Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);

    }

    /// <summary>
    /// Same browser setup as onimport, but opens a save dialog whose chosen path goes to doexport.
    /// </summary>
    public void onexport()
    {
        string[] filter = { ".txt", ".csv" };
        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
        SimpleFileBrowser.FileBrowser.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
        SimpleFileBrowser.FileBrowser.SetFilters(false, filter);
        SimpleFileBrowser.FileBrowser.ShowSaveDialog(mainscript.doexport, null, false, null, language.gettranslation("Enregistrement d'un fichier texte"), language.gettranslation("Sélectionner"));
    }
}
