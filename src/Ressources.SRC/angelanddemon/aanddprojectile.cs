/*
 * Destroys its object once it has spent more than ten seconds non-kinematic; while its Rigidbody
 * is kinematic, the timer keeps restarting.
 */
using UnityEngine;

public class aanddprojectile : MonoBehaviour {
	private int  maxtime=10000;
	private int starttime;
	void Start () {
		starttime = System.Environment.TickCount;
	}
	
	void Update () {
		if (this.GetComponent<Rigidbody> ().isKinematic) {
			starttime = System.Environment.TickCount;
		} else {
			if ((System.Environment.TickCount-starttime)>maxtime) {
				GameObject.Destroy (this.gameObject);
			}
		}
	}
}
