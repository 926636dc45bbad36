/*
 * Groups the objects to merge by their original material, assigns each group to a specific or the
 * generic material setting, packs each group's textures into one shared atlas per texture slot,
 * and builds a combined material that uses those atlases. GenerateMaterialMergerData does this
 * baking and returns the material links, which now carry their atlas rect and combined material.
 * MergeAllObjects must run afterwards with that saved data: it re-links the current objects to
 * those links, remaps each mesh's UVs into its link's rect and returns new object infos that use
 * the combined material. Links are changed in place, and their object lists are cleared and
 * refilled on each merge.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit {
	[System.Serializable]
	public class MergerMaterial {

		public bool mergeMaterial;
		public EMergerMaterialType materialMergerType;
		/// <summary>
		/// Catch-all setting: it receives every material that no specific setting claimed and that
		/// is not in its materialsToIgnore list.
		/// </summary>
		public MergerMaterialSettings genericMaterial;
		/// <summary>
		/// Checked in list order, so a material claimed by an earlier entry is never taken by a
		/// later one.
		/// </summary>
		public List<MergerMaterialSettings> specificMaterials;
		public List<MergerMaterialBakedData> bakedData;
		public bool useGlobalBakedData;

		/// <summary>
		/// When set, texture gathering records per-link UV extents, and MergeAllObjects tries the
		/// baked links first before falling back to the plain links.
		/// </summary>
		public bool calculateForOutOfBoundsUvs;
        public bool useGlobalPreSetupData = true;

		//validation
		public bool IsValid(Merger merger, bool displayDialogue = true) {
			// Returns false at the first problem found; a null specificMaterials list is allowed,
			// but a null entry inside it is not.
			if (genericMaterial == null) {
				MergerFunctions.DisplayErrorDialog (merger, "Material Merger", "Generic Material must be assigned", "Ok", displayDialogue);
				return false;
			}
			if (!genericMaterial.IsValid (displayDialogue)) {
				return false;
			}
			if (specificMaterials != null) {
				foreach (MergerMaterialSettings materialSettings in specificMaterials) {
					if (materialSettings == null)
                    {
						MergerFunctions.DisplayErrorDialog (merger, "Material Merger", "All Specific Materials in Merger Material must be assigned", "Ok", displayDialogue);
						return false;
					}
					if (!materialSettings.IsValid (displayDialogue)) {
						return false;
					}
				}
			}
			return true;
		}

		//main generate method
		public MergerSavedData GenerateMaterialMergerData(List<MergerObjectInfo> objects, NamingData namingData) {
			// One link per distinct material, kept in first-seen order; each link holds every
			// object that uses that material.
			Dictionary<Material, MergerMaterialObjectsLink> materialLinkDictionary = new Dictionary<Material, MergerMaterialObjectsLink> ();
			List<MergerMaterialObjectsLink> materialLinkList = new List<MergerMaterialObjectsLink> ();
			LinkMaterials (objects, materialLinkDictionary, materialLinkList);

			Dictionary<MergerMaterialSettings, List<MergerMaterialObjectsLink>> mergerSettingsToMaterialLinksDictionary = new Dictionary<MergerMaterialSettings, List<MergerMaterialObjectsLink>> ();
			// Records materials already assigned to a setting, so each material ends up in at most
			// one group.
			HashSet<Material> usedMats = new HashSet<Material> ();
            
			// Replaces a null list with an empty one on the field itself, so later runs see an
			// empty list rather than null.
			if (specificMaterials == null) {
				specificMaterials = new List<MergerMaterialSettings> ();
			}
			for (int i = 0; i < specificMaterials.Count; i++) {
				List<MergerMaterialObjectsLink> materialLinksToAdd = new List<MergerMaterialObjectsLink> ();
				if (specificMaterials [i].specificShaders == null) {
					specificMaterials [i].specificShaders = new List<Shader> ();
				}
				// Shader matches are taken before explicit materials; if setting A lists shader S
				// and a later setting B lists material M that uses S, M goes to A.
				if (specificMaterials [i].specificShaders.Count > 0) {
					HashSet<Shader> shaders = new HashSet<Shader> (specificMaterials [i].specificShaders);
					foreach (MergerMaterialObjectsLink link in materialLinkList) {
						if (shaders.Contains (link.originalMaterial.shader) && !usedMats.Contains(link.originalMaterial)) {
							materialLinksToAdd.Add (link);
							usedMats.Add (link.originalMaterial);
						}
					}
				}
				// Materials with no objects in this merge have no link and are passed over.
				foreach (Material m in specificMaterials [i].specificMaterials) {
					if (m == null) {
						continue;
					}
					if (materialLinkDictionary.ContainsKey (m) && !usedMats.Contains(m)) {
						materialLinksToAdd.Add (materialLinkDictionary [m]);
						usedMats.Add (m);
					}
				}
				// Stored even when the group is empty; empty groups are skipped in the generation
				// loop below.
				mergerSettingsToMaterialLinksDictionary [specificMaterials [i]] = materialLinksToAdd;
			}
			List<MergerMaterialObjectsLink> materialLinksToAddForGeneric = new List<MergerMaterialObjectsLink> ();
			if (genericMaterial.materialsToIgnore == null) {
				genericMaterial.materialsToIgnore = new List<Material> ();
			}
			// Materials in materialsToIgnore fall into no group, so their links get no atlas rect
			// or combined material, yet they are still returned in materialsLink.
			HashSet<Material> ignoredMaterials = new HashSet<Material> (genericMaterial.materialsToIgnore);
			foreach (MergerMaterialObjectsLink link in materialLinkList) {
				if (!ignoredMaterials.Contains (link.originalMaterial) && !usedMats.Contains(link.originalMaterial)) {
					materialLinksToAddForGeneric.Add (link);
				}
			}
			mergerSettingsToMaterialLinksDictionary [genericMaterial] = materialLinksToAddForGeneric;

			// Each non-empty group gets its own atlases and combined material; both calls write
			// the results back onto the group's links.
			foreach (KeyValuePair<MergerMaterialSettings, List<MergerMaterialObjectsLink>> pair in mergerSettingsToMaterialLinksDictionary) {
				MergerMaterialSettings materialSettings = pair.Key;
				List<MergerMaterialObjectsLink> matLinks = pair.Value;
				if (matLinks.Count == 0) {
					continue;
				}
				Texture2D[] textures = GenerateAllMergedTextures (materialSettings, matLinks, materialSettings.textures, namingData);
				GenerateCombinedMaterial (materialSettings, matLinks, textures, namingData, materialSettings.targetName);
			}

			// Holds every link, including ignored ones, in the order LinkMaterials created them.
			MergerSavedData mergeData = new MergerSavedData ();
			mergeData.materialsLink = materialLinkList;
			return mergeData;
		}

		public List<MergerObjectInfo> MergeAllObjects(List<MergerObjectInfo> objects, MergerSavedData mergedData) {
			List<MergerMaterialObjectsLink> finalMergedMaterialsLink;
			List<MergerObjectInfo> finalMesheData;
			// Starts from copies of the baked link lists, but the link objects themselves are
			// shared with mergedData and are changed in place.
			if (calculateForOutOfBoundsUvs) {
				List<MergerObjectInfo> leftoverObjects = new List<MergerObjectInfo> (objects.Count);
				finalMergedMaterialsLink = new List<MergerMaterialObjectsLink> (mergedData.bakedMaterialsLink);//use the baked materials as a starting point
				Dictionary<Material, MergerMaterialObjectsLink> materialLinkDictionary = new Dictionary<Material, MergerMaterialObjectsLink> ();
				foreach (MergerMaterialObjectsLink bakedLink in finalMergedMaterialsLink) {
					// Clearing the lists drops objects from any earlier merge, so only the objects
					// passed in now are linked.
					bakedLink.objects.Clear ();
					materialLinkDictionary [bakedLink.originalMaterial] = bakedLink;
				}
				// Objects whose material has a baked link and whose UVs fit that link's recorded
				// extents stay with it; all others become leftovers.
				LinkBakedMaterialsWithOutOfBoundsLeftOver (objects, materialLinkDictionary, leftoverObjects);
				//handle left over objects (if any)
				if (leftoverObjects.Count > 0) {
					// Leftovers are regrouped against the plain links; a material found in neither
					// set gets a new link appended to mergedData.materialsLink.
					List<MergerMaterialObjectsLink> leftoverFinalMergedMaterialsLink = mergedData.materialsLink;
					materialLinkDictionary.Clear ();
					foreach (MergerMaterialObjectsLink link in leftoverFinalMergedMaterialsLink) {
						link.objects.Clear ();
						materialLinkDictionary [link.originalMaterial] = link;
					}
					LinkMaterials (leftoverObjects, materialLinkDictionary, leftoverFinalMergedMaterialsLink);
					// The final list can hold two links for the same material, one baked and one
					// plain, each with its own rect.
					finalMergedMaterialsLink.AddRange (leftoverFinalMergedMaterialsLink);
				}
			}
			else {
				finalMergedMaterialsLink = mergedData.materialsLink;
				Dictionary<Material, MergerMaterialObjectsLink> materialLinkDictionary = new Dictionary<Material, MergerMaterialObjectsLink> ();
				foreach (MergerMaterialObjectsLink link in finalMergedMaterialsLink) {
					link.objects.Clear ();
					materialLinkDictionary [link.originalMaterial] = link;
				}
				// An object whose material had no link at bake time gets a fresh link with a
				// default rect and no combined material.
				LinkMaterials (objects, materialLinkDictionary, finalMergedMaterialsLink);
			}



			// Output is ordered by link and not by input order; links with no objects produce
			// nothing.
			finalMesheData = new List<MergerObjectInfo> (objects.Count);
			foreach(MergerMaterialObjectsLink link in finalMergedMaterialsLink) {
				if (link.objects.Count > 0) {
					List<MeshData> finalMeshs = GenerateNewMeshData (link);
					List<MergerObjectInfo> mergedObjectListForLink = GenerateFinalObjectInfoList (link, finalMeshs, link.targetMaterial);
					finalMesheData.AddRange (mergedObjectListForLink);
				}
			}

			return finalMesheData;
		}

		/// <summary>
		/// Reuses existing links from the dictionary and appends new ones to the list, so the
		/// dictionary and the list must describe the same links.
		/// </summary>
		private void LinkMaterials(List<MergerObjectInfo> objects, Dictionary<Material, MergerMaterialObjectsLink> link, List<MergerMaterialObjectsLink> materialObjectLink) {
			foreach (MergerObjectInfo info in objects) {
				Material m = info.material;
				if (!link.ContainsKey (m)) {
					MergerMaterialObjectsLink matObjLink = new MergerMaterialObjectsLink (m);
					link [m] = matObjLink;
					materialObjectLink.Add (matObjLink);
				}
				link [m].objects.Add (info);
			}
		}

		/// <summary>
		/// Objects whose UVs stay in range join their baked link directly; out-of-range ones join
		/// only if the link's extents cover their offset and scale; objects with no baked link
		/// become leftovers.
		/// </summary>
		private void LinkBakedMaterialsWithOutOfBoundsLeftOver(List<MergerObjectInfo> objects, Dictionary<Material, MergerMaterialObjectsLink> link, List<MergerObjectInfo> leftoverObjects) {
			foreach (MergerObjectInfo info in objects) {
				Material m = info.material;
				if (link.ContainsKey (m)) {
					Vector4 offsetScale;
					if (info.mesh.GetOutOfBounds (out offsetScale)) {
						if (link [m].IsInsideBounds (offsetScale)) {
							link [m].objects.Add (info);
						} else {
							leftoverObjects.Add (info);
						}
					}
					else {
						link [m].objects.Add (info);
					}
				} else {
					leftoverObjects.Add (info);
				}
				
			}
		}



		/// <summary>
		/// Builds a table indexed by texture slot and then by link: slot j holds one TextureData
		/// per link in link order, so index i lines up with materialLink[i] and later with the
		/// atlas rects.
		/// </summary>
		private List<TextureData>[] GetTextureDataFromMaterials(MergerMaterialSettings materialSettings,List<MergerMaterialObjectsLink> materialLink, List<MergerMaterialTextureSettings> textureSettings, NamingData namingData) {
			int amountOfTextures = materialSettings.textures.Count;
			List<TextureData>[] textures = new List<TextureData>[amountOfTextures];
			for (int i = 0; i < textures.Length; i++) {
				textures [i] = new List<TextureData> (materialLink.Count);
			}
			// Shared across every slot and link, so each substance texture is looked up against
			// the same set.
			HashSet<int> substanceCheck = new HashSet<int> ();

			for (int j = 0; j < amountOfTextures; j++) {
				for (int i = 0; i < materialLink.Count; i++) {
					Material m = materialLink [i].originalMaterial;
					TextureData data = new TextureData ();

					string propertyTextureOffsetScale;
					// Also reports which property the texture came from; that property later
					// supplies the texture's offset and scale.
					Texture tex = MaterialFunctions.GetTexture (m, materialSettings.textures [j].properties, out propertyTextureOffsetScale);
					Texture substanceTexture = SubstanceFunctions.GetSubstanceTexture (tex, substanceCheck, namingData.pathSubstances);
					if (substanceTexture != null) {
						tex = substanceTexture;
						data.isSubstanceTexture = true;
					}

					// The color properties are applied before the texture check, so a missing
					// texture can still fall back to a tinted color.
					foreach (MergerMaterialTextureProperty prop in textureSettings[j].propertiesToApply) {
						data.ApplyPropertyToColor (m, prop);
					}

					// Missing or non-Texture2D textures are kept as entries without texture data,
					// which holds the per-link indices in place; MakeSureAllTexturesValid fills
					// them in later.
					if (tex == null || !(tex is Texture2D)) {
						textures [j].Add (data);
						continue;
					}
					data.SetAsTextureData ((Texture2D)tex);
					// By default the offset and scale come from the property the texture was read
					// from; the slot setting can redirect this to another property when that
					// property exists on the material.
					string targetOffsetTextureProperty = propertyTextureOffsetScale;
					if (materialSettings.textures[j].offsetAndScaleTarget == EOffsetScaleTargetType.ListOfProperties) {
						string prop = MaterialFunctions.GetTextureProperty (m, materialSettings.textures[j].offsetScaleTexturesTarget);
						if (prop != null) {
							targetOffsetTextureProperty = prop;
						}
					} else if (materialSettings.textures[j].offsetAndScaleTarget == EOffsetScaleTargetType.RefMaterialTextureSettings) {
						string prop = MaterialFunctions.GetTextureProperty (m, materialSettings.textures[j].offsetScaleMaterialTextureSettingsTarget.properties);
						if (prop != null) {
							targetOffsetTextureProperty = prop;
						}
					}
					Vector2 offset = m.GetTextureOffset(targetOffsetTextureProperty);
					Vector2 scale = m.GetTextureScale(targetOffsetTextureProperty);
					data.SetOffsetAndScale(offset, scale);
					// Extents are computed for the whole link, across all objects and UV channels,
					// and are recomputed for each slot with the same result.
					if (calculateForOutOfBoundsUvs) {
						Vector4 outOfBoundExtends = CalculateOutOfBoundsUvsExtents (materialLink [i]);
						data.hasOutOfBoundsUvs = true;
						data.outOfBoundsUvsMin = new Vector2 (outOfBoundExtends.x, outOfBoundExtends.y);
						data.outOfBoundsUvsMax = new Vector2 (outOfBoundExtends.z, outOfBoundExtends.w);
						materialLink [i].hasOutOfBoundsUvs = true;
						materialLink [i].outOfBoundsUvsMin = new Vector2 (outOfBoundExtends.x, outOfBoundExtends.y);
						materialLink [i].outOfBoundsUvsMax = new Vector2 (outOfBoundExtends.z, outOfBoundExtends.w);

					}
					textures [j].Add (data);
				}
			}
			MakeSureAllTexturesValid (textures, materialSettings);

			return textures;
		}

		private void MakeSureAllTexturesValid(List<TextureData>[] textures, MergerMaterialSettings materialSettings) {
			for (int i = 0; i < textures.Length; i++) {
				List<TextureData> textureData = textures [i];
				for (int j = 0; j < textureData.Count; j++) {
					if (!textureData [j].hasData) {
						// The fill color is the slot's default color multiplied by the material's
						// tint: a white default with a red tint (1,0,0,1) gives red.
						textureData [j].SetAsSingleColor (materialSettings.textures [i].defaultTextureColor * textureData [j].color, 32);
                    }
				}
			}
		}

		/// <summary>
		/// Returns (minX, minY, maxX, maxY) widened to include the 0..1 square: UVs spanning x
		/// 0.2..2.5 and y -0.5..0.8 give (0, -0.5, 2.5, 1), and a link with no UVs gives (0, 0, 1,
		/// 1).
		/// </summary>
		private Vector4 CalculateOutOfBoundsUvsExtents(MergerMaterialObjectsLink materialObjectLink) {
			float minX = float.MaxValue;
			float minY = float.MaxValue;
			float maxX = float.MinValue;
			float maxY = float.MinValue;
			foreach (MergerObjectInfo objInfo in materialObjectLink.objects) {
				foreach (List<Vector2> uv in objInfo.mesh.uvs) {
					for (int i = 0, count = uv.Count; i < count; i ++) {
						Vector2 point = uv [i];
						if (point.x < minX) {
							minX = point.x;
						}
						if (point.y < minY) {
							minY = point.y;
						}
						if (point.x > maxX) {
							maxX = point.x;
						}
						if (point.y > maxY) {
							maxY = point.y;
						}
					}
				}
			}
			minX = Mathf.Min (minX, 0);
			minY = Mathf.Min (minY, 0);
			maxX = Mathf.Max (maxX, 1);
			maxY = Mathf.Max (maxY, 1);
			return new Vector4 (minX, minY, maxX, maxY);
		}

		private Texture2D[] GenerateAllMergedTextures(MergerMaterialSettings materialSettings, List<MergerMaterialObjectsLink> materialLink, List<MergerMaterialTextureSettings> textureSettings, NamingData namingData) {
			List<TextureData>[] textures = GetTextureDataFromMaterials(materialSettings, materialLink, textureSettings, namingData);

			int atlasSize;
			// The layout is packed from slot 0 only, so every slot's atlas places a given link in
			// the same rect; this needs at least one texture slot.
			Rect[] rects = GenerateAtlas (textures[0], textureSettings[0], out atlasSize);
			Texture2D[] mergedTextures = new Texture2D[textureSettings.Count];
            for (int i = 0; i < mergedTextures.Length; i++) {
				mergedTextures [i] = GenerateMerge_GL (textures[i], materialSettings, textureSettings [i], namingData, rects, atlasSize);
			}
			// rects[i] belongs to materialLink[i] because the texture data kept link order.
			for (int i = 0; i < materialLink.Count; i++) {
                materialLink [i].targetRect = rects [i];
				materialLink [i].targetTextureDimensions = atlasSize;
			}
			return mergedTextures;
		}

		/// <summary>
		/// Entries without texture data get blank Alpha8 placeholders of their size so that
		/// PackTextures reserves space for them; the packed atlas texture is only used for its
		/// layout and is then destroyed.
		/// </summary>
		private Rect[] GenerateAtlas(List<TextureData> textures, MergerMaterialTextureSettings textureSetting, out int atlasSize) {
			Texture2D[] tempTexture = new Texture2D[textures.Count];
			for (int i = 0; i < textures.Count; i++) {
				TextureData texData = textures [i];
				if (texData.hasData) {
					tempTexture [i] = texData.texture;
                    continue;
				}
				tempTexture [i] = new Texture2D (texData.width, texData.height, TextureFormat.Alpha8, false);
			}
			Texture2D atlasTexture = new Texture2D (textureSetting.textureSize, textureSetting.textureSize, TextureFormat.Alpha8, false);
			// Packs with 2 pixels of padding, capped at textureSize; the atlas can come out
			// smaller than that, so atlasSize is read from the result.
			Rect[] rects = atlasTexture.PackTextures (tempTexture, 2, textureSetting.textureSize);
			atlasSize = atlasTexture.width;
			TextureFunctions.MaximizeUvSpace (rects, atlasSize, 2f);
			if (Application.isPlaying) {
				GameObject.Destroy (atlasTexture);
			}
			else {
				GameObject.DestroyImmediate (atlasTexture);
			}
			// Only the placeholders made here are destroyed; the real textures still belong to
			// their materials.
			for (int i = 0; i < textures.Count; i++) {
				if (!textures [i].hasData) {
					MergerFunctions.GetDestroyObjectFunction () (tempTexture [i]);
				}
			}

			return rects;
		}

		/// <summary>
		/// Draws each entry into its rect on a temporary render texture, reads the result into a
		/// new Texture2D and saves it. The previously active render texture and the previous
		/// sRGBWrite setting are restored before returning.
		/// </summary>
		private Texture2D GenerateMerge_GL(List<TextureData> textures, MergerMaterialSettings materialSettings, MergerMaterialTextureSettings textureSetting, NamingData namingData, Rect[] rects, int atlasSize) {
			RenderTexture currentTex = RenderTexture.active;
			RenderTexture tempRend = new RenderTexture (atlasSize, atlasSize, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
			tempRend.name = "RenderTexture_MergerGL";
			tempRend.Create ();
			Material mat = new Material (Shader.Find("Hidden/AdvancedMergerToolkit/CopyTexture"));
			Material matNormalPlay = new Material (Shader.Find("Hidden/AdvancedMergerToolkit/CopyTextureNormal_IsPlaying"));
			Material matNormalNotPlay = new Material(Shader.Find("Hidden/AdvancedMergerToolkit/CopyTextureNormal_NotPlaying"));
			Texture2D whiteTexture = new Texture2D(1, 1);

			bool previousSRGBWrite = GL.sRGBWrite;
			RenderTexture.active = tempRend;
			GL.PushMatrix ();
            GL.sRGBWrite = true;
            // Coordinates are in pixels from 0 to atlasSize, with y = 0 at the top edge, which is
            // how the rects are interpreted.
            GL.LoadPixelMatrix (0, atlasSize, atlasSize, 0); //setup 2D matrix range from 1,1 eg. pixel space
			for (int i = 0; i < textures.Count; i++) {
				TextureData texture = textures [i];
				// sRGBWrite carries over between iterations, so the normal-map branch sets it for
				// every entry: off for normal textures that are not substance textures, and on for
				// single colors and substance textures.
				if (!textureSetting.isNormalMap) {//no need for Gamma correct colours on normals
					if (texture.isSingleColor) {
						texture.CopySingleColorToRect_GL (tempRend, rects [i], mat, whiteTexture);
					}
					else {
						texture.CopyTextureToRect_GL (tempRend, rects [i], mat);
					}

				} else {
					if (texture.isSingleColor) {
						GL.sRGBWrite = true;
						texture.CopySingleColorToRect_GL (tempRend, rects [i], mat, whiteTexture);
					}
					else {
						if (texture.isSubstanceTexture) {
							GL.sRGBWrite = true;
						}
						else {
							GL.sRGBWrite = false;
						}
						// Separate copy shaders are used for play mode and for the editor.
						if (Application.isPlaying)
						{
							texture.CopyTextureNormalToRect_GL(tempRend, rects[i], matNormalPlay);
						}
						else {
							texture.CopyTextureNormalToRect_GL(tempRend, rects[i], matNormalNotPlay);
						}
					}
				}
			}
			GL.PopMatrix ();
			GL.sRGBWrite = previousSRGBWrite;

			Texture2D tempTex = new Texture2D (atlasSize, atlasSize, textureSetting.textureFormat, false);
			tempTex.name = string.Format ("{0}_{1}", materialSettings.targetName, textureSetting.targetName);
			// ReadPixels reads from the active render texture, so it must run before
			// RenderTexture.active is restored.
			tempTex.ReadPixels (new Rect (0, 0, atlasSize, atlasSize), 0, 0); //save to new Texture2D
			tempTex.Apply ();
			RenderTexture.active = currentTex;
			Texture2D savedTex = TextureFunctions.SaveMergedTexture (tempTex, namingData.pathTextures, textureSetting.isNormalMap);
			// Compression only happens at runtime and only when the slot requests it.
			if (Application.isPlaying && textureSetting.compressAtRunTime) {
				savedTex.Compress (textureSetting.highQualityCompress);
			}
			// Destroy is used in play mode and DestroyImmediate in the editor, where deferred
			// destruction is not available.
			if (Application.isPlaying) {
				if (tempRend != null)
				{
					tempRend.Release();
				}
				GameObject.Destroy (tempRend);
				GameObject.Destroy (mat);
				GameObject.Destroy (matNormalPlay);
				GameObject.Destroy (matNormalNotPlay);
				GameObject.Destroy (whiteTexture);
			}
			else {
				GameObject.DestroyImmediate (tempRend);
				GameObject.DestroyImmediate (mat);
				GameObject.DestroyImmediate (matNormalPlay);
				GameObject.DestroyImmediate (matNormalNotPlay);
				GameObject.DestroyImmediate (whiteTexture);
			}
			return savedTex;
		}

		/// <summary>
		/// Writes the link's rect and UV extents onto each object's mesh data, then rescales its
		/// UVs into the rect; the flag is true when the object has a baked lightmap index other
		/// than -1. Meshes come back in the same order as the link's objects, which the object-info
		/// builder relies on.
		/// </summary>
		private List<MeshData> GenerateNewMeshData(MergerMaterialObjectsLink materialLink) {
			List<MeshData> meshes = new List<MeshData> ();
			foreach (MergerObjectInfo obj in materialLink.objects) {
				MeshData data = obj.mesh;
				data.uvRect = materialLink.targetRect;
				data.hasOutOfBoundsUvs = materialLink.hasOutOfBoundsUvs;
				data.outOfBoundsUvsMin = materialLink.outOfBoundsUvsMin;
				data.outOfBoundsUvsMax = materialLink.outOfBoundsUvsMax;

				data.ApplyScaledUVs (materialLink.targetRect, !(obj.bakedLightmapIndex == -1));
				meshes.Add (data);
			}
			return meshes;
		}

		/// <summary>
		/// Flattens all links in order, producing one mesh per object in the same sequence that the
		/// list-based GenerateFinalObjectInfoList walks.
		/// </summary>
		private List<MeshData> GenerateNewMeshData(List<MergerMaterialObjectsLink> materialLink) {
			List<MeshData> meshes = new List<MeshData> ();
			for (int z = 0; z < materialLink.Count; z++) {
				MergerMaterialObjectsLink link = materialLink [z];
				foreach (MergerObjectInfo obj in link.objects) {
					MeshData data = obj.mesh;
					data.uvRect = link.targetRect;
					data.hasOutOfBoundsUvs = link.hasOutOfBoundsUvs;
					data.outOfBoundsUvsMin = link.outOfBoundsUvsMin;
					data.outOfBoundsUvsMax = link.outOfBoundsUvsMax;

					data.ApplyScaledUVs (link.targetRect, !(obj.bakedLightmapIndex == -1));
					meshes.Add (data);
				}
			}
			return meshes;
		}

		private Material GenerateCombinedMaterial(MergerMaterialSettings materialSettings, List<MergerMaterialObjectsLink> materialLink, Texture2D[] mergedTextures, NamingData namingData, string name) {
			Material combinedMaterial = new Material (materialSettings.shader);
			combinedMaterial.name = name;

			// Either the standard-shader blend-mode setup decides the render state, or the
			// configured render queue is applied directly.
			if(materialSettings.useStandardShaderBlendMode)
            {
				MaterialFunctions.SetupStandardMaterialWithBlendMode(combinedMaterial, materialSettings.targetStandardShaderBlendMode);
			}
			else
            {
				combinedMaterial.renderQueue = (int)materialSettings.targetRenderQueue;
			}

			if (materialSettings.shaderVariants != null) {
				foreach (string variant in materialSettings.shaderVariants) {
					combinedMaterial.EnableKeyword (variant);
				}
			}
			for (int i = 0; i < materialSettings.textures.Count; i++) {
				MergerMaterialTextureSettings texSetting = materialSettings.textures [i];
				// mergedTextures[i] is the atlas for textures[i]; slots whose target property the
				// shader lacks are not assigned.
				if (combinedMaterial.HasProperty (texSetting.targetProperty)) {
					combinedMaterial.SetTexture (texSetting.targetProperty, mergedTextures[i]);
				}
			}
			// Every link in the group points to the same combined material, which MergeAllObjects
			// later assigns to the object infos.
			foreach (MergerMaterialObjectsLink link in materialLink) {
				link.targetMaterial = combinedMaterial;
			}
			return combinedMaterial;
		}

		private List<MergerObjectInfo> GenerateFinalObjectInfoList(List<MergerMaterialObjectsLink> materialLink, List<MeshData> finalMeshes, Material material) {
			List<MergerObjectInfo> finalObjects = new List<MergerObjectInfo> ();
			// meshCounter walks finalMeshes in link-then-object order, so the meshes must have
			// been produced in that same order and count.
			int meshCounter = 0;
			for (int i = 0; i < materialLink.Count; i++) {
				MergerMaterialObjectsLink link = materialLink [i];
				for (int j = 0; j < link.objects.Count; j++) {
					MergerObjectInfo newInfo = new MergerObjectInfo (link.objects [j].gameObject, link.objects [j].renderer, finalMeshes [meshCounter], material);
					meshCounter++;
					finalObjects.Add (newInfo);
				}
			}
			return finalObjects;
		}

		private List<MergerObjectInfo> GenerateFinalObjectInfoList(MergerMaterialObjectsLink materialLink, List<MeshData> finalMeshes, Material material) {
			List<MergerObjectInfo> finalObjects = new List<MergerObjectInfo> ();
			int meshCounter = 0;
			for (int i = 0; i < materialLink.objects.Count; i++) {
				// Keeps each object's game object and renderer, paired with the remapped mesh and
				// the combined material.
				MergerObjectInfo newInfo = new MergerObjectInfo (materialLink.objects [i].gameObject, materialLink.objects [i].renderer, finalMeshes [meshCounter], material);
				meshCounter++;
				finalObjects.Add (newInfo);
			}
			return finalObjects;
		}
	}
}
