/*
 * Runs the login screen. It keeps the name and password fields and the connection-code field
 * exclusive, and sends credentials through xyz from _login. Update polls xyz phase values: a
 * phase13 answer fills the static user fields and calls sessionvalidatexyz, and a phase14 answer
 * either loads scene 2 or opens a failure panel. The static fields outlive this scene's instance.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TMPro;
using MiniJSON;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using AltSDK2;

public class login : MonoBehaviour
{
	bool pleasehidepanels = true;
	public UnityEngine.UI.Button loginbutton;
	public UnityEngine.UI.Button signinbutton;
	UnityEngine.EventSystems.EventSystem system;
	public UnityEngine.UI.Dropdown dropdownquality;
	public UnityEngine.UI.Dropdown maxfps;
	public static string talsarouserid;
	public static string talsarousername;
	public static string talsarouseremail;
	public static string talsarouserstatus;
	public static string talsarofullname;
	public static string talsaromainuserstatus="";
	public GameObject failedpanel;
	public GameObject loggedpanel;
	public GameObject waitpanel;
	public GameObject failedpaneltoomuchusers;
	public GameObject failedpanellicenseoutofdate;
	public GameObject qualityddfr;
	public UnityEngine.UI.InputField name;
	public UnityEngine.UI.InputField connectioncode;
	public UnityEngine.UI.InputField password;
	public xyz xyz;
	public static string lastpassword;
	public static string lastconnectioncode;
	
	// Use this for initialization
	void Start ()
	{
		
		talsaromainuserstatus="";
		
		for (int i=0;i<dropdownquality.options.Count;i++) { dropdownquality.options[i].text=language.gettranslation(dropdownquality.options[i].text);}

		Application.targetFrameRate=50;
		if (Environment.CommandLine!=null)
		{
			// Everything after CODE= on the command line becomes the connection code, including
			// any later arguments; for example, app CODE=abc gives abc.
			int x=Environment.CommandLine.IndexOf("CODE=");
			if (x>=0)
			{
				connectioncode.text=Environment.CommandLine.Substring(x+5);
			}
		} 
		system = EventSystem.current;
		
		language.oldlang = "fr";
		
		signinbutton.enabled=false;
		
		
		UnityEngine.QualitySettings.SetQualityLevel(0); //faster on startup
		
	}
	
	/// <summary>
	/// Uses the quality dropdown index as the quality level. The maxfps index maps to a frame rate:
	/// 0 gives 50, 1 gives 20, 2 gives 10, 3 gives 5, 4 gives 100 and 5 gives 1000, while any other
	/// index leaves the rate unchanged.
	/// </summary>
	public void setquality()
	{
		int qualityvalue=0;
		qualityvalue=qualityddfr.GetComponent<Dropdown>().value;
		QualitySettings.SetQualityLevel(qualityvalue);
		
		qualityvalue=maxfps.value;
		switch (qualityvalue)
		{
			case 0: {Application.targetFrameRate=50; break;}
			case 1: {Application.targetFrameRate=20; break;}
			case 2: {Application.targetFrameRate=10; break;}
			case 3: {Application.targetFrameRate=5; break;}
			case 4: {Application.targetFrameRate=100; break;}
			case 5: {Application.targetFrameRate=1000; break;}
		}
		
	}
	
	public void failedok()
	{
		failedpanel.SetActive(false);
	}
	
	public void failedok2()
	{
		failedpaneltoomuchusers.SetActive(false);
	}
	
	public void failedok3()
	{
		failedpanellicenseoutofdate.SetActive(false);
	}
	
	public void logincancel()
	{
		// Update writes 10 after handling an answer, so its phase13 branch won't run until phase13
		// is 3 again.
		xyz.phase13=10;
		waitpanel.SetActive(false);
	}
	
	// Update is called once per frame
	void Update ()
	{

		
		
		
		// Any code text hides and clears name and password, and any name or password text hides
		// and clears the code.
		if (connectioncode.text.Length>0)
		{
			name.gameObject.SetActive(false);
			password.gameObject.SetActive(false);
			name.text="";
			password.text="";
		}
		else
		{
			name.gameObject.SetActive(true);
			password.gameObject.SetActive(true);
			if ((name.text.Length>0) || (password.text.Length>0))
			{
				connectioncode.gameObject.SetActive(false);
				connectioncode.text="";
			} else
			{
				connectioncode.gameObject.SetActive(true);
			}
		}
		
		// An InputField reached by Tab also gets a synthetic pointer click, so it enters editing
		// and is not just selected.
		if (Input.GetKeyDown(KeyCode.Tab))
		{
			if (system.currentSelectedGameObject !=null && system.currentSelectedGameObject.GetComponent<Selectable>()!=null)
			{
				Selectable next=null;
				try {next = system.currentSelectedGameObject.GetComponent<Selectable>().FindSelectableOnDown();}
				catch {}
				
				if ( next!=null )
				{
					InputField inputfield = next.GetComponent<InputField>();
					if (inputfield!=null)
					{
						inputfield.OnPointerClick((new PointerEventData(system)));
					}
					
					system.SetSelectedGameObject(next.gameObject, new BaseEventData(system));
				}
				
			}
			  
		}
		

		
		
		if (pleasehidepanels)
		{
			pleasehidepanels=false;
			waitpanel.SetActive(false);
			failedpanel.SetActive(false);	
			loggedpanel.SetActive(false);
			failedpaneltoomuchusers.SetActive(false);	
			failedpanellicenseoutofdate.SetActive(false);			
		}
		
		
		
		// Resetting to 10 first means each answer is handled once. A null or unrecognised answer
		// shows the general failure panel, and an empty one shows nothing.
		if (xyz.phase14==3)
		{
			xyz.phase14=10; 
				if ((xyz.answer14!=null) && (xyz.answer14.Length>=5) && (xyz.answer14.Substring(0,4)=="*OKI")) 
				{
					waitpanel.SetActive(false);
					loggedpanel.SetActive(true);
					UnityEngine.SceneManagement.SceneManager.LoadScene(2);	
				}
				else
				{
					waitpanel.SetActive(false);
					if ((xyz.answer14!=null) && (xyz.answer14.Length>=4) && (xyz.answer14.Substring(0,4)=="*NO5")) 
						failedpaneltoomuchusers.SetActive(true);
					else if ((xyz.answer14!=null) && (xyz.answer14.Length>=4) && (xyz.answer14.Substring(0,4)=="*NO6")) 
						failedpanellicenseoutofdate.SetActive(true);
					else if ((xyz.answer14!=null) && (xyz.answer14=="")) 
						;
					else
						failedpanel.SetActive(true);
				}
		}
		
		if (xyz.phase13==3)
		{
			
			xyz.phase13=10;
			
			// An accepted answer such as *OKI*12*bob*41*m*Bob B splits into seven parts: data[0]
			// is empty, then id 12, name bob, status 41, email m and full name Bob B.
			if ((xyz.answer13!=null) && (xyz.answer13.Length>=5) && (xyz.answer13.Substring(0,5)=="*OKI*"))
			{
				string[] data = xyz.answer13.Split('*');
				if (data.Length==7)
				{
					talsaromainuserstatus="";
					talsarouserid=data[2]; 
					talsarousername=data[3]; 
					talsarouseremail=data[5];
					// For a connection-code login the raw status is kept, and a status starting
					// with 2 or 3 becomes 5; any other status becomes 6 plus the rest, so 41
					// becomes 61.
					if (lastconnectioncode!="")
					{
						talsaromainuserstatus=data[4];
						if ((data[4].Substring(0,1)=="2") || (data[4].Substring(0,1)=="3"))
						{
							talsarouserstatus="5";
						}
						else
						{
							talsarouserstatus="6"+data[4].Substring(1);						
						}
					}
					else
					{
						talsarouserstatus=data[4];
					}
					talsarofullname=data[6];
					 
					xyz.userid=talsarouserid;
					xyz.username=talsarousername;

					
					xyz.sessionvalidatexyz();
					return;
				}  
				
			}

			// This point is reached when the answer lacks the *OKI* prefix or doesn't split into
			// seven parts.
			waitpanel.SetActive(false);
			failedpanel.SetActive(true);
		}
	}
	
	
	public void _login()
	{
		waitpanel.SetActive(true);
		
		string name2=name.text;
		string password2=password.text;
		
		lastconnectioncode="";
		
		// The decrypted code must be name§encrypted-password. If either step fails, unknow is sent
		// for both and lastconnectioncode stays empty.
		if (connectioncode.text.Length>0)
		{
			
			string dc="";
			if (xyz.DecryptString(connectioncode.text,ref dc)==false)// decode connection string
			{
				password2="unknow";
				name2="unknow";
			}
			else
			{
				
				string[] data=dc.Split('§');
				if (data.Length!=2) //split on cipher string
				{
					password2="unknow";
					name2="unknow";
				}
				else
				{
					name2=data[0];
					xyz.DecryptString(data[1],ref password2);
					lastconnectioncode=connectioncode.text;
				}
				
			}
		
		}
		
		xyz.getuser2xyz(name2,"",password2);		

		// The typed password field is empty whenever a connection code is in use.
		xyz.CryptString(password.text,ref lastpassword,98765432);	
	}
	
	/// <summary>
	/// Removes every *, {, }, ', " and ; one at a time, so a*b;c becomes abc.
	/// </summary>
	public void usernamechanged()
	{
		string x=name.text;
		bool changed=false;
		
		while (true)
		{
				int i=x.IndexOfAny("*{}'\";".ToCharArray());
				if (i<0)
					break;
				x=x.Substring(0,i)+x.Substring(i+1);
				changed=true;
		}
		
		if (changed)
			name.text=x;
		
	}
	
	public void onfreelicenserequest()
	{
		if (language.newlang=="fr")
			Application.OpenURL("https://www.product-site.example/contact?lang=fr");
		else
			Application.OpenURL("https://www.product-site.example/contact");

	}
	
	public void onfullscreenmode()
	{
		Screen.fullScreen = !Screen.fullScreen;
	}
	
	public void quit()
	{
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
	}
	
}
