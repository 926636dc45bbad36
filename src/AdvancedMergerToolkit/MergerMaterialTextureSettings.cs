/*
 * An asset describing one texture of a merged material: its output name, source and target
 * properties, size and format, compression options, default colour, per-property rules, normal-map
 * flag and where offset and scale come from. IsValid checks the name, the property lists, the
 * offset/scale source chosen by offsetAndScaleTarget and the texture format, stopping at the first
 * failure.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit
{
    [CreateAssetMenu(fileName = "Texture Settings", menuName = "Assets/AdvancedMergerToolkit/TextureSettings", order = 1)]
    public class MergerMaterialTextureSettings : ScriptableObject
    {
        public string targetName;
        public List<string> properties;
        public string targetProperty;

        public int textureSize;
        public TextureFormat textureFormat = TextureFormat.RGBA32;
        public bool compressAtRunTime = true;

        public Color defaultTextureColor;
        public List<MergerMaterialTextureProperty> propertiesToApply;

        public bool isNormalMap;
        public bool highQualityCompress;
        public EOffsetScaleTargetType offsetAndScaleTarget;

        public List<string> offsetScaleTexturesTarget;
        public MergerMaterialTextureSettings offsetScaleMaterialTextureSettingsTarget;

        public bool IsValid(bool displayDialogue = true)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "Target Name must be assigned", "Ok", displayDialogue);
                return false;
            }

            // properties may be null or empty, but any entry present must be non-empty.
            if (properties != null)
            {
                foreach (var item in properties)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "All properties must not be empty", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            if (propertiesToApply != null)
            {
                foreach (var item in propertiesToApply)
                {
                    // Null entries in propertiesToApply are skipped rather than rejected. Non-null
                    // entries report errors against this asset.
                    if (item != null && !item.IsValid(this, displayDialogue))
                    {
                        return false;
                    }
                }
            }

            // Only the selected offset/scale source is validated. A null target list is accepted,
            // but any string in it must be non-empty.
            if (offsetAndScaleTarget == EOffsetScaleTargetType.ListOfProperties)
            {
                if (offsetScaleTexturesTarget != null)
                {
                    foreach (var item in offsetScaleTexturesTarget)
                    {
                        if (string.IsNullOrEmpty(item))
                        {
                            MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "All offsetScaleTexturesTarget must not be empty", "Ok", displayDialogue);
                            return false;
                        }
                    }
                }
            }
            else if (offsetAndScaleTarget == EOffsetScaleTargetType.RefMaterialTextureSettings)
            {
                if (offsetScaleMaterialTextureSettingsTarget == null)
                {
                    MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "OffsetScaleMaterialTextureSettingsTarget must not be empty", "Ok", displayDialogue);
                    return false;
                }
            }

            // Only DXT1, DXT5 and their crunched forms are rejected here. Any other format passes
            // this check.
            switch (textureFormat)
            {
                case TextureFormat.DXT1:
                case TextureFormat.DXT5:
                case TextureFormat.DXT1Crunched:
                case TextureFormat.DXT5Crunched:
                    MergerFunctions.DisplayErrorDialog(this, "Material Texture Settings", "Texture Format can't be compressed", "Ok", displayDialogue);
                    return false;
                default:
                    break;
            }

            return true;
        }
    }
}
