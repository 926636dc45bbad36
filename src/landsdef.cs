using UnityEngine;

// Put on a sub-part object: the components that lands saves for it (the sub-part script sets the list at Start);
// without it lands saves its default list.
public class landsdef : MonoBehaviour
{
	/// <summary>
	/// Unity doesn't serialize System.Type, so this is set in code, not the Inspector.
	/// </summary>
	public System.Type[] componentstobesaved;
}
