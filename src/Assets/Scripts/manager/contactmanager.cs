using System.Collections.Generic;
using UnityEngine;

// A contact zone (a system with a trigger collider): it records the systems that came into it; the manager counts
// them (manager.numberofobjectscomeintocontact).
public class contactmanager : MonoBehaviour
{
    public List<GameObject> entered = new List<GameObject>();

    public bool isinlist(List<GameObject> list, GameObject o)
    {
        return list.Contains(o);
    }

    // the system the collider belongs to, else its object
    void OnTriggerEnter(Collider other)
    {
        msystem m = other.GetComponentInParent<msystem>();
        GameObject o = m ? m.gameObject : other.gameObject;
        if (!isinlist(entered, o)) entered.Add(o);
    }
}
