/*
 * Runs the scene-sharing screen: its buttons switch scenes by build index, export a share code for
 * one of the user's cloud scenes, or import a scene from a code. Requests go through xyz, and
 * Update polls its phase9 and phase26 fields. A value of 3 means an answer is waiting; it is
 * handled once and reset to 0. The scene-list answer fills FileBrowserHelpers.cloudfiles and ids
 * as parallel lists, and dosharout later matches the chosen path against them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using MiniJSON;
using SFB;
using UnityEngine.Events;
using XenStudio.UI;
using SimpleFileBrowser;

public class setup : MonoBehaviour
{
    public xyz xyz;
    /// <summary>
    /// Scene ids, kept index-aligned with FileBrowserHelpers.cloudfiles; they are filled only when
    /// the scene list arrives in Update.
    /// </summary>
    private List<string> ids;

    public void home()
    {
        SceneManager.LoadScene(2);
    }

    public void setusers()
    {
        SceneManager.LoadScene(6);
    }

    public void setgroups()
    {
        SceneManager.LoadScene(7);
    }

    public void sharout()
    {

        // Only users whose status is "2" may share. Other users get a message whose second button
        // opens a page about versions, in French when the interface language is fr.
        if (login.talsarouserstatus != "2")
        {
            EasyMessageBox.Show(language.gettranslation("Vous devez disposer d'une licence Premium pour accéder à l'éditeur de systèmes"),
                	button1: "Ok",
	                button2: language.gettranslation("En savoir plus sur les versions"),
	                callback2: new UnityEngine.Events.UnityAction(()=>
	                {
					if (language.newlang=="fr") Application.OpenURL("http://product-site.example?lang=fr");
					else Application.OpenURL("http://product-site.example");
	                })
                ); 
            return;
        }


        // Sends the list request; its answer is handled in Update under phase9.
        xyz.getscenelist(login.talsarouserid, false);
    }

    public void sharin()
    {
	    EasyMessageBox.Show(language.gettranslation("Entrez le code de partage"),
		    button1:"OK",
		    inputplaceholder: "Code",
		    button2:"Annuler",
		    callback3:new UnityEngine.Events.UnityAction<string,string>((sharecode,x2)=> {string sceneid = "";
	    // If the code does not decrypt, the callback ends without sending an import request.
	    if (!xyz.DecryptString(sharecode,ref sceneid)) return; 
	    xyz.importsharedscene(login.talsarouserid,sceneid);
		    }));
    }
    
    

    private void Start()
    {
    }

    
    private void dosharout(string path)
    {
	    // The index of the matching path in cloudfiles selects the id at the same index, so both
	    // lists must have been filled together.
	    for (int i = 0; i < ids.Count; i++)
	    {

		    if (FileBrowserHelpers.cloudfiles[i]==path)
		    {
			    string code="";
			    // The scene id is encrypted into the code shown to the user; the email button puts
			    // the path in the subject and the code in the body.
			    xyz.CryptString(ids[i],ref code,0);
			    EasyMessageBox.Show(language.gettranslation("Code de partage :") + " " + code,
	    
				    button1:language.gettranslation("Envoyer par email"),
				    callback1: new UnityEngine.Events.UnityAction(()=>
				    {
					    Application.OpenURL("mailto:?subject=" + System.Uri.EscapeDataString("talsaro sharing code ("+path+")") + "&body=" + code);
				    }),
				    button2:"Cancel",
				    callback2: new UnityEngine.Events.UnityAction(()=>
				    {
				    })
				    ); 
			    
			    
			    break;
		    }
		    
	    }
    }
    
    private void Update()
    {


        // result of importing a shared scene
        if (xyz.phase26 == 3)
        {
            xyz.phase26 = 0;
            // Success means the answer starts with *OKI*; anything else counts as failure,
            // including null or a string shorter than 5 characters.
            if ((xyz.answer26 != null) && (xyz.answer26.Length >= 5) && (xyz.answer26.Substring(0, 5) == "*OKI*"))
            {
			    EasyMessageBox.Show(language.gettranslation("Scène importée"),
				    button1:"OK");

            }
            else
            {
                
                EasyMessageBox.Show(language.gettranslation("L'import a échoué"),
				    button1:"OK");

			    
            }
        }

  
        // message indicating the list of scene to share
        if (xyz.phase9 == 3)
        {
            xyz.phase9 = 0;
            if ((xyz.answer9 != null) && (xyz.answer9.Length >= 5) && (xyz.answer9.Substring(0, 5) == "*OKI*"))
            {
                
                // After the *OKI* prefix, scenes are separated by ';' and each scene's fields by
                // '%'.
                string[] scene = xyz.answer9.Substring(5).Split(new char[] { ';' });
                string[] allowedextensions = new string[] { "." };

		        FileBrowserHelpers.cloudfiles= new List<string>();
		        ids= new List<string>();
                for (int i = 0; i < scene.Length; i++)
                { 
	                string[] data = scene[i].Split(new char[] { '%' });//_name,_date,_size,_id,_stype,_israted,_ratingresult,_ratingscore,_ratingvotes
	                // Only names longer than 3 characters are kept, and the name and id are added
	                // together so the two lists stay aligned.
	                if (data[0].Length>3)
	                {

		                FileBrowserHelpers.cloudfiles.Add(data[0]);
		                ids.Add(data[3]);

	                }
                } 
                
                
                // The browser is reset and both modes are set to 1 before the dialog opens; the
                // chosen path is passed to dosharout.
                FileBrowser.reset();
                FileBrowserHelpers.Mode = 1;
                FileBrowser.Mode = 1;
                FileBrowser.SetFilters(true, allowedextensions);
                        
                FileBrowser.ShowLoadDialog(dosharout, null, false, "", language.gettranslation("Sélection d'une scène à partager"), language.gettranslation("Sélectionner"));


            }

        }   
        
    }
}
