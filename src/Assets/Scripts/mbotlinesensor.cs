/*
 * Each frame, casts a ray from each side's first reference object toward its second and reports
 * through rstat and lstat whether that ray hit anything within 4 units on the masked layers; a
 * flag stays true when nothing was hit or a reference is unset.
 */
using UnityEngine;

public class mbotlinesensor : MonoBehaviour {
	public int distance;
	public GameObject grref1;
	public GameObject grref2;
	public GameObject glref1;
	public GameObject glref2;
	public bool rstat;
	public bool lstat;
	// Use this for initialization
	void Start () {
		rstat=true;
		lstat=true;
	}
	
	// Update is called once per frame
	void Update () {
		// Reset every frame so the flag returns to true once the ray stops hitting.
		rstat=true;
		if(grref1!=null && grref2!=null) {
			Vector3 rvec=grref1.transform.position;
			Vector3 rdir=(grref2.transform.position-grref1.transform.position).normalized;
			Debug.DrawLine(grref1.transform.position,grref2.transform.position,Color.red);
			RaycastHit[] hits=Physics.RaycastAll(rvec,rdir,4f,256);
			// Any single hit clears the flag.
			if(hits.Length!=0) {
				for(int n=0;n<hits.Length;n++) {
					rstat=false;
					break;
				}
			}
		}
		lstat=true;
		if(glref1!=null && glref2!=null) {
			Vector3 lvec=glref1.transform.position;
			Vector3 ldir=(glref2.transform.position-glref1.transform.position).normalized;
			Debug.DrawLine(glref1.transform.position,glref2.transform.position,Color.red);
			RaycastHit[] hits=Physics.RaycastAll(lvec,ldir,4f,256);
			if(hits.Length!=0) {
				for(int n=0;n<hits.Length;n++) {
					lstat=false;
					break;
				}
			}
		}
	}

}
