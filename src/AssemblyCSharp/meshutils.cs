using System.Collections.Generic;
using UnityEngine;

// Mesh tools of the device editor: merge an imported geometry into a part, normalize a part.
public static class meshutils
{
	// Merges every mesh under o into mf's mesh, one sub-mesh per source sub-mesh, placed as o stands in its parent's
	// space; mr gets the matching materials.
	public static void merge(GameObject o, MeshRenderer mr, MeshFilter mf)
	{
		Matrix4x4 toparent = o.transform.parent ? o.transform.parent.worldToLocalMatrix : Matrix4x4.identity;
		List<CombineInstance> ci = new List<CombineInstance>();
		List<Material> mats = new List<Material>();
		foreach (MeshFilter f in o.GetComponentsInChildren<MeshFilter>(true))
		{
			if (f.sharedMesh == null) continue;
			MeshRenderer r = f.GetComponent<MeshRenderer>();
			for (int i = 0; i < f.sharedMesh.subMeshCount; i++)
			{
				ci.Add(new CombineInstance { mesh = f.sharedMesh, subMeshIndex = i, transform = toparent * f.transform.localToWorldMatrix });
				mats.Add((r && i < r.sharedMaterials.Length) ? r.sharedMaterials[i] : null);
			}
		}
		mf.mesh.CombineMeshes(ci.ToArray(), false, true);
		mf.mesh.RecalculateBounds();
		mr.materials = mats.ToArray();
	}

	// Bakes o's rotation and scale into its mesh and centres the mesh on the pivot: o looks the same with no rotation,
	// a unit scale and its position at the mesh's centre. Its children stay where they are.
	public static void normalize(GameObject o)
	{
		Transform t = o.transform;
		List<Transform> children = new List<Transform>();
		foreach (Transform c in t) children.Add(c);
		foreach (Transform c in children) c.SetParent(null, true);
		MeshFilter mf = o.GetComponent<MeshFilter>();
		if (mf && mf.sharedMesh)
		{
			Mesh m = mf.mesh;
			Matrix4x4 rs = Matrix4x4.TRS(Vector3.zero, t.localRotation, t.localScale);
			Matrix4x4 nm = rs.inverse.transpose;
			Vector3[] v = m.vertices;
			Vector3[] n = m.normals;
			for (int i = 0; i < v.Length; i++) v[i] = rs.MultiplyPoint3x4(v[i]);
			for (int i = 0; i < n.Length; i++) n[i] = nm.MultiplyVector(n[i]).normalized;
			Vector3 centre = Vector3.zero;
			if (v.Length > 0)
			{
				Bounds b = new Bounds(v[0], Vector3.zero);
				foreach (Vector3 p in v) b.Encapsulate(p);
				centre = b.center;
			}
			for (int i = 0; i < v.Length; i++) v[i] -= centre;
			m.vertices = v;
			m.normals = n;
			m.RecalculateBounds();
			t.localPosition += centre;
		}
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		foreach (Transform c in children) c.SetParent(t, true);
	}
}
