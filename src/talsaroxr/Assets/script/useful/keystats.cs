/*
 * Tracks which of 41 keys are held down. OnGUI sets the matching entry of the static keystat array
 * to 1 on key-down and to 0 on key-up, so other code can read a key's state by its index in
 * keycodes.
 */
using UnityEngine;
using TMPro;

public class keystats : MonoBehaviour
{

	public static int[] keystat = new int[41];
	
	/// <summary>
	/// The order matches keystat: index 0 is Space, 1 to 4 are the arrows, 5 to 30 are A to Z, and
	/// 31 to 40 are the keypad digits.
	/// </summary>
	public static KeyCode[] keycodes = {KeyCode.Space, KeyCode.UpArrow, KeyCode.DownArrow, KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.A, KeyCode.B, KeyCode.C, KeyCode.D, KeyCode.E, KeyCode.F, KeyCode.G, KeyCode.H, KeyCode.I, KeyCode.J, KeyCode.K, KeyCode.L, KeyCode.M, KeyCode.N, KeyCode.O, KeyCode.P, KeyCode.Q, KeyCode.R, KeyCode.S, KeyCode.T, KeyCode.U, KeyCode.V, KeyCode.W, KeyCode.X, KeyCode.Y, KeyCode.Z, KeyCode.Keypad0, KeyCode.Keypad1, KeyCode.Keypad2, KeyCode.Keypad3, KeyCode.Keypad4, KeyCode.Keypad5, KeyCode.Keypad6, KeyCode.Keypad7, KeyCode.Keypad8, KeyCode.Keypad9};
	
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    
    void OnGUI()
    {
	    Event e = Event.current;
		if (e.type == EventType.KeyDown) 
		{
			for (int i=0;i<keycodes.Length;i++) {if (keycodes[i]==e.keyCode) keystat[i]=1;}
		}
	    
		if (e.type == EventType.KeyUp) 
		{
			for (int i=0;i<keycodes.Length;i++) {if (keycodes[i]==e.keyCode) keystat[i]=0;}
		}
    }


}
