/*
 * An asset describing one merged material: a target name, the texture settings that make it up,
 * the shader and blend and render-queue options, and lists that narrow or exclude which keywords,
 * shaders, materials and variants take part. IsValid checks the required fields in a fixed order
 * and stops at the first problem, showing a dialog through MergerFunctions.DisplayErrorDialog when
 * displayDialogue is true.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit
{
    [CreateAssetMenu(fileName = "Material Settings", menuName = "Assets/AdvancedMergerToolkit/MaterialSettings", order = 1)]
    public class MergerMaterialSettings : ScriptableObject
    {
        public string targetName;
        public List<MergerMaterialTextureSettings> textures;
        public Shader shader;

        public bool useStandardShaderBlendMode;
        public MaterialBlendMode targetStandardShaderBlendMode;
        public RenderQueue targetRenderQueue = RenderQueue.Geometry;
        public bool keepTexturesAsReadable;
        public bool keepSubstancesInProject = true;

        public List<string> specificKeywords;
        public List<Shader> specificShaders;
        public List<Material> specificMaterials;
        public List<Material> materialsToIgnore;
        public List<string> shaderVariants;

        /// <summary>
        /// Returns true only when every check below passes. The name and textures checks come
        /// first, so a missing name is reported before any texture problem.
        /// </summary>
        public bool IsValid(bool displayDialogue = true)
        {
            if (string.IsNullOrEmpty(targetName))
            {
                MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Target Name can't be null and must be unique", "Ok", displayDialogue);
                return false;
            }

            // At least one texture setting is required. Each entry must be non-null and must also
            // pass its own IsValid, whose dialog is then the one shown.
            if (textures == null || textures.Count == 0)
            {
                MergerFunctions.DisplayErrorDialog(this, "Material Settings", "At least one MergerMaterialTextureSettings must be assigned to the Textures list of MergerMaterialSettings", "Ok", displayDialogue);
                return false;
            }

            foreach (var item in textures)
            {
                if (item == null)
                {
                    MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All MergerMaterialTextureSettings fields must be assigned in MergerMaterialSettings", "Ok", displayDialogue);
                    return false;
                }
                else if (!item.IsValid(displayDialogue))
                {
                    return false;
                }
            }

            if (shader == null)
            {
                MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Shader must be assigned", "Ok", displayDialogue);
                return false;
            }

            // The filter lists below may be null or empty, but any entry present must be assigned.
            // specificKeywords is not checked here.
            if (specificShaders != null)
            {
                foreach (var item in specificShaders)
                {
                    if (item == null)
                    {
                        MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All shaders must be assigned to Specific Shaders", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            if (specificMaterials != null)
            {
                foreach (var item in specificMaterials)
                {
                    if (item == null)
                    {
                        MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All Materials must be assigned to Specific Materials", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            if (materialsToIgnore != null)
            {
                foreach (var item in materialsToIgnore)
                {
                    if (item == null)
                    {
                        MergerFunctions.DisplayErrorDialog(this, "Material Settings", "All Materials must be assigned to Materials to Ignore", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            // Each variant string must be non-empty; a null list skips this check entirely.
            if (shaderVariants != null)
            {
                foreach (var item in shaderVariants)
                {
                    if (string.IsNullOrEmpty(item))
                    {
                        MergerFunctions.DisplayErrorDialog(this, "Material Settings", "Shader Variant must not be empty", "Ok", displayDialogue);
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
