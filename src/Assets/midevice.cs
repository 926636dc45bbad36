using UnityEngine;

// Names a device built in the device editor (root object): its name (Python module, Scratch category), its id on
// the server and its catalogue category; saved by lands.
public class midevice: MonoBehaviour {

	public string devicename;
	/// <summary>
	/// misystems.doload fills this from the fourth field of each entry.
	/// </summary>
	public int deviceid;
	public string catname;
}
