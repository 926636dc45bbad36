/*
 * Copies a stored lightmap index and scale-offset onto this object's Renderer in Awake, both in
 * edit mode and at run time; objects without a Renderer are skipped.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    [ExecuteInEditMode]
    public class MergerManualLightmapSetup : MonoBehaviour
    {
        public int bakedLightmapIndex = -1;
        public Vector4 bakedLightmapScaleOffset = new Vector4(1f, 1f, 0f, 0f);

        private void Awake()
        {
            Renderer rend = GetComponent<Renderer>();

            if (rend != null)
            {
                rend.lightmapIndex = bakedLightmapIndex;
                rend.lightmapScaleOffset = bakedLightmapScaleOffset;
            }
        }
    }
}
