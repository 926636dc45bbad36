/*
 * Builds chained names in which each level appends an underscore and an index to the name stored
 * for the level above. Set methods therefore depend on call order: grid node reads nameMain, LOD
 * reads nameGridNode, lightmap reads nameMaterial, mesh reads nameLightmapData, and impostor and
 * material read nameLod.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class NamingData
    {
        public string nameMain;

        public string nameGridNode;
        public string nameLod;

        public string nameMaterial;
        public string nameLightmapData;
        public string nameMesh;

        public string nameAmplifyImpostor;

        public string pathMainFolder;
        public string pathMainObjectFolder;

        public string pathTextures;
        public string pathMaterials;
        public string pathMeshes;
        public string pathSubstances;
        public string pathAmplifyImpostor;

        public void SetNameGridName(int i) => nameGridNode = GetGridNodeName(i);
        public void SetLodName(int i) => nameLod = GetLodName(i);
        /// <summary>
        /// Uses the given name rather than an index, e.g. nameLod "Scene_2_0" and "Wood" give
        /// "Scene_2_0_Wood".
        /// </summary>
        public void SetMaterialName(string materialName) => nameMaterial = $"{nameLod}_{materialName}";
        public void SetLightmapDataName(int i) => nameLightmapData = GetLightmapDataName(i);
        public void SetMeshName(int i) => nameMesh = GetMeshNodeName(i);
        public void SetAmplifyImpostorsName(int i) => nameAmplifyImpostor = GetAmplifyImpostorsName(i);

        public string GetGridNodeName(int i) => GetName(nameMain, i);
        public string GetLodName(int i) => GetName(nameGridNode, i);
        public string GetMaterialName(int i) => GetName(nameLod, i);
        public string GetLightmapDataName(int i) => GetName(nameMaterial, i);
        public string GetMeshNodeName(int i) => GetName(nameLightmapData, i);
        public string GetAmplifyImpostorsName(int i) => GetName(nameLod, i);
        /// <summary>
        /// Example: GetName("Scene", 2) returns "Scene_2"; a null name yields "_2".
        /// </summary>
        public string GetName(string name, int i) => $"{name}_{i}";
    }
}
