using UnityEngine;

// the buttons of a row of the tables of mainscript and mainscriptgrps: validate (or open) and delete
public class buts : MonoBehaviour
{
    /// <summary>
    /// Hidden on the blank last row until one of that row's cells changes.
    /// </summary>
    public GameObject val;
    public GameObject del;
}
