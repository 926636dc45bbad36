/*
 * Each frame casts a ray from gref1 toward gref2 and stores the hit distance in distance, or 400
 * when either object is missing or nothing is hit.
 */
using UnityEngine;

public class Angelanddemonussensor : MonoBehaviour {
	public int layermask;
	public GameObject gref1, gref2;
	public int distance;
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (gref1 != null && gref2 != null) {
			Vector3 origin = gref1.transform.position;
			RaycastHit hit;
			Vector3 fwd = (gref2.transform.position - gref1.transform.position).normalized;
			Debug.DrawLine (gref1.transform.position, gref2.transform.position, Color.red);

			if (Physics.Raycast (origin, fwd, out hit, 40, layermask)) {
				// The hit distance is scaled by ten: a hit at 3.5 units stores 35. The 40-unit ray
				// keeps hits at or below 400.
				distance = (int)(hit.distance * 10.0f);
			} else {
				distance = 400;
			}
		} else {
			distance = 400;
		}

	}
	
}
