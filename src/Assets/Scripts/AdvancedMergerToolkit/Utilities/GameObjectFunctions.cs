using System;
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit {
	public static class GameObjectFunctions
	{

		//the objects under root (root included) that hold a mesh, or a LODGroup (whose renderers are taken through its LODs: not searched further)
		public static List<GameObject> GetAllChildGameObjectsWithMeshesOrLodGroups(Transform root) {
			List<GameObject> objects = new List<GameObject> ();
			// Objects below a LODGroup are not collected on their own; the LODGroup object stands
			// for them.
			root.DoFunctionOnAllChildren<object, List<GameObject>> ((t, o) => t.parent.GetComponent<LODGroup> () == null, null, (t, list) => {
				if (t.GetComponent<LODGroup> () != null || t.GetComponent<MeshFilter> () != null || t.GetComponent<SkinnedMeshRenderer> () != null) {
					list.Add (t.gameObject);
				}
			}, objects);
			return objects;
		}

		//the same objects, with their positions in the world and in root's space, and the extents of both
		public static List<GameObject> GetAllChildGameObjectsWithMeshesOrLodGroups(Transform root, out List<Vector3> globalPositions, out List<Vector3> localPositions,
			out Vector3 minGlobal, out Vector3 maxGlobal, out Vector3 minLocal, out Vector3 maxLocal) {
			List<GameObject> objects = GetAllChildGameObjectsWithMeshesOrLodGroups (root);
			globalPositions = new List<Vector3> (objects.Count);
			localPositions = new List<Vector3> (objects.Count);
			foreach (GameObject obj in objects) {
				globalPositions.Add (obj.transform.position);
				localPositions.Add (root.InverseTransformPoint (obj.transform.position));
			}
			GetExtents (globalPositions, out minGlobal, out maxGlobal);
			GetExtents (localPositions, out minLocal, out maxLocal);
			return objects;
		}

		/// <summary>
		/// An empty list gives zero for both min and max.
		/// </summary>
		private static void GetExtents(List<Vector3> positions, out Vector3 min, out Vector3 max) {
			min = positions.Count > 0 ? positions [0] : Vector3.zero;
			max = min;
			foreach (Vector3 p in positions) {
				min = Vector3.Min (min, p);
				max = Vector3.Max (max, p);
			}
		}

		//the surface area of the renderer's world bounds
		public static float GetSize_BoundsSurfaceArea(GameObject obj) {
			Renderer renderer = obj.GetComponent<Renderer> ();
			if (renderer == null) {
				return 0f;
			}
			// Example: bounds of 1 x 2 x 3 give 2 * (2 + 6 + 3) = 22.
			Vector3 size = renderer.bounds.size;
			return 2f * (size.x * size.y + size.y * size.z + size.z * size.x);
		}

		public static void RemoveAllComponentsInChildrenOfType<T>(GameObject obj) where T : Component {
			MergerFunctions.DestroyObjectDelegate destroy = MergerFunctions.GetDestroyObjectFunction ();
			// Inactive children are included.
			foreach (T component in obj.GetComponentsInChildren<T> (true)) {
				destroy (component);
			}
		}

		//the components of the type of that full name found in the loaded assemblies, or else of the class of that name
		public static void RemoveAllComponentsInChildrenOfType(GameObject obj, string typeName, bool searchThroughAssembly) {
			// When searching by type, IsInstanceOfType also matches subclasses; by name, any class
			// with that short name matches, whatever its namespace.
			Type type = searchThroughAssembly ? MergerFunctions.GetTypeFromString (typeName) : null;
			MergerFunctions.DestroyObjectDelegate destroy = MergerFunctions.GetDestroyObjectFunction ();
			foreach (Component component in obj.GetComponentsInChildren<Component> (true)) {
				// A Transform is never destroyed, even when its name or type matches.
				if (!(component is Transform) && (type != null ? type.IsInstanceOfType (component) : component.GetType ().Name == typeName)) {
					destroy (component);
				}
			}
		}
	}
}
