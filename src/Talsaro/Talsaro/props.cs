/*
 * Builds and runs an inspector panel that shows and edits values on components of one selected
 * object through reflection. inspect asks the object's msubsystem for prop descriptors. It creates
 * a group header for each run of consecutive descriptors with the same component type and one
 * editor row per descriptor, wires the rows' input fields and toggles to the change handlers, then
 * calls refresh to fill them. refresh copies member values into widgets; onifchange, ontgchange
 * and oncolorchange parse widget values, write them back, then refresh every msubsystem in
 * talsarodeviceeditor.mdevices. currentprops, currentUIs and groups are parallel state rebuilt by
 * inspect, freezerefresh mutes the handlers, and Update moves focus on Tab.
 */
using System;
using System.Collections.Generic; //List
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems; // EventSystem
using System.Reflection; // pour les types avec property information
using System.Diagnostics;
using TMPro;
using UnityEngine.Profiling;
using System.Globalization;

/// <summary>
/// Unity component holding the inspector's state. Start must have run before any number is
/// converted, because the parse and format helpers all use the customCulture it sets up.
/// </summary>
public class props : MonoBehaviour
{
    /// <summary>
    /// Describes one editable value: the target GameObject, the component type to fetch from it,
    /// and the member name to look up by reflection, plus display names, the row prefab to use and
    /// flag bits that change how Vector3 values are shown and applied.
    /// </summary>
    public struct prop
    {
        public GameObject go; // l'objet qu'on souhaite modifier
        /// <summary>
        /// Passed to GetComponent to fetch the component. Consecutive descriptors with equal types
        /// share one group header in the panel.
        /// </summary>
        public Type type; //exemple Transform
        /// <summary>
        /// Matched by exact name against the type's public properties first, then its public fields
        /// if no property matches.
        /// </summary>
        public string propertyname; // ex position ou scale
        public string fieldname; // ex x ou y
        /// <summary>
        /// name_fr is shown when language.newlang is "fr"; any other language value shows name_en.
        /// </summary>
        public string name_fr;
        public string name_en;
        /// <summary>
        /// Index into editprefabs. The row it picks must carry the uiprop widget arrays the member
        /// type needs, e.g. three IFs for a Vector3 or Quaternion, one TG for a Boolean, one IM for
        /// a Color32.
        /// </summary>
        public int prefabindex; // exemple vector3
        /// <summary>
        /// Bit value 1 makes a Vector3 display and parse unscaled (when bit 2 is clear), rejects
        /// values at or below zero, and detaches the object's children during an edit. Bit value 2
        /// makes the row show the Renderer bounds size and turns typed sizes into localScale
        /// factors.
        /// </summary>
        public uint special; // special[0]=1 vector3 avec edit tout lié special[1]=1 vectror3 avec edit que le scal
        /// <summary>
        /// Only compared with -1 here: any other value makes a Vector3 edit refresh the whole panel
        /// after writing.
        /// </summary>
        public int linkedpropindex; // permet de trouver l'index dans currentpropinspector éventuel de la propriétée liée (en général la taille du collider qui dépend de la taille du body ou pour le padding qui dépend du body)
    }


    /// <summary>
    /// Row prefabs selected per descriptor by prefabindex; each is instantiated under content.
    /// </summary>
    public GameObject[] editprefabs;
    public GameObject content;
    /// <summary>
    /// Descriptors of the inspected object; null when nothing is inspected, which Update tests
    /// before handling Tab.
    /// </summary>
    private props.prop[] currentprops = null;
    /// <summary>
    /// Reentry counter for refresh. Writing text or toggle values fires widget callbacks that can
    /// call refresh again; while this is above zero those nested calls return immediately.
    /// </summary>
    private int inrefresh = 0;
    /// <summary>
    /// Editor rows in the same order as currentprops, so currentUIs[i] shows currentprops[i].
    /// </summary>
    private List<GameObject> currentUIs = new List<GameObject>();
    /// <summary>
    /// Group headers in creation order; refresh walks them with the same type-change rule inspect
    /// used to create them, so each header pairs with its rows.
    /// </summary>
    private List<GameObject> groups = new List<GameObject>();
    /// <summary>
    /// While true, the change handlers return at once. Set while inspect builds the rows and while
    /// onifchange refreshes linked rows, so values written by the panel itself are not written back
    /// to components.
    /// </summary>
    public bool freezerefresh = false;
    public talsarodeviceeditor MDE;
    public GameObject groupprefab;

    /// <summary>
    /// EventSystem captured in Start and used by Update to read and set the selected field.
    /// </summary>
    EventSystem system;
    
    /// <summary>
    /// Copy of the current culture with '.' as decimal separator, so "1.5" parses and prints the
    /// same on every machine locale.
    /// </summary>
    System.Globalization.CultureInfo customCulture;

    /// <summary>
    /// Display form of positions and sizes: the value is divided by 10 and printed with four
    /// decimals, e.g. 25 becomes "2.5000" and -5 becomes "-0.5000".
    /// </summary>
    string topos(float f)
    {
        return (f / 10.0f).ToString("0.0000",customCulture);
    }
    /// <summary>
    /// Inverse of topos: the text is parsed and multiplied by 10, e.g. "2.5" becomes 25. Text that
    /// does not parse, such as "" or "-" while typing, yields 0.
    /// </summary>
    float frompos(string s)
    {
        float v = 0.0f;
        try
        {
            v = float.Parse(s,customCulture);
            v *= 10.0f;
        }
        catch (Exception e)
        {
        }
        return v;
    }
    /// <summary>
    /// Parses without scaling; unparsable text yields 0, e.g. "45" gives 45 and "abc" gives 0.
    /// </summary>
    float from(string s)
    {
        float v = 0.0f;
        try
        {
            v = float.Parse(s,customCulture);
        }
        catch (Exception e)
        {
        }
        return v;
    }
    /// <summary>
    /// Unscaled display with four decimals, e.g. 90 becomes "90.0000".
    /// </summary>
    string to(float f)
    {
        return f.ToString("0.0000", customCulture);
    }
    /// <summary>
    /// Copies every described member's current value into its editor row and shows or hides rows by
    /// the open state of their group. Members are found by name among public properties, then
    /// public fields, and written into the row's widgets according to the member's type name.
    /// </summary>
    public void refresh()
    {
        // Nested call made by a widget callback while a refresh is in progress: the outer refresh
        // already fills every row.
        if (inrefresh > 0)
            return;
        inrefresh++;
        int i;

        // Starts from a type no component descriptor uses, so the first descriptor counts as a
        // type change and picks up group 0.
        Type prevtype = typeof(int);
        int groupidx = 0;
        bool visibility = false;
            
        // On each type change the next header is taken and its opened flag applies to every row
        // until the following change. Rows of a closed group are hidden but still filled.
        for (i = 0; i < currentprops.Length; i++)
        {
            if (currentprops[i].type != prevtype)
            {
                prevtype = currentprops[i].type;
                inspectorgroup grp = groups[groupidx].GetComponent<inspectorgroup>();
                // A header without inspectorgroup leaves visibility at the previous group's value,
                // false for the first group.
                if (grp != null)
                    visibility = grp.opened;
                groupidx++;
            }

            // When the object lacks this component, c is Unity-null and the row is shown or hidden
            // but its widgets keep their old values.
            Component c = currentprops[i].go.GetComponent(currentprops[i].type);

            //get the property name
            PropertyInfo[] pinfo = currentprops[i].type.GetProperties();
            int j = 0;

            for (; j < pinfo.Length; j++)
            {
                if (pinfo[j].Name == currentprops[i].propertyname)
                {
                    GameObject uiprop = currentUIs[i];
                    uiprop.SetActive(visibility);


                    // Unity's bool test on objects is false for destroyed objects as well as null
                    // ones.
                    if ((!uiprop) || (!c))
                        break;
                    uiprop p = uiprop.GetComponent<uiprop>();
                    if (!p)
                        break;
                    // Title is reset on every refresh, so a change of language.newlang shows on
                    // the next refresh.
                    p.title.text = language.newlang == "fr" ? currentprops[i].name_fr : currentprops[i].name_en;

                    // Dispatch on the member's runtime type name; members of any other type leave
                    // the widgets untouched but still end the search.
                    switch (pinfo[j].PropertyType.Name)
                    {
                        case "Color32":
                            // Color32 converts to Color with channels in 0..1, e.g. a channel of
                            // 255 becomes 1.
                            Color col = (Color32)pinfo[j].GetValue(c);
                            p.IMs[0].color = new Color(col.r,col.g,col.b,col.a);
                            break;
                        case "Boolean":
                            bool tgv = (bool)pinfo[j].GetValue(c);
                            p.TGs[0].isOn = tgv;
                            break;
                        case "Single":
                            float sv = (float)pinfo[j].GetValue(c);
                            p.IFs[0].text = to(sv);
                            break;
                        case "String":
                            string st = (string)pinfo[j].GetValue(c);
                            p.IFs[0].text = st;
                            break;

                        // equallocked reads bit value 1 and usedrenderer bit value 2 of special.
                        case "Vector3":
                            bool equallocked = ((currentprops[i].special & (uint)1) != (uint)0);
                            bool usedrenderer = ((currentprops[i].special & (uint)2) != (uint)0);

                            Vector3 v = (Vector3)pinfo[j].GetValue(c);
                            // Renderer.bounds is an axis-aligned world-space box, so its size
                            // depends on the rotation. The rotation is swapped for a default
                            // Quaternion during the read and restored afterwards, on the
                            // no-Renderer path as well.
                            if (usedrenderer)
                            {
                                Quaternion savq = currentprops[i].go.transform.rotation;
                                currentprops[i].go.transform.rotation = new Quaternion();
                                Renderer r = currentprops[i].go.GetComponent<Renderer>();
                                if (r == null)
                                {
                                    currentprops[i].go.transform.rotation = savq; // no size to show: the next props refresh
                                    break;
                                }
                                v = r.bounds.size;
                                currentprops[i].go.transform.rotation = savq;
                            }
                            // Only bit 1 without bit 2 shows raw values, e.g. a localScale of
                            // (2,2,2) shows "2.0000". Every other case, including renderer sizes,
                            // goes through topos, e.g. a position x of 15 shows "1.5000".
                            if (equallocked && !usedrenderer)
                            { 
                                p.IFs[0].text = to(v.x);
                                p.IFs[1].text = to(v.y);
                                p.IFs[2].text = to(v.z);
                            }
                            else
                            {
                                p.IFs[0].text = topos(v.x);
                                p.IFs[1].text = topos(v.y);
                                p.IFs[2].text = topos(v.z);
                            }
                            break;
                        // Rotations are shown as Euler angles in degrees from eulerAngles, which
                        // lie in 0..360, e.g. a -90 degree turn about y shows "270.0000".
                        case "Quaternion":
                            Quaternion q = (Quaternion)pinfo[j].GetValue(c);
                            Vector3 euler_v = q.eulerAngles;
                            p.IFs[0].text = to(euler_v.x);
                            p.IFs[1].text = to(euler_v.y);
                            p.IFs[2].text = to(euler_v.z);
                            break;


                    }
                    break;
                }
            }
            // j reaches pinfo.Length only when no property had the name. A property match that
            // bails out early also breaks with j below the length, so fields are not searched in
            // that case.
            if (j == pinfo.Length) // property name not found, test fieldinfo
            {
                // GetFields returns public fields only. The steps below repeat the property
                // branch, except that a String row without input fields is skipped.
                FieldInfo[] finfo = currentprops[i].type.GetFields();
                j = 0;
                for (; j < finfo.Length; j++)
                {
                    if (finfo[j].Name == currentprops[i].propertyname)
                    {
                        GameObject uiprop = currentUIs[i];
                        uiprop.SetActive(visibility);


                        if ((!uiprop) || (!c))
                            break;
                        uiprop p = uiprop.GetComponent<uiprop>();
                        if (!p)
                            break;
                        p.title.text = language.newlang == "fr" ? currentprops[i].name_fr : currentprops[i].name_en;

                        switch (finfo[j].FieldType.Name)
                        {
                            case "Color32":
                                Color col = (Color32)finfo[j].GetValue(c);
                                p.IMs[0].color = new Color(col.r, col.g, col.b, col.a);
                                break;
                            case "Boolean":
                                bool tgv = (bool)finfo[j].GetValue(c);
                                p.TGs[0].isOn = tgv;
                                break;
                            case "Single":
                                float sv = (float)finfo[j].GetValue(c);
                                p.IFs[0].text = to(sv);
                                break;
                            case "String":
                                string st = (string)finfo[j].GetValue(c);
                                if (p.IFs.Length == 0)
                                    break;
                                p.IFs[0].text = st;
                                break;

                            case "Vector3":
                                bool equallocked = ((currentprops[i].special & (uint)1) != (uint)0);
                                bool usedrenderer = ((currentprops[i].special & (uint)2) != (uint)0);

                                Vector3 v = (Vector3)finfo[j].GetValue(c);
                                if (usedrenderer)
                                {
                                    Quaternion savq = currentprops[i].go.transform.rotation;
                                    currentprops[i].go.transform.rotation = new Quaternion();
                                    Renderer r = currentprops[i].go.GetComponent<Renderer>();
                                    if (r == null)
                                    {
                                        currentprops[i].go.transform.rotation = savq; // no size to show: the next props refresh
                                        break;
                                    }
                                    v = r.bounds.size;
                                    currentprops[i].go.transform.rotation = savq;
                                }
                                if (equallocked && !usedrenderer)
                                {
                                    p.IFs[0].text = to(v.x);
                                    p.IFs[1].text = to(v.y);
                                    p.IFs[2].text = to(v.z);
                                }
                                else
                                {
                                    p.IFs[0].text = topos(v.x);
                                    p.IFs[1].text = topos(v.y);
                                    p.IFs[2].text = topos(v.z);
                                }
                                break;
                            case "Quaternion":
                                Quaternion q = (Quaternion)finfo[j].GetValue(c);
                                Vector3 euler_v = q.eulerAngles;
                                p.IFs[0].text = to(euler_v.x);
                                p.IFs[1].text = to(euler_v.y);
                                p.IFs[2].text = to(euler_v.z);
                                break;


                        }
                        break;
                    }

                }
                // Neither a public property nor a public field has the name: only logged, and the
                // loop carries on with the next row.
                if (j == finfo.Length)
                    UnityEngine.Debug.LogError("Can't find propertyinfo nor fieldinfo " + currentprops[i].propertyname + " in " + currentprops[i].type);
            }
        }



        // Matches the increment at entry; there is no early return between them.
        inrefresh--;
    }

    /// <summary>
    /// Depth-first removal of all descendants of o, and of o itself only when selfdestoy is true.
    /// Unity's Destroy takes effect at the end of the frame, so the objects stay in the hierarchy
    /// until then.
    /// </summary>
    void destroychilds(GameObject o, bool selfdestoy)
    {
        int i;

        for (i = o.transform.childCount - 1; i >= 0; i--)
        {
            destroychilds(o.transform.GetChild(i).gameObject, true);
        }
        if (selfdestoy)
            UnityEngine.Object.Destroy(o);
    }

    /// <summary>
    /// Empties the panel but keeps the content object, and drops the descriptor array and both
    /// lists so refresh and Update see nothing to walk.
    /// </summary>
    public void clearinspector()
    {
        destroychilds(content, false);
        currentprops = null;
        // Fresh lists replace the old ones; the rows they referenced are already queued for
        // destruction.
        currentUIs = new List<GameObject>();
        groups = new List<GameObject>();
    }

    public void ongroupopenclose()
    {
        // The clicked open/close button is read from the EventSystem selection, and its parent is
        // expected to carry the inspectorgroup component.
        GameObject event_o = EventSystem.current.currentSelectedGameObject;
        if (event_o)
        {
            inspectorgroup grp = event_o.transform.parent.gameObject.GetComponent<inspectorgroup>();
            if (grp)
            {
                // toggle flips the group's state, then refresh applies the new visibility to every
                // row, since refresh is what reads the opened flags.
                grp.toggle();
                refresh();
            }
        }
    }

    // special toggle dans l'éditeur
    public void ontgchange()
    {
        // Set by inspect and onifchange while they write widget values themselves.
        if (freezerefresh == true)
            return;
        int i;
        // The toggle is located through the EventSystem's selected object rather than the
        // callback's bool. Its subprop gives the row index that inspect stored.
        GameObject event_o = EventSystem.current.currentSelectedGameObject;
        if (event_o)
        {
            Toggle toggle = event_o.GetComponent<Toggle>();
            if (toggle)
            {
                bool newv = toggle.isOn;
                subprop subp = event_o.GetComponent<subprop>();
                if (subp)
                {
                    // propnum indexes both currentprops and currentUIs.
                    int propnum = subp.propnum;

                    Component c = currentprops[propnum].go.GetComponent(currentprops[propnum].type);

                    //get the property name
                    PropertyInfo[] pinfo = currentprops[propnum].type.GetProperties();
                    // Same lookup order as refresh: public properties by exact name, then public
                    // fields.
                    for (i = 0; i < pinfo.Length; i++)
                    {


                        if (pinfo[i].Name == currentprops[propnum].propertyname)
                        {
                            GameObject uiprop = currentUIs[propnum];

                            if ((!uiprop) || (!c))
                                break;
                            uiprop p = uiprop.GetComponent<uiprop>();
                            if (!p)
                                break;

                            p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;

                            // Only Boolean members are written from a toggle; other member types
                            // are left as they are.
                            switch (pinfo[i].PropertyType.Name)
                            {
                                case "Boolean":
                                    if (pinfo[i].GetValue(c) != (object)newv) // sinon pas besoin d'affecter
                                        pinfo[i].SetValue(c, newv);
                                    break;
                            }
                            break;
                        }
                    }
                    // Reached only when no property had the name; repeats the lookup and write for
                    // public fields.
                    if (i == pinfo.Length)
                    {
                        FieldInfo[] finfo = currentprops[propnum].type.GetFields();
                        i = 0;
                        for (; i < finfo.Length; i++)
                        {
                            if (finfo[i].Name == currentprops[propnum].propertyname)
                            {
                                GameObject uiprop = currentUIs[propnum];

                                if ((!uiprop) || (!c))
                                    break;
                                uiprop p = uiprop.GetComponent<uiprop>();
                                if (!p)
                                    break;

                                p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;

                                switch (finfo[i].FieldType.Name)
                                {
                                    case "Boolean":
                                        if (finfo[i].GetValue(c) != (object)newv) // sinon pas besoin d'affecter
                                            finfo[i].SetValue(c, newv);
                                        break;
                                }
                                break;
                            }
                        }
                    }
                }

            }
        }
        // Every msubsystem in the editor's device list is refreshed after any toggle event that
        // passes the freeze test, whether or not a value was written. Entries without msubsystem
        // are skipped.
        for (i = 0; i < talsarodeviceeditor.mdevices.Count; i++)
        {
            msubsystem gm = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if (!gm)
                continue;
            gm.refresh();
        }

    }


    /// <summary>
    /// Called with the chosen color and the Image that shows it; the Image's subprop gives the row.
    /// The Image itself is not recolored here, and only Color32 members are written.
    /// </summary>
    public void oncolorchange(Color32 col, Image IM)
    {

        if (freezerefresh == true)
        {
            return;
        }
        int i;
        GameObject event_o = IM.gameObject;
        if (event_o && IM)
        {
            // Taken from the Image before writing; Color to Color32 scales channels from 0..1 to
            // 0..255.
            Color32 oldcol = (Color32)IM.color;
            subprop subp = event_o.GetComponent<subprop>();
            if (subp)
            {
                int propnum = subp.propnum;

                // Component and member lookup follow the same order as refresh: properties first,
                // then public fields.
                Component c = currentprops[propnum].go.GetComponent(currentprops[propnum].type);

                //get the property name
                PropertyInfo[] pinfo = currentprops[propnum].type.GetProperties();
                for (i = 0; i < pinfo.Length; i++)
                {


                    if (pinfo[i].Name == currentprops[propnum].propertyname)
                    {
                        GameObject uiprop = currentUIs[propnum];

                        if ((!uiprop) || (!c))
                            break;
                        uiprop p = uiprop.GetComponent<uiprop>();
                        if (!p)
                            break;

                        p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;

                        switch (pinfo[i].PropertyType.Name)
                        {
                            case "Color32":
                                if (pinfo[i].GetValue(c) != (object)oldcol) // sinon pas besoin d'affecter
                                {
                                    pinfo[i].SetValue(c, col);
                                }
                                break;
                        }
                        break;
                    }
                }
                // No property had the name: the same Color32 write is tried on public fields.
                if (i == pinfo.Length)
                {
                    FieldInfo[] finfo = currentprops[propnum].type.GetFields();
                    i = 0;
                    for (; i < finfo.Length; i++)
                    {
                        if (finfo[i].Name == currentprops[propnum].propertyname)
                        {
                            GameObject uiprop = currentUIs[propnum];

                            if ((!uiprop) || (!c))
                                break;
                            uiprop p = uiprop.GetComponent<uiprop>();
                            if (!p)
                                break;

                            p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;

                            switch (finfo[i].FieldType.Name)
                            {
                                case "Color32":
                                    if (finfo[i].GetValue(c) != (object)oldcol) // sinon pas besoin d'affecter
                                    {
                                        finfo[i].SetValue(c, col);
                                    }
                                    break;
                            }
                            break;
                        }
                    }
                }
            }

        }

        // Devices are refreshed so the scene reflects the new color, as in the other handlers.
        for (i = 0; i < talsarodeviceeditor.mdevices.Count; i++)
        {
            msubsystem gm = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if (!gm)
            continue;
            gm.refresh();
        }


    }
    /// <summary>
    /// Runs on every text change of any wired input field, so each keystroke is parsed and written
    /// at once; typing "12" writes 1 and then 12. The field is found through the EventSystem
    /// selection, and its subprop gives the row and the axis.
    /// </summary>
    public void onifchange()
    {
        if (freezerefresh == true)
        {
            return;
        }
        int i;
        GameObject event_o = EventSystem.current.currentSelectedGameObject;
        if (event_o)
        {
            InputField input = event_o.GetComponent<InputField>();
            if (input)
            {
                // Clears the red mark a rejected value may have left, so the next keystroke starts
                // from a neutral color.
                Text t = input.GetComponentInChildren<Text>();
                if (t)
                    t.color = Color.black;

                string inputv = input.text;

                subprop subp = event_o.GetComponent<subprop>();
                if (subp)
                {
                    // id is the field's position in the row: 0, 1 and 2 are the x, y and z axes of
                    // a Vector3 or Euler rotation.
                    int id = subp.id;
                    int propnum = subp.propnum;

                    Component c = currentprops[propnum].go.GetComponent(currentprops[propnum].type);

                    //get the property name
                    PropertyInfo[] pinfo = currentprops[propnum].type.GetProperties();
                    for (i = 0; i < pinfo.Length; i++)
                    {


                        if (pinfo[i].Name == currentprops[propnum].propertyname)
                        {
                            GameObject uiprop = currentUIs[propnum];

                            if ((!uiprop) || (!c))
                                break;
                            uiprop p = uiprop.GetComponent<uiprop>();
                            if (!p)
                                break;

                            // Holds the children detached below so they can be put back after the
                            // write, or before an early return.
                            List<GameObject> children = new List<GameObject>();
                            p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;
                            bool equallocked = ((currentprops[propnum].special & (uint)1) != (uint)0);
                            bool usedrenderer = ((currentprops[propnum].special & (uint)2) != (uint)0);
                            Renderer ren = null;
                            if (usedrenderer)
                                ren = currentprops[propnum].go.GetComponent<Renderer>();
                            // With bit 1 set, all children are detached before the write and
                            // reattached after it. SetParent keeps world position, rotation and
                            // scale by default, so scaling the parent leaves the children's world
                            // size unchanged.
                            if (equallocked)
                            {
                                int ic;
                                Transform to = currentprops[propnum].go.transform;

                                for (ic = 0; ic < currentprops[propnum].go.transform.childCount; ic++)
                                {
                                    children.Add(to.GetChild(ic).gameObject);
                                }
                                // Detaching removes a child from the parent's list, so going from
                                // the last index down keeps the remaining indices valid.
                                for (ic = children.Count - 1; ic >= 0; ic--)
                                {
                                    currentprops[propnum].go.transform.GetChild(ic).SetParent(null);
                                }
                            }

                            switch (pinfo[i].PropertyType.Name)
                            {

                                // Only the typed axis changes: the current rotation is turned into
                                // Euler angles, that angle is replaced and the rotation rebuilt,
                                // e.g. Euler (0,90,0) with "45" typed in field 2 becomes
                                // Euler(0,90,45). Unparsable text sets the angle to 0.
                                case "Quaternion":
                                    Quaternion q = (Quaternion)pinfo[i].GetValue(c);
                                    Vector3 euler_v = q.eulerAngles;
                                    switch (id)
                                    {
                                        case 0: euler_v.x = from(inputv); break;
                                        case 1: euler_v.y = from(inputv); break;
                                        case 2: euler_v.z = from(inputv); break;
                                    }
                                    Quaternion newq = Quaternion.Euler(euler_v);
                                    if (pinfo[i].GetValue(c) != (object)newq) // sinon pas besoin d'affecter
                                    {
                                        pinfo[i].SetValue(c, newq);
                                    }
                                    break;


                                // Unscaled; an empty or unparsable field writes 0.
                                case "Single":
                                    float sv = from(inputv);
                                    pinfo[i].SetValue(c, sv);
                                    break;

                                // Written verbatim on every keystroke, including the empty string.
                                case "String":
                                    pinfo[i].SetValue(c, inputv);

                                    break;
                                case "Vector3":
                                    // With bit 2 set but no Renderer, nothing is written and the
                                    // children are put back after the switch.
                                    if (usedrenderer && (ren == null)) // no renderer to size: the children go back below
                                        break;


                                    Vector3 v;
                                    // With bit 2, editing starts from the current measured size,
                                    // so the untouched axes keep their size and give a scale ratio
                                    // of 1 below.
                                    if (usedrenderer)
                                    {
                                        Quaternion savq = currentprops[propnum].go.transform.rotation;
                                        currentprops[propnum].go.transform.rotation = new Quaternion();

                                        v = ren.bounds.size;
                                        currentprops[propnum].go.transform.rotation = savq;
                                    }
                                    else
                                        v = (Vector3)pinfo[i].GetValue(c);
                                    // Scaling of the typed text follows refresh's display rule:
                                    // raw for bit 1 without bit 2, otherwise ×10 through frompos,
                                    // e.g. "1.5" typed into a position field becomes 15.
                                    switch (id)
                                    {
                                        case 0:
                                            if (equallocked && !usedrenderer)
                                            { 
                                                v.x = from(inputv);
                                            }
                                            else
                                                v.x = frompos(inputv);
                                            // With bit 1 set, values at or below zero are refused:
                                            // the text turns red, the children are put back, and
                                            // the method returns before writing and before
                                            // refreshing devices. While typing "0.5", the steps
                                            // "0" and "0." parse to 0 and turn red until "0.5" is
                                            // accepted.
                                            if ((equallocked) && (v.x<=0.0f))
                                            {
                                                Text text = input.GetComponentInChildren<Text>();
                                                if (text)
                                                    text.color = Color.red;
                                                foreach (GameObject child in children)
                                                    child.transform.SetParent(currentprops[propnum].go.transform);
                                                return;
                                            }

                                            break;
                                        case 1:
                                            if ((equallocked) && (!usedrenderer))
                                            {
                                                v.y = from(inputv);
                                            }
                                            else
                                                v.y = frompos(inputv);
                                            if ((equallocked) && (v.y<=0.0f))
                                            {
                                                Text text = input.GetComponentInChildren<Text>();
                                                if (text)
                                                    text.color = Color.red;
                                                foreach (GameObject child in children)
                                                    child.transform.SetParent(currentprops[propnum].go.transform);
                                                return;
                                            }
                                            break;
                                        case 2:
                                            if ((equallocked) && (!usedrenderer))
                                            {
                                                v.z =from(inputv); 
                                            }
                                            else
                                                v.z = frompos(inputv);
                                            if ((equallocked) && (v.z<=0.0f))
                                            {
                                                Text text = input.GetComponentInChildren<Text>();
                                                if (text)
                                                    text.color = Color.red;
                                                foreach (GameObject child in children)
                                                    child.transform.SetParent(currentprops[propnum].go.transform);
                                                return;
                                            }
                                            break;
                                            
                                    }
                                    // A target size becomes a scale: each axis multiplies
                                    // localScale by target/current size. E.g. localScale.x 2,
                                    // bounds x 4 and "1.0" typed (v.x = 10) give 2 × 10 / 4 = 5.
                                    // Axes with zero measured size, and results of zero, keep the
                                    // current scale.
                                    if (usedrenderer)
                                    {
                                        Quaternion savq = currentprops[propnum].go.transform.rotation;
                                        currentprops[propnum].go.transform.rotation = new Quaternion();
                                        Vector3 bounds_vs = ren.bounds.size;
                                        currentprops[propnum].go.transform.rotation = savq;
                                        Vector3 newapply = new Vector3(currentprops[propnum].go.transform.localScale.x, currentprops[propnum].go.transform.localScale.y, currentprops[propnum].go.transform.localScale.z);

                                        if (bounds_vs.x!=0.0f)
                                            newapply.x *= v.x/bounds_vs.x;
                                        if (bounds_vs.y != 0.0f)
                                            newapply.y *= v.y / bounds_vs.y;
                                        if (bounds_vs.z != 0.0f)
                                            newapply.z *= v.z / bounds_vs.z;
                                        if (newapply.x==0.0f)
                                            newapply.x = currentprops[propnum].go.transform.localScale.x;
                                        if (newapply.y == 0.0f)
                                            newapply.y = currentprops[propnum].go.transform.localScale.y;
                                        if (newapply.z == 0.0f)
                                            newapply.z = currentprops[propnum].go.transform.localScale.z;
                                        v = newapply;
                                    }


                                    if (pinfo[i].GetValue(c) != (object)v) // sinon pas besoin d'affecter
                                    {
                                        // The descriptor's member receives the final vector: the
                                        // new scale in the renderer case, otherwise the edited
                                        // position or size.
                                        pinfo[i].SetValue(c, v);
                                        // Other rows depend on this value, so the whole panel is
                                        // refreshed while frozen. Refresh rewrites this field as
                                        // well, e.g. "1.5" as "1.5000", so the typed text is
                                        // restored afterwards.
                                        if (currentprops[propnum].linkedpropindex != -1)
                                        {
                                            freezerefresh = true; // the linked rows show the new value; the field being typed in keeps its text
                                            refresh();
                                            input.text = inputv;
                                            freezerefresh = false;
                                        }
                                    }
                                    break;
                                    
                            }
                            // Children go back under the object after every write path, keeping
                            // their world pose.
                            if (equallocked)
                            {
                                for (int ic=0;ic<children.Count;ic++)
                                {
                                    children[ic].transform.SetParent(currentprops[propnum].go.transform);
                                }
                            }
                            break;
                        }
                    }
                    // No public property had the name: the steps below repeat the property branch
                    // for public fields.
                    if (i == pinfo.Length)
                    {
                        FieldInfo[] finfo = currentprops[propnum].type.GetFields();
                        i = 0;
                        for (; i < finfo.Length; i++)
                        {
                            if (finfo[i].Name == currentprops[propnum].propertyname)
                            {
                                GameObject uiprop = currentUIs[propnum];

                                if ((!uiprop) || (!c))
                                    break;
                                uiprop p = uiprop.GetComponent<uiprop>();
                                if (!p)
                                    break;

                                List<GameObject> children = new List<GameObject>();
                                p.title.text = language.newlang == "fr" ? currentprops[propnum].name_fr : currentprops[propnum].name_en;

                                bool equallocked = ((currentprops[propnum].special & (uint)1) != (uint)0);
                                bool usedrenderer = ((currentprops[propnum].special & (uint)2) != (uint)0);
                                Renderer ren = null;
                                if (usedrenderer)
                                    ren = currentprops[propnum].go.GetComponent<Renderer>();
                                // Same child detaching as the property branch, so a scale change
                                // on a field does not carry into the children.
                                if (equallocked)
                                {
                                    int ic;
                                    Transform to = currentprops[propnum].go.transform;

                                    for (ic = 0; ic < currentprops[propnum].go.transform.childCount; ic++)
                                    {
                                        children.Add(to.GetChild(ic).gameObject);
                                    }
                                    for (ic = children.Count - 1; ic >= 0; ic--)
                                    {
                                        currentprops[propnum].go.transform.GetChild(ic).SetParent(null);
                                    }
                                }

                                switch (finfo[i].FieldType.Name)
                                {

                                    case "Quaternion":
                                        Quaternion q = (Quaternion)finfo[i].GetValue(c);
                                        Vector3 euler_v = q.eulerAngles;
                                        switch (id)
                                        {
                                            case 0: euler_v.x = from(inputv); break;
                                            case 1: euler_v.y = from(inputv); break;
                                            case 2: euler_v.z = from(inputv); break;
                                        }
                                        Quaternion newq = Quaternion.Euler(euler_v);
                                        if (finfo[i].GetValue(c) != (object)newq) // sinon pas besoin d'affecter
                                        {
                                            finfo[i].SetValue(c, newq);
                                        }
                                        break;


                                    case "Single":
                                        float sv = from(inputv);
                                        finfo[i].SetValue(c, sv);
                                        break;

                                    case "String":
                                        finfo[i].SetValue(c, inputv);

                                        break;
                                    case "Vector3":
                                        // Same renderer guard as the property branch: without a
                                        // Renderer nothing is written and the children are put
                                        // back.
                                        if (usedrenderer && (ren == null)) // no renderer to size: the children go back below
                                            break;


                                        Vector3 v;
                                        if (usedrenderer)
                                        {
                                            Quaternion savq = currentprops[propnum].go.transform.rotation;
                                            currentprops[propnum].go.transform.rotation = new Quaternion();

                                            v = ren.bounds.size;
                                            currentprops[propnum].go.transform.rotation = savq;
                                        }
                                        else
                                            v = (Vector3)finfo[i].GetValue(c);
                                        // Same axis choice and scaling as the property branch,
                                        // including the refusal of values at or below zero when
                                        // bit 1 is set.
                                        switch (id)
                                        {
                                            case 0:
                                                if (equallocked && !usedrenderer)
                                                    v.x = from(inputv);
                                                else
                                                    v.x = frompos(inputv);
                                                if ((equallocked) && (v.x<=0.0f))
                                                {
                                                    Text text = input.GetComponentInChildren<Text>();
                                                    if (text)
                                                        text.color = Color.red;
                                                    foreach (GameObject child in children)
                                                        child.transform.SetParent(currentprops[propnum].go.transform);
                                                    return;
                                                }

                                                break;
                                            case 1:
                                                if ((equallocked) && (!usedrenderer))
                                                    v.y = from(inputv);
                                                else
                                                    v.y = frompos(inputv);
                                                if ((equallocked) && (v.y<=0.0f))
                                                {
                                                    Text text = input.GetComponentInChildren<Text>();
                                                    if (text)
                                                        text.color = Color.red;
                                                    foreach (GameObject child in children)
                                                        child.transform.SetParent(currentprops[propnum].go.transform);
                                                    return;
                                                }
                                                break;
                                            case 2:
                                                if ((equallocked) && (!usedrenderer))
                                                    v.z = from(inputv);
                                                else
                                                    v.z = frompos(inputv);
                                                if ((equallocked) && (v.z<=0.0f))
                                                {
                                                    Text text = input.GetComponentInChildren<Text>();
                                                    if (text)
                                                        text.color = Color.red;
                                                    foreach (GameObject child in children)
                                                        child.transform.SetParent(currentprops[propnum].go.transform);
                                                    return;
                                                }
                                                break;

                                        }
                                        // Same size-to-scale conversion as the property branch:
                                        // scale × target / measured size per axis, keeping the
                                        // current scale for zero sizes and zero results.
                                        if (usedrenderer)
                                        {
                                            Quaternion savq = currentprops[propnum].go.transform.rotation;
                                            currentprops[propnum].go.transform.rotation = new Quaternion();
                                            Vector3 bounds_vs = ren.bounds.size;
                                            currentprops[propnum].go.transform.rotation = savq;
                                            Vector3 newapply = new Vector3(currentprops[propnum].go.transform.localScale.x, currentprops[propnum].go.transform.localScale.y, currentprops[propnum].go.transform.localScale.z);

                                            if (bounds_vs.x != 0.0f)
                                                newapply.x *= v.x / bounds_vs.x;
                                            if (bounds_vs.y != 0.0f)
                                                newapply.y *= v.y / bounds_vs.y;
                                            if (bounds_vs.z != 0.0f)
                                                newapply.z *= v.z / bounds_vs.z;
                                            if (newapply.x == 0.0f)
                                                newapply.x = currentprops[propnum].go.transform.localScale.x;
                                            if (newapply.y == 0.0f)
                                                newapply.y = currentprops[propnum].go.transform.localScale.y;
                                            if (newapply.z == 0.0f)
                                                newapply.z = currentprops[propnum].go.transform.localScale.z;

                                            v = newapply;
                                        }

                                        
                                        if (finfo[i].GetValue(c) != (object)v) // sinon pas besoin d'affecter
                                        {
                                            finfo[i].SetValue(c, v);
                                            // Same linked refresh as the property branch, keeping
                                            // the typed text in this field.
                                            if (currentprops[propnum].linkedpropindex != -1)
                                            {
                                                freezerefresh = true; // the linked rows show the new value; the field being typed in keeps its text
                                                refresh();
                                                input.text = inputv;
                                                freezerefresh = false;
                                            }
                                        }
                                        break;

                                }
                                if (equallocked)
                                {
                                    for (int ic = 0; ic < children.Count; ic++)
                                    {
                                        children[ic].transform.SetParent(currentprops[propnum].go.transform);
                                    }
                                }
                                break;
                            }

                        }
                    }
                }
            }
        }
        // Runs after every accepted edit. The early returns for refused values skip it, so devices
        // are not refreshed for input that was not applied.
        for (i = 0; i < talsarodeviceeditor.mdevices.Count; i++)
        {
            msubsystem gm = talsarodeviceeditor.mdevices[i].o.GetComponent<msubsystem>();
            if (!gm)
                continue;
            gm.refresh();
        }
    }

    /// <summary>
    /// Maps a component type's full name to the group header text; Type.ToString includes the
    /// namespace, e.g. "UnityEngine.Transform". Any type not listed gives an empty title.
    /// </summary>
    private string getclasstitle(Type t)
    {
        string res = "";
        string mt = t.ToString();
        // Only the exact value "fr" selects French; any other language value uses the English
        // titles.
        if (language.newlang == "fr")
        {
            switch (mt)
            {
                case "UnityEngine.Transform": res = "Transformation"; break;
                case "UnityEngine.Rigidbody": res = "Physique"; break;
                case "subbasicwheel": res = "Roue"; break;
                case "midevice": res = "Système"; break;
                case "misubdevice": res = "Nom"; break;
                case "msubsystem": res = "Sous système"; break;
                case "subgeometrycustom": res = "Géométrie"; break;
                case "subledonecolor": res = "Couleur de la led"; break;
                 case "subbasicbody": res = "Vignette"; break;

            }
        }
        else
        {
            switch (mt)
            {
                case "UnityEngine.Transform": res = "Transform"; break;
                case "UnityEngine.Rigidbody": res = "Physic"; break;
                case "subbasicwheel": res = "Wheel"; break;
                case "midevice": res = "System"; break;
                case "misubdevice": res = "Name"; break;
                case "msubsystem": res = "Subsysetm"; break;
                case "subgeometrycustom": res = "Geometry"; break;
                case "subledonecolor": res = "Led color"; break;
                 case "subbasicbody": res = "Vignette"; break;

            }
        }
        return res;
    }

    // inspect objects
    public void inspect(List<UnityEngine.GameObject> objs)
    {

        // Frozen while rows are built so that the listeners added below, which fire when refresh
        // writes initial values, do not write those values back.
        freezerefresh = true;
        // The previous panel is cleared before the checks, so a refused request leaves the panel
        // empty.
        clearinspector();
        // Exactly one object is accepted; zero or several log an error and return with the freeze
        // lifted.
        if (objs.Count != 1)
        {
            UnityEngine.Debug.LogError("only one object at this time");
            freezerefresh = false;
            return;
        }
        msubsystem m = objs[0].GetComponent<msubsystem>();
        if (!m)
        {
            UnityEngine.Debug.LogError("Can only inspect msubsystem objects");
            freezerefresh = false;
            return;
        }
        // The msubsystem decides which members are editable and in what order; a null or empty
        // list means there is nothing to show.
        props.prop[] txtprops = m.getprops();
        if ((txtprops == null) || (txtprops.Length == 0))
        {
            UnityEngine.Debug.LogWarning("Nothing to inspect");
            freezerefresh = false;
            return;
        }
        int i;

        // Starting from int makes the first descriptor open a header. A type that returns after
        // another type gets a second header, and refresh counts headers the same way.
        Type prevtype = typeof(int);

        for (i = 0; i < txtprops.Length; i++)
        {
            if (txtprops[i].type != prevtype)
            {
                // New groups start opened, so all rows are visible after inspect.
                GameObject prefabgroup = Instantiate(groupprefab, content.transform);
                groups.Add(prefabgroup);
                inspectorgroup grp = prefabgroup.GetComponent<inspectorgroup>();
                if (grp != null)
                {
                    grp.opened = true;
                    // Every header's button calls ongroupopenclose, which finds the group from the
                    // selected button's parent.
                    grp.openclose.onClick.AddListener(ongroupopenclose);
                    grp.title.text = getclasstitle(txtprops[i].type);
                }
                prevtype = txtprops[i].type;
            }
            // prefabindex must be a valid index into editprefabs; the row is parented under
            // content after the headers and rows created so far.
            GameObject uiprop = Instantiate(editprefabs[txtprops[i].prefabindex], content.transform);

            currentUIs.Add(uiprop);
            uiprop p = uiprop.GetComponent<uiprop>();

            if (p)
            {
                for (int j = 0; j < p.IFs.Length; j++)
                {
                    // The listeners discard their argument; the handlers find the widget through
                    // the EventSystem selection and the row through subprop.propnum.
                    p.IFs[j].onValueChanged.AddListener((string s) => { onifchange(); });
                    subprop subp = p.IFs[j].GetComponent<subprop>();
                    if (subp)
                        subp.propnum = i;
                }
                for (int j = 0; j < p.TGs.Length; j++)
                {
                    p.TGs[j].onValueChanged.AddListener((bool b) => { ontgchange(); });
                    subprop subp = p.TGs[j].GetComponent<subprop>();
                    if (subp)
                        subp.propnum = i;
                }
                // Images get only their row index here; color changes arrive through
                // oncolorchange, which receives the Image directly.
                for (int j = 0; j < p.IMs.Length; j++)
                {
                    subprop subp = p.IMs[j].GetComponent<subprop>();
                    if (subp)
                        subp.propnum = i;
                }


            }
        }



        // Assigned only after every row exists, since refresh indexes currentUIs by the positions
        // in currentprops.
        currentprops = txtprops;


        // Fills every row once; listeners already attached fire during this fill but return
        // because the panel is frozen.
        refresh(); // force refresh once after adding, because addlistener does not allow avoir deactivation of callback

        freezerefresh = false;
    }

    // Start is called before the first frame update
    void Start()
    {
        // A clone is changed so the process-wide current culture keeps its own separator.
        customCulture = (CultureInfo)CultureInfo.CurrentCulture.Clone();
        customCulture.NumberFormat.NumberDecimalSeparator = ".";
        // The EventSystem current at start is kept for Tab handling in Update.
        system = EventSystem.current;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab) && (currentprops != null)) // nothing inspected, no field to go to
        {
            // The selected field is compared with every row's input fields to find where focus is.
            GameObject event_o = system.currentSelectedGameObject;
            for (int i = 0; i < currentprops.Length; i++)
            {
                uiprop uip = currentUIs[i].GetComponent<uiprop>();
                if (uip)
                {
                    int j;
                    InputField toselect = null;
                    for (j = 0; j < uip.IFs.Length; j++)
                    {
                        if (uip.IFs[j].gameObject == event_o)
                        {
                            // Focus moves to the next field of the same row when there is one,
                            // e.g. from x to y.
                            if (j + 1 < uip.IFs.Length)
                            {
                                toselect = uip.IFs[j + 1];
                                break;
                            }
                            else
                            {
                                // From the last field of a row, the search continues at the next
                                // active row that has input fields; rows of closed groups are
                                // inactive and skipped. Setting i to the length ends both loops
                                // once a field is found. From the last field of the last row
                                // nothing is selected.
                                i++;
                                for (; i < currentprops.Length; i++)
                                {
                                    if (currentUIs[i].activeSelf)
                                    {
                                        uiprop up = currentUIs[i].GetComponent<uiprop>();
                                        if (up.IFs.Length > 0)
                                        {
                                            toselect = up.IFs[0];
                                            i = currentprops.Length;

                                        }

                                    }
                                }
                                break;
                            }
                        }
                    }
                    if (toselect)
                    {
                        // The pointer click puts the input field into editing, and
                        // SetSelectedGameObject makes it the EventSystem selection, which is what
                        // the next Tab press and the change handlers read.
                        toselect.OnPointerClick(new PointerEventData(system));
                        system.SetSelectedGameObject(toselect.gameObject,new BaseEventData(system));
                    }
                }
            }
        }
    }
}
