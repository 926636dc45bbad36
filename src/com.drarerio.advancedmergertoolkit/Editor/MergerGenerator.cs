/*
 * Builds the merged replacement hierarchy for a Merger in the editor. Generate chooses a static
 * path, a skinned path, or a skinned path followed by a cleanup of the source hierarchy. The
 * static and skinned paths share one sequence: re-enable the source objects, destroy the previous
 * combined output, collect the objects to merge, create a root object, make sure at least one LOD
 * exists, and prepare material-merge data once. They then build LOD levels, where each material
 * group (optionally split per lightmap and per vertex cap) becomes one combined mesh object. One
 * NamingData instance is mutated step by step, so its Set calls must run before each object they
 * name is created.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class MergerGenerator
    {
        public const string DEFAULT_PATH = "Assets/AdvancedMergerToolkit/Generator/Prefabs";
        /// <summary>
        /// Largest value a 16-bit index can hold. It sets the chunk size when LimitVerticesPerMesh
        /// splits groups, and the vertex total at which a combined mesh switches to 32-bit indices.
        /// </summary>
        public const int VERTICES_LIMIT = 65535;

        /// <summary>
        /// Only the skinned flag and the skinned-duplicate flag are read here, and the three paths
        /// are mutually exclusive. Grid settings only affect the static path.
        /// </summary>
        public void Generate(Merger main, bool showProgressBar)
        {
            if (main.mergeSkinnedMeshes)
            {
                if (main.skinnedMeshesGenerateDuplicate)
                {
                    GenerateClonedSkinnedCleaned(main, showProgressBar);
                }
                else
                {
                    GenerateFinalSkinnedObject(main, showProgressBar);
                }
                return;
            }
            else
            {
                GenerateFinalObject(main, showProgressBar);
            }
        }

        /// <summary>
        /// Static path. With a grid, each cell gets its own node, LOD set and colliders. Without a
        /// grid, everything goes directly on the root. Custom components and cloned objects are
        /// added once under the root in either case.
        /// </summary>
        private void GenerateFinalObject(Merger main, bool showProgressBar)
        {
            try
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Preparing Generation", 0f);
                // Originals are switched on for the whole generation and switched off again at the
                // end. If an exception escapes in between, they stay enabled, because the finally
                // block only unloads assets.
                main.SetOriginalObjectsEnabled(true);
                // Removes the previous combined output so that regenerating replaces it instead of
                // stacking new objects next to it.
                Cleanup(main);

                List<Vector3> globalPositions = new List<Vector3>();
                List<Vector3> localPositions = new List<Vector3>();
                List<GameObject> availableObjects;
                // In grid mode, the grid returns the objects along with their global and local
                // positions, which SplitIntoGrid_ByType needs later. Without a grid, both position
                // lists stay empty.
                if (main.mergerGrid.gridType != EGridType.None)
                    availableObjects = main.mergerGrid.GetAvailableObjects(main, out globalPositions, out localPositions);
                else
                    availableObjects = main.GetAvailableObjects();
                NamingData namingData = new NamingData();
                namingData.nameMain = main.name;
                namingData.pathMainFolder = main.pathToParentFolder;

                // The root object is parented under main.combined and named from nameMain.
                GameObject mainObject = GenerateMainObject(main, main.combined, namingData);
                List<MergerLOD> mergerLODs = GetMergerLODsNonEmpty(main);
                // Runs after nameMain and pathMainFolder are set, because folder preparation reads
                // the naming data.
                MergerFunctions.PrepareFolders(namingData);
                // Computed once over every available object and shared by all grid cells and LOD
                // levels, so every chunk points at the same merged-material result. This is null
                // when no LOD uses material merging.
                MergerSavedData materialMergerData = GenerateMaterialMergerData(main, namingData, mergerLODs, availableObjects);

                if (main.mergerGrid.gridType != EGridType.None)
                {
                    List<List<GameObject>> gridObjects = main.mergerGrid.SplitIntoGrid_ByType(availableObjects, globalPositions, localPositions);

                    // Cell index i feeds SetNameGridName, so each cell node and the LOD and mesh
                    // objects below it get distinct names.
                    for (int i = 0; i < gridObjects.Count; i++)
                    {
                        namingData.SetNameGridName(i);
                        GameObject emptyGridObject = new GameObject(namingData.nameGridNode);
                        emptyGridObject.transform.SetCleanParent(mainObject.transform);
                        GenerateObjectMerger(main, namingData, emptyGridObject, gridObjects[i], mergerLODs, materialMergerData, showProgressBar);
                        GenerateColliders(main, emptyGridObject, gridObjects[i], showProgressBar);
                    }
                }
                else
                {
                    // Index 0 is used even without a grid so that names follow the same scheme as
                    // the grid case.
                    namingData.SetNameGridName(0);
                    GenerateObjectMerger(main, namingData, mainObject, availableObjects, mergerLODs, materialMergerData, showProgressBar);
                    GenerateColliders(main, mainObject, availableObjects, showProgressBar);
                }
                // Both steps clone from main.raw, so they must run while the originals are still
                // enabled, before the next line turns them off.
                GenerateCustomComponents(main, mainObject, showProgressBar);
                GenerateDuplicatedGameObjects(main, mainObject, showProgressBar);
                main.SetOriginalObjectsEnabled(false);
            }
            finally
            {
                // Releases the temporary meshes and other assets created during generation,
                // whether or not generation succeeded.
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Skinned path. There is no grid, colliders, custom components or cloned objects. The root
        /// is named by prefixing the Merger name (prefix "Gen" and name "Body" give "Gen_Body") and
        /// is parented under skinnedTargetSkeletonTransform instead of main.combined.
        /// </summary>
        private void GenerateFinalSkinnedObject(Merger main, bool showProgressBar)
        {
            try
            {
            MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Preparing Skinned Generation", 0f);
            main.SetOriginalObjectsEnabled(true);
            List<Vector3> globalPositions = new List<Vector3>();
            List<Vector3> localPositions = new List<Vector3>();

            Cleanup(main);
            List<GameObject> availableObjects = main.GetAvailableObjects();
            NamingData namingData = new NamingData();
            namingData.nameMain = string.Format("{0}_{1}", main.skinnedMeshesGeneratedPrefix, main.name);
            namingData.pathMainFolder = main.pathToParentFolder;
            //only mergerGrid.gridType == EMergerGridType.None is supported for skinned now
            GameObject mainObject = GenerateMainObject(main, main.skinnedTargetSkeletonTransform, namingData);
            List<MergerLOD> mergerLODs = GetMergerLODsNonEmpty(main);
            MergerFunctions.PrepareFolders(namingData);
            MergerSavedData materialMergerData = GenerateMaterialMergerData(main, namingData, mergerLODs, availableObjects);

            namingData.SetNameGridName(0);
            GenerateObjectMerger(main, namingData, mainObject, availableObjects, mergerLODs, materialMergerData, showProgressBar);
            main.SetOriginalObjectsEnabled(false);
            }
            finally
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Runs the full skinned generation first, then copies the raw hierarchy into
        /// main.combined. It removes the generated skinned objects from raw and the non-generated
        /// skinned objects from combined.
        /// </summary>
        private void GenerateClonedSkinnedCleaned(Merger main, bool showProgressBar)
        {
            try
            {
            MergerFunctions.DisplayProgressBar(showProgressBar, "Skinned Generation", "Generating Duplicated GameObject", 0.5f);
            GenerateFinalSkinnedObject(main, showProgressBar);

            // The duplicate is only a carrier: its children are moved directly under
            // main.combined, and the emptied root is destroyed at the end.
            Transform skeletonRootDuplicate = GameObject.Instantiate(main.raw.gameObject).transform;
            skeletonRootDuplicate.SetCleanParent(main.combined);
            // Iterates backwards because each SetParent removes child i from
            // skeletonRootDuplicate. Counting up would shift the remaining children down and skip
            // every other one.
            for (int i = skeletonRootDuplicate.childCount - 1; i >= 0; i--)
                skeletonRootDuplicate.GetChild(i).SetParent(main.combined);
            main.DestroyGeneratedSkinnedObjects(main.raw);
            main.DestroyNonGeneratedSkinnedObjects(main.combined, true);

            // The destroy function comes from MergerFunctions rather than calling Object.Destroy
            // directly.
            MergerFunctions.GetDestroyObjectFunction().Invoke(skeletonRootDuplicate.gameObject);
            }
            finally
            {
                Resources.UnloadUnusedAssets();
            }
        }

        /// <summary>
        /// Returns null when GetFirstMergerMaterialLod reports -1. In that case GenerateLODLevel is
        /// given null data, which is passed on to MergeAllObjects only when a LOD has material
        /// merging enabled.
        /// </summary>
        private MergerSavedData GenerateMaterialMergerData(Merger main, NamingData namingData, List<MergerLOD> lods, List<GameObject> objs)
        {
            MergerSavedData materialMergerData = null;
            int firstMergerMaterialLodIndex = main.GetFirstMergerMaterialLod();
            if (firstMergerMaterialLodIndex != -1)
            {
                // The index from main is applied to the list returned by GetMergerLODsNonEmpty,
                // which is main.lods itself whenever that list is not null.
                MergerLOD mergerLOD = lods[firstMergerMaterialLodIndex];
                MergerMaterial mergerMaterial = mergerLOD.mergerMaterial;
                // The Merger-wide out-of-bounds UV setting is copied onto the material settings
                // before they are used.
                mergerMaterial.calculateForOutOfBoundsUvs = main.calculateForOutOfBoundsUvs;

                // Collects objects for this LOD and the levels above it, skipping ignored
                // materials and objects below the LOD's minimum size.
                List<MergerObjectInfo> mergerObjs = MergerFunctions.GetAllMergerObjectsLodAndUp(objs, mergerLOD.materialsToIgnore, firstMergerMaterialLodIndex, mergerLOD.minimumSize);
                // MergeMaterials builds fresh merge data from these objects. Any other type tries
                // pre-baked data first and merges only what the baked data does not cover.
                if (mergerMaterial.materialMergerType == EMergerMaterialType.MergeMaterials)
                {
                    materialMergerData = mergerMaterial.GenerateMaterialMergerData(mergerObjs, namingData);
                }
                else
                {
                    materialMergerData = MaterialMergeWithPreBakedData(main, namingData, mergerObjs, mergerMaterial);
                }
            }
            return materialMergerData;
        }

        /// <summary>
        /// Routes objects whose material appears in baked data into that baked link, and merges
        /// everything else freshly. If no baked entries exist at all, the whole list is merged
        /// freshly.
        /// </summary>
        private MergerSavedData MaterialMergeWithPreBakedData(Merger main, NamingData namingData, List<MergerObjectInfo> mergerObjs, MergerMaterial mergerMaterial)
        {
            MergerSavedData materialMergerData = null;
            List<MergerObjectInfo> remainingObjects = new List<MergerObjectInfo>(mergerObjs.Count);
            // The material's own baked entries come first and the global ones are appended after
            // them. Because the first entry per material wins, local baked data overrides global
            // data for the same material.
            List<MergerMaterialBakedData> combinedBakedData = new List<MergerMaterialBakedData>(mergerMaterial.bakedData);
            if (mergerMaterial.useGlobalBakedData)
            {
                var globalBakedData = MergerGlobalOptions.Options.bakedData;
                if (globalBakedData != null)
                    combinedBakedData.AddRange(globalBakedData);
            }

            if (combinedBakedData != null && combinedBakedData.Count > 0)
            {
                //0. prepare materials link and list and create the merger for the remaining objects which don't fit any materials
                Dictionary<Material, MergerMaterialObjectsLink> materialToLinkDictionary = new Dictionary<Material, MergerMaterialObjectsLink>();
                List<MergerMaterialObjectsLink> bakedMaterialsLink = new List<MergerMaterialObjectsLink>();

                //1. find a baked info that fits the current objects list
                for (int i = 0; i < combinedBakedData.Count; i++)
                {

                    // Null entries are skipped. An entry whose saved data is not valid is
                    // regenerated in place before its links are read.
                    if (combinedBakedData[i] == null)
                        continue;

                    if (combinedBakedData[i].IsSavedDataValid() == false)
                    {
                        combinedBakedData[i].GenerateMergedMaterialData();
                    }

                    List<MergerMaterialObjectsLink> bakedData = combinedBakedData[i].savedLinkedData;
                    if (bakedData != null)
                    {

                        for (int j = 0; j < bakedData.Count; j++)
                        {
                            // Only the first link seen for an original material is used. A new
                            // link is built from it, and the current objects are added to that new
                            // instance.
                            if (materialToLinkDictionary.ContainsKey(bakedData[j].originalMaterial) == false)
                            {
                                var bakedDataCopy = new MergerMaterialObjectsLink(bakedData[j]);
                                materialToLinkDictionary[bakedData[j].originalMaterial] = bakedDataCopy;
                                bakedMaterialsLink.Add(bakedDataCopy);
                            }
                        }
                    }
                }

                //3 . foreach object in the current objects list, put it in its material, 
                // check legacy/desired shader to see if we are supporting it -> pop from the list to make a remaining merger
                if (main.calculateForOutOfBoundsUvs)
                {
                    foreach (MergerObjectInfo obj in mergerObjs)
                    {
                        if (materialToLinkDictionary.ContainsKey(obj.material))
                        {
                            if (obj.mesh.GetOutOfBounds(out Vector4 outOfBounds))
                            {
                                if (materialToLinkDictionary[obj.material].IsInsideBounds(outOfBounds))
                                {
                                    materialToLinkDictionary[obj.material].objects.Add(obj);
                                }
                                else
                                {
                                    remainingObjects.Add(obj);
                                }
                            }
                            else
                            {
                                materialToLinkDictionary[obj.material].objects.Add(obj);
                            }
                        }
                        else
                            remainingObjects.Add(obj);
                    }
                    // In this branch the baked links go into bakedMaterialsLink, and the freshly
                    // merged remainder supplies materialsLink. The two lists are kept apart.
                    materialMergerData = new MergerSavedData();
                    materialMergerData.bakedMaterialsLink = bakedMaterialsLink;
                    if (remainingObjects.Count > 0)
                    {
                        MergerSavedData remainingMaterialMergerData = mergerMaterial.GenerateMaterialMergerData(remainingObjects, namingData);
                        materialMergerData.materialsLink = remainingMaterialMergerData.materialsLink;
                    }
                }
                else
                {
                    foreach (MergerObjectInfo obj in mergerObjs)
                    {
                        if (materialToLinkDictionary.ContainsKey(obj.material))
                        {
                            materialToLinkDictionary[obj.material].objects.Add(obj);
                        }
                        else
                            remainingObjects.Add(obj);
                    }

                    materialMergerData = new MergerSavedData();
                    // Here the baked links serve directly as materialsLink, and any freshly merged
                    // remainder is appended to them through CombineMaterialsLink.
                    materialMergerData.materialsLink = bakedMaterialsLink;
                    if (remainingObjects.Count > 0)
                    {
                        MergerSavedData remainingMaterialMergerData = mergerMaterial.GenerateMaterialMergerData(remainingObjects, namingData);
                        materialMergerData.CombineMaterialsLink(remainingMaterialMergerData);
                    }
                }
            }
            else
            {
                materialMergerData = mergerMaterial.GenerateMaterialMergerData(mergerObjs, namingData);
            }
            return materialMergerData;
        }

        private void Cleanup(Merger main)
        {
            main.DestroyCombinedCollection();
        }

        /// <summary>
        /// Returns main.lods itself when it is not null, so the default LOD added for an empty list
        /// stays in the Merger's list. A null list is replaced by a new list that is not stored
        /// back on main.
        /// </summary>
        private List<MergerLOD> GetMergerLODsNonEmpty(Merger main)
        {
            List<MergerLOD> mergerLODs = main.lods;
            if (mergerLODs == null || mergerLODs.Count == 0)
            {
                if (mergerLODs == null)
                    mergerLODs = new List<MergerLOD>();
                // The default LOD has a minimum size of 0 and takes 100 percent of meshes, so no
                // object is filtered out by size or count.
                mergerLODs.Add(new MergerLOD()); // we add a first default LOD
                mergerLODs[0].minimumSize = 0f;
                mergerLODs[0].percentageOfMeshes = 100f;
            }

            return mergerLODs;
        }

        private GameObject GenerateMainObject(Merger main, Transform targetParent, NamingData namingData)
        {
            GameObject mainObject = new GameObject(namingData.nameMain);

            mainObject.transform.SetCleanParent(targetParent);

            return mainObject;
        }

        private void GenerateObjectMerger(Merger main, NamingData namingData, GameObject parent, List<GameObject> objs, List<MergerLOD> lods, MergerSavedData materialMergerData, bool showProgressBar)
        {
            // A single LOD with a transition percentage of 0 needs no LODGroup. Its meshes are
            // generated directly under the parent as level 0.
            if (lods.Count == 1 && lods[0].lodPercentage == 0f)
            {
                lods[0].lodLevel = 0;
                GenerateLODLevel(parent.transform, main, namingData, 0, lods[0], objs, materialMergerData);
            }
            else
            {
                GenerateAllLodLevels(main, namingData, parent, objs, lods, materialMergerData, showProgressBar);
            }
        }

        /// <summary>
        /// Adds one LODGroup to the parent. For each MergerLOD, its index is used as its level, it
        /// is built either as merged meshes or as a copy of a specific object, and its renderers
        /// become that LOD slot.
        /// </summary>
        private void GenerateAllLodLevels(Merger main, NamingData namingData, GameObject parent, List<GameObject> objs, List<MergerLOD> lods, MergerSavedData materialMergerData, bool showProgressBar)
        {
            LODGroup lodParent = parent.AddComponent<LODGroup>();
            LOD[] lodMergerObjects = new LOD[lods.Count];

            MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating LODs", 0f);

            for (int i = 0; i < lods.Count; i++)
            {
                // The label shows the zero-based index, while the fraction advances by index /
                // count. LOD 1 of 4 shows "LOD 1 / 4" at 0.25.
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", string.Format("Generating LODs - LOD {0} / {1}", i, lods.Count), i / (float)lods.Count);
                lods[i].lodLevel = i;
                GameObject lodObj = null;
                switch (lods[i].lodType)
                {
                    case EMergerLodType.GenerateMesh:
                        lodObj = GenerateLODLevel(parent.transform, main, namingData, i, lods[i], objs, materialMergerData);
                        break;
                    case EMergerLodType.SpecificObject:
                        lodObj = GenerateSpecificLodObject(parent.transform, main, namingData, i, lods[i]);
                        break;
                }
                if (lodObj != null)
                {
                    // Inactive renderers are included, so objects disabled inside the LOD still
                    // belong to it.
                    Renderer[] lodsRenderers = lodObj.GetComponentsInChildren<Renderer>(true);
                    // The percentage is converted to Unity's screen-relative transition height: 25
                    // becomes 0.25.
                    lodMergerObjects[i] = new LOD(lods[i].lodPercentage / 100f, lodsRenderers);
                }

            }
            lodParent.SetLODs(lodMergerObjects);
            lodParent.RecalculateBounds();
            lodParent.fadeMode = main.LodFadeMode;
            lodParent.animateCrossFading = main.LodFadeGroupAnimateCrossfading;
        }

        /// <summary>
        /// Runs only when Unity colliders are enabled. ColliderFunctions builds the collider
        /// object, and it is then placed under the given cell or root object.
        /// </summary>
        private void GenerateColliders(Merger main, GameObject parent, List<GameObject> objs, bool showProgressBar)
        {
            if (main.cc_unityColliders)
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating Colliders", 0.33f);
                GameObject colliderObj = ColliderFunctions.GenerateColliders(parent.transform, objs);
                colliderObj.transform.SetParent(parent.transform);
            }
        }

        /// <summary>
        /// Clones the whole raw hierarchy and strips the component types selected by the flags.
        /// Whatever remains, such as custom scripts, is kept under a "Custom Components" child of
        /// the root.
        /// </summary>
        private void GenerateCustomComponents(Merger main, GameObject parent, bool showProgressBar)
        {
            if (main.cc_includeCustomComponents)
            {
                MergerFunctions.DisplayProgressBar(showProgressBar, "LOD Generation", "Generating Custom Components", 0.5f);
                GameObject customComponentsParent = GameObject.Instantiate(main.raw.gameObject);
                // These flags select what is removed: when cc_colliders is true, colliders are
                // stripped from the copy.
                if (main.cc_colliders)
                {
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<Collider>(customComponentsParent);
                }

                // Removes LODGroups along with renderers and mesh filters.
                if (main.cc_allRenderersAndMeshFilters)
                {
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<LODGroup>(customComponentsParent);
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<Renderer>(customComponentsParent);
                    GameObjectFunctions.RemoveAllComponentsInChildrenOfType<MeshFilter>(customComponentsParent);
                }

                if (main.cc_specificComponents != null)
                {
                    for (int i = 0; i < main.cc_specificComponents.Count; i++)
                    {
                        // Each listed type is removed from the entire copied hierarchy. The
                        // assembly flag is passed through to the lookup.
                        GameObjectFunctions.RemoveAllComponentsInChildrenOfType(customComponentsParent, main.cc_specificComponents[i], main.cc_specificComponents_SearchThroughAssembly);
                    }
                }
                customComponentsParent.name = "Custom Components";
                customComponentsParent.transform.SetParent(parent.transform);
            }
        }

        /// <summary>
        /// For each MergerObject found under raw that asks for it, a clone is placed under a
        /// "Cloned GameObjects" node at the source's world position and rotation. The clone's root
        /// MergerObject component is then removed.
        /// </summary>
        private void GenerateDuplicatedGameObjects(Merger main, GameObject parent, bool showProgressBar)
        {
            if (main.AllowDuplicatedGameObjectsGeneration)
            {
                MergerFunctions.DestroyObjectDelegate destroyObject = MergerFunctions.GetDestroyObjectFunction();

                //create an empty game object as parent for all duplicated gameobjects
                GameObject duplicatedGameObjectsParent = new GameObject("Cloned GameObjects");
                duplicatedGameObjectsParent.transform.SetCleanParent(parent.transform);

                // Called without includeInactive, so MergerObjects on inactive objects are not
                // found.
                MergerObject[] mergerObjects = main.raw.GetComponentsInChildren<MergerObject>();

                foreach (MergerObject mergerObj in mergerObjects)
                {
                    if (mergerObj.generateDuplicatedGameObject)
                    {
                        GameObject clone = GameObject.Instantiate(mergerObj.gameObject);
                        // Instantiate appends the 7-character "(Clone)" suffix, which this strips:
                        // "Lamp(Clone)" becomes "Lamp".
                        clone.name = clone.name.Remove(clone.name.Length - 7); //remove the clone text
                        clone.transform.SetParent(duplicatedGameObjectsParent.transform);
                        clone.transform.SetPositionAndRotation(mergerObj.transform.position, mergerObj.transform.rotation);

                        MergerObject cloneMerger = clone.GetComponent<MergerObject>();

                        destroyObject(cloneMerger);
                    }
                }
            }
        }

        /// <summary>
        /// Creates one LOD node and selects that LOD's objects. When material merging applies to
        /// this level, it replaces them with merged-material versions. It then emits one combined
        /// object per material, or per material and lightmap.
        /// </summary>
        private GameObject GenerateLODLevel(Transform parentObject, Merger main, NamingData namingData, int lodLevel, MergerLOD lodObject, List<GameObject> objs, MergerSavedData materialMergerData)
        {
            namingData.SetLodName(lodLevel);
            GameObject go = new GameObject(namingData.nameLod);
            go.transform.SetCleanParent(parentObject);
            List<MergerObjectInfo> mergerObjs = lodObject.GetMergerObjects(objs, true, true);

            if (main.IsMergeMaterialsEnabled(lodLevel))
            {
                //normally we should never have to access the first like this. the first is always the master data
                MergerMaterial mergerMaterial = main.GetFirstMergerMaterial();
                mergerMaterial.calculateForOutOfBoundsUvs = main.calculateForOutOfBoundsUvs;
                // Uses the shared data computed once in GenerateMaterialMergerData, so every LOD
                // maps to the same merged material layout.
                mergerObjs = mergerMaterial.MergeAllObjects(mergerObjs, materialMergerData);
            }

            Dictionary<Material, List<MergerObjectInfo>> mergerObjectsDictionaryPerMaterial = MergerObjectInfo.SplitListPerMaterial(mergerObjs);

            // Appended to each material name so that two different materials with the same name
            // still produce distinct names, for example "Wood_0" and "Wood_1".
            int materialIteration = 0;
            foreach (KeyValuePair<Material, List<MergerObjectInfo>> materialObjects in mergerObjectsDictionaryPerMaterial)
            {
                //if we keep the lightmap reference, create different combined object separating per lightmap reference (can be lots of calls)
                if (main.KeepLightmapReference == true)
                {
                    // Objects using different baked lightmaps cannot share one renderer's
                    // lightmap. Each lightmap index gets its own combined object: the counter
                    // names it, and the key is the real lightmap index.
                    Dictionary<int, List<MergerObjectInfo>> splittedObjectsPerLightmap = MergerObjectInfo.SplitObjectsByBakedLightmapIndex(materialObjects.Value);
                    int currentBakedLightmap = 0;
                    foreach (KeyValuePair<int, List<MergerObjectInfo>> lightmapObjects in splittedObjectsPerLightmap)
                    {
                        GenerateCombinedObjectForMaterial(main, materialObjects.Key, lightmapObjects.Value, go.transform, namingData, materialIteration, currentBakedLightmap, lightmapObjects.Key);
                        currentBakedLightmap++;
                    }
                }
                else
                    GenerateCombinedObjectForMaterial(main, materialObjects.Key, materialObjects.Value, go.transform, namingData, materialIteration, 0);
                materialIteration++;
            }

            return go;
        }

        /// <summary>
        /// Sets the material and lightmap parts of the name, then builds one combined object. When
        /// LimitVerticesPerMesh is on, it builds one per chunk of at most VERTICES_LIMIT vertices
        /// instead, each chunk named by its index.
        /// </summary>
        private void GenerateCombinedObjectForMaterial(Merger main, Material material, List<MergerObjectInfo> objects, Transform targetParent, NamingData namingData, int materialExtraIndex, int currentBakedLightmap, int bakedLightmapIndex = -1)
        {
            namingData.SetMaterialName(string.Format("{0}_{1}", material.name, materialExtraIndex));
            namingData.SetLightmapDataName(currentBakedLightmap);
            if (main.LimitVerticesPerMesh)
            {
                List<List<MergerObjectInfo>> splittedObjects = MergerObjectInfo.SplitObjectsToGroupsOfMaximumVertices(objects, VERTICES_LIMIT);
                for (int j = 0; j < splittedObjects.Count; j++)
                {
                    //Mutate name here
                    namingData.SetMeshName(j);
                    if (main.mergeSkinnedMeshes)
                    {
                        CreateCombinedSkinnedObject(targetParent, main, namingData, material, splittedObjects[j], bakedLightmapIndex);
                    }
                    else
                    {

                        CreateCombinedObject(targetParent, main, namingData, material, splittedObjects[j], bakedLightmapIndex);
                    }
                }
            }
            else
            {
                namingData.SetMeshName(0);
                if (main.mergeSkinnedMeshes)
                {
                    CreateCombinedSkinnedObject(targetParent, main, namingData, material, objects, bakedLightmapIndex);
                }
                else
                {
                    CreateCombinedObject(targetParent, main, namingData, material, objects, bakedLightmapIndex);
                }
            }
        }

        /// <summary>
        /// Copies a user-supplied object into the LOD node. Inside the copy, it flattens any
        /// LODGroups to the single level matching this LOD, and returns the copy.
        /// </summary>
        private GameObject GenerateSpecificLodObject(Transform parentObject, Merger main, NamingData namingData, int lodLevel, MergerLOD mergerLod)
        {
            namingData.SetLodName(lodLevel);
            GameObject go = new GameObject(namingData.nameLod);
            go.transform.SetCleanParent(parentObject);

            GameObject customLodObj = GameObject.Instantiate(mergerLod.so_SpecificLodObject);
            customLodObj.SetActive(true);
            // SetCleanParent is used when local coordinates should be reset. Plain SetParent keeps
            // the copy's world placement.
            if (mergerLod.so_ResetLocalCoordinates)
                customLodObj.transform.SetCleanParent(go.transform);
            else
                customLodObj.transform.SetParent(go.transform);

            MergerFunctions.DestroyObjectDelegate destroyObjDelegate = MergerFunctions.GetDestroyObjectFunction();
            LODGroup[] lodsToEdit = go.GetComponentsInChildren<LODGroup>(true);

            foreach (LODGroup lodGroup in lodsToEdit)
            {
                LOD[] lodTable = lodGroup.GetLODs();
                // Keeps the matching level, or the last one if the copy has fewer levels. With 3
                // levels and lodLevel 4, index 2 is kept. An empty table gives -1, so nothing is
                // deleted.
                int lodIndexToKeep = Mathf.Min(lodLevel, lodTable.Length - 1);
                for (int lodIndex = 0; lodIndex < lodTable.Length; lodIndex++)
                {
                    if (lodIndex != lodIndexToKeep)
                    {
                        // Destroys the whole GameObject of each renderer on the other levels, not
                        // only the renderer component.
                        foreach (Renderer renderer in lodTable[lodIndex].renderers)
                        {
                            if (renderer != null && renderer.gameObject != null)
                                destroyObjDelegate(renderer.gameObject);
                        }
                    }
                }

                // The nested LODGroup is removed so that only the outer generated LODGroup
                // controls visibility.
                destroyObjDelegate(lodGroup);
            }

            if (mergerLod.so_HideOriginalAfterMerger)
            {
                mergerLod.so_SpecificLodObject.SetActive(false);
            }
            // Returns the copy rather than the LOD node, so the caller collects renderers from the
            // copy only.
            return customLodObj;
        }

        /// <summary>
        /// Bakes all objects into one mesh in the parent's local space with a single material. The
        /// result is placed under the parent at the parent's world position and rotation. An empty
        /// list produces no object.
        /// </summary>
        private void CreateCombinedObject(Transform parentObject, Merger main, NamingData namingData, Material material, List<MergerObjectInfo> objects, int bakedLightmapIndex = -1)
        {
            if (objects.Count == 0)
                return;

            // There are three lightmap modes. A given lightmap index pins the renderer to that
            // lightmap with scale/offset (1,1,0,0), and each mesh's lightmap UVs are remapped by
            // its own scale/offset. Otherwise, NoLightmapUvOverlap with two or more objects packs
            // each object into its own UV rect. Otherwise, meshes are used unchanged.
            bool useSeparateLightmapFlag = bakedLightmapIndex != -1;
            bool useSeparateLightmapUvForEachObject = !useSeparateLightmapFlag && main.NoLightmapUvOverlap == true && objects.Count > 1;

            CombineInstance[] combineInstances = new CombineInstance[objects.Count];
            GameObject go = new GameObject(namingData.nameMesh);
            MeshRenderer renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = material;
            if (useSeparateLightmapFlag)
            {
                MergerManualLightmapSetup manualLightmapSetup = go.AddComponent<MergerManualLightmapSetup>();
                manualLightmapSetup.bakedLightmapIndex = bakedLightmapIndex;
                manualLightmapSetup.bakedLightmapScaleOffset = new Vector4(1, 1, 0, 0);
                renderer.lightmapIndex = bakedLightmapIndex;
                renderer.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
            }

            if (useSeparateLightmapUvForEachObject)
                MeshFunctions.CalculateLightmapUvOffsetAndScale(objects);

            float totalVertexCount = 0f;
            for (int i = 0; i < objects.Count; i++)
            {
                Matrix4x4 matrix = parentObject.transform.worldToLocalMatrix;
                // Parent world-to-local times object local-to-world brings each object's vertices
                // into the parent's local space. This is why the result is later given the
                // parent's position and rotation.
                matrix = matrix * objects[i].gameObject.transform.localToWorldMatrix;

                if (useSeparateLightmapUvForEachObject)
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].lightmapUvRect);
                else if (useSeparateLightmapFlag)
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].bakedLightmapScaleOffset);
                else
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh();

                // The vertex total is summed over the generated meshes to choose the index format.
                totalVertexCount += combineInstances[i].mesh.vertexCount;
                combineInstances[i].transform = matrix;
            }

            Mesh mesh = new Mesh();
            mesh.name = string.Format("Mesh_{0}", namingData.nameMesh);

            MeshFilter filter = go.AddComponent<MeshFilter>();
            filter.sharedMesh = mesh;

            // The index format is set before combining so that the combined indices fit. 40000 +
            // 30000 = 70000 is at least 65535, so 32-bit indices are used. They are also forced
            // whenever LimitVerticesPerMesh is on.
            if (totalVertexCount >= VERTICES_LIMIT || main.LimitVerticesPerMesh)
                filter.sharedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;

            mesh.CombineMeshes(combineInstances, mergeSubMeshes: true);

            go.transform.SetParent(parentObject);
            go.transform.position = parentObject.position;
            go.transform.rotation = parentObject.rotation;
        }

        /// <summary>
        /// Combines meshes into one skinned mesh sharing a merged bone list. Each distinct source
        /// skinned renderer contributes its bones once. Every non-skinned object becomes a single
        /// extra bone driven by its linked transform.
        /// </summary>
        private void CreateCombinedSkinnedObject(Transform parentObject, Merger main, NamingData namingData, Material material, List<MergerObjectInfo> objects, int bakedLightmapIndex = -1)
        {
            if (objects.Count == 0)
                return;

            bool useSeparateLightmapFlag = bakedLightmapIndex != -1;
            bool useSeparateLightmapUvForEachObject = !useSeparateLightmapFlag && main.NoLightmapUvOverlap == true && objects.Count > 1;

            GameObject go = new GameObject(namingData.nameMesh);
            SkinnedMeshRenderer renderer = go.AddComponent<SkinnedMeshRenderer>();
            renderer.sharedMaterial = material;
            if (useSeparateLightmapFlag)
            {
                renderer.lightmapIndex = bakedLightmapIndex;
                renderer.lightmapScaleOffset = new Vector4(1, 1, 0, 0);
            }
            if (useSeparateLightmapUvForEachObject)
                MeshFunctions.CalculateLightmapUvOffsetAndScale(objects);

            float totalVertexCount = 0f;
            int bonesOffset = 0;
            // Maps each source renderer to the position of its first bone in the merged list.
            // Several entries from the same renderer then reuse those bones instead of duplicating
            // them.
            Dictionary<Renderer, int> alreadyDoneTransformsOffsets = new Dictionary<Renderer, int>();
            //a container for all bones in the skinned mesh renderers
            List<BoneWeight> boneWeights = new List<BoneWeight>();
            CombineInstance[] combineInstances = new CombineInstance[objects.Count];

            //The new array of bones
            List<Transform> bones = new List<Transform>();
            //The new array of bone bind positions
            List<Matrix4x4> bindPoses = new List<Matrix4x4>();
            for (int i = 0; i < objects.Count; i++)
            {
                // Unlike the static path, vertices are combined in world space, with no parent
                // world-to-local factor.
                Matrix4x4 matrix = objects[i].gameObject.transform.localToWorldMatrix;
                SkinnedMeshRenderer skinnedRenderer = objects[i].renderer as SkinnedMeshRenderer;

                if (skinnedRenderer)
                {
                    if (!alreadyDoneTransformsOffsets.ContainsKey(skinnedRenderer))
                    {
                        alreadyDoneTransformsOffsets[skinnedRenderer] = bonesOffset;
                        Transform[] arrayOfBones = skinnedRenderer.bones;
                        for (int b = 0; b < arrayOfBones.Length; b++)
                        {
                            bones.Add(arrayOfBones[b]);
                            //bind matrix must use the transform matrix of the initial object.
                            bindPoses.Add(skinnedRenderer.sharedMesh.bindposes[b] * skinnedRenderer.transform.worldToLocalMatrix);
                        }
                        bonesOffset += arrayOfBones.Length;
                    }

                    // Shifts this mesh's bone weights by the renderer's offset and appends them.
                    // Renderer A with 3 bones uses indices 0 to 2. A static mesh after it gets
                    // bone 3, and renderer B with 2 bones gets 4 and 5.
                    objects[i].mesh.ApplySkinnedChange(alreadyDoneTransformsOffsets[skinnedRenderer], boneWeights);
                }
                else
                {
                    // A non-skinned mesh is weighted to one new bone at index bonesOffset, and the
                    // counter advances by one to match the bone added below.
                    objects[i].mesh.AddSkinnedBoneToMesh(bonesOffset, boneWeights);
                    bonesOffset++;
                    bones.Add(objects[i].mesh.linkedTransform);
                    // The bind pose is the linked transform's inverse at generation time, so the
                    // mesh stays where it is until that transform moves.
                    bindPoses.Add(objects[i].mesh.linkedTransform.worldToLocalMatrix);
                }

                if (useSeparateLightmapUvForEachObject)
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].lightmapUvRect);
                else if (useSeparateLightmapFlag)
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh(objects[i].bakedLightmapScaleOffset);
                else
                    combineInstances[i].mesh = objects[i].mesh.GenerateMesh();

                totalVertexCount += combineInstances[i].mesh.vertexCount;
                combineInstances[i].transform = matrix;
            }

            Mesh mesh = new Mesh();
            mesh.name = string.Format("Mesh_{0}", namingData.nameMesh);
            renderer.sharedMesh = mesh;
            if (totalVertexCount >= VERTICES_LIMIT || main.LimitVerticesPerMesh)
                renderer.sharedMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;

            // Bones, weights and bind poses are assigned after combining. The weights were
            // appended in CombineInstance order, so they line up with the combined vertex order.
            mesh.CombineMeshes(combineInstances, mergeSubMeshes: true);
            renderer.bones = bones.ToArray();
            renderer.sharedMesh.boneWeights = boneWeights.ToArray();
            renderer.sharedMesh.bindposes = bindPoses.ToArray();

            go.transform.SetParent(parentObject); //this can break the scaling based on lod.
            go.transform.position = parentObject.position;
            go.transform.rotation = parentObject.rotation;
        }

    }

}
