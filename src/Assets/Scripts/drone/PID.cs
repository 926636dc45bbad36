// PID controller of dronemanage (altitude, yaw, x and z); its gains are set with the drone (prefab).
[System.Serializable]
public class PID
{
	public float pFactor;
	public float iFactor;
	public float dFactor;
	private float integral;
	private float lastError;

	public void init() {
		integral=0;
		lastError=0;
	}

	// the command toward setpoint, dt being the time since the last update
	public float Update(float setpoint,float measured,float dt) {
		float error=setpoint-measured;
		integral+=error*dt;
		float derivative=(error-lastError)/dt;
		lastError=error;
		return error*pFactor+integral*iFactor+derivative*dFactor;
	}
}
