/*
 * Replaces the mesh of the single selected object with geometry imported from a .glb file, and
 * declares that object's editable properties and lifecycle hooks. loadgeometry opens a file
 * dialog. On success, doloadgeometry imports the file with UniGLTF, and postprocesimported merges
 * the imported hierarchy into the selected object's MeshFilter and MeshRenderer through
 * meshutils.merge. The imported root is destroyed afterwards whether or not the merge succeeded.
 * Start registers spawned, coldstart and getprops with msubsystem, and spawned accepts only an
 * object that has a parent.
 */
using SimpleFileBrowser;
using System;
using UnityEngine;
using UniGLTF;
using RLD;

public class subgeometrycustom : MonoBehaviour
{
	public static void loadgeometry()
	{
		string[] filters = new string[]{ ".glb" };
		FileBrowser.reset();
		FileBrowserHelpers.Mode = (FileBrowserHelpers.FileBrowserMode)0;
		FileBrowser.Mode = (FileBrowser.FileBrowserMode)0;
		FileBrowser.SetFilters( false, filters);
		FileBrowser.ShowLoadDialog( new FileBrowser.OnSuccess( doloadgeometry), null, false, null, language.gettranslation("Chargement d'une géométrie"), language.gettranslation("Sélectionner"));
	}

	public static void doloadgeometry(string  path)
	{
		GameObject o = null;
		try
		{
			// Import errors are logged and return early, before the selection is touched or
			// anything is created.
			ImporterContext context = gltfImporter.Load( path);
			context.ShowMeshes();
			o = context.Root;
		}
		catch(Exception e)
		{
			Debug.LogError(language.gettranslation("Impossible de charger la géométrie")+" : "+e.ToString());
			return;
		}
		// A selection counts only when exactly one object is selected; with zero or several,
		// selected is null.
		GameObject selected = (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count==1) ? MonoSingleton<RTObjectSelection>.Get.SelectedObjects[0] : null;
		// Non-zero means there was no single selection, so the imported object is discarded and an
		// error is logged.
		if (postprocesimported(selected, o)!=0)
		{
			GameObject.Destroy( o);
			Debug.LogError(language.gettranslation("Impossible de traiter la géométrie"));
			return;
		}
		// After a successful merge the imported hierarchy is discarded too; only the selected
		// object keeps the merged result.
		GameObject.Destroy( o);
	}
	private static int postprocesimported(GameObject selected, GameObject o)
	{
		// The selection count is checked again here, so mergewithchild also does nothing unless
		// exactly one object is selected.
		if (MonoSingleton<RTObjectSelection>.Get.SelectedObjects.Count!=1)
			return -1;
		GameObject go = selected;
		o.transform.localPosition = new Vector3(0f,0f,0f);
		MeshRenderer mr = go.GetComponent<MeshRenderer>();
		// The renderer is left with a single material slot, and that slot stays empty until merge
		// fills it.
		mr.materials = new Material[1];
		// merge meshes
		MeshFilter mf = go.GetComponent<MeshFilter>();
		// 32-bit indices let the merged mesh hold more than 65,535 vertices, the limit of 16-bit
		// indices.
		mf.mesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
		meshutils.merge( o, mr, mf);
		return 0;
	}
	public void mergewithchild(GameObject selected)
	{
		// Merging happens only when this object has exactly one child; it uses that child as the
		// imported geometry.
		if (gameObject.transform.childCount==1)
		{
			postprocesimported( selected, gameObject.transform.GetChild(0).gameObject);
		}
	}
	private props.prop[] getprops(){ return props;}
	private props.prop[] props = new props.prop[]{
			new props.prop { type=typeof(Transform), propertyname="localPosition",
				name_fr="Position (m)", name_en="Position (m)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localRotation",
				name_fr="Rotation (degrés)", name_en="Rotation (degrees)", prefabindex=0, linkedpropindex=-1},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Echelle", name_en="Scale", prefabindex=0, special=1, linkedpropindex=3},
			new props.prop { type=typeof(Transform), propertyname="localScale",
				name_fr="Dimension (m)", name_en="Size (m)", prefabindex=0, special=3, linkedpropindex=2},
			new props.prop { type=typeof(msubsystem), propertyname="visibility",
				name_fr="Visible", name_en="Visible", prefabindex=2, special=0, linkedpropindex=0},
			new props.prop { type=typeof(subgeometrycustom), propertyname="geometryname",
				name_fr="Charger la géométrie", name_en="Load geometry", prefabindex=5, special=0, linkedpropindex=0},
	};
	public msubsystem						mbs;
	public string							geometryname;
	static Type[] componentstobesaved = new Type[]{
			typeof(misubdevice),
			typeof(Transform),
			typeof(Rigidbody),
			typeof(MeshFilter),
			typeof(MeshRenderer),
	};
	private void coldstart()
	{
	}
	private int spawned( out string error)
	{
		// This is the reverse of the body rule: geometry must sit under a parent and is rejected
		// at root level.
		if (transform.parent==null)
		{
			error = language.gettranslation("Une géométrie doit avoir un objet parent");
			return -1;
		}
		coldstart();
		error = "";
		return 0;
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
		}
	}

	// Update is called once per frame
	void Update()
	{
		
	}
}
