/*
 * Turns the head toward hangle, which dashanddot writes, by at most hspeed degrees per physics
 * step around the local Y axis.
 */
using UnityEngine;
using UnityEngine.UI;

public class dashanddothead : MonoBehaviour
	{
	public float hangle;
	float hspeed=5f;

	void Start()
		{
		hangle = 0;
		}
	
	void FixedUpdate()
		{
		// Euler Y comes back in 0..360, so values above 180 are shifted to -180..180 to compare
		// with hangle; 350 becomes -10.
		Vector3 e = gameObject.transform.localRotation.eulerAngles;
		float yr = e.y;
		if (yr > 180)
			{
			yr -= 360;
			}

		if (yr != hangle)
			{
			if (yr < hangle)
				{
				// Steps by hspeed while more than one step away, otherwise snaps to hangle; from
				// 82 toward 90 it goes 87, then 90.
				if (yr + hspeed < hangle)
					gameObject.transform.localRotation = Quaternion.Euler (e.x, e.y + hspeed, e.z);
				else
					gameObject.transform.localRotation = Quaternion.Euler (e.x, hangle, e.z);
				} else
				{
				if (yr - hspeed > hangle)
					gameObject.transform.localRotation = Quaternion.Euler (e.x, e.y - hspeed, e.z);
				else
					gameObject.transform.localRotation = Quaternion.Euler (e.x, hangle, e.z);
				}
			}
		}
	
	void Update()
		{
		
		}
	}
