/*
 * Shows a user's groups as an editable grid and sends add, update and delete requests for them to
 * a remote endpoint. Each request packs '*'-separated fields, encodes them with CryptString and
 * sends them as the "r" query parameter of a GET run in a coroutine. The coroutine unwraps and
 * decodes the reply, stores it, then sets a phase field to 3, and Update polls those phase fields
 * to build rows, report results and refresh. GOS and ids, indexed by row number, are shared by the
 * list builder, the cell change handlers and the button handlers. A .txt or .csv import fills two
 * static queues that Update drains one addgrp at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Text;
using System.IO;
using XenStudio.UI;
using System.Globalization;

/// <summary>
/// Grid layout: one row per group from the last list reply, plus a final blank row used to add a
/// new group.
/// </summary>
public class mainscriptgrps : MonoBehaviour
{
    /// <summary>
    /// Parent of the row objects; reset destroys all of its children, while the column headers
    /// under colcontent are kept.
    /// </summary>
    public GameObject content;
    public GameObject colcontent;
    public GameObject colnamemodel;
    /// <summary>
    /// Row template cloned once per group and once for the blank add row.
    /// </summary>
    public GameObject linemodel;
    /// <summary>
    /// Template for text cells, used for columns 0 and 1.
    /// </summary>
    public GameObject ifmodel;
    /// <summary>
    /// Template for checkbox cells, used for columns 2 and 3.
    /// </summary>
    public GameObject togglemodel;
    /// <summary>
    /// Stays false until the first Update, which then sets it and calls refresh a single time.
    /// </summary>
    private bool logged = false;
    public InputField subuserscode;
    public xyz xyz;
    /// <summary>
    /// Shown while a list or delete request is pending and hidden once the rows are filled.
    /// </summary>
    public GameObject loading;
    /// <summary>
    /// Header text and pixel width for one column; the same width sets the header size and the
    /// LayoutElement width of every cell in that column.
    /// </summary>
    public struct data
    {
		public string title;
        public int cx;
	}
    /// <summary>
    /// The index order must match GOS columns 0–3: Update fills columns 0 and 1 as InputFields and
    /// columns 2 and 3 as Toggles.
    /// </summary>
    data[] datas = new data[]{
       new data{ title = language.gettranslation("Nom"),cx = 200 },
       new data{ title = language.gettranslation("Nom(s) des scènes"),cx = 200 },
       new data{ title = language.gettranslation("Editeur de scènes"),cx = 200 },
       new data{ title = language.gettranslation("Editeur de systèmes"),cx = 200 },
    };
    public GameObject licensemodel;

    /// <summary>
    /// Sized [rows + 1, 7]: columns 0–3 hold the cells and column 4 the row's button object. The
    /// last row is the blank add row.
    /// </summary>
    public GameObject[,] GOS;
    /// <summary>
    /// Server id of each data row, parsed from field 0 of the reply; it is one shorter than GOS
    /// because the add row has no id.
    /// </summary>
    string[] ids;
    /// <summary>
    /// Frame countdown set to 10 when the rows are built; values are written into the cells only
    /// when it reaches 0.
    /// </summary>
    private int pleasefill = 0;
    public static string pleaseopensubusername;
    public static string pleaseopensubuserid;
    public static string pleaseopensceneid;
    public static string pleaseopensubusedchallenge;

    /// <summary>
    /// Button row template for normal rows and the add row; its val and del buttons get the click
    /// handlers.
    /// </summary>
    public GameObject buttonsemodel;
    /// <summary>
    /// Button row used for data rows whose name field is empty; no click handlers are attached to
    /// it.
    /// </summary>
    public GameObject buttonsemodel2;
    /// <summary>
    /// While true, Update returns at once and does no polling.
    /// </summary>
    bool inlogin = false;
    public Text Immporting;
    /// <summary>
    /// Static so the static doimport can reset it; 1 while an imported add request is outstanding,
    /// so Update starts the next import only at 0.
    /// </summary>
    static int addinprogress = 0;
    /// <summary>
    /// Clears GOS and ids before the row objects are destroyed, so handlers that check GOS for null
    /// do nothing during a rebuild.
    /// </summary>
    void reset()
    {
        GOS = null;
        ids = null;
        for (int t = content.transform.childCount - 1; t >= 0; t--)
        {
            Destroy(content.transform.GetChild(t).gameObject);
        }
    }
    /// <summary>
    /// Lays out the header cells left to right; with four widths of 200, xa gives left edges at 0,
    /// 200, 400 and 600.
    /// </summary>
    void createcols()
    {
        int i;
        float xa = 0;
        for (i = 0; i < datas.Length; i++)
        {
            GameObject columntitle = Instantiate(colnamemodel, colcontent.transform);
            InputField inf = columntitle.GetComponent<InputField>();
            columntitle.SetActive(true);
            RectTransform rt = columntitle.GetComponent<RectTransform>();
            // A bottom-left pivot makes anchoredPosition the header's left edge, so xa can add the
            // widths directly.
            rt.pivot = new Vector2(0f, 0f);
            rt.anchoredPosition = new Vector2(xa, -15);
            rt.sizeDelta = new Vector2(datas[i].cx, rt.sizeDelta.y);
            inf.text = talsaromain.tolanguagespecific2(datas[i].title);
            xa += datas[i].cx;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // The username and password are joined with '§' and passed through xyz.CryptString; the
        // result is shown in subuserscode.
        string combined = login.talsarousername + "§" + login.lastpassword;
        string code = "";
        this.xyz.CryptString(combined, ref code, 12345);
        subuserscode.text = code;
        // Headers are created only here, once, because reset never clears colcontent.
        createcols();
    }
    /// <summary>
    /// Moves each header to the world x of the matching cell in the first row, so headers follow
    /// the laid-out cells; this needs at least four cells in that row.
    /// </summary>
    void updatecoltitlepos()
    {
        if (content.transform.childCount == 0) return;
        if (content.transform.GetChild(0).childCount >= 4)
            for (int t = 0; t < 4; t++)
            {
                float xa = content.transform.GetChild(0).GetChild(t).position.x;
                colcontent.transform.GetChild(t).position = new Vector3(xa, colcontent.transform.GetChild(t).position.y);
            }
    }
    /// <summary>
    /// The bool is ignored: the row comes from the dataref on the selected Toggle, and editing a
    /// row reveals its validate button.
    /// </summary>
    void TGonValueChanged(bool val)
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            dataref dr = selected.GetComponent<dataref>();
            if (dr)
            {
                // GOS[line, 4] is the row's button object; its buts.val is the validate button,
                // which is hidden on the add row until something is edited.
                buts b = (GOS != null && GOS[dr.line, 4] != null) ? GOS[dr.line, 4].GetComponent<buts>() : null;
                if (b)
                {
                    b.val.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Same as the toggle handler, for text edits in columns 0 and 1.
    /// </summary>
    void IFonValueChanged(string s)
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            dataref dr = selected.GetComponent<dataref>();
            if (dr)
            {
                buts b = (GOS != null && GOS[dr.line, 4] != null) ? GOS[dr.line, 4].GetComponent<buts>() : null;
                if (b)
                {
                    b.val.SetActive(true);
                }
            }
        }
    }
    void DDChanged(int v)
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            // The dataref is four parents above the selected object, so this handler expects a
            // dropdown item nested that deep inside a row cell.
            dataref dr = selected.transform.parent.parent.parent.parent.gameObject.GetComponent<dataref>();
            if (dr)
            {
                buts b = (GOS != null && GOS[dr.line, 4] != null) ? GOS[dr.line, 4].GetComponent<buts>() : null;
                if (b)
                {
                    b.val.SetActive(true);
                }
            }
        }
    }
    /// <summary>
    /// Only sends the request; the new rows appear later, when Update sees listphase reach 3.
    /// </summary>
    public void refresh()
    {
        reset();
        getgrplist(login.talsarouserid);
    }
    /// <summary>
    /// Reads the row's four cells, rejects an empty or duplicate name, then adds the group when the
    /// row is the blank last row and updates it otherwise.
    /// </summary>
    void onvalclick()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            // The clicked button's parent is the button row, whose dataref was given the row
            // number and column 4.
            dataref dr = selected.transform.parent.GetComponent<dataref>();
            if (dr)
            {
                string grpname = GOS[dr.line, 0].GetComponent<InputField>().text;
                string scenelist = GOS[dr.line, 1].GetComponent<InputField>().text;
                bool usesceneeditor = GOS[dr.line, 2].GetComponent<Toggle>().isOn;
                bool usedeviceeditor = GOS[dr.line, 3].GetComponent<Toggle>().isOn;
                if (grpname.Length < 1)
                {
                    EasyMessageBox.Show(language.gettranslation("La zone Nom ne peut pas être vide"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                    return;
                }
                // The bound GetLength(0) - 1 compares only data rows, leaving out the add row;
                // with three groups GOS has four rows and j runs from 0 to 2.
                for (int j = 0; j < GOS.GetLength(0) - 1; j++)
                    if (j != dr.line)
                    {
                        // Rows built from malformed reply lines have no cells, so null entries are
                        // skipped.
                        if (GOS[j, 0] != null && GOS[j, 0].GetComponent<InputField>() != null)
                            if (GOS[j, 0].GetComponent<InputField>().text == grpname)
                            {
                                EasyMessageBox.Show(language.gettranslation("Ce nom existe déjà"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                                return;
                            }
                    }
                if (dr.line == GOS.GetLength(0) - 1)//ajout
                {
                    addgrp(grpname, scenelist, usesceneeditor, usedeviceeditor);
                }
                else
                {
                    updategrp(ids[dr.line], grpname, scenelist, usesceneeditor, usedeviceeditor);
                }
            }
        }
    }
    /// <summary>
    /// Asks for confirmation and calls deletegrp with the row's id only from the "Oui" callback;
    /// dr.line is captured by the lambda.
    /// </summary>
    void ondelclick()
    {
        GameObject selected = EventSystem.current.currentSelectedGameObject;
        if (selected)
        {
            dataref dr = selected.transform.parent.GetComponent<dataref>();
            if (dr)
            {
                string conn = GOS[dr.line, 0].GetComponent<InputField>().text;
                EasyMessageBox.Show(language.gettranslation("Effacer définitivement le groupe") + " " + GOS[dr.line, 0].GetComponent<InputField>().text + " ?", null, null, null, false, null, language.gettranslation("Oui"), () =>
                {
                    deletegrp(ids[dr.line]);
                }, null, language.gettranslation("Non"), null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
            }
        }
    }
    /// <summary>
    /// Rearranges a YYYY-MM-DD prefix into DD/MM/YYYY using characters 8–9, 5–6 and 0–3; anything
    /// after position 9 is dropped, and inputs shorter than 10 characters give null.
    /// </summary>
    string fromsqldate(string s)
    {
        if (s.Length < 10) return null;
        string res = "";
        res += s.Substring(8, 2);
        res += "/";
        res += s.Substring(5, 2);
        res += "/";
        res += s.Substring(0, 4);
        return res;
    }
    /// <summary>
    /// Same reordering as fromsqldate, then appends everything from position 10 on unchanged,
    /// including any separator before a time part.
    /// </summary>
    string fromsqldatetime(string s)
    {
        if (s.Length < 10) return null;
        string res = "";
        res += s.Substring(8, 2);
        res += "/";
        res += s.Substring(5, 2);
        res += "/";
        res += s.Substring(0, 4);
        res += s.Substring(10);
        return res;
    }
    /// <summary>
    /// Reverses the order: requires '/' at positions 2 and 5, builds YYYY-MM-DD from characters
    /// 6–9, 3–4 and 0–1, and returns null otherwise.
    /// </summary>
    string tosqldate(string s)
    {
        if (s.Length < 10) return null;
        if (s.Substring(2, 1) != "/") return null;
        if (s.Substring(5, 1) != "/") return null;
        string res = "";
        res += s.Substring(6, 4);
        res += "-";
        res += s.Substring(3, 2);
        res += "-";
        res += s.Substring(0, 2);
        return res;
    }
    // Update is called once per frame
    void Update()
    {
        // Each block below handles one piece of work posted by a coroutine or by the import, and
        // one frame can handle several of them.
        if (inlogin) return;
        if (!logged)
        {
            logged = true;
            refresh();
            return;
        }
        // Starts the next queued import only when no import add is outstanding; both editor flags
        // are sent as false, and the reply is handled by the addphase block.
        if (addnames != null && addnames.Count > 0 && addscenelists.Count > 0 && addinprogress == 0)
        {
            addinprogress = 1;
            Immporting.gameObject.SetActive(true);
            Immporting.text = addnames[0];
            addgrp(addnames[0], addscenelists[0], false, false);
        }
        if (pleasefill > 0)
        {
            pleasefill--;
            if (pleasefill == 0)
            {
                // The reply is split again so that line i matches GOS row i; the add row, with
                // index lines.Length, is never reached. When GOS is null after a failed list,
                // nothing is filled.
                string[] lines = GOS == null ? new string[0] : listanswer.Substring(5).Split('§');
                for (int i = 0; i < lines.Length; i++)
                {
                    // The row's layout group is switched off before values are written, so the
                    // positions it already computed stay fixed for updatecoltitlepos.
                    if (GOS[i, 0] != null && GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>() != null)
                    {
                        GOS[i, 0].transform.parent.GetComponent<HorizontalLayoutGroup>().enabled = false;
                    }
                    string[] cols = lines[i].Split('^');

                    for (int j = 0; j < 4; j++)
                    {
                        // Only lines with exactly five '^' fields (id, name, scene list and two
                        // flags) are filled; a flag turns its toggle on for any text except "0".
                        if (cols.Length == 5)
                        {
                            string text = cols[j + 1];
                            if (j == 0 || j == 1)
                            {
                                GOS[i, j].GetComponent<InputField>().text = text;
                            }
                            if (j == 2 || j == 3)
                            {
                                GOS[i, j].GetComponent<Toggle>().isOn = (text == "0" ? false : true);
                            }
                        }
                    }

                }
                loading.SetActive(false);
                updatecoltitlepos();
            }
        }
        // A reply starting with "*OKI" is success. A reply shorter than four characters makes
        // Substring throw, which leaves result empty and leads to the failure branch.
        if (addphase == 3)
        {
            addphase = 0;
            string result = "";
            try
            {
                result = addanswer.Substring(0, 4);
            }
            catch (Exception ex)
            {

            }
            if (result == "*OKI")
            {
                // During an import addinprogress is still 1 here, so success is not announced once
                // per imported line.
                if (addinprogress <= 0)
                {
                    EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                    refresh();
                }
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + addanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                refresh();
                // A failure stops the whole import: both queues are emptied and the progress label
                // is hidden.
                if (addnames != null && addnames.Count > 0)
                {
                    addinprogress = 0;
                    addnames = new List<string>();
                    addscenelists = new List<string>();
                    Immporting.gameObject.SetActive(false);
                }
            }
            // After a successful import step the finished entry is removed from both queues; the
            // last removal refreshes the grid, and resetting addinprogress lets the next Update
            // send the next entry.
            if (addnames != null && addnames.Count > 0)
            {
                addnames.RemoveAt(0);
                addscenelists.RemoveAt(0);
                if (addnames.Count == 0)
                {
                    Immporting.gameObject.SetActive(false);
                    refresh();
                }
                addinprogress = 0;
            }
        }
        if (updatephase == 3)
        {
            updatephase = 0;
            string result = "";
            try
            {
                result = updateanswer.Substring(0, 4);
            }
            catch (Exception ex)
            {

            }
            if (result == "*OKI")
            {
                EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                refresh();
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + updateanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                refresh();
            }
        }
        if (deletephase == 3)
        {
            deletephase = 0;
            string result = "";
            try
            {
                result = deleteanswer.Substring(0, 4);
            }
            catch (Exception ex)
            {

            }
            if (result == "*OKI")
            {
                EasyMessageBox.Show(language.gettranslation("Opération réalisée avec succès"), null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                refresh();
            }
            else
            {
                EasyMessageBox.Show(language.gettranslation("Echec :") + " " + deleteanswer, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
                refresh();
            }
        }
        // The old rows are destroyed before the reply is checked, so a failed list leaves only an
        // empty grid.
        if (listphase == 3)
        {
            reset();
            listphase = 0;
            string result = "";
            try
            {
                result = listanswer.Substring(0, 4);
            }
            catch(Exception ex)
            {
               
            }
            // The countdown starts even on failure, so the fill step still hides the loading
            // indicator.
            pleasefill = 10;            
            if (result == "*OKI")
            {
                // Skips "*OKI" and the character after it, then splits rows on '§'. With three
                // rows the content is 96 pixels high, GOS is 4×7 and ids has 3 entries.
                string[] lines = listanswer.Substring(5).Split('§');
                RectTransform rt = content.GetComponent<RectTransform>();
                rt.sizeDelta = new Vector2(rt.sizeDelta.x, 32 * lines.Length);
                GOS = new GameObject[lines.Length + 1, 7];
                ids = new string[lines.Length];
                for (int i = 0; i <= lines.Length; i++)
                {
                    GameObject line = Instantiate(linemodel, content.transform);
                    line.SetActive(true);
                    // The add row uses "^^^^", which splits into five empty fields, so it passes
                    // the five-field check and gets blank cells.
                    string[] cols = (i == lines.Length) ? "^^^^".Split('^') : lines[i].Split('^');
                    // A data line without exactly five fields still gets a row object but no cells
                    // or buttons, which leaves its GOS entries null.
                    if (cols.Length == 5)
                    {
                        if (i < ids.Length) ids[i] = cols[0];
                        for (int j = 0; j < 4; j++)
                        {
                            if (j == 2 || j == 3)
                            {
                                GameObject cell = Instantiate(togglemodel, line.transform);
                                dataref da = cell.GetComponent<dataref>();
                                da.line = i;
                                da.col = j;
                                GOS[i, j] = cell;
                                Toggle t = cell.GetComponent<Toggle>();
                                cell.SetActive(true);
                                t.onValueChanged.AddListener(TGonValueChanged);
                                LayoutElement le = cell.GetComponent<LayoutElement>();
                                le.minWidth = datas[j].cx;
                                le.preferredWidth = datas[j].cx;
                            }
                            else if (j == 0 || j == 1)
                            {
                                GameObject cell = Instantiate(ifmodel, line.transform);
                                dataref da = cell.GetComponent<dataref>();
                                da.line = i;
                                da.col = j;
                                GOS[i, j] = cell;
                                InputField inputfield = cell.GetComponent<InputField>();
                                cell.SetActive(true);
                                inputfield.onValueChanged.AddListener(IFonValueChanged);
                                LayoutElement le = cell.GetComponent<LayoutElement>();
                                le.minWidth = datas[j].cx;
                                le.preferredWidth = datas[j].cx;
                            }
                        }
                        // A data row with an empty name gets the alternate button row with no
                        // handlers; the add row always gets the normal one even though its name is
                        // empty.
                        bool budel = true;
                        if (cols[1].Length == 0 && i < lines.Length)
                        {
                            budel = false;
                        }
                        GameObject buttons;
                        if (budel == false)
                            buttons = Instantiate(buttonsemodel2, line.transform);
                        else
                            buttons = Instantiate(buttonsemodel, line.transform);
                        dataref dar2 = buttons.GetComponent<dataref>();
                        buts b = buttons.GetComponent<buts>();
                        if (b)
                        {
                            // On the add row both buttons start hidden; the change handlers show
                            // val again after an edit, while del stays hidden.
                            if (i == lines.Length)
                            {
                                if (b != null && b.del != null) b.del.SetActive(false);
                                if (b != null && b.val != null) b.val.SetActive(false);
                            }
                            if (budel)
                            {
                                // Both handlers find their row through the dataref of the button
                                // row, which is set just below to line i and column 4.
                                b.val.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(onvalclick));
                                b.del.GetComponent<Button>().onClick.AddListener(new UnityEngine.Events.UnityAction(ondelclick));
                                b.val.GetComponentInChildren<Text>().text = language.gettranslation("Valider");
                                b.del.GetComponentInChildren<Text>().text = language.gettranslation("Supprimer");
                            }
                        }
                        dar2.line = i;
                        dar2.col = 4;
                        GOS[i, 4] = buttons;
                        buttons.SetActive(true);
                        LayoutElement le2 = buttons.GetComponent<LayoutElement>();
                        le2.minWidth = 160;
                        le2.preferredWidth = 160;
                    }
                }
            }
        }
    }
    /// <summary>
    /// CRC-16 with start value 0xFFFF and reflected polynomial 0xA001, shifted right one bit at a
    /// time with no final XOR, over the first len characters. Each char is XORed in as a 16-bit
    /// value.
    /// </summary>
    private ushort _crc16(string buff, uint len)
    {
        ushort crc = 0xFFFF;
        ushort i, j;
        for (i = 0; i < len; i++)
        {
            crc ^= buff[i];
            for (j = 0; j < 8; j++)
            {
                ushort lsbit = (ushort)(((crc & 1) == 0) ? 0 : 1);
                crc /= 2;
                if (lsbit != 0) crc ^= 0xA001;
            }
        }
        return crc;
    }
    /// <summary>
    /// Writes a non-negative value in base baseChars.Length, most significant digit first; the
    /// do-while makes 0 give one digit. In base 36, 31 gives "V".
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
    /// Each character is XORed with the low six bits of a two-character key, alternating key
    /// characters by even and odd index. The key and then the CRC of masked text plus key, as four
    /// lowercase hex digits, are appended. The result is emitted five bits at a time as base-36
    /// digits.
    /// </summary>
    void CryptString(string ToCrypt, ref string Crypted)
    {
        uint iToCrypt = 0;
        uint iBit = 0;
        uint TabBit;
        string StrO = "";
        string key = "";
        string crc;
        //Init;
        UnityEngine.Random.InitState(Environment.TickCount);
        key += "A";
        key += "A";
        uint qToCrypt = (uint)ToCrypt.Length;
        //Masquage;
        string SChars = "";
        for (uint i = 0; i < qToCrypt; i++)
        {
            // The XOR uses only the low six bits of the key character, so the two highest bits of
            // each byte pass through unchanged.
            SChars += ((char)((int)ToCrypt[(int)i] ^ ((int)key[(int)i & 1] & 63))).ToString();
        }
        ToCrypt = SChars;
        ToCrypt += key;
        //CrC;
        crc = _crc16(ToCrypt, (uint)ToCrypt.Length).ToString("x4");
        ToCrypt += crc;
        //Cryptage;
        while (iToCrypt < ToCrypt.Length)
        {
            TabBit = 0;
            int masque;
            masque = 1;
            masque = masque << (int)iBit;
            if (iToCrypt < ToCrypt.Length)
            {
                if ((ToCrypt[(int)iToCrypt] & masque) != 0)
                    TabBit |= 1;
            }

            if (++iBit == 8) { iToCrypt++; iBit = 0; }
            masque = 1;
            masque = masque << (int)iBit;
            if (iToCrypt < ToCrypt.Length)
            {
                if ((ToCrypt[(int)iToCrypt] & masque) != 0)
                    TabBit |= 2;
            }
            if (++iBit == 8) { iToCrypt++; iBit = 0; }
            masque = 1;
            masque = masque << (int)iBit;
            if (iToCrypt < ToCrypt.Length)
            {
                if ((ToCrypt[(int)iToCrypt] & masque) != 0)
                    TabBit |= 4;
            }
            if (++iBit == 8) { iToCrypt++; iBit = 0; }
            masque = 1;
            masque = masque << (int)iBit;
            if (iToCrypt < ToCrypt.Length)
            {
                if ((ToCrypt[(int)iToCrypt] & masque) != 0)
                    TabBit |= 8;
            }
            if (++iBit == 8) { iToCrypt++; iBit = 0; }
            masque = 1;
            masque = masque << (int)iBit;
            if (iToCrypt < ToCrypt.Length)
            {
                if ((ToCrypt[(int)iToCrypt] & masque) != 0)
                    TabBit |= 16;
            }
            if (++iBit == 8) { iToCrypt++; iBit = 0; }
            // TabBit is at most 31, so each group becomes exactly one character from '0' to 'V'. A
            // 16-character string (128 bits) gives 26 digits, and the last digit carries 3 real
            // bits.
            StrO += IntToString((int)TabBit, new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' });
        }
        StrO.ToUpper();
        Crypted = StrO;
    }

    /// <summary>
    /// Decodes each '$'-separated piece with DecryptString and joins the results. A failing piece
    /// before the last '$' ends it with false; the trailing piece is appended only on success, and
    /// its result is the return value.
    /// </summary>
    bool DecryptString2(string Crypted, ref string DeCrypted)
    {
        bool r = false;
        // The output is cleared first, so a failed decode leaves the caller's answer empty or
        // partial instead of "err".
        DeCrypted = "";
        for (; ; )
        {
            string tmp = "";
            int pos = Crypted.IndexOf('$');
            if (pos < 0) break;
            string Crypted1 = Crypted.Substring(0, pos);
            Crypted = Crypted.Substring(pos + 1);
            r = DecryptString(Crypted1, ref tmp);
            if (r == false) return false;
            DeCrypted += tmp;
        }
        if (Crypted.Length > 0)
        {
            string tmp = "";
            r = DecryptString(Crypted, ref tmp);
            if (r == true) DeCrypted += tmp;

        }
        return r;
    }

    /// <summary>
    /// Undoes CryptString: the digits become 5-bit groups, which are OR-ed bit by bit into StrO.
    /// Then the CRC is checked, the key is read back and the XOR mask is removed.
    /// </summary>
    bool DecryptString(string Crypted, ref string DeCrypted)
    {
        string key = "";
        // Starts with one NUL character per input digit, which is enough room because each digit
        // yields 5 bits and each output character needs 8.
        string StrO = new string('\0', Crypted.Length);
        uint iCrypted = 0;
        uint iBit = 0;
        uint iStrO = 0;
        while (Crypted.Length > iCrypted)
        {
            byte Tabbit = (byte)Crypted[(int)iCrypted];
            // Digits '0'–'9' map to 0–9 and uppercase letters to 10 onward; only bits 0–4 of the
            // result are used.
            if (Tabbit <= 57)
                Tabbit -= 48;
            else
                Tabbit -= 55;
            if ((Tabbit & 1) != 0)
            {
                string temp = "";
                if (iStrO > 0) temp += StrO.Substring(0, (int)iStrO);
                // Strings are immutable, so the target character is rebuilt with one more bit set;
                // running past the buffer returns false.
                if (StrO.Length <= iStrO) return false;
                byte v2 = ((byte)StrO[(int)iStrO]);
                v2 |= (byte)(1 << (int)iBit);
                temp += ((char)v2).ToString();
                if (StrO.Length > iStrO + 1)
                    temp += StrO.Substring((int)iStrO + 1);
                StrO = temp;
            }
            if (++iBit == 8) { iStrO++; iBit = 0; }
            if ((Tabbit & 2) != 0)
            {
                string temp = "";
                if (iStrO > 0) temp += StrO.Substring(0, (int)iStrO);
                if (StrO.Length <= iStrO) return false;
                byte v2 = ((byte)StrO[(int)iStrO]);
                v2 |= (byte)(1 << (int)iBit);
                temp += ((char)v2).ToString();
                temp += StrO.Substring((int)iStrO + 1);
                StrO = temp;
            }
            if (++iBit == 8) { iStrO++; iBit = 0; }
            if ((Tabbit & 4) != 0)
            {
                string temp = "";
                if (iStrO > 0) temp += StrO.Substring(0, (int)iStrO);
                if (StrO.Length <= iStrO) return false;
                byte v2 = ((byte)StrO[(int)iStrO]);
                v2 |= (byte)(1 << (int)iBit);
                temp += ((char)v2).ToString();
                temp += StrO.Substring((int)iStrO + 1);
                StrO = temp;
            }
            if (++iBit == 8) { iStrO++; iBit = 0; }
            if ((Tabbit & 8) != 0)
            {
                string temp = "";
                if (iStrO > 0) temp += StrO.Substring(0, (int)iStrO);
                if (StrO.Length <= iStrO) return false;
                byte v2 = ((byte)StrO[(int)iStrO]);
                v2 |= (byte)(1 << (int)iBit);
                temp += ((char)v2).ToString();
                temp += StrO.Substring((int)iStrO + 1);
                StrO = temp;
            }
            if (++iBit == 8) { iStrO++; iBit = 0; }
            if ((Tabbit & 16) != 0)
            {
                string temp = "";
                if (iStrO > 0) temp += StrO.Substring(0, (int)iStrO);
                if (StrO.Length <= iStrO) return false;
                byte v2 = ((byte)StrO[(int)iStrO]);
                v2 |= (byte)(1 << (int)iBit);
                temp += ((char)v2).ToString();
                temp += StrO.Substring((int)iStrO + 1);
                StrO = temp;
            }
            if (++iBit == 8) { iStrO++; iBit = 0; }
            iCrypted++;
        }
        // After the loop iStrO indexes the last, partly filled character. For 26 input digits (130
        // bits) it becomes 17, so iStrO - 5 = 12 is where the four CRC digits start.
        ++iStrO;
        if (iStrO < 5) return false;
        // The CRC covers the masked text plus the two key characters, matching how CryptString
        // computed it; a mismatch returns false.
        ushort crc = Convert.ToUInt16(StrO.Substring((int)iStrO - 5, 4), 16);
        StrO = StrO.Substring(0, (int)iStrO - 5);
        ushort test = _crc16(StrO, (uint)(iStrO - 5));
        if (test != crc) return false;
        // The key sits in the two characters before the CRC, at 10 and 11 in the example, and the
        // masked text is everything before it.
        key += StrO[(int)iStrO - 7];
        key += StrO[(int)iStrO - 6];
        StrO = StrO.Substring(0, (int)iStrO - 7);
        uint qToCrypt = (uint)StrO.Length;
        string SChars = "";
        for (uint i = 0; i < qToCrypt; i++)
        {
            byte Sttmp = (byte)StrO[(int)i];
            Sttmp ^= (byte)((int)key[(int)i & 1] & 63);
            SChars += ((char)Sttmp).ToString();
        }
        DeCrypted = SChars;
        return true;
    }
    /// <summary>
    /// Shows the loading indicator and sends "6*" plus the user id; the reply lands in listanswer
    /// and is processed when Update sees listphase at 3. The return value is always 0.
    /// </summary>
    public int getgrplist(string userid)
    {
        loading.SetActive(true);
        listphase = 0;
        string mem = "6*" + userid;
        string crypted = "";
        CryptString(mem, ref crypted);
        listanswer = "";
        StartCoroutine(GetRequestList(xyz.endpoint + "?r=" + crypted));
        return 0;
    }
    static string RemoveDiacritics(string text)
    {
        // FormD splits accented letters into a base letter plus combining marks; dropping the
        // NonSpacingMark characters and recomposing with FormC turns "é" into "e".
        var normalizedString = text.Normalize(NormalizationForm.FormD);
        var stringBuilder = new StringBuilder();

        foreach (var c in normalizedString)
        {
            var unicodeCategory = CharUnicodeInfo.GetUnicodeCategory(c);
            if (unicodeCategory != UnicodeCategory.NonSpacingMark)
            {
                stringBuilder.Append(c);
            }
        }

        return stringBuilder.ToString().Normalize(NormalizationForm.FormC);
    }
    /// <summary>
    /// Accents are removed from the name only, not the scene list. Fields are joined with '*'
    /// without escaping, so a '*' inside a value adds an extra field to the request.
    /// </summary>
    public int addgrp(string name, string scenelist, bool usesceneeditor, bool usedeviceeditor)
    {
        name = RemoveDiacritics(name);
        addphase = 0;
        string mem = "7*" + login.talsarouserid + "*" + name + "*" + scenelist+ "*"+ (usesceneeditor ? "1" : "0")+"*"+ (usedeviceeditor ? "1" : "0");
        string crypted = "";
        CryptString(mem, ref crypted);
        addanswer = "";
        StartCoroutine(GetRequestAdd(xyz.endpoint + "?r=" + crypted));
        return 0;
    }
    /// <summary>
    /// Same layout as addgrp, but it carries the group id instead of the user id and uses the "8*"
    /// prefix.
    /// </summary>
    public int updategrp(string id, string name, string scenelist, bool usesceneeditor, bool usedeviceeditor)
    {
        name = RemoveDiacritics(name);
        updatephase = 0;
        string mem = "8*" +id+
            "*" + name + "*" + scenelist+ "*" + (usesceneeditor ? "1" : "0")+"*"+ (usedeviceeditor ? "1" : "0");
        string crypted = "";
        CryptString(mem, ref crypted);
        updateanswer = "";
        StartCoroutine(GetRequestUpdate(xyz.endpoint + "?r=" + crypted));
        return 0;
    }
    /// <summary>
    /// Shows the loading indicator and sends "9*" plus the group id; the result is handled by the
    /// deletephase block in Update.
    /// </summary>
    public int deletegrp(string id)
    {
        loading.SetActive(true);
        deletephase = 0;
        string mem = "9*" + id;
        string crypted = "";
        CryptString(mem, ref crypted);
        deleteanswer = "";
        StartCoroutine(GetRequestDelete(xyz.endpoint + "?r=" + crypted));
        return 0;
    }
    /// <summary>
    /// Each answer/phase pair belongs to one request kind: the phase is 0 while a request is
    /// pending and 3 once its answer is stored, and Update resets it to 0 after handling it.
    /// </summary>
    string listanswer;
    int listphase;
    string addanswer;
    int addphase;
    string updateanswer;
    int updatephase;
    string deleteanswer;
    int deletephase;
    /// <summary>
    /// The answer becomes "err" unless the reply has more than two characters and is wrapped as
    /// '!'…'?'; in that case the inner text is decoded. The phase is set last, and it is set for
    /// every reply, including failed requests.
    /// </summary>
    IEnumerator GetRequestList(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            listanswer = "err";
            int l2 = webRequest.downloadHandler.text.Length;
            string mem = webRequest.downloadHandler.text;
            if (l2 > 2)
                if (mem[0] == '!' && mem[l2 - 1] == '?')
                    DecryptString2(mem.Substring(1, mem.Length - 2), ref listanswer);
            listphase = 3;
        }
    }
    IEnumerator GetRequestAdd(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            addanswer = "err";
            int l2 = webRequest.downloadHandler.text.Length;
            string mem = webRequest.downloadHandler.text;
            if (l2 > 2)
                if (mem[0] == '!' && mem[l2 - 1] == '?')
                    DecryptString2(mem.Substring(1, mem.Length - 2), ref addanswer);
            addphase = 3;
        }
    }
    IEnumerator GetRequestUpdate(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            updateanswer = "err";
            int l2 = webRequest.downloadHandler.text.Length;
            string mem = webRequest.downloadHandler.text;
            if (l2 > 2)
                if (mem[0] == '!' && mem[l2 - 1] == '?')
                    DecryptString2(mem.Substring(1, mem.Length - 2), ref updateanswer);
            updatephase = 3;
        }
    }
    IEnumerator GetRequestDelete(string uri)
    {
        using (UnityWebRequest webRequest = UnityWebRequest.Get(uri))
        {
            // Request and wait for the desired page.
            yield return webRequest.SendWebRequest();

            deleteanswer = "err";
            int l2 = webRequest.downloadHandler.text.Length;
            string mem = webRequest.downloadHandler.text;
            if (l2 > 2)
                if (mem[0] == '!' && mem[l2 - 1] == '?')
                    DecryptString2(mem.Substring(1, mem.Length - 2), ref deleteanswer);
            deletephase = 3;
        }
    }
    public void quit()
    {
        // Loads the scene with build index 5.
        SceneManager.LoadScene(5);
    }
    /// <summary>
    /// Builds eight characters from the 62-character alphabet, reducing each random byte modulo 62.
    /// </summary>
    public static string randomstring()
    {
        string chars = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
        string result = "";
        using (var rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
            byte[] buf = new byte[8];
            rng.GetBytes(buf);
            for (int i = 0; i < 8; i++)
                result += chars[buf[i] % chars.Length];
        }
        return result;
    }
    /// <summary>
    /// Reads the chosen file and queues one group per line with a non-empty name. Fields are split
    /// on ';' when present, otherwise on ','. For "Team A";"S1,S2" the ';' split keeps the comma,
    /// which gives the name Team A and the scene list S1,S2.
    /// </summary>
    public static void doimport(string path)
    {
        addinprogress = 0;
        addnames = new List<string>();
        addscenelists = new List<string>();
        try
        {
            string[] lignes = File.ReadAllLines(path);
            for (int i = 0; i < lignes.Length; i++)
            {
                string[] ligne;
                if (lignes[i].IndexOf(';') >= 0)
                {
                    ligne = lignes[i].Split(';');
                }
                else if (lignes[i].IndexOf(',') >= 0)
                {
                    ligne = lignes[i].Split(',');
                }
                else
                {
                    ligne = new string[1];
                    ligne[0] = lignes[i];
                }
                // Strips one pair of surrounding double quotes from the name; the scene list gets
                // the same treatment after lines with one field are padded to two.
                if (ligne[0].Length >= 2 && ligne[0][0] == '"' && ligne[0][ligne[0].Length - 1] == '"') ligne[0] = ligne[0].Substring(1, ligne[0].Length - 2);
                if (ligne.Length < 2)
                {
                    Array.Resize<string>(ref ligne, 2);
                    ligne[1] = "";
                }
                if (ligne[1].Length >= 2 && ligne[1][0] == '"' && ligne[1][ligne[1].Length - 1] == '"') ligne[1] = ligne[1].Substring(1, ligne[1].Length - 2);
                string grpname, scenelist;
                grpname = ligne[0];
                scenelist = ligne[1];
                if (grpname.Length > 0)
                {
                    addnames.Add(grpname);
                    addscenelists.Add(scenelist);
                }
            }
        }
        catch (Exception e)
        {
            addnames = new List<string>();
            addscenelists = new List<string>();
            EasyMessageBox.Show(e.Message, null, null, null, false, null, "OK", null, null, null, null, null, null, null, null, null, false, null, null, null, Buttons.Button1, InAnimationTypes.Popup, null, null, OutAnimationTypes.None, null, MessageLayout.Horizontal, MultipleCallBehaviours.ShowNewInstance, DragTypes.TitleOnly, 0);
        }
    }
    /// <summary>
    /// Opens a file picker limited to .txt and .csv files and passes the chosen path to doimport.
    /// </summary>
    public void onimport()
    {

        SimpleFileBrowser.FileBrowser.reset();
        SimpleFileBrowser.FileBrowserHelpers.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
        SimpleFileBrowser.FileBrowser.Mode = SimpleFileBrowser.FileBrowser.PickMode.Files;
       
        string[] exts = new string[] { ".txt", ".csv" };
        SimpleFileBrowser.FileBrowser.SetFilters(false, exts);
        SimpleFileBrowser.FileBrowser.ShowLoadDialog(doimport, null, false, null, language.gettranslation("Chargement d'un fichier texte"), language.gettranslation("Sélectionner"));
    }
    /// <summary>
    /// Parallel queues where index i of each list describes one imported group; they are null until
    /// the first import, which is why Update checks them for null.
    /// </summary>
    static List<string> addnames;
    static List<string> addscenelists;
}
