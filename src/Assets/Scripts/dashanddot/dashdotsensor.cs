/*
 * Each frame, casts a ray from gref1 toward gref2 and stores the hit distance times 10 in
 * distance, or 400 when nothing is hit or a reference is missing.
 */
using UnityEngine;
using UnityEngine.UI;

public class dashdotsensor : MonoBehaviour
	{
	public int distance;
	public GameObject gref1;
	public GameObject gref2;

	void Start()
		{

		}
	
	void Update()
		{
		if (gref1 != null && gref2 != null)
			{
			Vector3 origin = gref1.transform.position;
			Vector3 dir = (gref2.transform.position - gref1.transform.position).normalized;
			RaycastHit hit;
			Debug.DrawLine (gref1.transform.position, gref2.transform.position, Color.red);

			// Ray length 40 with layer mask 1, which is layer 0 only; a hit at 12.34 gives 123,
			// and the 40 maximum scales to the same 400 as a miss.
			if (Physics.Raycast (origin, dir, out hit, 40f,1))
				{
				distance = (int)(hit.distance * 10);
				} else
				{
				distance = 400;
				}
			} else
			distance = 400;
		}
	}
