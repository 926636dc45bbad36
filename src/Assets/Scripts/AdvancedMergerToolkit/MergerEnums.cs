namespace AdvancedMergerToolkit {
	//what a LOD holds: the merged meshes of its level, a given object, or an impostor (not available at run-time)
	public enum EMergerLodType { GenerateMesh, SpecificObject, AmplifyImpostor }

	public enum EGridType { None, Divisions, FixedSize }

	//merge the materials now, or use the pre-baked material data (generated when invalid)
	public enum EMergerMaterialType { MergeMaterials, PreBakedData }

	//where the offset and scale of a texture come from: its own property, a list of properties, or another texture setting
	public enum EOffsetScaleTargetType { TextureProperty, ListOfProperties, RefMaterialTextureSettings }

	public enum ETexturePropertyType { MultiplyByColor, MultiplyByFloat, LerpToNormalMapDefault }

	//read by nothing
	public enum ETexturePropertyUsageType { }

	[System.Flags]
	public enum ETexturePropertyColorParameter { r = 1, g = 2, b = 4, a = 8 }

	//the blend modes of the Standard shader
	public enum MaterialBlendMode { Opaque, Cutout, Fade, Transparent }
}
