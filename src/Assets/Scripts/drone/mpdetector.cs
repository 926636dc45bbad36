/*
 * Tracks which mission-pad trigger this object is inside. Entering a collider named "Mission Pad "
 * plus a digit records that digit and the collider, and leaving that same collider clears both.
 * dronemanage.navigatetomp reads mpdetected and gother.
 */
using AltSDK;
using UnityEngine;
using System;
using UnityEngine.UI;

public class mpdetector : MonoBehaviour
{
public Text detectedmp;
public int mpdetected=0;
private int lastmpdetected=0;
public Collider gother;

void OnTriggerExit(Collider other)
{

	// Only the recorded pad clears the state, so leaving any other pad changes nothing.
	if(other==gother)
	{
		if(detectedmp!=null)detectedmp.text="";
		mpdetected=0;
		gother=null;
	}
}
	void OnTriggerEnter(Collider other)
	{
		int n;
	// Index 12 is read, so the name must be longer than 12 characters. The digit is found by
	// subtracting '0'; for example, "Mission Pad 3" gives 3. Other characters fall outside 0..8
	// and are rejected, keeping the current pad.
	if(other.gameObject.name.Length>12 && other.gameObject.name.Substring(0,12)=="Mission Pad ") n=other.gameObject.name[12]-'0';
	else return;
	    if(n<0 || n>8) {
			if(detectedmp!=null)detectedmp.text="";
			n=-1;
			return;
		}
		float angle=this.transform.rotation.ToEulerAngles().y;
		while(angle>(float) Math.PI) angle-=((float)Math.PI)*2.0f;
		while(angle<0) angle+=((float)Math.PI)*2.0f;

		float mpangle=other.transform.rotation.ToEulerAngles().y;
		while(mpangle>(float) Math.PI) mpangle-=((float)Math.PI)*2.0f;
		while(mpangle<0) mpangle+=((float)Math.PI)*2.0f;

		if(detectedmp!=null)detectedmp.text=""+n;
		mpdetected=n;
		lastmpdetected=n;
		gother=other;
	}

	void Start () {
	}

	void Update () {
		
		if(gother!=null)
		{
			float angle=this.transform.rotation.ToEulerAngles().y;
			while(angle>(float) Math.PI) angle-=((float)Math.PI)*2.0f;
			while(angle<0) angle+=((float)Math.PI)*2.0f;

			float mpangle=gother.transform.rotation.ToEulerAngles().y;
			while(mpangle>(float) Math.PI) mpangle-=((float)Math.PI)*2.0f;
			while(mpangle<0) mpangle+=((float)Math.PI)*2.0f;
// While a pad is held, mpdetected is restored to the last recorded number every frame.
mpdetected=lastmpdetected;
    		if(this.detectedmp!=null)this.detectedmp.text=mpdetected+"";
		}
	}
}
