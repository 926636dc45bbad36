/*
 * Sets up a simulated rigid body: its editor property list, the components it saves, its lifecycle
 * hooks and a user-chosen PNG thumbnail. Start hands componentstobesaved to a sibling landsdef,
 * points each props entry at this GameObject and subscribes spawned, coldstart, getprops and play
 * to the msubsystem events, so none of these run unless mbs is assigned before Start. loadvignette
 * opens a file dialog whose success callback, doloadvignette, decodes the chosen file into the
 * static vignette texture and into the RawImage under the parent of uiprop.activeo.
 */
using SimpleFileBrowser;
using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;

public class subbasicbody : MonoBehaviour
{
	public static void loadvignette()
	{
		string[] filters = new string[]{ ".png" };
		// The shared browser is reset and both modes forced to their zero value before filters are
		// set, so every call configures the dialog the same way.
		FileBrowser.reset();
		FileBrowserHelpers.Mode = (FileBrowserHelpers.FileBrowserMode)0;
		FileBrowser.Mode = (FileBrowser.FileBrowserMode)0;
		FileBrowser.SetFilters( false, filters);
		FileBrowser.ShowLoadDialog( new FileBrowser.OnSuccess( doloadvignette), null, false, null, language.gettranslation("Chargement d'une vignette"), language.gettranslation("Sélectionner"));
	}

	public static void doloadvignette(string  path)
	{
		try
		{
			byte [] bytes = File.ReadAllBytes(path);
			// vignette is static, so every body shares the last loaded thumbnail; LoadImage
			// replaces the 100×100 placeholder size with the image's own size.
			vignette = new Texture2D( 100, 100);
			vignette.LoadImage( bytes);
			if ((uiprop.activeo!=null)&&(uiprop.activeo.transform.parent!=null))
			{
				GameObject panel = uiprop.activeo.transform.parent.gameObject;
				if (panel!=null)
				{
					RawImage rawimage = panel.GetComponentInChildren<RawImage>();
					if (rawimage!=null)
					{
						// The RawImage gets its own texture rather than the static one.
						rawimage.texture = new Texture2D( 100, 100);
						((Texture2D)rawimage.texture).LoadImage( bytes);
						// Only a 100×100 image counts as valid: a 128×128 PNG is still shown but
						// the load is reported as failed.
						if ((((Texture2D)rawimage.texture).height!=100)||(((Texture2D)rawimage.texture).width!=100))
							Debug.LogError(language.gettranslation("Impossible de charger la vignette"));
					}
				}
			}			
		}
		catch(Exception e)
		{
			// A missing or unreadable file makes ReadAllBytes throw and ends up here, leaving the
			// thumbnail unchanged.
			Debug.LogError(language.gettranslation("Impossible de charger la vignette")+" : "+e.ToString());
		}
	}
	private props.prop[] getprops(){ return props;}

	/// <summary>
	/// Two entries edit localScale, told apart by their special values; the last entry targets
	/// vignettename on this component.
	/// </summary>
	private props.prop[] props = new props.prop[]{
			new props.prop { type=typeof(midevice), propertyname="devicename",
				name_fr="Nom", name_en="Name", prefabindex=4, linkedpropindex=-1},
			new props.prop { type=typeof(midevice), propertyname="catname",
				name_fr="Catégorie", name_en="Category", prefabindex=4, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localPosition",
				name_fr="Position (m)", name_en="Position (m)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localRotation",
				name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Echelle", name_en="Scale", prefabindex=0, special=1, linkedpropindex=3},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0, special=3, linkedpropindex=2},
			new props.prop { type=typeof(Rigidbody), propertyname="mass",
				name_fr="Masse (Kg)", name_en="Mass (Kg)", prefabindex=1, special=0, linkedpropindex=-1},
			new props.prop { type=typeof(msubsystem), propertyname="visibility",
				name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex=0},
			new props.prop { type=typeof(subbasicbody), propertyname="vignettename",
				name_fr="Charger la vignette", name_en="Load vignette", prefabindex=7, special=0, linkedpropindex=0},
	};
	public string							vignettename;
	public static Texture2D					vignette;
	public msubsystem						mbs;
	static Type[] componentstobesaved = new Type[]{
			typeof(midevice),
			typeof(misubdevice),
			typeof(msubsystem),
			typeof(Transform),
			typeof(Rigidbody),
			typeof(MeshFilter),
			typeof(MeshCollider),
	};
	private void coldstart()
	{
		// draw collider
		MeshFilter meshf = GetComponent<MeshFilter>();
		MeshCollider meshc = GetComponent<MeshCollider>();
		// The collider is given a mesh only when both components are present; otherwise it is left
		// unchanged.
		if ((meshf!=null)&&(meshc!=null))
			meshc.sharedMesh = meshf.mesh;
	}
	/// <summary>
	/// Returns -1 with a translated message when the body has a parent; otherwise it builds the
	/// collider and returns 0 with an empty error.
	/// </summary>
	private int spawned( out string error)
	{
		if (transform.parent!=null)
		{
			error = language.gettranslation("Un corps ne doit pas avoir d'objet parent");
			return -1;
		}
		// draw collider
		coldstart();
		error = "";
		return 0;
	}
	private void play()
	{
		Rigidbody rigidbody = GetComponent<Rigidbody>();
		if (rigidbody!=null)
		{
			// Clears linear and angular velocity on play, so the body starts at rest whatever it
			// had before.
			rigidbody.velocity = new Vector3(0f,0f,0f);
			rigidbody.angularVelocity = new Vector3(0f,0f,0f);
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		landsdef ld = GetComponent<landsdef>(); 
		if (ld!=null) ld.componentstobesaved = componentstobesaved;
		for (int i=0; i<props.Length; i++) props[i].go = gameObject;
		if (mbs!=null)
		{
			mbs._externspawned += spawned;
			mbs._externcoldstart += coldstart;
			mbs._externgetprops += getprops;
			mbs._externplay += play;
		}
	}

	// Update is called once per frame
	void Update()
	{
	}
}
