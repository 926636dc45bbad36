using System.Collections.Generic;
using System.Linq;
using AdvancedMergerToolkit;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The merger scene merges on start: two grid cells (x below and above the middle of the objects), two LODs.
    public class MergerToolkit
    {
        const string Main = "Merger/Combined Collection/Merger";
        static Merger merger { get { return Run.Find("Merger").GetComponent<Merger>(); } }
        static Transform raw(string name) { return merger.raw.GetComponentsInChildren<Transform>(true).First(t => t.name == name); }
        static MeshFilter[] leaves(string path) { return Run.Find(path).GetComponentsInChildren<MeshFilter>(true); }
        static int vertices(string path) { return leaves(path).Sum(f => f.sharedMesh.vertexCount); }

        // the world positions of the vertices that the submeshes of these objects with this material use (all: null)
        static List<Vector3> sources(Material material, params string[] names)
        {
            List<Vector3> r = new List<Vector3>();
            foreach (string n in names)
            {
                MeshRenderer m = raw(n).GetComponent<MeshRenderer>();
                Mesh mesh = m.GetComponent<MeshFilter>().sharedMesh;
                Vector3[] vs = mesh.vertices;
                Matrix4x4 world = m.transform.localToWorldMatrix;
                for (int s = 0; s < mesh.subMeshCount; s++)
                    if (material == null || m.sharedMaterials[s] == material)
                        r.AddRange(mesh.GetTriangles(s).Distinct().Select(i => world.MultiplyPoint3x4(vs[i])));
            }
            return r;
        }
        static List<Vector3> merged(IEnumerable<MeshFilter> fs)
        {
            return fs.SelectMany(f => { Matrix4x4 world = f.transform.localToWorldMatrix; return f.sharedMesh.vertices.Select(v => world.MultiplyPoint3x4(v)); }).ToList();
        }
        // same number of points, same box, same centre
        static void SameCloud(List<Vector3> expected, List<Vector3> actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            Near(expected.Aggregate(Vector3.Min), actual.Aggregate(Vector3.Min));
            Near(expected.Aggregate(Vector3.Max), actual.Aggregate(Vector3.Max));
            Near(expected.Aggregate((a, b) => a + b) / expected.Count, actual.Aggregate((a, b) => a + b) / actual.Count);
        }
        static void Near(Vector3 a, Vector3 b) { Assert.True((a - b).magnitude < 1e-3f, a + " != " + b); }

        [Fact]
        public void M1_each_material_of_a_cell_is_one_mesh_in_place_split_at_the_vertex_limit()
        {
            new Run("merger");
            Assert.False(merger.raw.gameObject.activeSelf);
            Assert.True(merger.combined.gameObject.activeSelf);
            MeshFilter[] cell0 = leaves(Main + "/Merger_0/Merger_0_0");
            // the two blue tiles (40000 vertices each) do not fit one mesh
            Assert.Equal(new[] { "Merger_0_0_Blue_0_0_0", "Merger_0_0_Blue_0_0_1", "Merger_0_0_Red_1_0_0" }, cell0.Select(f => f.name));
            Assert.Equal(new[] { 40000, 40000 }, cell0.Take(2).Select(f => f.sharedMesh.vertexCount));
            Assert.All(cell0, f => Assert.Equal("Mesh_" + f.name, f.sharedMesh.name));
            Material red = raw("Lamp").GetComponent<MeshRenderer>().sharedMaterial, blue = raw("Crate").GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal(new[] { blue, blue, red }, cell0.Select(f => f.GetComponent<MeshRenderer>().sharedMaterial));

            List<MeshFilter> lod0 = cell0.Concat(leaves(Main + "/Merger_1/Merger_1_0")).ToList();
            string[] all = { "Tile A", "Tile B", "House 1", "House 2", "Tower High", "Two Tone", "Lamp" };
            foreach (Material m in new[] { red, blue })
                SameCloud(sources(m, all), merged(lod0.Where(f => f.GetComponent<MeshRenderer>().sharedMaterial == m)));
        }

        [Fact]
        public void M4_a_lodgroup_holds_each_lod_with_its_renderers_and_a_specific_object_lod()
        {
            Run run = new Run("merger");
            LODGroup group = Run.Find(Main + "/Merger_0").GetComponent<LODGroup>();
            LOD[] lods = group.GetLODs();
            Assert.Equal(new[] { 0.5f, 0.1f }, lods.Select(l => l.screenRelativeTransitionHeight));
            for (int i = 0; i < 2; i++)
                Assert.Equal(Run.Find(Main + "/Merger_0/Merger_0_" + i).GetComponentsInChildren<Renderer>(), lods[i].renderers);
            // the LODGroup of the tower gives its high mesh to the first LOD and its low one to the second
            Material red = raw("Lamp").GetComponent<MeshRenderer>().sharedMaterial;
            SameCloud(sources(red, "Tower High", "Lamp"), merged(leaves(Main + "/Merger_0/Merger_0_0").Where(f => f.name.Contains("Red"))));
            SameCloud(sources(red, "Tower Low", "Lamp"), merged(leaves(Main + "/Merger_0/Merger_0_1").Where(f => f.name.Contains("Red"))));

            // the tower as a third LOD: its own LODGroup keeps only its level for that LOD (its last)
            merger.mergerGrid.gridType = EGridType.None;
            run.Do("call Merger Merger AddNewLOD");
            merger.lods[2].lodType = EMergerLodType.SpecificObject;
            merger.lods[2].so_SpecificLodObject = raw("Tower").gameObject;
            run.Do("call Merger Merger GenerateFinalObject false", "frames 1");
            lods = Run.Find(Main).GetComponent<LODGroup>().GetLODs();
            Assert.Equal(3, lods.Length);
            Transform tower = Run.Find(Main + "/Merger_0_2/Tower(Clone)").transform;
            Assert.Equal("Tower Low", Assert.Single(tower.Cast<Transform>()).name);
            Assert.Null(tower.GetComponent<LODGroup>());
            Assert.Equal(tower.GetComponentInChildren<Renderer>(), Assert.Single(lods[2].renderers, r => r != null));
            Near(raw("Tower").position, tower.position);
        }

        [Fact]
        public void M5_a_grid_by_divisions_or_by_fixed_size_merges_each_cell_on_its_own()
        {
            Run run = new Run("merger");
            Assert.Equal(new[] { "Merger_0", "Merger_1", "Custom Components", "Cloned GameObjects" }, Run.Find(Main).transform.Cast<Transform>().Select(t => t.name));
            SameCloud(sources(null, "Tile A", "Tile B", "Tower High", "Lamp"), merged(leaves(Main + "/Merger_0/Merger_0_0")));
            SameCloud(sources(null, "House 1", "House 2", "Two Tone"), merged(leaves(Main + "/Merger_1/Merger_1_0")));

            // cells of 4 × 10 × 4 from the lowest corner of the objects: x from -3, z from -3
            merger.mergerGrid.gridType = EGridType.FixedSize;
            merger.mergerGrid.gridWorldSize = new Vector3(4, 10, 4);
            run.Do("call Merger Merger GenerateFinalObject false", "frames 1");
            Assert.Equal(3, Run.Find(Main).transform.Cast<Transform>().Count(t => t.name.StartsWith("Merger_")));
            SameCloud(sources(null, "Tile A", "Tile B", "Lamp"), merged(leaves(Main + "/Merger_0/Merger_0_0")));
            SameCloud(sources(null, "Tower High"), merged(leaves(Main + "/Merger_1/Merger_1_0")));
            SameCloud(sources(null, "House 1", "House 2", "Two Tone"), merged(leaves(Main + "/Merger_2/Merger_2_0")));
        }

        [Fact]
        public void M7_colliders_custom_components_duplicated_and_excluded_objects()
        {
            Run run = new Run("merger");
            run.Do("frames 1");
            foreach (var (cell, names) in new[] { ("Merger_0", "Tower High, Tower Low, Lamp, Tile A, Tile B"), ("Merger_1", "Two Tone, House 1, House 2") })
            {
                Collider[] colliders = Run.Find(Main + "/" + cell + "/Colliders").GetComponentsInChildren<Collider>();
                Assert.Equal(names, string.Join(", ", colliders.Select(c => c.name)));
                foreach (Collider c in colliders)
                {
                    Assert.Equal(raw(c.name).GetComponent<Collider>().GetType(), c.GetType());
                    Near(raw(c.name).GetComponent<Collider>().bounds.center, c.bounds.center);
                    Near(raw(c.name).GetComponent<Collider>().bounds.size, c.bounds.size);
                }
            }
            // a copy of the raw collection without renderers, meshes, LODs, colliders and the merger's marks
            GameObject custom = Run.Find(Main + "/Custom Components");
            Assert.Equal(new[] { typeof(Transform), typeof(Rigidbody) }, custom.GetComponentsInChildren<Component>(true).Select(c => c.GetType()).Distinct());
            Near(raw("Lamp").position, custom.transform.Find("Lamp").position);
            // the lamp is cloned whole where it stands, without its mark
            GameObject lamp = Run.Find(Main + "/Cloned GameObjects/Lamp");
            Near(raw("Lamp").position, lamp.transform.position);
            Assert.NotNull(lamp.GetComponent<MeshRenderer>());
            Assert.Null(lamp.GetComponent<MergerObject>());
            // the crate is merged nowhere
            Vector3 crate = raw("Crate").position;
            Assert.DoesNotContain(merged(Run.Find(Main).GetComponentsInChildren<MeshFilter>().Where(f => f.name.Contains("Blue"))), v => (v - crate).magnitude < 0.9f);
        }

        [Fact]
        public void M9_raw_and_combined_are_shown_and_deleted()
        {
            Run run = new Run("merger");
            run.Do("call Merger Merger ShowAllRawCollections");
            Assert.True(merger.raw.gameObject.activeSelf);
            Assert.False(merger.combined.gameObject.activeSelf);
            run.Do("call Merger Merger ShowAllCombinedCollections");
            Assert.False(merger.raw.gameObject.activeSelf);
            Assert.True(merger.combined.gameObject.activeSelf);
            run.Do("call Merger Merger SetOriginalObjectsEnabled true");
            Assert.True(merger.raw.gameObject.activeSelf);
            run.Do("call Merger Merger DestroyCombinedCollection", "call Merger Merger DestroyRawCollection", "frames 1");
            Assert.Equal(0, merger.combined.childCount);
            Assert.Equal(0, merger.raw.childCount);
        }

        [Fact]
        public void M9_setup_of_a_fresh_merger_gives_it_collections_to_merge()
        {
            Run run = new Run("merger");
            Assert.Equal("False\n", run.Do("call \"New Merger\" Merger IsValid true"));
            Assert.Equal("Merger / Raw and Combined GameObjects are not valid", Merger.ErrorMessage);
            Assert.Equal("True\n", run.Do("call \"New Merger\" Merger Setup", "call \"New Merger\" Merger IsValid true"));
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.SetParent(Run.Find("New Merger/Raw Collection").transform);
            run.Do("call \"New Merger\" Merger GenerateFinalObject false");
            // one LOD at 0 %: no LODGroup
            MeshFilter leaf = Assert.Single(leaves("New Merger/Combined Collection/New Merger"));
            Assert.Equal("New Merger_0_0_Default-Material_0_0_0", leaf.name);
            Assert.Null(Run.Find("New Merger/Combined Collection/New Merger").GetComponent<LODGroup>());
        }

        [Theory]
        [InlineData("raw", "Merger / Raw is not valid")]
        [InlineData("grid", "Merger LOD / Grid does not support Specific Object LOD Type")]
        [InlineData("specific", "Merger LOD / Specific Object is not assigned")]
        [InlineData("ignore", "Merger LOD / A Material in 'Materials To Ignore' is NULL")]
        [InlineData("impostor", "Merger LOD / Amplify Impostor can't be used at run-time")]
        public void M9_an_invalid_setup_refuses_to_merge_with_its_message(string fault, string message)
        {
            Run run = new Run("merger");
            Transform generated = merger.combined.GetChild(0);
            switch (fault)
            {
                case "raw": merger.raw.SetParent(null); break;
                case "grid": merger.lods[1].lodType = EMergerLodType.SpecificObject; merger.lods[1].so_SpecificLodObject = generated.gameObject; break;
                case "specific": merger.mergerGrid.gridType = EGridType.None; merger.lods[1].lodType = EMergerLodType.SpecificObject; break;
                case "ignore": merger.lods[0].materialsToIgnore = new List<Material> { null }; break;
                case "impostor": merger.lods[1].lodType = EMergerLodType.AmplifyImpostor; break;
            }
            run.Do("call Merger Merger Start", "frames 1");
            Assert.Equal(message, Merger.ErrorMessage);
            Assert.Contains((LogType.Error, message), Debug.logs);
            Assert.True(generated != null && generated == merger.combined.GetChild(0));
        }

        [Fact]
        public void M9_lod_statistics_count_what_each_lod_merges()
        {
            Run run = new Run("merger");
            run.Do("call Merger Merger UpdateLODStats");
            for (int i = 0; i < 2; i++)
            {
                MeshFilter[] lod = leaves(Main + "/Merger_0/Merger_0_" + i).Concat(leaves(Main + "/Merger_1/Merger_1_" + i)).ToArray();
                Assert.Equal(lod.Sum(f => f.sharedMesh.vertexCount), merger.lods[i].numberVerticesInLod);
                Assert.Equal(lod.Sum(f => f.sharedMesh.triangles.Length / 3), merger.lods[i].numberFacesInLod);
            }
        }

        [Fact]
        public void M9_the_bounding_box_previews_the_first_grid_cell()
        {
            Run run = new Run("merger");
            run.Do("call Merger MergerBoundingBoxVisualizer SetupBoundingBoxMeshRender", "call Merger MergerBoundingBoxVisualizer UpdateBoundingBox");
            // the objects' positions in the raw collection go from (-3, 0, -3) to (3 + √2, 1, 3): two cells along x
            Transform box = Run.Find("Merger/Bounding Box").transform;
            float cell = (6 + Mathf.Sqrt(2)) / 2;
            Near(new Vector3(cell, 1, 6), box.localScale);
            Near(new Vector3(-3 + cell / 2, 0.5f, 0), box.localPosition);
            Assert.False(box.gameObject.activeSelf);
        }
    }
}
