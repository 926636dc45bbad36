using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit {
	/// <summary>
	/// Built in world terms, so the copies stay where the source colliders were, whatever the
	/// parent's pose.
	/// </summary>
	public static class ColliderFunctions
	{

		//"Colliders": a copy of the colliders of the objects (of a LODGroup and its children), each on an object at the world pose of its own;
		//an object excluded from the merger brings its colliders only when it includes them
		public static GameObject GenerateColliders(Transform parent, List<GameObject> objs) {
			GameObject colliders = new GameObject ("Colliders");
			colliders.transform.SetPositionAndRotation (parent.position, parent.rotation);
			foreach (GameObject obj in objs) {
				MergerObject mergerObject = obj.GetComponent<MergerObject> ();
				if (mergerObject != null && mergerObject.excludeGameObjectFromMerger && !mergerObject.includeColliders) {
					continue;
				}
				// A LODGroup object brings the colliders of its whole hierarchy, inactive ones
				// included; any other object brings only its own.
				Collider[] sources = obj.GetComponent<LODGroup> () != null ? obj.GetComponentsInChildren<Collider> (true) : obj.GetComponents<Collider> ();
				foreach (Collider source in sources) {
					GameObject copy = new GameObject (source.name);
					copy.transform.SetPositionAndRotation (source.transform.position, source.transform.rotation);
					// Pose and scale are set in world terms before parenting; SetParent keeps the
					// world pose by default.
					copy.transform.localScale = source.transform.lossyScale;
					copy.transform.SetParent (colliders.transform);
					CopyCollider (source, copy);
				}
			}
			return colliders;
		}

		/// <summary>
		/// Only box, sphere, capsule and mesh colliders are copied; any other type leaves the
		/// target with no collider.
		/// </summary>
		private static void CopyCollider(Collider source, GameObject target) {
			Collider collider = null;
			if (source is BoxCollider box) {
				BoxCollider c = target.AddComponent<BoxCollider> ();
				c.center = box.center;
				c.size = box.size;
				collider = c;
			} else if (source is SphereCollider sphere) {
				SphereCollider c = target.AddComponent<SphereCollider> ();
				c.center = sphere.center;
				c.radius = sphere.radius;
				collider = c;
			} else if (source is CapsuleCollider capsule) {
				CapsuleCollider c = target.AddComponent<CapsuleCollider> ();
				c.center = capsule.center;
				c.radius = capsule.radius;
				c.height = capsule.height;
				c.direction = capsule.direction;
				collider = c;
			} else if (source is MeshCollider mesh) {
				MeshCollider c = target.AddComponent<MeshCollider> ();
				c.sharedMesh = mesh.sharedMesh;
				c.convex = mesh.convex;
				collider = c;
			}
			if (collider != null) {
				collider.isTrigger = source.isTrigger;
				collider.sharedMaterial = source.sharedMaterial;
			}
		}
	}
}
