using UnityEngine;
using UnityEngine.UI;

public class test : MonoBehaviour
{

	
    public Slider s1;
    public Slider s2;
    public HingeJoint j1;
    public HingeJoint j2;
    
    // Start is called before the first frame update
    void Start()
    {
	   Physics.autoSimulation=true;
    }

    // Update is called once per frame
    void Update()
    {
	    // JointMotor is a struct: copy it, change it and assign it back, or the change is lost.
	    JointMotor motor;
	    motor = j1.motor;
	    motor.targetVelocity = s1.value;
	    j1.motor = motor;

	    motor = j2.motor;
	    motor.targetVelocity = s2.value;
	    j2.motor = motor;
    }
    
    
}
