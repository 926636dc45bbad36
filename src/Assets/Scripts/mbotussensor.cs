/*
 * Casts a ray from gref1 toward gref2 every frame and stores the hit distance times ten in
 * distance, so a hit at 3.2 units gives 32. The value is 400 when a reference is missing or
 * nothing is hit within 40 units on layer mask 1.
 */
using UnityEngine;

public class mbotussensor : MonoBehaviour {
	public int distance;
	public GameObject gref1;
	public GameObject gref2;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if(gref1!=null && gref2!=null) {
			Vector3 vec=gref1.transform.position;
			Vector3 dir=(gref2.transform.position-gref1.transform.position).normalized;
			Debug.DrawLine(gref1.transform.position,gref2.transform.position,Color.red);
			RaycastHit hit;
			if(Physics.Raycast(vec,dir,out hit,40f,1)) {
				distance=(int)(hit.distance*10f);
			} else {
				distance=400;
			}
		} else
			distance=400;
	}

}
