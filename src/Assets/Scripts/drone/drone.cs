using UnityEngine;

// One rotor of the Tello: dronemanage sets its lift and its yaw torque each fixed step; it pushes the body
// (the Rigidbody of its object) with them, along the body's own up axis.
public class drone : MonoBehaviour
{
	public float force;
	public float torque;

	/// <summary>
	/// The force stays applied every fixed step until dronemanage changes it.
	/// </summary>
	void FixedUpdate () {
		Rigidbody r=GetComponent<Rigidbody>();
		r.AddRelativeForce(new Vector3(0,force,0));
		r.AddRelativeTorque(new Vector3(0,torque,0));
	}
}
