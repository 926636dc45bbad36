/*
 * Writes and reads the target velocities of two hinge-joint motors. Values are doubled on write
 * and halved on read, and the right motor's sign is inverted both ways.
 */
using UnityEngine;

public class Driving : MonoBehaviour {
	public HingeJoint hjr;
	public HingeJoint hjl;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void getvelocity(ref float r,ref float l) {
		if (hjr) {
			r = -hjr.motor.targetVelocity / 2.0f;
		}
		if (hjl) {
			l = hjl.motor.targetVelocity / 2.0f;
		}
	}

	public void Drive(int rvel, int lvel) {
		if (hjr) {
			JointMotor motor = hjr.motor;
			// Drive(50, 50) sets -100 on the right and 100 on the left, and getvelocity turns
			// these back into 50 and 50.
			motor.targetVelocity = -rvel * 2;
			hjr.motor = motor;
		}
		if (hjl) {
			JointMotor motor = hjl.motor;
			motor.targetVelocity = lvel * 2;
			hjl.motor = motor;
		}
	}

}
