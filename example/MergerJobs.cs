// The merger scene's Mergers of one LOD that merge on start, as the inspector would have set them: "Atlas" merges its
// materials into one atlas material; "Baked Atlas" merges through pre-baked material data; "Character" merges the skinned
// meshes of a character onto its skeleton, "Character Copy" into a copy of it; "Lightmapped" keeps the lightmaps.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedMergerToolkit;

namespace Example
{
    public static partial class Scenes
    {
        static void MaterialMergers()
        {
            // textures of four quarters (bottom left, bottom right, top left, top right)
            Material bricks = new Material(Shader.Find("Standard")) { name = "Bricks", mainTexture = Quarters(32, Color.red, Color.yellow, Color.white, Color.black) };
            bricks.mainTextureScale = new Vector2(2, 1);
            bricks.mainTextureOffset = new Vector2(0.25f, 0);
            Material grass = new Material(Shader.Find("Standard")) { name = "Grass", color = new Color(1, 1, 0.5f), mainTexture = Quarters(32, Color.green, Color.cyan, Color.blue, Color.magenta) };
            grass.SetTexture("_BumpMap", Quarters(16, new Color(0.5f, 0.5f, 1), new Color(1, 0.5f, 0.5f), new Color(0.5f, 1, 0.5f), new Color(0, 0.5f, 0.5f)));
            Material paint = new Material(Shader.Find("Standard")) { name = "Paint", color = new Color(0.2f, 0.4f, 0.8f) };

            // the settings assets: an albedo atlas tinted by _Color and a normal map atlas, on one Standard material
            MergerMaterialTextureSettings albedo = ScriptableObject.CreateInstance<MergerMaterialTextureSettings>();
            albedo.targetName = "Albedo";
            albedo.properties = new List<string> { "_MainTex" };
            albedo.targetProperty = "_MainTex";
            albedo.textureSize = 256;
            albedo.defaultTextureColor = Color.white;
            albedo.propertiesToApply = new List<MergerMaterialTextureProperty> { new MergerMaterialTextureProperty { propertyName = new List<string> { "_Color" } } };
            MergerMaterialTextureSettings normal = ScriptableObject.CreateInstance<MergerMaterialTextureSettings>();
            normal.targetName = "Normal";
            normal.properties = new List<string> { "_BumpMap" };
            normal.targetProperty = "_BumpMap";
            normal.textureSize = 256;
            normal.isNormalMap = true;
            normal.defaultTextureColor = new Color(0.5f, 0.5f, 1);
            normal.propertiesToApply = new List<MergerMaterialTextureProperty>();
            MergerMaterialSettings settings = ScriptableObject.CreateInstance<MergerMaterialSettings>();
            settings.targetName = "Merged";
            settings.textures = new List<MergerMaterialTextureSettings> { albedo, normal };
            settings.shader = Shader.Find("Standard");

            Merger atlas = LodMerger("Atlas", new Vector3(0, 0, 20), new MergerMaterial { mergeMaterial = true, genericMaterial = settings });
            foreach (var (name, x, m) in new[] { ("Wall", -2f, bricks), ("Lawn", 0f, grass), ("Door", 2f, paint) })
                Piece(name, atlas.raw, new Vector3(x, 0, 0), m);

            // the baked data asset of these materials, generated when the first merge finds it empty
            MergerMaterialBakedData baked = ScriptableObject.CreateInstance<MergerMaterialBakedData>();
            baked.name = "Baked Materials";
            baked.genericMaterial = settings;
            baked.materials = new List<Material> { bricks, grass, paint };
            Merger prebaked = LodMerger("Baked Atlas", new Vector3(0, 0, 30), new MergerMaterial { mergeMaterial = true, materialMergerType = EMergerMaterialType.PreBakedData, genericMaterial = settings, bakedData = new List<MergerMaterialBakedData> { baked } });
            foreach (var (name, x, m) in new[] { ("Wall", -2f, bricks), ("Door", 2f, paint) })
                Piece(name, prebaked.raw, new Vector3(x, 0, 0), m);
        }

        static void SkinnedMergers()
        {
            foreach (var (name, x, duplicate) in new[] { ("Character", -20f, false), ("Character Copy", -30f, true) })
            {
                Merger m = LodMerger(name, new Vector3(x, 0, 0), null);
                m.mergeSkinnedMeshes = true;
                m.skinnedMeshesGenerateDuplicate = duplicate;
                // the character: a skeleton of hips, spine, head and arm; a body and a sleeve skinned to it; a hat on the head
                Material skin = new Material(Shader.Find("Standard")) { name = "Skin" };
                m.skinnedTargetSkeletonTransform = m.raw;
                Transform armature = Build.Object("Armature", m.raw).transform;
                Transform hips = Place(Build.Object("Hips", armature).transform, new Vector3(0, 1, 0));
                Transform spine = Place(Build.Object("Spine", hips).transform, new Vector3(0, 0.5f, 0));
                Transform head = Place(Build.Object("Head", spine).transform, new Vector3(0, 0.5f, 0));
                Transform arm = Place(Build.Object("Arm", spine).transform, new Vector3(0.5f, 0.3f, 0));
                Skin("Body", m.raw, new Vector3(0, 1.25f, 0), 1, skin, hips, spine);
                Skin("Sleeve", m.raw, new Vector3(0.75f, 1.8f, 0), 0.5f, skin, spine, arm);
                Shape(PrimitiveType.Cube, "Hat", head, new Vector3(0, 0.3f, 0), skin).transform.localScale = new Vector3(0.3f, 0.2f, 0.3f);
            }
        }

        static void LightmapMerger()
        {
            Merger m = LodMerger("Lightmapped", new Vector3(0, 0, -20), null);
            m.KeepLightmapReference = true;
            Material stone = new Material(Shader.Find("Standard")) { name = "Stone" };
            // the lightmaps and the parts of them that the baked scene gives the renderers; two objects not baked
            foreach (var (name, x, index, scaleOffset) in new[] { ("Baked A", -4f, 0, new Vector4(0.5f, 0.5f, 0, 0)), ("Baked B", -2f, 0, new Vector4(0.5f, 0.5f, 0.5f, 0.5f)),
                ("Baked C", 0f, 1, new Vector4(0.25f, 0.25f, 0.75f, 0)), ("Unbaked D", 2f, -1, new Vector4(1, 1, 0, 0)), ("Unbaked E", 4f, -1, new Vector4(1, 1, 0, 0)) })
            {
                MeshRenderer r = Piece(name, m.raw, new Vector3(x, 0, 0), stone);
                Mesh mesh = r.GetComponent<MeshFilter>().sharedMesh;
                mesh.uv2 = mesh.uv;
                r.lightmapIndex = index;
                r.lightmapScaleOffset = scaleOffset;
            }
        }

        // a Merger with its collections and one LOD (at 0 %: no LODGroup), merging on start
        static Merger LodMerger(string name, Vector3 position, MergerMaterial material)
        {
            GameObject g = Build.Object(name);
            g.transform.position = position;
            Merger m = g.AddComponent<Merger>();
            m.raw = Build.Object("Raw Collection", g.transform).transform;
            m.combined = Build.Object("Combined Collection", g.transform).transform;
            m.lods = new List<MergerLOD> { new MergerLOD { lodLevel = 0, mergerMaterial = material ?? new MergerMaterial() } };
            m.mergerGrid = new MergerGrid();
            m.skinnedMeshesExcludeGameObjects = new List<Transform>();
            m.autoMergeOnStart = true;
            return m;
        }

        // a tile of 4 × 4 vertices
        static MeshRenderer Piece(string name, Transform parent, Vector3 position, Material material)
        {
            GameObject g = Build.Object(name, parent, typeof(MeshFilter), typeof(MeshRenderer));
            Place(g.transform, position);
            g.GetComponent<MeshFilter>().sharedMesh = Tile(4);
            MeshRenderer r = g.GetComponent<MeshRenderer>();
            r.sharedMaterial = material;
            return r;
        }

        // a standing tile of 3 × 3 vertices skinned to two bones: its first row to the first, its middle row to both, its
        // last row to the second
        static void Skin(string name, Transform parent, Vector3 position, float size, Material material, params Transform[] bones)
        {
            GameObject g = Build.Object(name, parent);
            Place(g.transform, position, Vector3.one * size).localRotation = Quaternion.Euler(-90, 0, 0);
            SkinnedMeshRenderer r = g.AddComponent<SkinnedMeshRenderer>();
            Mesh mesh = Tile(3);
            mesh.boneWeights = Enumerable.Range(0, 9).Select(i => i < 3 ? new BoneWeight { weight0 = 1 } : i < 6 ? new BoneWeight { boneIndex1 = 1, weight0 = 0.5f, weight1 = 0.5f } : new BoneWeight { boneIndex0 = 1, weight0 = 1 }).ToArray();
            mesh.bindposes = bones.Select(b => b.worldToLocalMatrix * g.transform.localToWorldMatrix).ToArray();
            r.sharedMesh = mesh;
            r.bones = bones;
            r.sharedMaterial = material;
        }

        static Texture2D Quarters(int size, Color bottomLeft, Color bottomRight, Color topLeft, Color topRight)
        {
            Texture2D t = new Texture2D(size, size);
            int h = size / 2;
            t.SetPixels(Enumerable.Range(0, size * size).Select(i => i / size < h ? (i % size < h ? bottomLeft : bottomRight) : (i % size < h ? topLeft : topRight)).ToArray());
            t.Apply();
            return t;
        }
    }
}
