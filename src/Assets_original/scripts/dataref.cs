using UnityEngine;

// the place of a cell (or of its row's buttons) in the tables of mainscript and mainscriptgrps
public class dataref : MonoBehaviour
{
    /// <summary>
    /// Row index in GOS; the highest index is the blank row used for adding.
    /// </summary>
    public int line;
    public int col;
}
