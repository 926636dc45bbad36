/*
 * Holds one level-of-detail setting for a Merger: how it is produced, the filters that choose
 * which meshes it uses, and the vertex, face and object counts gathered for it. IsValid checks the
 * settings that apply to the chosen type before a merge. The object queries pass this LOD's
 * filters to MergerFunctions.GetMergerObjects, and UpdateLODDataInfo keeps the stored counts in
 * step with those queries.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

namespace AdvancedMergerToolkit
{
    [System.Serializable]
    public class MergerLOD
    {
        public EMergerLodType lodType;
        public bool editor_foldout = true;

        /// <summary>
        /// GetLodLevel returns specificLodToUse instead when useSpecificLod is set.
        /// </summary>
        public int lodLevel = -1;
        public float minimumSize = 0f;
        public float percentageOfMeshes = 100;
        public float lodPercentage;

        public bool useSpecificLod = false;
        public int specificLodToUse;

        public int GetLodLevel
        {
            get { return useSpecificLod ? specificLodToUse : lodLevel; }
        }

        public MergerMaterial mergerMaterial;

        public int numberVerticesInLod;
        public int numberFacesInLod;

        public int numberObjects;

        public List<MergerObjectInfo> objects;
        public List<Material> materialsToIgnore;

        #region Specifics & Amplify
        public GameObject           so_SpecificLodObject;
        public bool                 so_HideOriginalAfterMerger = false;
        public bool                 so_ResetLocalCoordinates = false;
        #endregion
        // ################################################################
        // Functions
        // ################################################################

        public void CopyStatsAsNewMergerLod(MergerLOD mergerLod)
        {
            minimumSize = mergerLod.minimumSize;
            percentageOfMeshes = mergerLod.percentageOfMeshes;
            // Each new LOD takes half of the previous one's LOD percentage, so 50 becomes 25.
            lodPercentage = mergerLod.lodPercentage / 2f;
        }

        public bool IsValid(Merger merger, bool displayDialogue = true)
        {
            // Checks run in order, and the first failure reports through DisplayErrorDialog,
            // passing displayDialogue through, then returns false.
            if (lodType == EMergerLodType.GenerateMesh)
            {
                if (materialsToIgnore != null)
                {
                    // A single null entry in the ignore list fails validation.
                    foreach (Material mat in materialsToIgnore)
                    {
                        if (mat == null)
                        {
                            MergerFunctions.DisplayErrorDialog(merger,
                                "Merger LOD", "A Material in 'Materials To Ignore' is NULL", "Ok", displayDialogue);
                            return false;
                        }
                    }
                }

                // The material settings are checked only when material merging is turned on.
                if (mergerMaterial.mergeMaterial && !mergerMaterial.IsValid(merger, displayDialogue))
                {
                    return false;
                }
            }
            else if (lodType == EMergerLodType.SpecificObject)
            {
                // A Specific Object LOD is rejected whenever the merger has a grid with any type
                // other than None.
                if ((merger.mergerGrid != null) && (merger.mergerGrid.gridType != EGridType.None))
                {
                    MergerFunctions.DisplayErrorDialog(merger,
                        "Merger LOD", "Grid does not support Specific Object LOD Type", "Ok", displayDialogue);

                    return false;
                }

                if (so_SpecificLodObject == null)
                {
                    MergerFunctions.DisplayErrorDialog(merger,
                        "Merger LOD", "Specific Object is not assigned", "Ok", displayDialogue);
                    return false;
                }
            }
            else if (lodType == EMergerLodType.AmplifyImpostor)
            {
                // In play mode this type is rejected before the availability check runs.
                if (Application.isPlaying)
                {
                    MergerFunctions.DisplayErrorDialog(merger,
    "Merger LOD", "Amplify Impostor can't be used at run-time", "Ok", displayDialogue);
                    return false;
                }

                string errorMessage;
                if (!IsAmplifyImpostorsValid(merger, out errorMessage))
                {
                    MergerFunctions.DisplayErrorDialog(merger,
    "Merger LOD", errorMessage, "Ok", displayDialogue);
                    return false;
                }
            }

            return true;
        }

        public bool IsAmplifyImpostorsLinkValid(Merger merger, out string errorMessage)
        {
            // Both Amplify checks always report failure with the same message, so IsValid rejects
            // the Amplify Impostor type.
            errorMessage = "Amplify Impostors is not available.";
            return false;
        }

        public bool IsAmplifyImpostorsValid(Merger merger, out string errorMessage)
        {
            errorMessage = "Amplify Impostors is not available.";
            return false;
        }

        public void UpdateLODDataInfo(List<GameObject> objs)
        {
            // Uses the same filters as GetMergerObjects with clamping and ordering turned on, so
            // the counts describe what that call returns.
            List<MergerObjectInfo> myObjs = MergerFunctions.GetMergerObjects(objs, materialsToIgnore, GetLodLevel, minimumSize, true, percentageOfMeshes, true);
            numberObjects = myObjs.Count;

            // Counts are reset before summing, so repeated calls do not accumulate.
            numberVerticesInLod = 0;
            numberFacesInLod = 0;

            for (int i = 0; i < myObjs.Count; i++)
            {
                //each object is one submesh of a renderer: count the vertices and faces of that submesh
                numberVerticesInLod += myObjs[i].mesh.vertexCount;
                numberFacesInLod += myObjs[i].mesh.triangles.Count / 3;
            }
        }

        public List<MergerObjectInfo> GetMergerObjectsFull(List<GameObject> objs, bool orderList)
        {
            // Level 0, no minimum size, no clamping and 100 percent, so only materialsToIgnore
            // filters the list.
            return MergerFunctions.GetMergerObjects(objs, materialsToIgnore, 0, 0f, false, 100f, orderList);
        }

        public List<MergerObjectInfo> GetMergerObjects(List<GameObject> objs, bool clampToPercentage, bool orderList, int overrideLodLevel = -1)
        {
            // An overrideLodLevel of -1 means use GetLodLevel.
            return MergerFunctions.GetMergerObjects(objs, materialsToIgnore, (overrideLodLevel!=-1) ? overrideLodLevel : GetLodLevel, minimumSize, clampToPercentage, percentageOfMeshes, orderList);
        }

        public void DrawGizmos(Merger merger)
        {
        }
    }
}
