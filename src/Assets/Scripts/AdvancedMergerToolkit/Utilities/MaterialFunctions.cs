using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace AdvancedMergerToolkit {
	public static class MaterialFunctions
	{

		//the first of the properties that the material has, or null
		private static string FindProperty(Material material, List<string> properties) {
			if (properties != null) {
				foreach (string property in properties) {
					if (material.HasProperty (property)) {
						return property;
					}
				}
			}
			return null;
		}

		public static Color GetColor(Material material, List<string> properties) {
			string property = FindProperty (material, properties);
			// White when none of the properties exist, so a tint leaves colours unchanged.
			return property != null ? material.GetColor (property) : Color.white;
		}

		public static float GetFloat(Material material, List<string> properties) {
			string property = FindProperty (material, properties);
			// 1 when none of the properties exist.
			return property != null ? material.GetFloat (property) : 1f;
		}

		//the first texture set on one of the properties, and that property (else the first property the material has)
		public static Texture GetTexture(Material material, List<string> properties, out string foundProperty) {
			foundProperty = FindProperty (material, properties);
			// When no property holds a texture, foundProperty is still the first property the
			// material has, or null when it has none.
			foreach (string property in properties ?? new List<string> ()) {
				Texture texture = material.HasProperty (property) ? material.GetTexture (property) : null;
				if (texture != null) {
					foundProperty = property;
					return texture;
				}
			}
			return null;
		}

		public static string GetTextureProperty(Material material, List<string> properties) {
			return FindProperty (material, properties);
		}

		//what the Standard shader's inspector sets for a blend mode
		public static void SetupStandardMaterialWithBlendMode(Material material, MaterialBlendMode blendMode) {
			bool opaque = blendMode == MaterialBlendMode.Opaque || blendMode == MaterialBlendMode.Cutout;
			// The enum's numeric value is written as _Mode.
			material.SetFloat ("_Mode", (float)blendMode);
			material.SetOverrideTag ("RenderType", blendMode == MaterialBlendMode.Opaque ? "" : blendMode == MaterialBlendMode.Cutout ? "TransparentCutout" : "Transparent");
			// Transparent uses One / OneMinusSrcAlpha together with _ALPHAPREMULTIPLY_ON; Fade
			// blends with SrcAlpha.
			material.SetInt ("_SrcBlend", (int)(blendMode == MaterialBlendMode.Fade ? BlendMode.SrcAlpha : BlendMode.One));
			material.SetInt ("_DstBlend", (int)(opaque ? BlendMode.Zero : BlendMode.OneMinusSrcAlpha));
			material.SetInt ("_ZWrite", opaque ? 1 : 0);
			SetKeyword (material, "_ALPHATEST_ON", blendMode == MaterialBlendMode.Cutout);
			SetKeyword (material, "_ALPHABLEND_ON", blendMode == MaterialBlendMode.Fade);
			SetKeyword (material, "_ALPHAPREMULTIPLY_ON", blendMode == MaterialBlendMode.Transparent);
			// -1 lets the shader's own queue apply for opaque materials.
			material.renderQueue = blendMode == MaterialBlendMode.Opaque ? -1 : (int)(blendMode == MaterialBlendMode.Cutout ? RenderQueue.AlphaTest : RenderQueue.Transparent);
		}

		private static void SetKeyword(Material material, string keyword, bool enabled) {
			if (enabled) {
				material.EnableKeyword (keyword);
			} else {
				material.DisableKeyword (keyword);
			}
		}
	}
}
