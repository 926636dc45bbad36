/*
 * Collects the meshes to merge from a list of GameObjects, and provides a few helpers for
 * destroying objects, reporting errors and resolving paths and types. GetMergerObjects and
 * GetAllMergerObjectsLodAndUp skip objects flagged for exclusion. They take renderers from an
 * LODGroup when CanAddLodFromLodGroup allows it, and otherwise from the object's own Renderer.
 * Each renderer then passes through CanAddRenderer, which filters by enabled state, material, mesh
 * and bounds size. Each accepted mesh is split per submesh into MergerObjectInfo entries, and
 * entries with ignored materials are dropped. GetMergerObjects then sorts and trims its result;
 * the LOD-and-up variant returns it unsorted and untrimmed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using System;

namespace AdvancedMergerToolkit
{
    public static class MergerFunctions
    {
        public const string DEFAULT_PATH = "Assets/AdvancedMergerToolkit/Generator/Prefabs";

        /// <summary>
        /// Return a reference of DestroyObject to either use DestroyObject_IsPlaying or DestroyObject_IsNotPlaying
        /// </summary>
        /// <returns></returns>
        public static DestroyObjectDelegate GetDestroyObjectFunction()
        {
            // The choice is made once, at call time, so a delegate obtained in edit mode keeps
            // using DestroyImmediate even if play mode starts afterwards.
            if (Application.isPlaying)
            {
                return DestroyObject_IsPlaying;
            }

            return DestroyObject_IsNotPlaying;
        }
        public delegate void DestroyObjectDelegate(UnityEngine.Object obj);

        public static void DestroyObject_IsPlaying(UnityEngine.Object obj)
        {
            GameObject.Destroy(obj);
        }

        public static void DestroyObject_IsNotPlaying(UnityEngine.Object obj)
        {
            // Unity does not allow Destroy outside play mode, so edit-mode code has to destroy
            // immediately.
            GameObject.DestroyImmediate(obj);
        }

        public static void DisplayProgressBar(bool showProgressBar, string title, string info, float progress)
        {
        }

        public static void DisplayErrorDialog(UnityEngine.Object context, string title, string message, string ok, bool displayDialogue = true)
        {
            if (displayDialogue)
            {
                // The console log is optional, but the combined "title / message" text is always
                // stored in Merger.ErrorMessage, even when displayDialogue is false.
                Debug.LogError(string.Format("{0} / {1}", title, message), context);
            }

            Merger.ErrorMessage = string.Format("{0} / {1}", title, message);
        }

        public static void PrepareFolders(NamingData namingData)
        {

        }

        public static void CreateFolderAtPath(string path, string folderName)
        {
        }

        public static string CreateFolderForAsset(string pathToParentFolder, string folderName)
        {
            return "";
        }

        public static string GetFullApplicationPath(string localPath, string assetName)
        {
            // Strips the last seven characters from Application.dataPath and then joins the path
            // parts with forward slashes.
            string application = Application.dataPath.Remove(Application.dataPath.Length - (5 + 2), (5 + 2));

            return application + "/" + localPath + "/" + assetName;
        }

        public static bool CheckIfFolderIsValid(string localPathToFolder)
        {
            return true;
        }

        public static List<MergerObjectInfo> GetMergerObjects(List<GameObject> objs, List<Material> materialsToIgnore, int lodLevel, float minimumSize, bool clampToPercentage, float percentageOfMeshes, bool orderList)
        {
            List<MergerObjectInfo> list = new List<MergerObjectInfo>(objs.Count);

            // A set makes the per-submesh material check constant-time, and a null ignore list
            // becomes an empty set, so later lookups never see null.
            HashSet<Material> matsToAvoid = materialsToIgnore != null ? new HashSet<Material>(materialsToIgnore) : new HashSet<Material>();

            foreach (GameObject obj in objs)
            {
                // Avoid Exclude GameObjects
                MergerObject mergObj = obj.GetComponent<MergerObject>();

                // An excluded object contributes nothing at all, neither from its LODGroup nor
                // from its own renderer.
                if (mergObj != null && mergObj.excludeGameObjectFromMerger) continue;

                LODGroup lodGroup = obj.GetComponent<LODGroup>();

                if (CanAddLodFromLodGroup(obj, lodGroup, lodLevel))
                {
                    AddNewObject_LodGroup(list, obj, lodGroup, matsToAvoid, minimumSize, lodLevel);
                }
                else // Try from mesh
                {
                    // This also runs for objects that have an LODGroup but were refused by
                    // CanAddLodFromLodGroup, so those fall back to their own Renderer, if they
                    // have one.
                    AddNewObject_GameObject(list, obj, matsToAvoid, minimumSize);
                }
            }

            // Runs after every object has been gathered, so sorting and the percentage cut apply
            // across all submesh entries, not per object.
            OrderAndClampMergerObjects(list, clampToPercentage, percentageOfMeshes, orderList);

            return list;
        }

        public static List<MergerObjectInfo> GetAllMergerObjectsLodAndUp(List<GameObject> objs, List<Material> materialsToIgnore, int minimumLodLevel, float minimumSize)
        {
            List<MergerObjectInfo> list = new List<MergerObjectInfo>(objs.Count);

            HashSet<Material> matsToAvoid = materialsToIgnore != null ? new HashSet<Material>(materialsToIgnore) : new HashSet<Material>();

            foreach (GameObject obj in objs)
            {
                // Avoid Exclude GameObjects
                MergerObject mergObj = obj.GetComponent<MergerObject>();

                if (mergObj != null && mergObj.excludeGameObjectFromMerger) continue;

                LODGroup lodGroup = obj.GetComponent<LODGroup>();

                if (CanAddLodFromLodGroup(obj, lodGroup, minimumLodLevel))
                {
                    // Collects one level and every coarser one after it. For example, with
                    // lodCount 3 and minimumLodLevel 1, it adds LOD 1 and LOD 2; with
                    // minimumLodLevel 5, it starts at Min(5, 2) = 2, so only the last LOD is
                    // added.
                    for (int i = Mathf.Min(minimumLodLevel, lodGroup.lodCount - 1); i < lodGroup.lodCount; i++)
                    {
                        AddNewObject_LodGroup(list, obj, lodGroup, matsToAvoid, minimumSize, i);
                    }
                }
                else // Try from mesh
                {
                    AddNewObject_GameObject(list, obj, matsToAvoid, minimumSize);
                }
            }

            return list;
        }

        public static void AddNewObject_LodGroup(List<MergerObjectInfo> list, GameObject obj, LODGroup lodGroup,
            HashSet<Material> matsToAvoid, float minimumSize, int lodLevel)
        {
            // An out-of-range level is clamped to the last LOD, so lodLevel 4 on a three-level
            // group reads LOD 2.
            Renderer[] rs = lodGroup.GetLODs()[Mathf.Min(lodLevel, lodGroup.lodCount - 1)].renderers;

            for (int i = 0; i < rs.Length; i++)
            {
                // The transform passed is the LODGroup owner's, but the entry itself is built from
                // each renderer's own GameObject.
                AddNewObject_Renderer(list, obj.transform, rs[i], matsToAvoid, minimumSize);
            }
        }

        public static void AddNewObject_GameObject(List<MergerObjectInfo> list, GameObject obj, HashSet<Material> matsToAvoid, float minimumSize)
        {
            AddNewObject_Renderer(list, obj.transform, obj.GetComponent<Renderer>(), matsToAvoid, minimumSize);
        }

        public static void AddNewObject_Renderer(List<MergerObjectInfo> list, Transform transform, Renderer renderer,
            HashSet<Material> matsToAvoid, float minimumSize)
        {
            // Null entries can appear in an LOD's renderer array, and objects without a Renderer
            // component also arrive here as null.
            if (renderer == null)
            { // If this LodGroup is empty, then that LOD does not have any renderer unity...
                return;
            }

            Mesh mesh;

            if (CanAddRenderer(renderer, minimumSize, out mesh))
            {
                GetMergerObjectInfoFromMesh(list, mesh, transform, renderer, matsToAvoid);
            }
        }

        private static void GetMergerObjectInfoFromMesh(List<MergerObjectInfo> list, Mesh mesh, Transform transform, Renderer renderer,
            HashSet<Material> matsToAvoid)
        {
            // Produces one MeshData per submesh, each paired with its material slot; each submesh
            // that is not ignored becomes a separate MergerObjectInfo.
            List<MeshData> meshes = MeshFunctions.SplitSubMeshesIntoMeshes(mesh, transform, renderer.sharedMaterials, renderer);

            foreach (MeshData meshData in meshes)
            {
                if (matsToAvoid.Contains(meshData.linkedMaterial)) continue;

                MergerObjectInfo objInfo = new MergerObjectInfo(renderer.gameObject, renderer, meshData, meshData.linkedMaterial);
                list.Add(objInfo);
            }
        }

        public static void OrderAndClampMergerObjects(List<MergerObjectInfo> list, bool clampToPercentage, float percentageOfMeshes, bool orderList)
        {
            if (list == null || list.Count == 0) return;

            if (orderList)
            {
                // Order From Biggest to Smallest, per Renderer
                list.Sort(delegate (MergerObjectInfo x, MergerObjectInfo y)
                {
                    // Arguments are reversed (y compared with x) to get a descending order by the
                    // bounds surface area of each entry's GameObject. Submeshes of the same
                    // renderer share a size, so they stay adjacent.
                    return GameObjectFunctions.GetSize_BoundsSurfaceArea(y.gameObject).CompareTo(
                    GameObjectFunctions.GetSize_BoundsSurfaceArea(x.gameObject));
                });
            }

            // Truncates toward zero. For example, 7 entries at 50 percent gives (int)3.5 = 3, so
            // the first 3 entries are kept and 4 are removed. At 10 percent, 0.7 truncates to 0
            // and the list is cleared; a percentage of zero or below also clears it.
            int len = (int)(list.Count * percentageOfMeshes / 100f);

            // No trimming happens when clamping is off or the percentage is 100 or more, even
            // though len was already computed.
            if (clampToPercentage && percentageOfMeshes < 100f)
            {
                if (len > 0)
                {
                    list.RemoveRange(len, list.Count - len);
                }
                else
                {
                    list.Clear();
                }
            }
        }

        public static bool CanAddLodFromLodGroup(GameObject obj, LODGroup lodGroup, int minimumLodLevel)
        {
            if (lodGroup != null && lodGroup.lodCount > 0)
            {
                MergerObject mergObj = obj.GetComponent<MergerObject>();

                // With dontIncludeAfterLastLod set, asking for a level the group doesn't have
                // returns false. For example, lodCount 2 with level 2 is refused, so the caller
                // falls back to the object's own renderer instead of reusing the last LOD.
                if (mergObj != null && mergObj.dontIncludeAfterLastLod && lodGroup.lodCount <= minimumLodLevel) return false;

                return true;
            }

            return false;
        }

        public static bool CanAddRenderer(Renderer renderer, float minimumSize, out Mesh mesh)
        {
            mesh = null;
            // Disabled renderers, and renderers without a first shared material, are rejected
            // before any mesh lookup.
            if (renderer != null && renderer.enabled && renderer.sharedMaterial != null)
            {
                // Set Mesh
                MeshFilter meshFilt = renderer.GetComponent<MeshFilter>();
                // A MeshFilter takes precedence; the skinned-mesh path is only tried when none is
                // present.
                if (meshFilt != null)
                {
                    // The size test is strict, so an object whose bounds surface area equals
                    // minimumSize is left out.
                    if (GameObjectFunctions.GetSize_BoundsSurfaceArea(renderer.gameObject) > minimumSize)
                    {
                        mesh = meshFilt.sharedMesh;
                    }
                }
                else
                {
                    SkinnedMeshRenderer skinnedMesh = renderer as SkinnedMeshRenderer;
                    if (skinnedMesh != null)
                    {
                        if (GameObjectFunctions.GetSize_BoundsSurfaceArea(renderer.gameObject) > minimumSize)
                        {
                            mesh = skinnedMesh.sharedMesh;
                        }
                    }
                }
            }

            // Success depends only on a mesh being found, so a MeshFilter or SkinnedMeshRenderer
            // whose sharedMesh is null also yields false.
            return mesh != null;
        }
        public static Type GetTypeFromString(string typeName)
        {
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (var assembly in assemblies)
            {
                // Assembly.GetType expects a namespace-qualified name. The first assembly that
                // defines it wins, in the order GetAssemblies returns them, and null is returned
                // when none matches.
                var type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }

        public static void AddAmplifyImpostorsDefineToPlayerSettings()
        {
        }

        public static void TryFindAmplifyImpostorsAndSetDefine()
        {
        }
    }
}
