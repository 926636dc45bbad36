/*
 * Holds one mergeable submesh: its GameObject, Renderer, MeshData and material, plus lightmap data
 * copied from the renderer when the entry is built. Static helpers partition lists of these
 * entries by material, by a vertex budget or by baked lightmap index. Within each group, entries
 * keep the order of the input list.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Stores a single renderer/materialSlot and it's (optional) UV Transforms (for animated materials)
    /// </summary>
    public class MergerObjectInfo
    {
        public GameObject gameObject;
        public Renderer renderer;

        public MeshData mesh;

        public Material material;

        /// <summary>
        /// Defaults to the whole unit square (0, 0, 1, 1).
        /// </summary>
        public Rect lightmapUvRect;

        public int bakedLightmapIndex;
        public Vector4 bakedLightmapScaleOffset;

        public MergerObjectInfo(GameObject gameObject, Renderer renderer, MeshData mesh, Material material)
        {
            this.gameObject = gameObject;
            this.renderer = renderer;
            this.mesh = mesh;
            this.material = material;

            lightmapUvRect = new Rect(0f, 0f, 1f, 1f);

            // With a null renderer, the lightmap index stays 0 and the scale and offset stay a
            // zero vector.
            if (renderer != null)
            {
                bakedLightmapIndex = renderer.lightmapIndex;
                // These are snapshots; later changes to the renderer's lightmap settings are not
                // reflected here.
                bakedLightmapScaleOffset = renderer.lightmapScaleOffset;
            }
        }

        // ################################################################
        // Functions
        // ################################################################

        public static Dictionary<Material, List<MergerObjectInfo>> SplitListPerMaterial(List<MergerObjectInfo> objs)
        {
            Dictionary<Material, List<MergerObjectInfo>> dic = new Dictionary<Material, List<MergerObjectInfo>>();

            foreach (MergerObjectInfo obj in objs)
            {
                Material mat = obj.material;

                // A null material used as a key would make the Dictionary throw.
                if (!dic.ContainsKey(mat))
                {
                    dic[mat] = new List<MergerObjectInfo>();
                }

                dic[mat].Add(obj);
            }

            return dic;
        }

        public static List<List<MergerObjectInfo>> SplitObjectsToGroupsOfMaximumVertices(List<MergerObjectInfo> objs, int maximumNumberVertices)
        {
            List<List<MergerObjectInfo>> series = new List<List<MergerObjectInfo>>();
            
            List<int> verticesInSeries = new List<int>();

            foreach (MergerObjectInfo objInfo in objs)
            {
                bool foundSeries = false;

                // Packs by first fit: each entry goes into the earliest group with room left. For
                // example, with a maximum of 100 and vertex counts 60, 50 and 30, the first group
                // gets 60, then 50 opens a second group because 110 would exceed the limit, and 30
                // joins the first group for a total of 90.
                for (int j = 0; j < verticesInSeries.Count; j++)
                {
                    if (verticesInSeries[j] + objInfo.mesh.vertexCount <= maximumNumberVertices)
                    {
                        verticesInSeries[j] += objInfo.mesh.vertexCount;
                        series[j].Add(objInfo);
                        foundSeries = true;
                        break;
                    }
                }

                // An entry larger than the maximum still gets its own group, so a group can exceed
                // the limit.
                if (!foundSeries)
                {
                    List<MergerObjectInfo> list = new List<MergerObjectInfo>();
                    list.Add(objInfo);
                    series.Add(list);
                    verticesInSeries.Add(objInfo.mesh.vertexCount);
                }
            }

            return series;
        }

        /// <summary>
        /// Splits the objects according with the lightmap index
        /// </summary>
        public static Dictionary<int, List<MergerObjectInfo>> SplitObjectsByBakedLightmapIndex(List<MergerObjectInfo> objs)
        {
            Dictionary<int, List<MergerObjectInfo>> dic = new Dictionary<int, List<MergerObjectInfo>>();

            foreach (MergerObjectInfo obj in objs)
            {
                // Unity reports -1 for renderers without a baked lightmap, so all of those land
                // together in one group.
                if (!dic.ContainsKey(obj.bakedLightmapIndex))
                {
                    dic[obj.bakedLightmapIndex] = new List<MergerObjectInfo>();
                }

                dic[obj.bakedLightmapIndex].Add(obj);
            }

            return dic;
        }
    }
}
