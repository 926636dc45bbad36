/*
 * A scene component that owns a raw child collection of source objects, a combined child
 * collection for generated output, an ordered list of LOD settings and a grid. IsValid gates
 * merging, and GenerateFinalObject hands this component to a MergerGenerator. When merging skinned
 * meshes without generating a duplicate, the raw/combined pair is replaced by a breadth-first walk
 * under the target skeleton. That walk tells generated objects from originals by a name prefix,
 * and the show, hide and destroy methods branch into it. In play mode Start runs auto-merge,
 * auto-show and auto-delete in that order, so the delete step can see whether the merge produced
 * combined children.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    /// <summary>
    /// Because Awake also runs in the editor, Awake checks Application.isPlaying so that its
    /// default setup happens only outside play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class Merger : MonoBehaviour
    {
        #region Properties

        public int editor_switcher;
        /// <summary>
        /// Serialized so that the default LOD is added only once: Awake sets it after creating the
        /// first LOD in edit mode.
        /// </summary>
        [SerializeField] private bool editor_setup;
        public bool editor_DrawBoundingBox;
        public bool editorToggle_SkinnedMesh = true;
        public bool editorToggle_Misc = true;
        public bool editorToggle_CustomComponents = true;
        public bool editorToggle_LightmapSettings = true;
        public bool editorToggle_StartupSettings = true;
        public bool editorToggle_Grid = true;

        public Transform raw;
        public Transform combined;
        /// <summary>
        /// Index order matters: the add, remove and update methods keep each entry's lodLevel equal
        /// to its index. CanUpdateLODDistanceValue requires lodPercentage to strictly decrease as
        /// the index rises.
        /// </summary>
        public List<MergerLOD> lods;
        public string pathToParentFolder;

        public bool mergeSkinnedMeshes;
        public List<Transform> skinnedMeshesExcludeGameObjects;
        public bool skinnedMeshesGenerateDuplicate;
        /// <summary>
        /// Any object whose name starts with this prefix counts as generated in the skinned show,
        /// hide and destroy walks; all other objects count as originals.
        /// </summary>
        public string skinnedMeshesGeneratedPrefix = "mergerSM";
        public Transform skinnedTargetSkeletonTransform;

        public bool limitVerticesPerMesh = true;

        public bool copyLayerAndStaticFlags = true;
        public bool KeepLightmapReference;
        public bool NoLightmapUvOverlap = true;
        public bool AllowDuplicatedGameObjectsGeneration;
        public bool calculateForOutOfBoundsUvs;
        public LODFadeMode LodFadeMode;
        public bool LodFadeGroupAnimateCrossfading;

        public bool cc_includeCustomComponents;
        public bool cc_colliders;
        public bool cc_unityColliders;
        public bool cc_allRenderersAndMeshFilters = true;
        public bool cc_specificComponents_SearchThroughAssembly = true;
        public List<string> cc_specificComponents;

        public bool autoMergeOnStart;
        public bool autoShowCombinedCollectionOnStart;
        public bool autoDeleteRawCollectionOnStart;

        public MergerGrid mergerGrid;

        public static string ErrorMessage = "";
        #endregion

        #region Conditions
        public bool LimitVerticesPerMesh { get { return limitVerticesPerMesh; } }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, which shows a dialog when
        /// displayDialogue is true. When both collections are invalid, one combined message is
        /// shown instead of two separate ones.
        /// </summary>
        public bool IsValid(bool displayDialogue = true)
        {
            if (!IsRawValid() && !IsCombinedValid())
            {
                MergerFunctions.DisplayErrorDialog(this, "Merger", "Raw and Combined GameObjects are not valid", "Ok", displayDialogue);
                return false;
            }
            if (!IsRawValid())
            {
                MergerFunctions.DisplayErrorDialog(this, "Merger", "Raw is not valid", "Ok", displayDialogue);
                return false;
            }
            if (!IsCombinedValid())
            {
                MergerFunctions.DisplayErrorDialog(this, "Merger", "Combined GameObject is not valid", "Ok", displayDialogue);
                return false;
            }

            // A null LOD list passes this section. Each entry must validate, and at most one entry
            // may be an AmplifyImpostor, so a second impostor fails even if every entry is valid.
            if (lods != null)
            {
                var foundImpostor = 0;
                foreach (var item in lods)
                {
                    if (!item.IsValid(this, displayDialogue))
                    {
                        return false;
                    }

                    //We can only have 1 impostor per merged object
                    if (item.lodType == EMergerLodType.AmplifyImpostor)
                    {
                        foundImpostor++;
                        if (foundImpostor > 1)
                        {
                            MergerFunctions.DisplayErrorDialog(this, "Merger", "Can only have 1 Impostor per Merged Object", "Ok", displayDialogue);
                            return false;
                        }
                    }
                }
            }

            if (!mergeSkinnedMeshes || skinnedMeshesGenerateDuplicate)
            {
                //only validate grid when not using skinnedmeshes. allow when generating duplicate for skinned meshes
                if (mergerGrid != null && !mergerGrid.IsValid(this, displayDialogue))
                {
                    return false;
                }
            }

            // In skinned mode the skeleton root is required, because the show, hide and destroy
            // walks all start from it.
            if (mergeSkinnedMeshes && skinnedTargetSkeletonTransform == null)
            {
                MergerFunctions.DisplayErrorDialog(this, "Merger", "Skinned Target Skeleton not valid", "Ok", displayDialogue);
                return false;
            }

            return true;
        }

        /// <summary>
        /// In skinned mode any non-null raw is accepted wherever it sits. Otherwise raw must be a
        /// direct child of this object and must not be the same transform as combined.
        /// </summary>
        public bool IsRawValid()
        {
            if (mergeSkinnedMeshes)
            {
                return raw != null;
            }
            return raw != null && raw.parent == transform && raw != combined;
        }

        public bool IsCombinedValid()
        {
            if (mergeSkinnedMeshes)
            {
                return combined != null;
            }
            return combined != null && combined.parent == transform && combined != raw;
        }

        /// <summary>
        /// Example: with lodLevel 2 and only lods[0] merging materials, the loop visits 2, 1, then
        /// 0 and returns true. lodLevel must be a valid index.
        /// </summary>
        public bool IsMergeMaterialsEnabled(int lodLevel)
        {
            //Checks for any of the higher lod levels with mergeMaterial enabled
            for (int i = lodLevel; i >= 0; i--)
            {
                if (lods[i].mergerMaterial != null && lods[i].mergerMaterial.mergeMaterial)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the lowest-index entry that merges materials, or null if there is none. Unlike
        /// GetFirstMergerMaterialLod it ignores lodType, so the two methods can point at different
        /// entries.
        /// </summary>
        public MergerMaterial GetFirstMergerMaterial()
        {
            foreach (var item in lods)
            {
                if (item.mergerMaterial != null && item.mergerMaterial.mergeMaterial)
                {
                    return item.mergerMaterial;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when no GenerateMesh entry merges materials.
        /// </summary>
        public int GetFirstMergerMaterialLod()
        {
            for (int i = 0; i < lods.Count; i++)
            {
                if (lods[i].mergerMaterial != null && lods[i].mergerMaterial.mergeMaterial && lods[i].lodType == EMergerLodType.GenerateMesh)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Example: with percentages [0.6, 0.3, 0.1] and index 1, the value 0.4 passes (0.4 &gt;
        /// 0.1 and 0.4 &lt; 0.6), while 0.7 or 0.05 fails. The first and last entries are checked
        /// against only one neighbour.
        /// </summary>
        public bool CanUpdateLODDistanceValue(int index, float newValue)
        {
            if (lods == null || index >= lods.Count)
            {
                return false;
            }
            var higherThanNext = index + 1 >= lods.Count || newValue > lods[index + 1].lodPercentage;
            var lowerThanPrev = index - 1 < 0 || newValue < lods[index - 1].lodPercentage;
            return higherThanNext && lowerThanPrev;
        }

        public List<GameObject> GetAvailableObjects()
        {
            return GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups(raw);
        }

        /// <summary>
        /// Makes material merging exclusive: every entry is cleared, then only lodLevel is set.
        /// Each entry needs a non-null mergerMaterial.
        /// </summary>
        public void SetMergeMaterialsEnabled(int lodLevel)
        {
            for (int i = 0; i < lods.Count; i++)
            {
                lods[i].mergerMaterial.mergeMaterial = false;
            }
            lods[lodLevel].mergerMaterial.mergeMaterial = true;
        }

        /// <summary>
        /// true shows the originals and false shows the merged result.
        /// </summary>
        public void SetOriginalObjectsEnabled(bool showOriginal)
        {
            if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
            {
                SetGeneratedSkinnedMeshEnabled(showOriginal);
                return;
            }
            SetCollectionEnabled(showOriginal);
        }
        #endregion

        /// <summary>
        /// In the normal mode both collections must be valid; otherwise nothing changes. Raw and
        /// combined are always set to opposite active states.
        /// </summary>
        private void SetCollectionEnabled(bool showRawCollection)
        {
            if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
            {
                SetGeneratedSkinnedMeshEnabled(showRawCollection);
                return;
            }
            if (IsRawValid() && IsCombinedValid())
            {
                raw.gameObject.SetActive(showRawCollection);
                combined.gameObject.SetActive(!showRawCollection);
            }
        }

        /// <summary>
        /// Walks breadth-first from the skeleton root and toggles each Renderer's enabled flag by
        /// the name prefix. With showRaw true, unprefixed renderers are enabled and prefixed ones
        /// disabled, and false does the reverse. Excluded transforms are not enqueued, so their
        /// whole subtrees are skipped, but the root itself is never checked against the exclusion
        /// set.
        /// </summary>
        private void SetGeneratedSkinnedMeshEnabled(bool showRaw)
        {
            HashSet<Transform> excluded = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
            Queue<Transform> q = new Queue<Transform>();
            q.Enqueue(skinnedTargetSkeletonTransform);
            while (q.Count > 0)
            {
                Transform child = q.Dequeue();
                var renderer = child.GetComponent<Renderer>();
                if (renderer)
                {
                    renderer.enabled = (showRaw ? !child.name.StartsWith(skinnedMeshesGeneratedPrefix) : child.name.StartsWith(skinnedMeshesGeneratedPrefix));
                }
                for (int i = 0; i < child.childCount; i++)
                {
                    var ch = child.GetChild(i);
                    if (!excluded.Contains(ch))
                    {
                        q.Enqueue(ch);
                    }
                }
            }
        }

        #region LOD Functions

        /// <summary>
        /// The new entry copies the stats of the current last entry, if there is one. Its lodLevel
        /// is set to its index: with two entries already present, the new one gets level 2.
        /// </summary>
        public MergerLOD AddNewLOD()
        {
            if (lods == null)
            {
                lods = new List<MergerLOD>();
            }

            var lod = new MergerLOD();
            if (lods.Count > 0)
            {
                var copyLod = lods[lods.Count - 1];
                lod.CopyStatsAsNewMergerLod(copyLod);
            }

            lods.Add(lod);
            lod.lodLevel = lods.Count - 1;

            return lod;
        }

        /// <summary>
        /// Returns null when index is outside the list. This method does not set lodLevel;
        /// UpdateLODStats and the remove methods reassign levels from indices.
        /// </summary>
        public MergerLOD AddNewLODBeforeIndex(int index)
        {
            if (lods == null)
            {
                lods = new List<MergerLOD>();
            }
            if (index < 0 || index >= lods.Count)
            {
                return null;
            }

            var lod = new MergerLOD();
            lod.CopyStatsAsNewMergerLod(lods[index]);

            if (index < lods.Count)
            {
                // Example with [0.6, 0.3] and index 1: the new entry takes the midpoint 0.45 and
                // is inserted at 1, giving [0.6, 0.45, 0.3].
                if (index > 0)
                {
                    lod.lodPercentage = (lods[index - 1].lodPercentage + lods[index].lodPercentage) / 2f;
                }
                else if (index == 0)
                {
                    // At index 0 no earlier neighbour exists, so the new entry takes the first
                    // entry's value and the old first entry moves to the midpoint with its
                    // successor (or with 0). For example, [0.6, 0.3] becomes [0.6, 0.45, 0.3].
                    lod.lodPercentage = lods[index].lodPercentage;
                    lods[index].lodPercentage = (lods[index].lodPercentage + (index + 1 < lods.Count ? lods[index + 1].lodPercentage : 0f)) / 2f;
                }
            }

            lods.Insert(index, lod);
            return lod;
        }

        /// <summary>
        /// Removes the last entry, then renumbers every lodLevel to match its index.
        /// </summary>
        public void RemoveLOD()
        {
            if (lods != null && lods.Count > 0)
            {
                lods.RemoveAt(lods.Count - 1);
            }
            for (int i = 0; i < lods.Count; i++)
            {
                lods[i].lodLevel = i;
            }
        }

        /// <summary>
        /// Removes the entry at index and renumbers the rest, so the levels after it each drop by
        /// one.
        /// </summary>
        public void RemoveLOD(int index)
        {
            if (lods != null && index < lods.Count)
            {
                lods.RemoveAt(index);
                for (int i = 0; i < lods.Count; i++)
                {
                    lods[i].lodLevel = i;
                }
            }
        }
        #endregion

        #region Unity Functions

        void Awake()
        {
            if (!Application.isPlaying)
            {
                // editor_setup is only set when the list is empty. A component that already has
                // LODs is left as it is and stays marked as not set up.
                if (!editor_setup)
                {
                    if (lods == null || lods.Count == 0)
                    {
                        editor_setup = true;
                        AddNewLOD();

                        if (mergerGrid == null)
                        {
                            mergerGrid = new MergerGrid();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Order matters: merging first fills the combined collection, and the delete step checks
        /// that collection before removing raw children.
        /// </summary>
        public void Start()
        {
            if (Application.isPlaying)
            {
                DoAutoMergeOnStart();
                DoAutoShowCombinedCollectionOnStart();
                DoAutoDeleteRawCollectionOnStart();
            }
        }
        #endregion

        /// <summary>
        /// Creates only the collections that fail validation and parents them under this object.
        /// Existing valid ones and an existing grid are kept.
        /// </summary>
        public void Setup()
        {
            if (!IsRawValid())
            {
                raw = new GameObject("Raw Collection").transform;
                TransformFunctions.SetCleanParent(raw, transform);
            }
            if (!IsCombinedValid())
            {
                combined = new GameObject("Combined Collection").transform;
                TransformFunctions.SetCleanParent(combined, transform);
            }
            if (mergerGrid == null)
            {
                mergerGrid = new MergerGrid();
            }
        }

        /// <summary>
        /// Needs mergerGrid. Each LOD receives the same object list, and its lodLevel is reset to
        /// its index first.
        /// </summary>
        public void UpdateLODStats()
        {
            var availableObjects = mergerGrid.GetAvailableObjects_NoPositions(this);
            for (int i = 0; i < lods.Count; i++)
            {
                lods[i].lodLevel = i;
                lods[i].UpdateLODDataInfo(availableObjects);
            }
        }

        public void DestroyCombinedCollection()
        {
            // In skinned mode without a duplicate, the combined output lives under the skeleton,
            // so only prefixed objects are destroyed.
            if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
            {
                DestroyGeneratedSkinnedObjects(skinnedTargetSkeletonTransform);
                return;
            }
            // Iterating from the last child down keeps the indices of children not yet visited
            // valid, even if a destroy call detaches a child at once.
            for (int i = combined.childCount - 1; i >= 0; i--)
            {
                MergerFunctions.GetDestroyObjectFunction()(combined.GetChild(i).gameObject);
            }
        }

        public void DestroyRawCollection()
        {
            // Here only the Renderer components of original objects are removed, so the skeleton's
            // GameObjects and bones stay in place.
            if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
            {
                DestroyNonGeneratedSkinnedObjects(skinnedTargetSkeletonTransform, true);
                return;
            }
            for (int i = raw.childCount - 1; i >= 0; i--)
            {
                Destroy(raw.GetChild(i).gameObject);
            }
        }

        #region destroy functions

        /// <summary>
        /// Collects every prefixed transform under targetParent, including targetParent itself if
        /// it is prefixed. The walk does not descend into a prefixed node, because that node's
        /// children are destroyed with it. Destruction happens only after the walk, so the
        /// traversal never sees a changing hierarchy.
        /// </summary>
        public void DestroyGeneratedSkinnedObjects(Transform targetParent)
        {
            HashSet<Transform> excluded = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
            List<Transform> found = new List<Transform>(targetParent.childCount);
            Queue<Transform> q = new Queue<Transform>();
            q.Enqueue(targetParent);
            while (q.Count > 0)
            {
                Transform child = q.Dequeue();
                if (child.name.StartsWith(skinnedMeshesGeneratedPrefix))
                {
                    found.Add(child);
                }
                else
                {
                    for (int i = 0; i < child.childCount; i++)
                    {
                        var ch = child.GetChild(i);
                        if (!excluded.Contains(ch))
                        {
                            q.Enqueue(ch);
                        }
                    }
                }
            }
            var destroyFn = MergerFunctions.GetDestroyObjectFunction();
            for (int i = 0; i < found.Count; i++)
            {
                destroyFn(found[i].gameObject);
            }
        }
        /// <summary>
        /// Unlike the generated walk, this one descends through every non-excluded child, including
        /// children of prefixed nodes. It collects only unprefixed transforms that have a Renderer.
        /// </summary>
        public void DestroyNonGeneratedSkinnedObjects(Transform targetParent, bool destroyOnlyComponents)
        {
            HashSet<Transform> excluded = new HashSet<Transform>(skinnedMeshesExcludeGameObjects);
            List<Transform> found = new List<Transform>(targetParent.childCount);
            Queue<Transform> q = new Queue<Transform>();
            q.Enqueue(targetParent);
            while (q.Count > 0)
            {
                Transform child = q.Dequeue();
                if (!child.name.StartsWith(skinnedMeshesGeneratedPrefix))
                {
                    if (child.GetComponent<Renderer>())
                    {
                        found.Add(child);
                    }
                }
                for (int i = 0; i < child.childCount; i++)
                {
                    var ch = child.GetChild(i);
                    if (!excluded.Contains(ch))
                    {
                        q.Enqueue(ch);
                    }
                }
            }
            var destroyFn = MergerFunctions.GetDestroyObjectFunction();
            // With destroyOnlyComponents true, just the Renderer is removed and the GameObject and
            // its children remain. With false, the whole GameObject and its subtree are destroyed.
            if (destroyOnlyComponents)
            {
                for (int i = 0; i < found.Count; i++)
                {
                    destroyFn(found[i].GetComponent<Renderer>());
                }
            }
            else
            {
                for (int i = 0; i < found.Count; i++)
                {
                    destroyFn(found[i].gameObject);
                }
            }
        }
        #endregion

        public void ClearLightmapManualComponents()
        {
            if (raw != null)
            {
                // GetComponentsInChildren includes raw itself, and by default it skips inactive
                // objects.
                var comps = raw.GetComponentsInChildren<MergerManualLightmapSetup>();
                foreach (var item in comps)
                {
                    Destroy(item);
                }
            }
        }

        public void GenerateFinalObject(bool showProgressBar)
        {
            // A new generator is created for every call.
            MergerGenerator generator = new MergerGenerator();
            generator.Generate(this, showProgressBar);
        }

        #region Helper Functions
        /// <summary>
        /// Draws the grid around raw, then each LOD's gizmos, only while this object is selected in
        /// the editor.
        /// </summary>
        private void OnDrawGizmosSelected()
        {
            mergerGrid.DrawGridGizmos(raw, false);
            if (lods != null)
            {
                foreach (var item in lods)
                {
                    item.DrawGizmos(this);
                }
            }
        }

        public void DoAutoMergeOnStart()
        {
            // Merging needs the per-object flag, the global disableAutoMerge option switched off,
            // and a passing IsValid; the last check shows a dialog on failure.
            if (autoMergeOnStart && !MergerGlobalOptions.Options.disableAutoMerge && IsValid())
            {
                GenerateFinalObject(false);
            }
        }

        public void DoAutoShowCombinedCollectionOnStart()
        {
            if (autoShowCombinedCollectionOnStart)
            {
                SetCollectionEnabled(false);
            }
        }

        public void DoAutoDeleteRawCollectionOnStart()
        {
            if (autoDeleteRawCollectionOnStart)
            {
                if (mergeSkinnedMeshes && !skinnedMeshesGenerateDuplicate)
                {
                    DestroyNonGeneratedSkinnedObjects(skinnedTargetSkeletonTransform, true);
                    return;
                }
                // Raw children are destroyed only when the combined collection already has
                // children, so a merge that produced nothing leaves the sources intact.
                if (IsRawValid() && IsCombinedValid() && combined.childCount > 0)
                {
                    for (int i = raw.childCount - 1; i >= 0; i--)
                    {
                        Destroy(raw.GetChild(i).gameObject);
                    }
                }
            }
        }

        /// <summary>
        /// These static helpers apply to every Merger that FindObjectsOfType returns, which by
        /// default means active ones only.
        /// </summary>
        public static void ShowAllRawCollections()
        {
            var mergers = FindObjectsOfType<Merger>();
            foreach (var item in mergers)
            {
                item.SetCollectionEnabled(true);
            }
        }

        public static void ShowAllCombinedCollections()
        {
            var mergers = FindObjectsOfType<Merger>();
            foreach (var item in mergers)
            {
                item.SetCollectionEnabled(false);
            }
        }

        public static void GenerateAllCollections()
        {
            var mergers = FindObjectsOfType<Merger>();
            foreach (var item in mergers)
            {
                item.GenerateFinalObject(false);
            }
        }
        #endregion
    }
}
