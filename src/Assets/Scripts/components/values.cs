using UnityEngine;

// Rocky's two motors: turn the wheels at lspeed and rspeed (±1000 for ±100 %), in degrees per second.
public class values : MonoBehaviour {
    public int lspeed, rspeed;
    public HingeJoint lwheel, rwheel;
    void FixedUpdate() {
        JointMotor m = lwheel.motor;
        m.targetVelocity = lspeed;
        lwheel.motor = m;
        m = rwheel.motor;
        m.targetVelocity = rspeed;
        rwheel.motor = m;
    }
}
