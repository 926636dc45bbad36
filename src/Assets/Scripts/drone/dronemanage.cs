/*
 * Simulates a four-motor hovering body on Unity physics. Each FixedUpdate turns joystick input
 * into a target altitude, a target heading and a world-space horizontal goal (gflyx, gflyz). It
 * then runs four PID loops against the measured position and yaw, and applies the results as a
 * direct horizontal force plus per-motor power values written to motors. init must run first to
 * zero all state, and gotorun anchors the goal at the current pose. fly_takeoff selects between
 * holding requestedflylevel and descending. A collision with anything but the floor or a mission
 * pad sets fall and cuts power. navigatetomp reads the mpdetector to place the goal over a pad.
 */
using AltSDK;
using UnityEngine;
using System;
using System.Globalization;
using UnityEngine.UI;

public class dronemanage : MonoBehaviour
{
	public GameObject[] h;
	public GameObject[] rh;
	public float[] power;
	public drone[] motors;
	public AudioSource audios;
	private int playing;
	public GameObject subdrone;
	public PID pid;
	public PID pidrotation;
	public PID pidx;
	public PID pidz;
	public float altitude;
	public float orientation;
	public float flyorientation;

	public float flyx;
	public float gflyx;
	public float flyz;
	public float gflyz;
	public float z;
	public float lastz;
	public float speedz;
	public float x;
	public float lastx;
	public float speedx;
	public float cmdx;
	public float cmdz;
	public float _ax;
	public float _az;

	public int fly_takeoff;
	private float equilibreforce=120.17f; // forces to be equilibrium (from experimentation)
	public float flylevel=1.0f;
	public float requestedflylevel=10;
	public Slider turnslider;
	public Slider levelslider;

	public InputField fb;
	public InputField rl;
	public float lasta;
	public float lastb;
	public int xmove;
	public int zmove;
	public int fall;
	private int inittime;
	public Text high;
	public Text rot;
	public Text lr;
	public Text bf;

	public Joystick updown;
	public Joystick rotate;
	public Joystick move;
	public Image itakeoff;
	public Image itakeoffvisu;
	public Dropdown dd;
	public Text progmp;
	public float requestedrotation=0.0f;
	private CultureInfo customCulture;

	public Image tovisu;
	public Image to;
	public Sprite ton;
	public Sprite toff;
	public Sprite tonvisu;
	public Sprite toffvisu;

	public mpdetector mpd;

	void Start () {
		init ();
	}

	void Update() {
	}

	public void gotorun()
	{
		// Setting the goal to the current pose gives the PIDs zero starting error, and inittime
		// opens the 1000 ms kinematic hold checked in FixedUpdate.
		gflyx=transform.position.x;
		gflyz=transform.position.z;
		requestedrotation=transform.rotation.eulerAngles.y;
		inittime=Environment.TickCount;
	}

	/// <summary>
	/// Zeroes motors, rigidbody velocities, PID state and every goal and measurement, so a later
	/// run starts from rest with takeoff off.
	/// </summary>
	public void init()
	{
		rotate.Horizontal=0;
		to.sprite=toff;
		for(int i=0;i<4;i++)
		{
			power[i]=0;motors[i].torque=0;motors[i].force=0;
			motors[i].GetComponent<Rigidbody>().velocity=new Vector3(0,0,0);
			motors[i].GetComponent<Rigidbody>().angularVelocity=new Vector3(0,0,0);
		}
		gameObject.GetComponent<Rigidbody>().velocity=new Vector3(0,0,0);
		gameObject.GetComponent<Rigidbody>().angularVelocity=new Vector3(0,0,0);

		requestedflylevel=10;
		equilibreforce=120.17f;
		flylevel=1.0f;
		pid.init();
		pidrotation.init();
		pidx.init();
		pidz.init();
		altitude=0;
		orientation=0;
		flyorientation=0;

		flyx=0;
		gflyx=0;
		flyz=0;
		gflyz=0;
		z=0;
		lastz=0;
		speedz=0;
		x=0;
		lastx=0;
		speedx=0;
		_ax=0;
		_az=0;
		fly_takeoff=0;
		lasta=0;
		lastb=0;
		xmove=0;
		zmove=0;
		fall=0;
	}

	void OnCollisionEnter(Collision collision) 
	{ 
		int floor=0;
	// Names beginning with "Mission Pad " (12 characters) count as floor, like "floor". The length
	// check keeps Substring from throwing on shorter names.
	if(collision.collider.gameObject.name.Length>=12 && collision.collider.gameObject.name.Substring(0,12)=="Mission Pad ") floor=1;
	if(collision.collider.gameObject.name!="floor" && floor==0)
		{
			fall=1;
			subdrone.transform.localEulerAngles=new Vector3(0,0,0);
			// Clearing all rigidbody constraints lets the body tumble freely. fall stays set until
			// init, and while it is set FixedUpdate keeps power at zero.
			gameObject.GetComponent<Rigidbody>().constraints =0;
		}
	} 

	void FixedUpdate () {
		// While physics is paused, the sound is stopped and the whole control step is skipped.
		if(UnityEngine.Physics.autoSimulation==false)
		{
			if(playing!=0) 
			{
				playing=0;
				audios.Stop();
			}
			return;
		}

// For the first 1000 ms after gotorun, the body is kinematic, so physics does not move it.
if(Environment.TickCount-inittime<1000)
gameObject.GetComponent<Rigidbody>().isKinematic=true;
else
gameObject.GetComponent<Rigidbody>().isKinematic=false;


// Stick axes are integrated once per physics step. A full up stick adds 0.1 to the target level,
// and a full sideways rotate stick adds 10 degrees to the heading.
requestedflylevel+=updown.Vertical/10.0f;
requestedrotation+=rotate.Horizontal*10.0f;
Debug.Log("requestedtotation:"+requestedrotation.ToString()+" "+rotate.Horizontal.ToString());
// Displayed distances and speeds are divided by 10, so one scene unit shows as 0.1 m.
if(high!=null) high.text=(altitude/10.0f).ToString("0.00")+"m, "+(gameObject.GetComponent<Rigidbody>().velocity.y/10.0f).ToString("0.00")+"m/s";
// The copy is wrapped into -180..180 for display only; for example, 270 shows as -90deg.
float _orientation=orientation;
while(_orientation>180) _orientation-=360;
while(_orientation<-180) _orientation+=360;
if(rot!=null) rot.text=_orientation.ToString("0")+"deg";
if(lr!=null) lr.text=(gameObject.transform.position.x/10.0f).ToString("0.00")+"m, "+(gameObject.GetComponent<Rigidbody>().velocity.x/10.0f).ToString("0.00")+"m/s";
if(bf!=null) bf.text=(gameObject.transform.position.z/10.0f).ToString("0.00")+"m, "+(gameObject.GetComponent<Rigidbody>().velocity.z/10.0f).ToString("0.00")+"m/s";
if(dd!=null) dd.gameObject.SetActive(true);
if(progmp!=null) progmp.gameObject.SetActive(false);
if(itakeoff!=null) itakeoff.enabled=true;
if(itakeoffvisu!=null) itakeoffvisu.enabled=false;
if(updown!=null) updown.transform.GetChild(0).gameObject.SetActive(true); 
if(move!=null) move.transform.GetChild(0).gameObject.SetActive(true); 
if(rotate!=null) rotate.transform.GetChild(0).gameObject.SetActive(true); 

if(levelslider!=null) levelslider.value+=updown.Vertical/10.0f;
if(turnslider!=null) turnslider.value+=rotate.Horizontal*10.0f;
if(move!=null) forb(move.Vertical/10.0f);
if(move!=null) rorl(move.Horizontal/10.0f);

flyorientation=requestedrotation;
int i=0;
for (i=0;i<4;i++) 
{
			// Each h object turns power[i] degrees a step. Each rh object is shown and turned only
			// while |power| exceeds 10.
			h[i].transform.Rotate(new Vector3(0,power[i],0));
			if(Math.Abs(power [i])>10)
			{
				rh[i].transform.Rotate(new Vector3(0,1,0));
				rh[i].SetActive(true);
			}
			else rh[i].SetActive(false);
			motors[i].force=power [i]/100;
			// Motors 0 and 2 get positive torque and motors 1 and 3 negative, so equal powers
			// cancel in total torque.
			motors[i].torque=(i==0 || i==2)? power [i]: -power [i];
}

// The goal is stored in world axes and rotated into body axes each step, so it is compared on the
// same axes as x and z below.
Vector3 v=new Vector3(gflyx,0,gflyz);
Vector3 vlocal=transform.InverseTransformDirection(v);
flyx=vlocal.x;
flyz=vlocal.z;




Vector3 localposition;
Vector3 position=new Vector3(transform.position.x,transform.position.y,transform.position.z);
// This applies rotation only, not translation, so x, z and altitude are the world position rotated
// into body axes. Altitude is then offset by 0.3.
localposition = transform.InverseTransformDirection(position);
altitude=localposition.y-0.3f;

x=localposition.x;
// This is a finite difference; for example, x changing by 0.02 over a 0.02 s step gives 1.
speedx=(x-lastx)/Time.fixedDeltaTime;
lastx=x;

speedz=(z-lastz)/Time.fixedDeltaTime;
lastz=z;
z=localposition.z;


_ax=gameObject.GetComponent<Rigidbody>().angularVelocity.x;
_az=gameObject.GetComponent<Rigidbody>().angularVelocity.z;

// Orientation is unwrapped to within 180 of the target so the PID sees the short way round; for
// example, target 10 and reading 350 becomes -10.
orientation=transform.rotation.eulerAngles.y;	
while(orientation-flyorientation>180) orientation-=360;
while(orientation-flyorientation<-180) orientation+=360;

if(fall!=0)
{
	playing=0;audios.Stop();
	power[0]=0;
	power[1]=0;
	power[2]=0;
	power[3]=0;
}
else if(fly_takeoff!=0 || altitude>0.001)
{
			// This branch runs while takeoff is on, or while the body is still above 0.001 after
			// landing. In the landing case the target is 0, so the PID brings it down.
			if(fly_takeoff==1) flylevel=requestedflylevel; else flylevel=0;
			// The altitude output is clamped to ±100 around the equilibrium force.
			float cmdlevel=pid.Update (flylevel,altitude,Time.fixedDeltaTime*3.0f);
			if(cmdlevel>100) cmdlevel=100;
			if(cmdlevel<-100) cmdlevel=-100;

			// The /100 rotation command is added to motors 0 and 2 and subtracted from 1 and 3.
			// Total power stays unchanged while net torque becomes 4×cmdrotation.
			float cmdrotation=pidrotation.Update(flyorientation,orientation,Time.fixedDeltaTime/2)/100.0f;
			cmdx=pidx.Update(flyx,x,Time.fixedDeltaTime);
			cmdz=pidz.Update(flyz,z,Time.fixedDeltaTime);

			// Horizontal commands are clamped to ±80 and applied directly as a body-axis force
			// converted to world axes.
			if(cmdx>80) {cmdx=80;}
			if(cmdx<-80){cmdx=-80;}
			if(cmdz>80) {cmdz=80;}
			if(cmdz<-80){cmdz=-80;}

			 Vector3 localforce=new Vector3(cmdx,0,cmdz);
			Vector3 force=this.transform.TransformDirection(localforce);
			gameObject.GetComponent<Rigidbody>().AddForce(force);

			// Visual tilt is cmd/20, capped at 10 degrees, and lasta and lastb move 0.1 toward it
			// each step. For example, cmdx=80 gives a=-4, reached in about 40 steps.
			float a=-cmdx/20;
			if(a>10) a=10;
			if(a<-10) a=-10;
			float b=cmdz/20;
			if(b>10) b=10;
			if(b<-10) b=-10;
			if(lasta>a) lasta-=0.1f;
			if(lasta<a) lasta+=0.1f;
			if(lastb>b) lastb-=0.1f;
			if(lastb<b) lastb+=0.1f;
			subdrone.transform.localEulerAngles =new Vector3(lastb,0,lasta);

			power[0]=equilibreforce+cmdlevel+cmdrotation+UnityEngine.Random.Range(0.0f,0.005f);
			power[1]=equilibreforce+cmdlevel-cmdrotation+UnityEngine.Random.Range(0.0f,0.005f);
			power[2]=equilibreforce+cmdlevel+cmdrotation+UnityEngine.Random.Range(0.0f,0.005f);
			power[3]=equilibreforce+cmdlevel-cmdrotation+UnityEngine.Random.Range(0.0f,0.005f);
if(playing==0) 
{
	playing=1;
	audios.Play();
}

// Pitch is mean power over the equilibrium force, kept within 0.8..1.2; for example, a mean of
// 132.19 gives 1.1.
float pitch=((power[0]+power[1]+power[2]+power[3])/4.0f)/equilibreforce;
if(pitch>1.2) pitch=1.2f;
 if(pitch!=0 && pitch<0.8) pitch=0.8f;

audios.pitch=pitch;
}
else
	{
		// Grounded without takeoff, each power falls by 2 a step; from 120.17 that takes about 61
		// steps. The sound stops once all powers reach zero.
		if(power[0]>2) power[0]-=2; else power[0]=0;
		if(power[1]>2) power[1]-=2; else power[1]=0;
		if(power[2]>2) power[2]-=2; else power[2]=0;
		if(power[3]>2) power[3]-=2; else power[3]=0;
		audios.pitch=(power[0]+power[1]+power[2]+power[3])/4.0f/equilibreforce;
		if(power[0]==0 && power[1]==0 && power[2]==0 && power[3]==0)
{
playing=0;
audios.Stop();
}
	}

if(fall==0)
{
			// Unless falling, each velocity axis is capped at ±8, shown as 0.8 m/s.
			Vector3 vel=new Vector3(gameObject.GetComponent<Rigidbody>().velocity.x,
		        gameObject.GetComponent<Rigidbody>().velocity.y, 
		        gameObject.GetComponent<Rigidbody>().velocity.z);
		if(vel.x>8) vel.x=8;
		if(vel.x<-8) vel.x=-8;
		if(vel.y>8) vel.y=8;
		if(vel.y<-8) vel.y=-8;
		if(vel.z>8) vel.z=8;
		if(vel.z<-8) vel.z=-8;
		gameObject.GetComponent<Rigidbody>().velocity=vel;
}
}
/// <summary>
/// Moves the goal by v along the body's forward axis, in world coordinates; rorl does the same
/// along the side axis.
/// </summary>
public void forb(float v)
{
Vector3 localshift=new Vector3(0,0,v);
Vector3 shift=this.transform.TransformDirection(localshift);
gflyx+=shift.x;
gflyz+=shift.z;
}
public void fbchange()
{
// Typed moves apply only while takeoff is on. Otherwise, the field is just cleared.
if(fly_takeoff==0)
{
fb.text="";
return;
}
float efb=0;
try
{
// Text that fails to parse leaves 0, and a value of 0 moves nothing.
efb=float.Parse(fb.text);
}
catch(Exception)
{
}
	if(efb!=0)
	{
forb(efb);
	}
	fb.text="";
}

public void rorl(float v)
{
Vector3 localshift=new Vector3(v,0,0);
Vector3 shift=this.transform.TransformDirection(localshift);
gflyx+=shift.x;
gflyz+=shift.z;
xmove=1;
zmove=1;
}

public void rlbchange()
{
if(fly_takeoff==0)
{
rl.text="";
return;
}
// Follows the same rules as fbchange, shifting the goal sideways through rorl.
float erl=0;
try
{
erl=float.Parse(rl.text);
}
catch(Exception)
{
}
	if(erl!=0)
	{
rorl(erl);
	}
	rl.text="";
}

public void takeoff()
{
	// This only sets the flag and sprite; FixedUpdate picks up the new target on its next step.
	fly_takeoff=1;
	if(tovisu)  tovisu.sprite=tonvisu;
}
public void land()
{
	fly_takeoff=0;
	if(tovisu)  tovisu.sprite=toffvisu;
}
public void switchtakeoff()
{
	// This assumes fly_takeoff is 0 or 1, flipping it between them.
	fly_takeoff=1-fly_takeoff;
	if(fly_takeoff==1) to.sprite=ton;
	if(fly_takeoff==0) to.sprite=toff;
}

public int navigatetomp(int mp,float X,float Y,float Z)
{
	// This succeeds only while the detector reports pad mp. The goal becomes the pad position plus
	// the offset, with Y as the target level. It returns 0 on success and -1 otherwise.
	if(mpd!=null && mpd.mpdetected==mp)
	{
		float x=mpd.gother.transform.position.x;
		float y=mpd.gother.transform.position.y;
		float z=mpd.gother.transform.position.z;
		x+=X;y+=Y;z+=Z;
		gflyx=x;
		gflyz=z;
		requestedflylevel=y;
		xmove=1;
		zmove=1;
		return 0;
	}
	return -1;
}

} // End of class
