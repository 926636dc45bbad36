// Scene "merger" (8): a Merger of the Advanced Merger Toolkit with its raw collection (mesh objects under scaled parents
// sharing two materials, a LODGroup, an object left out, an object duplicated), its combined collection, two LODs and a
// grid of two divisions, as the inspector would have set them: it merges on start. Beside it, a Merger just added.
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
    }
}
