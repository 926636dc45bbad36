using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit {
	public static class MeshFunctions
	{
		private const int UV_CHANNELS = 8;

		//one MeshData per submesh that has a material
		public static List<MeshData> SplitSubMeshesIntoMeshes(Mesh mesh, Transform transform, Material[] materials, Renderer renderer) {
			return new MeshData (mesh, transform, renderer).ExtractSubMeshesFromLinkedMesh (materials);
		}

		//the 8 uv channels of the mesh, empty for a channel the mesh does not have
		public static List<List<Vector2>> GetAllUVs(Mesh mesh) {
			List<List<Vector2>> uvs = new List<List<Vector2>> (UV_CHANNELS);
			for (int i = 0; i < UV_CHANNELS; i++) {
				List<Vector2> uv = new List<Vector2> ();
				mesh.GetUVs (i, uv);
				uvs.Add (uv);
			}
			return uvs;
		}

		public static void SetAllUVs(Mesh mesh, List<List<Vector2>> uvs) {
			// Empty or null channels are skipped, so the mesh keeps what it already has there.
			for (int i = 0; i < uvs.Count; i++) {
				if (uvs [i] != null && uvs [i].Count > 0) {
					mesh.SetUVs (i, uvs [i]);
				}
			}
		}

		//gives each object its own cell of the lightmap uv space, in a square grid, so that their lightmap uvs don't overlap
		public static void CalculateLightmapUvOffsetAndScale(List<MergerObjectInfo> objects) {
			// Example: 5 objects give side 3, cells of 1/3; object 4 gets the cell at (1/3, 1/3).
			int side = Mathf.CeilToInt (Mathf.Sqrt (objects.Count));
			float size = 1f / side;
			for (int i = 0; i < objects.Count; i++) {
				objects [i].lightmapUvRect = new Rect ((i % side) * size, (i / side) * size, size, size);
			}
		}
	}
}
