/*
 * Fires a projectile along this object's forward axis, then holds a three-second cooldown that
 * advances only while Shooting keeps being called.
 */
using UnityEngine;

public class Shoot : MonoBehaviour {
	public float projectileSpeed = 2500.0f;
	public GameObject projectile;
	public float countdown;
	public bool countdownUp;
	void Start () {
		countdown = 0.0f;
	}
	
	// Update is called once per frame
	void Update () {		
		
	}

	public void Shooting() {
		if (!countdownUp) {
			GameObject go =GameObject.Instantiate (projectile, this.transform.position, this.transform.rotation) as GameObject;
			go.GetComponent<Rigidbody> ().AddForce (this.transform.forward * projectileSpeed);
			countdownUp = true;
			GameObject.Destroy(go,3.0f);
		}
		// This block also runs right after a shot, so that frame's deltaTime already counts toward
		// the cooldown.
		if (countdownUp) {
			countdown += Time.deltaTime;		
			if (countdown >= 3.0f) {
				countdownUp = false;
				countdown = 0.0f;
			}
			
		}	
	}
	
}
