/*
 * Animates a launcher arm by setting the parent's local Z angle. It swings from -90 to 90 over
 * timeforlaunching seconds and spawns a physics copy of projectile once the angle reaches 60. It
 * then swings back from 90 to -90 over timeforreturning seconds and reactivates projectile.
 * Setting launch starts a cycle, and launching and armisreturning make the two phases run one
 * after the other. Elapsed time comes from System.Environment.TickCount milliseconds.
 */
using UnityEngine;

public class aandlaunch : MonoBehaviour {
	public float timeforlaunching=0.2f,timeforreturning=2.0f;
	public bool launch,launching,armisreturning;
	public int timelaunching,timereturning;
	public GameObject projectile;
	public float projectileSpeed;
	
	// Use this for initialization
	void Start () {
		
	}
	void FixedUpdate() {
		if (armisreturning || launching) {
			// A request made while a cycle is running is discarded rather than queued.
			if (launch == true) { launch = false;}
		}
		if (!armisreturning && launch == true) {
			
			if (!launching) {timelaunching = System.Environment.TickCount;launching = true;}
			launch = false;
		}
		
		if (armisreturning) {
			float anglespeed = 180.0f/timeforreturning;			
			float deltatime = (System.Environment.TickCount - timereturning)/1000.0f;
			// Elapsed time is clamped so the last frame lands exactly at -90 degrees and the phase
			// can end.
			if (deltatime >timeforreturning) { deltatime = timeforreturning;}
			
			Quaternion r=this.gameObject.transform.parent.gameObject.transform.localRotation;		
			Quaternion rr = new Quaternion();
			rr.eulerAngles = new Vector3(r.eulerAngles.x,r.eulerAngles.y,90.0f-deltatime*anglespeed);
			this.gameObject.transform.parent.gameObject.transform.localRotation = rr;
			// Projectile is shown again only when the return finishes, so the next launch has an
			// active object to copy.
			if (deltatime >= timeforreturning) {
				armisreturning = false;
				projectile.SetActive(true);
			}
		}
		
		if (launching) {
			
			float anglespeed = 180.0f/timeforlaunching;			
			float deltatime = (System.Environment.TickCount - timelaunching)/1000.0f;
			if (deltatime >timeforlaunching) { deltatime = timeforlaunching;}
			
			Quaternion r=this.gameObject.transform.parent.gameObject.transform.localRotation;		
			Quaternion rr = new Quaternion();
			float armangle = -90.0f + deltatime*anglespeed;
			rr.eulerAngles = new Vector3(r.eulerAngles.x,r.eulerAngles.y,armangle);
			// With the default 0.2 s, anglespeed is 900 degrees per second, so 60 is reached after
			// about 0.167 s. Deactivating projectile stops later frames in this phase from
			// spawning more copies.
			if (armangle >=60.0f) {
				if (projectile.activeSelf) {
					GameObject go =GameObject.Instantiate (projectile, projectile.transform.position, projectile.transform.rotation) as GameObject;
					go.GetComponent<Rigidbody> ().isKinematic = false;
					go.GetComponent<Rigidbody> ().AddForce (this.gameObject.transform.parent.transform.right * projectileSpeed);
					projectile.SetActive(false);				
				}
			}
			this.gameObject.transform.parent.gameObject.transform.localRotation = rr;
			if (deltatime >= timeforlaunching) {
				launching = false;
				armisreturning = true;
				timereturning = System.Environment.TickCount;
			}
			
		}
	}

	// Update is called once per frame
	void Update () {
		
	}
}
