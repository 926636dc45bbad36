/*
 * Stores a material merge setup as an asset and bakes it into links between original and merged
 * materials. GenerateMergedMaterialData gathers mesh or LOD objects under the listed roots, adds
 * the listed loose materials, runs the material merger and keeps only its links. IsSavedDataValid
 * checks those links.
 */
using UnityEngine;
using System.Collections.Generic;

namespace AdvancedMergerToolkit {
	[CreateAssetMenu(fileName = "Material Merger Baked Data", menuName = "Assets/AdvancedMergerToolkit/Material Merger Baked Data", order = 1)]
	public class MergerMaterialBakedData : ScriptableObject {
		
		public MergerMaterialSettings genericMaterial;
		public List<MergerMaterialSettings> specificMaterials;
		public List<Material> materials;
		public List<GameObject> objects;
		public List<Material> materialsToIgnore;
		public List<MergerMaterialObjectsLink> savedLinkedData;
		public string targetFolder;

		//main methods
		public bool IsSavedDataValid() {
			// Data is valid only if the list exists and each link has both materials; an empty
			// list counts as valid.
			if (savedLinkedData == null) {
				return false;
			}
			foreach (MergerMaterialObjectsLink link in savedLinkedData) {
				if (link == null || link.originalMaterial == null || link.targetMaterial == null) {
					return false;
				}
			}
			return true;
		}
		//Create Pre Merged Material Link
		public void GenerateMergedMaterialData() {
			// Null lists become empty ones so the loops below also run on an asset that was never
			// filled in.
			if (materials == null) {
				materials = new List<Material> ();
			}
			if (this.objects == null) {
				this.objects = new List<GameObject> ();
			}

			List<GameObject> allChildObjects = new List<GameObject> ();
			for (int i = 0; i < this.objects.Count; i++) {
				if (this.objects [i] == null) {
					continue;
				}
				List<GameObject> childObjects = GameObjectFunctions.GetAllChildGameObjectsWithMeshesOrLodGroups (this.objects [i].transform);
                if (childObjects != null && childObjects.Count > 0) {
					allChildObjects.AddRange (childObjects);
				}
			}
            
            
			// The two zeros are passed as they stand; ignored materials are handed to the search.
			List<MergerObjectInfo> objectInfo = MergerFunctions.GetAllMergerObjectsLodAndUp(allChildObjects, materialsToIgnore, 0, 0);
			for (int i = 0; i < materials.Count; i++) {
				if (materials [i] != null) {
					// Each listed material is added with null object data, beside the materials
					// found on objects.
					objectInfo.Add (new MergerObjectInfo (null, null, null, materials[i]));
				}
			}

			NamingData namingData = new NamingData ();
			// The asset's own name becomes the main naming part.
			namingData.nameMain = this.name;

			MergerMaterial materialMerger = new MergerMaterial ();
			materialMerger.specificMaterials = specificMaterials;
			materialMerger.genericMaterial = genericMaterial;
			materialMerger.mergeMaterial = true;
			materialMerger.materialMergerType = EMergerMaterialType.MergeMaterials;

			MergerSavedData savedData = materialMerger.GenerateMaterialMergerData (objectInfo, namingData);
			savedLinkedData = savedData.materialsLink;
			//clear objects list
			for (int i = 0; i < savedLinkedData.Count; i++) {
				// Object references are dropped so the saved links keep only the material pairs.
				savedLinkedData [i].objects = null;
			}
		}
	}
}
