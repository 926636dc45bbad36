/*
 * ScriptableObject for project-wide merger settings, loaded from a Resources folder on first
 * access and cached in a static field. The generator reads its bakedData as extra pre-baked
 * material data.
 */
using UnityEngine;

using System.Collections.Generic;

namespace AdvancedMergerToolkit
{
    [CreateAssetMenu(fileName = "Merger Global Options", menuName = "Assets/AdvancedMergerToolkit/MergerGlobalOptions", order = 1)]
    public class MergerGlobalOptions : ScriptableObject
    {
        private static MergerGlobalOptions options;

        public static MergerGlobalOptions Options
        {
            get
            {
                // Unity's == also treats a destroyed asset as null, so a destroyed cached asset is
                // loaded again. When no asset exists at that Resources path, this returns null.
                if (options == null)
                {
                    options = Resources.Load<MergerGlobalOptions>("AdvancedMergerToolkit/Merger Global Options");
                }
                return options;
            }
        }
        [Header("Cleanup Previously Merged Assets (Slower)")]
        public bool performInitialCleanup = true;

        [Header("Save Prefab and Meshes to Disk (Disable for faster generation (Higher Scene Size))")]
        public bool saveDataToDisk = true;

        [Header("Disable the Auto Merge in all Merger Components")]
        public bool disableAutoMerge = false;

        [Header("Grid System")]
        public bool drawGridPreview = true;
        public Vector3 gridGlobalOffset = new Vector3(0, 0, 0);
        public Vector3 gridGlobalLength = new Vector3(1, 1, 1);

        [Header("Global Baked Material Data")]
        public List<MergerMaterialBakedData> bakedData;
    }
}
