/*
 * Runs the main menu. It shows the licence line and editor panels according to
 * login.talsarouserstatus, records the chosen mode in a static before loading that mode's scene,
 * and handles a sub-user login. When login.lastconnectioncode is non-empty, Update opens a
 * username and password prompt. The checksubuser answer arrives through xyz.phase21 and the group
 * properties through phase27, which can re-enable the editor panels and fill the sub-user
 * permission statics.
 */
using System;
using RLD;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

using UnityEngine.Networking;

using TMPro;
using UnityEngine;
using UnityEngine.Events;
using SimpleHTTP;
using UnityEngine.SceneManagement;
using UnityEngine.Rendering;
using CompressString;
using XenStudio.UI;
using UnityEngine.UI;

public class talsaromainmenu : MonoBehaviour {

    public GameObject startingpanel;

	public xyz xyz;

    /// <summary>
    /// onleveleditor sets 0, onplay sets 1 and ondeviceeditor sets 2, each before its scene is
    /// loaded.
    /// </summary>
    static public int mode;

	public Text licenceinfos;

	public GameObject sceneeditorpanel;
	public GameObject deviceeditorpanel;

	public GameObject setupbutton;


	public void onquit() {
        xyz.sessiondisconnect();
        SceneManager.LoadScene(1);
    }
    public void onfullscreenmode() {
        Screen.fullScreen=!Screen.fullScreen;
    }
    public void onleveleditor() {
        mode = 0;

		startingpanel.SetActive(true);
        SceneManager.LoadScene(3);
		
	}
    public void ondeviceeditor() {
		// Only status "2" on either login field opens the device editor. Otherwise a message box
		// offers Ok and a button that opens the product page, with a language argument when the
		// language is "fr".
		if ( ( login.talsarouserstatus != "2") && (login.talsaromainuserstatus != "2")) {
			XenStudio.UI.EasyMessageBox.Show(language.gettranslation("Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes"),null,null,null,false,null,"Ok",null,null,language.gettranslation("En savoir plus sur les versions"), () => {
				if ( language.newlang == "fr") {
					Application.OpenURL("http://product.example?lang=fr");
				} else  {
					Application.OpenURL("http://product.example");
				}
			},
			null,null,null,null,null,false,null,null,null,Buttons.Button1,InAnimationTypes.Popup,null,null,OutAnimationTypes.None,null,MessageLayout.Horizontal,MultipleCallBehaviours.ShowNewInstance,DragTypes.TitleOnly,0
			);
		}  else  {
			mode = 2;

			startingpanel.SetActive(true);
			SceneManager.LoadScene(4);
		}
	}
	static public string subuserid;
    public void onplay() {
        mode = 1;

        startingpanel.SetActive(true);
        SceneManager.LoadScene(3);
    }
    public void setup() {
        SceneManager.LoadScene(5);
    }
	bool insublogin;
	bool sublogged;
	static string subusername;
	public static string subuservisiblescenes;
	public static string subusercanuseeditor;
	public static string subusercanusedeviceeditor;
	void Start() {
		subuservisiblescenes = "";
		subusercanuseeditor = "";
		subusercanusedeviceeditor = "";

		// A status beginning with "5" or "6" hides both editors and the setup button; a later
		// sub-user answer may show the editor panels again.
		if ( ( login.talsarouserstatus.Substring(0,1) == "5") || ( login.talsarouserstatus.Substring(0,1) == "6")) {
			sceneeditorpanel.SetActive(false);
			deviceeditorpanel.SetActive(false);
			setupbutton.SetActive(false);
		} else  {
			sceneeditorpanel.SetActive(true);
			deviceeditorpanel.SetActive(true);
			setupbutton.SetActive(true);
		}
		language.oldlang = "fr";
		startingpanel.SetActive(false);
		licenceinfos.text = language.gettranslation("Licence accordée à")+" ";
		licenceinfos.text = licenceinfos.text + ( (login.talsarofullname == "") ? login.talsarousername+ " " : login.talsarofullname +" " );
		// The full name falls back to the username when empty. Status "2", "3" and "5" pick fixed
		// labels; any other status appends its text from the third character on, so "4:abc" adds
		// "abc".
		if ( login.talsarouserstatus == "2") {
			licenceinfos.text = licenceinfos.text +language.gettranslation("Edition Premium");
		} else if ( login.talsarouserstatus == "3") {
			licenceinfos.text = licenceinfos.text + language.gettranslation("Edition Standard");
		} else if ( login.talsarouserstatus == "5") {
			licenceinfos.text = licenceinfos.text + language.gettranslation("Mode Player");
		} else if ( (login.talsarouserstatus.Substring(0,1) == "4")) {
			licenceinfos.text = licenceinfos.text + language.gettranslation("Edition Un robot")+", "+login.talsarouserstatus.Substring(2);
		} else {
			licenceinfos.text = licenceinfos.text + language.gettranslation("Mode Player Un robot")+", "+login.talsarouserstatus.Substring(2);
		}
	}

	// Update is called once per frame

	void Update()
    {
		// insublogin keeps the prompt from opening again every frame until the phase21 answer
		// clears it, and sublogged stops it for good after success. Cancel ends the session and
		// loads scene 1. The two branches differ only in the label language.
		if ( !sublogged && (insublogin == false)) {
			if ( login.lastconnectioncode != null) {
				if ( login.lastconnectioncode.Length > 0) {
					subuserid = "";
					insublogin = true;
					if ( language.newlang == "fr") {
						XenStudio.UI.EasyMessageBox.Show("",null,null,null,false,null,"OK",null,null,"Annuler", () => {
							xyz.sessiondisconnect();
							SceneManager.LoadScene(1);
						},null,null,null,null,null,false,"Nom d'utilisateur","Mot de passe",(x1,x2) => {
							subusername = x1;
							xyz.checksubuser(login.talsarouserid,x1,x2);
						},XenStudio.UI.Buttons.Button1,XenStudio.UI.InAnimationTypes.Popup,null,null,XenStudio.UI.OutAnimationTypes.None,null,XenStudio.UI.MessageLayout.Horizontal,XenStudio.UI.MultipleCallBehaviours.ShowNewInstance,XenStudio.UI.DragTypes.TitleOnly,0);
					} else {
						XenStudio.UI.EasyMessageBox.Show("",null,null,null,false,null,"OK",null,null,"Cancel", () => {
							xyz.sessiondisconnect();
							SceneManager.LoadScene(1);
						},null,null,null,null,null,false,"User Name","Password",(x1,x2) => {
							subusername = x1;
							xyz.checksubuser(login.talsarouserid,x1,x2);
						},XenStudio.UI.Buttons.Button1,XenStudio.UI.InAnimationTypes.Popup,null,null,XenStudio.UI.OutAnimationTypes.None,null,XenStudio.UI.MessageLayout.Horizontal,XenStudio.UI.MultipleCallBehaviours.ShowNewInstance,XenStudio.UI.DragTypes.TitleOnly,0);
					}
				}
			}
		}
		if ( xyz.phase27 == 3) {
			xyz.phase27 = 0;
			// The answer is split on '$'. Fields 1 to 3 are the visible scenes, the scene editor
			// flag and the device editor flag. A value of "1" shows the panel; nothing here hides
			// a panel.
			if ( xyz.answer27.Length >= 6) {
				if ( xyz.answer27.Substring(0,4) == "*OKI") {
					string[] a = xyz.answer27.Split('$');
					if ( a.Length >= 4) {
						subuservisiblescenes = a[1];
						subusercanuseeditor = a[2];
						if ( subusercanuseeditor == "1") {
							sceneeditorpanel.SetActive(true);
						}
						subusercanusedeviceeditor = a[3];
						if ( subusercanusedeviceeditor == "1") {
							deviceeditorpanel.SetActive(true);
						}
					}
				}
			}
		}
        if (xyz.phase21 == 3) {
            xyz.phase21 = 0;
			// Cleared on any answer, so a failed login opens the prompt again next frame.
			insublogin = false;
			if ( xyz.answer21.Length >= 6) {
				if ( xyz.answer21.Substring(0,4) == "*OKI") {
					subuserid = xyz.answer21.Substring(5);
					// A username holding a colon after its first character names a group. For
					// example, "team:bob" requests the properties of "team".
					int i = subusername.IndexOf(':');
					if ( i > 0) {
						string grpname = subusername.Substring(0,i);
						xyz.getgrpprops(login.talsarouserid,grpname);
					}
					sublogged = true;
				}
			}
        }
	}
}
