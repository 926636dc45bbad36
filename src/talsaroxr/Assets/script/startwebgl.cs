/*
 * Start-up screen that sets French as the default language, reruns the language component whenever
 * the dropdown changes and loads the login scene on press.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using AltSDK2.Runtime.PCL;

public class startwebgl : MonoBehaviour
{
    public language L;
    public Dropdown languageselect;
    public UnityEngine.UI.Text buttontext;


    // Start is called before the first frame update
    private void Start()
    {
        language.newlang = "fr";
        L.Start();
        language.oldlang = "fr";
    }


// Update is called once per frame
    private void Update()
    {
		
    }

    public void onchangelanguage()
    {
	    // The endpoint is reset to the default host on every change; index 2 (cn) is the only one
	    // that points it at another host. Indices 0 to 4 map to fr, en, cn, sp and cl.
	    xyz.endpoint = "http://www.service-host.example/xyz/xyz2.php";
	    switch (languageselect.value)
	    {
		    case 0:
			    language.newlang = "fr";
			    L.Start();
			    language.oldlang = "fr";
			    break;
			   
		    case 1:
			    language.newlang = "en";
			    L.Start();
			    language.oldlang = "en";
			    break;
		    
		    
		    case 2:
			    language.newlang = "cn";
			    L.Start();
			    language.oldlang = "cn";
			    xyz.endpoint = "http://203.0.113.60/xyz/xyz2.php";
			    break;

		    case 3:
			    language.newlang = "sp";
			    L.Start();
			    language.oldlang = "sp";
			    break;
		    
		    case 4:
			    language.newlang = "cl";
			    L.Start();
			    language.oldlang = "cl";
			    break;

	    }
	    
    }

    public void onpointerdown()
    {
	    // The text is translated and fonts initialised before the login scene is loaded by name.
	    buttontext.text = language.gettranslation("Démarrage en cours...");
	    
	    PCLTools.initfonts();
	    
	    SceneManager.LoadScene("login");
	    
    }

}
