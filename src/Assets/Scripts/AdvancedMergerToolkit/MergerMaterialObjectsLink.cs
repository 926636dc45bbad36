/*
 * Ties one source material to the objects that use it and records where that material landed after
 * baking: its atlas rect, the atlas size, the combined material and, optionally, the UV extents
 * used for out-of-bounds checks. The copy constructor keeps the placement but starts with no
 * objects and no out-of-bounds data.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AdvancedMergerToolkit {
	[System.Serializable]
	public class MergerMaterialObjectsLink {
		public Material originalMaterial;
		public List<MergerObjectInfo> objects;
		public Rect targetRect;
		public int targetTextureDimensions;
		public Material targetMaterial;

		public bool hasOutOfBoundsUvs;
		public Vector2 outOfBoundsUvsMin;
		public Vector2 outOfBoundsUvsMax;

		public MergerMaterialObjectsLink(Material material)
        {
			originalMaterial = material;
			objects = new List<MergerObjectInfo>();
			targetRect = new Rect();

		}
		public MergerMaterialObjectsLink(MergerMaterialObjectsLink link)
        {
			originalMaterial = link.originalMaterial;
			objects = new List<MergerObjectInfo>();
			targetRect = link.targetRect;
			targetTextureDimensions = link.targetTextureDimensions;
			targetMaterial = link.targetMaterial;

		}

		//methods
		public bool IsInsideBounds(Vector4 offsetScale) {
			// Links without recorded extents accept nothing. For offset (0,0) and scale (2,2), the
			// checked points are (0.5,0.5) and (2,2), which fit extents (0,0)-(2,2).
			if (hasOutOfBoundsUvs)
            {
				Vector2 offset = new Vector2(offsetScale.x, offsetScale.y);
				Vector2 scale = new Vector2(offsetScale.z, offsetScale.w);
				Vector2 minCenter = ((scale - Vector2.one) / 2) + offset;
				Vector2 maxCenter = (scale) + offset;
				return minCenter.x >= outOfBoundsUvsMin.x && maxCenter.x <= outOfBoundsUvsMax.x && minCenter.y >= outOfBoundsUvsMin.y && maxCenter.y <= outOfBoundsUvsMax.y;
			}
			else
            {
				return false;
            }
			
		}
	}
}
