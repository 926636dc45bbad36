/*
 * Defines a sub-part that is only valid under a parent carrying a Rigidbody, and is held to that
 * parent by an optional FixedJoint. Start hands the save list to landsdef, finds the topmost
 * ancestor, and subscribes spawn, cold-start, property, play and stop callbacks on mbs. Spawning
 * validates the parent and then syncs the collider mesh. Play welds the part to the parent body
 * and clears its motion, and stop releases the weld. The props table describes the editable
 * properties, and Start stamps every row with this GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using static midevice;
using static msubsystem;

public class subbasicsphere : MonoBehaviour
{
    public msubsystem mbs;
    public GameObject root;
    private props.prop[] getprops()
    {
        return props;
    }

    /// <summary>
    /// Copies the rendered mesh into the MeshCollider so collisions follow the visible shape;
    /// without both components it does nothing.
    /// </summary>
    private void coldstart()
    {
        MeshFilter MF = GetComponent<MeshFilter>();
        MeshCollider MC = GetComponent<MeshCollider>();
        if (MF && MC)
        {
            MC.sharedMesh = MF.mesh;
        }
    }

    /// <summary>
    /// Returns 0 with an empty error on success, or -1 with a translated message when there is no
    /// parent or the parent lacks a Rigidbody, which play needs for the joint.
    /// </summary>
    private int spawned(out string error)
    {
        if (transform.parent == null
        || transform.parent.gameObject.GetComponent<Rigidbody>() == null)
        {
            error = language.gettranslation("Cet objet doit avoir un objet parent");
            return -1;
        }
        coldstart();
        error="";
        return 0;
    }

    private void play()
    {
        FixedJoint FJ = GetComponent<FixedJoint>();
        if (FJ)
        {
            FJ.connectedBody = transform.parent
                .gameObject.GetComponent<Rigidbody>();
        }
        Rigidbody RB = GetComponent<Rigidbody>();
        if (RB)
        {
            // Clears leftover linear and angular velocity so the part starts each run at rest.
            RB.velocity = new Vector3(0, 0, 0);
            RB.angularVelocity = new Vector3(0, 0, 0);
        }
    }
    /// <summary>
    /// Disconnecting the joint leaves the part free between runs; play reconnects it.
    /// </summary>
    private void stop()
    {
        FixedJoint FJ = GetComponent<FixedJoint>();
        if (FJ)
        {
            FJ.connectedBody = null;
        }
    }
    /// <summary>
    /// If mbs is unassigned, no callbacks are registered, so spawn, play and stop never reach this
    /// part.
    /// </summary>
    void Start()
    {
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
        }
    }
    /// <summary>
    /// The two localScale rows expose the same Transform property under different special modes.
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
            name_fr="Dimension (m)",name_en="Size (m)",prefabindex=0,special=3,linkedpropindex=2},
        new props.prop(){type=typeof(Rigidbody),
            propertyname="mass",
            name_fr="Masse (kg)",name_en="Mass (kg)",prefabindex=1,special=0,linkedpropindex=-1}
    };

    /// <summary>
    /// Shared by all instances and handed to landsdef in Start as the component types to persist.
    /// </summary>
    private static Type[] componentstobesaved =
        { typeof(midevice), typeof(misubdevice),typeof(msubsystem),typeof(Transform),typeof(Rigidbody),typeof(FixedJoint),typeof(MeshFilter),typeof(MeshCollider)};
    // Update is called once per frame
    void Update()
    {
    }
}
