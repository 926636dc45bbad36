// Scene "merger" (8): a Merger of the Advanced Merger Toolkit with its raw collection (mesh objects under scaled parents
// sharing two materials, a LODGroup, an object left out, an object duplicated), its combined collection, two LODs and a
// grid of two divisions, as the inspector would have set them: it merges on start. Beside it, a Merger just added, and
// Mergers of one LOD that merge on start: "Atlas" merges its materials into one atlas material; "Baked Atlas" merges
// through pre-baked material data; "Character" merges the skinned meshes of a character onto it, "Character Copy" into a
// copy of it; "Lightmapped" keeps the lightmaps; "Fixed Grid" merges in cells of a fixed size; "Specific LOD" takes a
// tree with its own LODGroup as its second LOD.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedMergerToolkit;

namespace Example
{
    public static partial class Scenes
    {
        static void MergerScene()
        {
            // the project's Resources asset, holding the class's values
            Resources.Register("AdvancedMergerToolkit/Merger Global Options", ScriptableObject.CreateInstance<MergerGlobalOptions>());
            Material red = new Material(Shader.Find("Standard")) { name = "Red", color = Color.red };
            Material blue = new Material(Shader.Find("Standard")) { name = "Blue", color = Color.blue };

            GameObject main = Build.Object("Merger");
            main.transform.SetPositionAndRotation(new Vector3(5, 0, 0), Quaternion.Euler(0, 30, 0));
            Merger merger = main.AddComponent<Merger>();
            main.AddComponent<MergerBoundingBoxVisualizer>();
            Transform raw = merger.raw = Build.Object("Raw Collection", main.transform).transform;
            merger.combined = Build.Object("Combined Collection", main.transform).transform;
            merger.lods = new List<MergerLOD>
            {
                new MergerLOD { lodLevel = 0, lodPercentage = 50, mergerMaterial = new MergerMaterial() },
                new MergerLOD { lodLevel = 1, lodPercentage = 10, mergerMaterial = new MergerMaterial() }
            };
            merger.mergerGrid = new MergerGrid { gridType = EGridType.Divisions, gridDivisionsX = 2 };
            merger.cc_unityColliders = true;
            merger.cc_includeCustomComponents = true;
            merger.cc_colliders = true;
            merger.cc_specificComponents = new List<string> { "AdvancedMergerToolkit.MergerObject" };
            merger.AllowDuplicatedGameObjectsGeneration = true;
            merger.autoMergeOnStart = true;

            // two ground tiles of 40000 vertices: more than a mesh holds together
            Transform ground = Place(Build.Object("Ground", raw).transform, Vector3.zero, new Vector3(2, 1, 2));
            Mesh tile = Tile(200);
            foreach (var (name, x) in new[] { ("Tile A", -1.5f), ("Tile B", -0.5f) })
            {
                GameObject t = Build.Object(name, ground, typeof(MeshFilter), typeof(MeshRenderer), typeof(MeshCollider));
                Place(t.transform, new Vector3(x, 0, 0));
                t.GetComponent<MeshFilter>().sharedMesh = t.GetComponent<MeshCollider>().sharedMesh = tile;
                t.GetComponent<MeshRenderer>().sharedMaterial = blue;
            }
            Transform houses = Place(Build.Object("Houses", raw).transform, new Vector3(3, 0, 0), new Vector3(1, 2, 1));
            houses.localRotation = Quaternion.Euler(0, 45, 0);
            Shape(PrimitiveType.Cube, "House 1", houses, new Vector3(0, 0.5f, 0), red);
            Shape(PrimitiveType.Cube, "House 2", houses, new Vector3(1, 0.5f, 1), red);

            GameObject tower = Build.Object("Tower", raw);
            Place(tower.transform, new Vector3(-3, 0, 2));
            tower.AddComponent<LODGroup>().SetLODs(new[]
            {
                new LOD(0.5f, new[] { Shape(PrimitiveType.Sphere, "Tower High", tower.transform, Vector3.zero, red) }),
                new LOD(0.1f, new[] { Shape(PrimitiveType.Cube, "Tower Low", tower.transform, Vector3.zero, red) })
            });

            // a cube whose first three faces are red and the others blue
            MeshRenderer twoTone = Shape(PrimitiveType.Cube, "Two Tone", raw, new Vector3(4, 0.5f, -2), red);
            Mesh cube = twoTone.GetComponent<MeshFilter>().sharedMesh;
            Mesh split = new Mesh { name = "Two Tone", vertices = cube.vertices, normals = cube.normals, tangents = cube.tangents, uv = cube.uv, subMeshCount = 2 };
            split.SetTriangles(cube.triangles.Take(18).ToArray(), 0);
            split.SetTriangles(cube.triangles.Skip(18).ToArray(), 1);
            twoTone.GetComponent<MeshFilter>().sharedMesh = split;
            twoTone.sharedMaterials = new[] { red, blue };

            Shape(PrimitiveType.Cube, "Crate", raw, new Vector3(0, 0.5f, 3), blue).gameObject.AddComponent<MergerObject>().excludeGameObjectFromMerger = true;
            GameObject lamp = Shape(PrimitiveType.Capsule, "Lamp", raw, new Vector3(-1, 1, -3), red).gameObject;
            lamp.AddComponent<MergerObject>().generateDuplicatedGameObject = true;
            lamp.AddComponent<Rigidbody>().isKinematic = true;

            // a Merger as adding it in the editor leaves it, before its Setup
            Merger added = Build.Object("New Merger").AddComponent<Merger>();
            added.lods = new List<MergerLOD> { new MergerLOD { lodLevel = 0, mergerMaterial = new MergerMaterial() } };
            added.mergerGrid = new MergerGrid();

            MaterialMergers();
            SkinnedMergers();
            LightmapMerger();
            GridAndLodMergers();
        }

        static Transform Place(Transform t, Vector3 position, Vector3? scale = null)
        {
            t.localPosition = position;
            t.localScale = scale ?? Vector3.one;
            return t;
        }

        static MeshRenderer Shape(PrimitiveType type, string name, Transform parent, Vector3 position, Material material)
        {
            GameObject g = GameObject.CreatePrimitive(type);
            g.name = name;
            g.transform.SetParent(parent, false);
            Place(g.transform, position);
            MeshRenderer r = g.GetComponent<MeshRenderer>();
            r.sharedMaterial = material;
            return r;
        }

        // a flat square of n × n vertices, one unit wide
        static Mesh Tile(int n)
        {
            List<Vector3> v = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            for (int i = 0; i < n; i++)
                for (int j = 0; j < n; j++)
                {
                    v.Add(new Vector3(j / (n - 1f) - 0.5f, 0, i / (n - 1f) - 0.5f));
                    uv.Add(new Vector2(j / (n - 1f), i / (n - 1f)));
                    if (i > 0 && j > 0) t.AddRange(new[] { v.Count - n - 2, v.Count - 1, v.Count - n - 1, v.Count - n - 2, v.Count - 2, v.Count - 1 });
                }
            Mesh m = new Mesh { name = "Tile" };
            m.SetVertices(v);
            m.SetNormals(Enumerable.Repeat(Vector3.up, v.Count).ToList());
            m.SetTangents(Enumerable.Repeat(new Vector4(1, 0, 0, 1), v.Count).ToList());
            m.SetUVs(0, uv);
            m.SetTriangles(t, 0);
            return m;
        }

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

        static void GridAndLodMergers()
        {
            Material wood = new Material(Shader.Find("Standard")) { name = "Wood" };
            // cells of 4 × 10 × 4 from the lowest corner of the planks: two planks in the first, one in the second
            Merger grid = LodMerger("Fixed Grid", new Vector3(20, 0, 0), null);
            grid.mergerGrid = new MergerGrid { gridType = EGridType.FixedSize, gridWorldSize = new Vector3(4, 10, 4) };
            foreach (var (name, x) in new[] { ("Plank A", -3f), ("Plank B", -1f), ("Plank C", 3f) })
                Piece(name, grid.raw, new Vector3(x, 0, 0), wood);

            // the field and the tree merged as the first LOD; the tree, at its own level of that LOD, as the second
            Merger specific = LodMerger("Specific LOD", new Vector3(30, 0, 0), null);
            Piece("Field", specific.raw, Vector3.zero, wood);
            GameObject tree = Build.Object("Tree", specific.raw);
            Place(tree.transform, new Vector3(2, 0, 0));
            tree.AddComponent<LODGroup>().SetLODs(new[]
            {
                new LOD(0.5f, new[] { Shape(PrimitiveType.Sphere, "Tree High", tree.transform, Vector3.zero, wood) }),
                new LOD(0.1f, new[] { Shape(PrimitiveType.Cube, "Tree Low", tree.transform, Vector3.zero, wood) })
            });
            specific.lods[0].lodPercentage = 50;
            specific.lods.Add(new MergerLOD { lodLevel = 1, lodPercentage = 10, lodType = EMergerLodType.SpecificObject, so_SpecificLodObject = tree, mergerMaterial = new MergerMaterial() });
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
