/*
 * Holds the vertex data of one mesh or sub-mesh as editable lists so it can be split, remapped and
 * rebuilt into a new Unity Mesh. ExtractSubMeshesFromLinkedMesh pairs the linked mesh's sub-meshes
 * with renderer materials. For each pair, ExtractSubMeshFromLinkedMesh copies only the vertices
 * that sub-mesh uses into compact lists and renumbers the triangle indices. Callers can then
 * rewrite the UV lists in place with ApplyScaledUVs and append bone weights with an index offset
 * to a shared list. A GenerateMesh overload finally builds the Mesh from these lists plus the
 * linked mesh's bind poses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
    public class MeshData
    {
        public Transform linkedTransform;
        public Mesh linkedMesh;
        public Material linkedMaterial;
        public Renderer linkedRenderer;
        public bool hasSubMeshes;

        public string newName;
        public List<Vector3> vertices;
        public List<Vector3> normals;
        public List<Vector4> tangents;
        public List<Color32> colors;
        public List<BoneWeight> boneWeights;
        /// <summary>
        /// One list per UV channel, in channel order; index 1 is the second channel, which the Rect
        /// overload of GenerateMesh and the skipUV2 flag of ApplyScaledUVs treat specially.
        /// </summary>
        public List<List<Vector2>> uvs;
        public List<int> triangles;

        public int vertexCount;
        public Rect uvRect;
        /// <summary>
        /// ApplyScaledUVs reads these three fields; they are set from outside this class.
        /// </summary>
        public bool hasOutOfBoundsUvs;
        public Vector2 outOfBoundsUvsMin;
        public Vector2 outOfBoundsUvsMax;

        public IndexFormat indexFormat;

        public MeshData()
        {
            
        }

        /// <summary>
        /// Only links the source objects. The vertex lists stay unset; extraction fills them on a
        /// new instance, not on this one.
        /// </summary>
        public MeshData(Mesh meshToCopy, Transform transform, Renderer renderer)
        {
            linkedMesh = meshToCopy;
            linkedTransform = transform;
            linkedRenderer = renderer;
        }

        public List<MeshData> ExtractSubMeshesFromLinkedMesh(Material[] materials)
        {
            var meshes = new List<MeshData>(linkedMesh.subMeshCount);

            // Stops at whichever is shorter, the sub-mesh count or the material array. A null
            // material skips its sub-mesh, so with 3 sub-meshes and materials [A, null] only
            // sub-mesh 0 is returned.
            for (int i = 0; i < linkedMesh.subMeshCount && i < materials.Length; ++i)
            {
                var material = materials[i];
                if (material != null)
                {
                    var mesh = ExtractSubMeshFromLinkedMesh(i);
                    mesh.linkedMaterial = material;
                    meshes.Add(mesh);
                }
            }

            return meshes;
        }

        public MeshData ExtractSubMeshFromLinkedMesh(int subMeshIndex)
        {
            // Reads each Mesh array once before the loop, since each of these Unity getters
            // returns a new copy.
            var inVertices = linkedMesh.vertices;
            var inNormals = linkedMesh.normals;
            var inTangents = linkedMesh.tangents;
            var inColors = linkedMesh.colors32;
            var inBoneWeights = linkedMesh.boneWeights;
            var inUVs = MeshFunctions.GetAllUVs(linkedMesh);
            var inTriangles = linkedMesh.GetTriangles(subMeshIndex);

            List<int> outTriangles = new List<int>(inTriangles.Length);
            // Capacities assume about one new vertex per triangle; the lists grow past that if
            // needed.
            List<Vector3> outVertices = new List<Vector3>(inTriangles.Length / 3);
            List<Vector3> outNormals = new List<Vector3>(inTriangles.Length / 3);
            List<Vector4> outTangents = new List<Vector4>(inTriangles.Length / 3);
            // When the source has no colours, the capacity is zero and the list stays empty.
            List<Color32> outColors = new List<Color32>(inColors.Length > 0 ? inTriangles.Length / 3 : 0);
            List<BoneWeight> outBoneWeights = new List<BoneWeight>(inTriangles.Length / 3);
            List<List<Vector2>> outUVs = new List<List<Vector2>>(inUVs.Count);

            // Maps a source vertex index to its compact index, numbered in first-seen order.
            // Triangles [5,7,5,9] give vertices 5,7,9 as 0,1,2 and triangles [0,1,0,2].
            var usedVertexTranslation = new Dictionary<int, int>();
            var newVertexIndex = 0;

            // Keeps one output list for every source channel, including empty ones, so channel
            // positions are preserved.
            for (var inUVIndex = 0; inUVIndex < inUVs.Count; inUVIndex++)
                outUVs.Add(new List<Vector2>(inUVs[inUVIndex].Count > 0 ? inTriangles.Length / 3 : 0));

            for (int i = 0, count = inTriangles.Length; i < count; i++)
            {
                var oldIndex = inTriangles[i];

                if (!usedVertexTranslation.ContainsKey(oldIndex))
                {
                    usedVertexTranslation.Add(oldIndex, newVertexIndex);
                    outVertices.Add(inVertices[oldIndex]);
                    // Optional attributes are copied only if the source has them, so each list is
                    // either empty or parallel to outVertices.
                    if (inNormals.Length > 0)
                        outNormals.Add(inNormals[oldIndex]);

                    if (inTangents.Length > 0)
                        outTangents.Add(inTangents[oldIndex]);

                    if (inBoneWeights.Length > 0)
                        outBoneWeights.Add(inBoneWeights[oldIndex]);

                    if (inColors.Length > 0)
                        outColors.Add(inColors[oldIndex]);

                    // An empty source channel gets zero vectors, so every output UV list ends up
                    // with as many entries as outVertices.
                    for (var inUVIndex = 0; inUVIndex < outUVs.Count; inUVIndex++)
                    {
                        if (inUVs[inUVIndex].Count > 0)
                            outUVs[inUVIndex].Add(inUVs[inUVIndex][oldIndex]);
                        else
                            outUVs[inUVIndex].Add(new Vector2());
                    }

                    newVertexIndex++;
                }

                // Runs for every triangle corner, whether its vertex is new or already seen.
                outTriangles.Add(usedVertexTranslation[oldIndex]);
            }

            // More than 65535 vertices cannot be indexed with 16 bits, so the format switches to
            // UInt32.
            var meshData = new MeshData()
            {
                hasSubMeshes = true,
                linkedTransform = linkedTransform,
                linkedMesh = linkedMesh,
                linkedRenderer = linkedRenderer,
                newName = $"{linkedMesh.name}_{subMeshIndex}",
                vertices = outVertices,
                colors = outColors,
                normals = outNormals,
                tangents = outTangents,
                boneWeights = outBoneWeights,
                uvs = outUVs,
                triangles = outTriangles,
                vertexCount = outVertices.Count,
                indexFormat = outVertices.Count > 0xFFFF ? IndexFormat.UInt32 : IndexFormat.UInt16
            };

            return meshData;
        }

        /// <summary>
        /// Puts all triangles into sub-mesh 0. boneWeights must be non-null for ToArray. The bind
        /// poses come from the linked mesh, so the weights must index its bones.
        /// </summary>
        public Mesh GenerateMesh()
        {
            Mesh mesh = new Mesh();
            mesh.name = newName;
            mesh.indexFormat = indexFormat;
            mesh.SetVertices(vertices);
            mesh.SetColors(colors);
            mesh.SetNormals(normals);
            mesh.SetTangents(tangents);
            mesh.boneWeights = boneWeights.ToArray();
            mesh.bindposes = linkedMesh.bindposes;
            MeshFunctions.SetAllUVs(mesh, uvs);
            mesh.SetTriangles(triangles, 0);

            // Bounds are recomputed because the vertex set differs from the source.
            mesh.RecalculateBounds();
            return mesh;
        }

        public Mesh GenerateMesh(Vector4 lightmapScaleOffset)
        {
            // Unity's lightmapScaleOffset packs the scale in xy and the offset in zw.
            // (0.5,0.5,0.25,0) becomes Rect(0.25,0,0.5,0.5): position is the offset, size is the
            // scale.
            return GenerateMesh(new Rect(lightmapScaleOffset.z, lightmapScaleOffset.w, lightmapScaleOffset.x, lightmapScaleOffset.y));
        }

        public Mesh GenerateMesh(Rect uv2NoOverlapOffsetScale)
        {
            var mesh = GenerateMesh();

            var offsetX = uv2NoOverlapOffsetScale.xMin;
            var offsetY = uv2NoOverlapOffsetScale.yMin;
            var scaleX = uv2NoOverlapOffsetScale.size.x;
            var scaleY = uv2NoOverlapOffsetScale.size.y;
            // Only the second channel, the lightmap UVs, is remapped.
            var meshUV2 = uvs[1]; // UV #2 only

            if (meshUV2 != null && meshUV2.Count > 0)
            {
                var scaledUV2 = new Vector2[meshUV2.Count];

                for (var j = 0; j < meshUV2.Count; j++)
                {
                    // uv2 × size + position. With Rect(0.25,0,0.5,0.5), the point (1,1) becomes
                    // (0.75,0.5).
                    scaledUV2[j].x = meshUV2[j].x * scaleX + offsetX;
                    scaledUV2[j].y = meshUV2[j].y * scaleY + offsetY;
                }

                // Overwrites the uv2 that SetAllUVs wrote; the stored uvs list is left unchanged.
                mesh.uv2 = scaledUV2;
            }

            return mesh;
        }

        /// <summary>
        /// Shifts all four bone indices of each weight by offset, so the weights address a combined
        /// bone array in which this mesh's bones start at offset. Weights are appended in vertex
        /// order. With offset 10, index 2 becomes 12.
        /// </summary>
        public void ApplySkinnedChange(int offset, List<BoneWeight> skinnedBoneWeights)
        {
            for (var i = 0; i < boneWeights.Count; ++i)
            {
                var newBoneWeight = boneWeights[i];
                newBoneWeight.boneIndex0 += offset;
                newBoneWeight.boneIndex1 += offset;
                newBoneWeight.boneIndex2 += offset;
                newBoneWeight.boneIndex3 += offset;
                skinnedBoneWeights.Add(newBoneWeight);
            }
        }

        /// <summary>
        /// Binds every vertex fully to the single bone at offset: weight0 is 1 and the other
        /// weights keep their default of zero. Relies on vertexCount being set.
        /// </summary>
        public void AddSkinnedBoneToMesh(int offset, List<BoneWeight> skinnedBoneWeights)
        {
            for (var i = 0; i < vertexCount; ++i)
            {
                var newBoneWeight = new BoneWeight();
                newBoneWeight.boneIndex0 = offset;
                newBoneWeight.boneIndex1 = offset;
                newBoneWeight.boneIndex2 = offset;
                newBoneWeight.boneIndex3 = offset;
                newBoneWeight.weight0 = 1;
                skinnedBoneWeights.Add(newBoneWeight);
            }
        }

        /// <summary>
        /// Scans every UV channel and packs the extremes as (minU, minV, maxU, maxV), min and max
        /// rather than size. The range is widened to include 0..1, so u values in [-0.5, 0.8] give
        /// minU -0.5 and maxU 1 and return true. With no UVs the result is (0,0,1,1) and the method
        /// returns false.
        /// </summary>
        public bool GetOutOfBounds(out Vector4 offsetAndScale)
        {
            var minU = float.MaxValue;
            var minV = float.MaxValue;
            var maxU = float.MinValue;
            var maxV = float.MinValue;

            foreach (var uvList in uvs)
            {
                var uvsCount = uvList.Count;

                for (var i = 0; i < uvsCount; i++)
                {
                    var uv = uvList[i];

                    if (uv.x < minU) minU = uv.x;
                    if (uv.y < minV) minV = uv.y;
                    if (uv.x > maxU) maxU = uv.x;
                    if (uv.y > maxV) maxV = uv.y;
                }
            }

            minU = Mathf.Min(minU, 0);
            minV = Mathf.Min(minV, 0);
            maxU = Mathf.Max(maxU, 1);
            maxV = Mathf.Max(maxV, 1);

            offsetAndScale = new Vector4(minU, minV, maxU, maxV);

            return minU < 0 || maxU > 1 || minV < 0 || maxV > 1;
        }

        /// <summary>
        /// Returns at the first coordinate outside [0,1]; exactly 0 and 1 count as inside.
        /// </summary>
        public bool IsOutOfBounds()
        {
            foreach (var uvList in uvs)
            {
                var uvsCount = uvList.Count;

                for (var i = 0; i < uvsCount; i++)
                {
                    var uv = uvList[i];

                    if (uv.x < 0 || uv.x > 1 || uv.y < 0 || uv.y > 1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Changes the UV lists in place in two passes: an optional normalisation, then placement
        /// into rect.
        /// </summary>
        public void ApplyScaledUVs(Rect rect, bool skipUV2)
        {
            var minUcoord = rect.xMin;
            var minVcoord = rect.yMin;
            var scaleU = rect.size.x;
            var scaleV = rect.size.y;

            if (hasOutOfBoundsUvs)
            {
                // Divides both axes by the larger extent, which keeps the aspect ratio. With min
                // (-1,0) and max (2,1) the extent is (3,1) and the divisor 3, so (2,1) maps to (1,
                // 0.333).
                var maxSize = outOfBoundsUvsMax - outOfBoundsUvsMin;
                var maxSizeUV = maxSize.x > maxSize.y ? maxSize.x : maxSize.y;

                for (int j = 0; j < uvs.Count; j++)
                {
                    // With skipUV2 set, the lightmap channel is left untouched in both passes.
                    if (j == 1 && skipUV2)
                        continue;

                    var uvList = uvs[j];

                    if (uvList != null && uvList.Count > 0)
                    {
                        for (int i = 0; i < uvList.Count; i++)
                        {
                            uvList[i] = new Vector2(
                                (uvList[i].x - outOfBoundsUvsMin.x) / maxSizeUV,
                                (uvList[i].y - outOfBoundsUvsMin.y) / maxSizeUV);
                        }
                    }
                }
            }

            // Places the UVs into the atlas rect as uv × size + position. With rect
            // (0.5,0,0.25,0.25), the point (1,1) lands at (0.75,0.25).
            for (int j = 0; j < uvs.Count; j++)
            {
                if (j == 1 && skipUV2)
                    continue;

                var uvList = uvs[j];

                if (uvList != null && uvList.Count > 0)
                {
                    for (int i = 0; i < uvList.Count; i++)
                    {
                        uvList[i] = new Vector2(uvList[i].x * scaleU + minUcoord, uvList[i].y * scaleV + minVcoord);
                    }
                }
            }
        }
    }
}
