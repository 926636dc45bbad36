using System.Collections.Generic;
using System.Linq;
using AdvancedMergerToolkit;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    // The merger scene merges on start: two grid cells (x below and above the middle of the objects), two LODs.
    public class MergerToolkit
    {
        const string Main = "Merger/Combined Collection/Merger";
        static Merger merger { get { return Run.Find("Merger").GetComponent<Merger>(); } }
        // an object of a raw collection, the main Merger's first
        static Transform raw(string name) { return Object.FindObjectsOfType<Merger>().Where(m => m.raw).SelectMany(m => m.raw.GetComponentsInChildren<Transform>(true)).First(t => t.name == name); }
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
            Run run = new Run("merger");
            // Merged on start: raw hidden, combined shown.
            Assert.False(merger.raw.gameObject.activeSelf);
            Assert.True(merger.combined.gameObject.activeSelf);
            MeshFilter[] cell0 = leaves(Main + "/Merger_0/Merger_0_0");
            // the two blue tiles (40000 vertices each) do not fit one mesh
            Assert.Equal(new[] { "Merger_0_0_Blue_0_0_0", "Merger_0_0_Blue_0_0_1", "Merger_0_0_Red_1_0_0" }, cell0.Select(f => f.name));
            // The two tiles hold 80000 vertices together, so they become two meshes.
            Assert.Equal(new[] { 40000, 40000 }, cell0.Take(2).Select(f => f.sharedMesh.vertexCount));
            Assert.All(cell0, f => Assert.Equal("Mesh_" + f.name, f.sharedMesh.name));
            Material red = raw("Lamp").GetComponent<MeshRenderer>().sharedMaterial, blue = raw("Crate").GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal(new[] { blue, blue, red }, cell0.Select(f => f.GetComponent<MeshRenderer>().sharedMaterial));

            // LOD 0 of both cells.
            List<MeshFilter> lod0 = cell0.Concat(leaves(Main + "/Merger_1/Merger_1_0")).ToList();
            string[] all = { "Tile A", "Tile B", "House 1", "House 2", "Tower High", "Two Tone", "Lamp" };
            foreach (Material m in new[] { red, blue })
                SameCloud(sources(m, all), merged(lod0.Where(f => f.GetComponent<MeshRenderer>().sharedMaterial == m)));

            // a fresh Merger merging a mesh of vertices and triangles alone (no normals, no tangents)
            run.Do("call \"New Merger\" Merger Setup");
            GameObject bare = Build.Object("Bare", Run.Find("New Merger/Raw Collection").transform, typeof(MeshFilter), typeof(MeshRenderer));
            // Vertices and triangles alone, with no normals or tangents to carry.
            bare.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { Vector3.zero, Vector3.right, Vector3.up }, triangles = new[] { 0, 1, 2 } };
            bare.GetComponent<MeshRenderer>().sharedMaterial = red;
            run.Do("call \"New Merger\" Merger GenerateFinalObject false");
            SameCloud(sources(null, "Bare"), merged(leaves("New Merger/Combined Collection/New Merger")));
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

            // "Specific LOD", merged again: its tree as its second LOD keeps only its own level for that LOD
            run.Do("call \"Specific LOD\" Merger GenerateFinalObject false", "frames 1");
            const string specific = "Specific LOD/Combined Collection/Specific LOD";
            lods = Run.Find(specific).GetComponent<LODGroup>().GetLODs();
            Assert.Equal(2, lods.Length);
            Transform tree = Run.Find(specific + "/Specific LOD_0_1/Tree(Clone)").transform;
            // The tree's copy keeps only its low level, and its LODGroup goes.
            Assert.Equal("Tree Low", Assert.Single(tree.Cast<Transform>()).name);
            Assert.Null(tree.GetComponent<LODGroup>());
            // LOD 1's renderers may include nulls; exactly one is real.
            Assert.Equal(tree.GetComponentInChildren<Renderer>(), Assert.Single(lods[1].renderers, r => r != null));
            Near(raw("Tree").position, tree.position);

            // a LOD added before the only one takes its distance; the old one goes halfway to the end
            Merger added = mergerOf("New Merger");
            added.lods[0].lodPercentage = 60;
            run.Do("call \"New Merger\" Merger AddNewLODBeforeIndex 0");
            // The new LOD takes 60, and the old one goes halfway from 60 to 0: 30.
            Assert.Equal(new[] { 60f, 30f }, added.lods.Select(l => l.lodPercentage));

            // "Atlas" with its atlas on a second LOD: the lawn, whose LODGroup has one level, is packed with its last one
            Merger atlas = mergerOf("Atlas");
            // The existing LOD becomes the second one, at 10.
            atlas.lods.Insert(0, new MergerLOD { lodPercentage = 50, mergerMaterial = new MergerMaterial() });
            atlas.lods[1].lodPercentage = 10;
            GameObject lawn = Run.Find("Atlas/Raw Collection/Lawn");
            // A single-level LODGroup, so packing for LOD 1 has to use that last level.
            lawn.AddComponent<LODGroup>().SetLODs(new[] { new LOD(0.5f, new Renderer[] { lawn.GetComponent<MeshRenderer>() }) });
            run.Do("call Atlas Merger GenerateFinalObject false", "frames 1");
            MeshFilter leaf = Assert.Single(leaves("Atlas/Combined Collection/Atlas/Atlas_0_1"));
            Assert.Equal("Merged", leaf.GetComponent<MeshRenderer>().sharedMaterial.name);
            // The same 48 vertices as the atlas merged with one LOD.
            Assert.Equal(48, leaf.sharedMesh.vertexCount);
        }

        [Fact]
        public void M5_a_grid_by_divisions_or_by_fixed_size_merges_each_cell_on_its_own()
        {
            Run run = new Run("merger");
            // Both cells first, then the custom components and the clones.
            Assert.Equal(new[] { "Merger_0", "Merger_1", "Custom Components", "Cloned GameObjects" }, Run.Find(Main).transform.Cast<Transform>().Select(t => t.name));
            SameCloud(sources(null, "Tile A", "Tile B", "Tower High", "Lamp"), merged(leaves(Main + "/Merger_0/Merger_0_0")));
            SameCloud(sources(null, "House 1", "House 2", "Two Tone"), merged(leaves(Main + "/Merger_1/Merger_1_0")));

            // "Fixed Grid", merged again: cells of 4 × 10 × 4 from the lowest corner of its planks
            run.Do("call \"Fixed Grid\" Merger GenerateFinalObject false", "frames 1");
            const string grid = "Fixed Grid/Combined Collection/Fixed Grid";
            Assert.Equal(new[] { "Fixed Grid_0", "Fixed Grid_1" }, Run.Find(grid).transform.Cast<Transform>().Select(t => t.name));
            SameCloud(sources(null, "Plank A", "Plank B"), merged(leaves(grid + "/Fixed Grid_0/Fixed Grid_0_0")));
            SameCloud(sources(null, "Plank C"), merged(leaves(grid + "/Fixed Grid_1/Fixed Grid_1_0")));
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
            // Only Transform and Rigidbody survive in the copy.
            Assert.Equal(new[] { typeof(Transform), typeof(Rigidbody) }, custom.GetComponentsInChildren<Component>(true).Select(c => c.GetType()).Distinct());
            Near(raw("Lamp").position, custom.transform.Find("Lamp").position);
            // the lamp is cloned whole where it stands, without its mark
            GameObject lamp = Run.Find(Main + "/Cloned GameObjects/Lamp");
            Near(raw("Lamp").position, lamp.transform.position);
            Assert.NotNull(lamp.GetComponent<MeshRenderer>());
            // The clone loses the MergerObject mark but keeps its renderer.
            Assert.Null(lamp.GetComponent<MergerObject>());
            // the crate is merged nowhere
            Vector3 crate = raw("Crate").position;
            // No blue vertex lies within 0.9 of the crate.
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
            // Unity destroys objects at the end of the frame, so the counts are read a frame
            // later.
            run.Do("call Merger Merger DestroyCombinedCollection", "call Merger Merger DestroyRawCollection", "frames 1");
            Assert.Equal(0, merger.combined.childCount);
            Assert.Equal(0, merger.raw.childCount);

            // the character, deleting its raw meshes on start: its parts lose their renderers, the merged mesh keeps its own
            mergerOf("Character").autoDeleteRawCollectionOnStart = true;
            // Start called again so the flag set above takes effect.
            run.Do("call Character Merger Start", "frames 1");
            // Only the merged skinned renderer remains under the character.
            Assert.Equal("mergerSM_Character_0_0_Skin_0_0_0", Assert.Single(Run.Find("Character").GetComponentsInChildren<Renderer>(true)).name);
        }

        [Fact]
        public void M9_setup_of_a_fresh_merger_gives_it_collections_to_merge()
        {
            Run run = new Run("merger");
            // Before Setup it has no raw and combined collections.
            Assert.Equal("False\n", run.Do("call \"New Merger\" Merger IsValid true"));
            Assert.Equal("Merger / Raw and Combined GameObjects are not valid", Merger.ErrorMessage);
            Assert.Equal("True\n", run.Do("call \"New Merger\" Merger Setup", "call \"New Merger\" Merger IsValid true"));
            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.SetParent(Run.Find("New Merger/Raw Collection").transform);
            run.Do("call \"New Merger\" Merger GenerateFinalObject false");
            // one LOD at 0 %: no LODGroup
            MeshFilter leaf = Assert.Single(leaves("New Merger/Combined Collection/New Merger"));
            // The primitive's material is Default-Material.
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
            // The result of the merge on start.
            Transform generated = merger.combined.GetChild(0);
            switch (fault)
            {
                case "raw": merger.raw.SetParent(null); break;
                case "grid": merger.lods[1].lodType = EMergerLodType.SpecificObject; merger.lods[1].so_SpecificLodObject = generated.gameObject; break;
                // Without a grid, but with no object assigned.
                case "specific": merger.mergerGrid.gridType = EGridType.None; merger.lods[1].lodType = EMergerLodType.SpecificObject; break;
                case "ignore": merger.lods[0].materialsToIgnore = new List<Material> { null }; break;
                case "impostor": merger.lods[1].lodType = EMergerLodType.AmplifyImpostor; break;
            }
            run.Do("call Merger Merger Start", "frames 1");
            Assert.Equal(message, Merger.ErrorMessage);
            Assert.Contains((LogType.Error, message), Debug.logs);
            // A refused merge neither destroys nor replaces the previous result.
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
                // Each face is three triangle indices.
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
            // The raw objects span 6 + √2 ≈ 7.41 along x; half of it is one cell, ≈ 3.71.
            float cell = (6 + Mathf.Sqrt(2)) / 2;
            Near(new Vector3(cell, 1, 6), box.localScale);
            // The first cell's centre: -3 + 1.85 ≈ -1.15 in x, halfway up in y and mid-depth in z.
            Near(new Vector3(-3 + cell / 2, 0.5f, 0), box.localPosition);
            Assert.False(box.gameObject.activeSelf);
        }

        // the Mergers of one LOD beside it
        static Merger mergerOf(string name) { return Run.Find(name).GetComponent<Merger>(); }
        static Vector3 world(Component c, Vector3 v) { return c.transform.localToWorldMatrix.MultiplyPoint3x4(v); }
        // the index of the one vertex of the merged mesh at this world position
        static int vertexAt(MeshFilter merged, Vector3 position)
        {
            Vector3[] vs = merged.sharedMesh.vertices;
            // Single: exactly one merged vertex may lie within 1e-3 of the position, or this
            // throws.
            return Enumerable.Range(0, vs.Length).Single(i => (world(merged, vs[i]) - position).magnitude < 1e-3f);
        }
        /// <summary>
        /// The four channel differences summed must stay under 0.03.
        /// </summary>
        static void SameColor(Color a, Color b) { Assert.True(Mathf.Abs(a.r - b.r) + Mathf.Abs(a.g - b.g) + Mathf.Abs(a.b - b.b) + Mathf.Abs(a.a - b.a) < 0.03f, a + " != " + b); }

        [Fact]
        public void M2_the_textures_are_packed_into_an_atlas_per_setting_on_one_material_and_the_uvs_sample_them_there()
        {
            Run run = new Run("merger");
            MeshFilter leaf = Assert.Single(leaves("Atlas/Combined Collection/Atlas"));
            Material merged = leaf.GetComponent<MeshRenderer>().sharedMaterial;
            Assert.Equal("Merged", merged.name);
            Texture2D albedo = (Texture2D)merged.GetTexture("_MainTex"), normal = (Texture2D)merged.GetTexture("_BumpMap");
            Assert.Equal(new[] { "Merged_Albedo", "Merged_Normal" }, new[] { albedo.name, normal.name });
            Vector2[] uv = leaf.sharedMesh.uv;
            // each piece's texture (tiled and offset as its material shows it, tinted by its colour; a plain colour for
            // the door) and normal map (flat without one) where its inner vertices now sample the atlases
            foreach (string name in new[] { "Wall", "Lawn", "Door" })
            {
                MeshFilter source = Run.Find("Atlas/Raw Collection/" + name).GetComponent<MeshFilter>();
                Material m = source.GetComponent<MeshRenderer>().sharedMaterial;
                Texture2D texture = (Texture2D)m.mainTexture, bump = (Texture2D)m.GetTexture("_BumpMap");
                Vector3[] vs = source.sharedMesh.vertices;
                Vector2[] su = source.sharedMesh.uv;
                // Uvs on whole numbers lie on a texture's edge, where a bilinear sample can mix in
                // the neighbour's pixels in the atlas, so only inner vertices are compared.
                foreach (int i in Enumerable.Range(0, vs.Length).Where(i => su[i].x % 1 != 0 && su[i].y % 1 != 0))
                {
                    Vector2 at = uv[vertexAt(leaf, world(source, vs[i]))];
                    // Scale and offset applied: su (0.25, 0.5) with scale (2, 2) and offset (0.1,
                    // 0) gives (0.6, 1).
                    Vector2 tiled = Vector2.Scale(su[i], m.mainTextureScale) + m.mainTextureOffset;
                    // Without a texture the albedo is the material colour; with one, the sample is
                    // tinted by it.
                    SameColor(texture == null ? m.color : texture.GetPixelBilinear(tiled.x, tiled.y) * m.color, albedo.GetPixelBilinear(at.x, at.y));
                    // A missing normal map counts as flat (0.5, 0.5, 1); the normal map is sampled
                    // at the untiled uv.
                    SameColor(bump == null ? new Color(0.5f, 0.5f, 1) : bump.GetPixelBilinear(su[i].x, su[i].y), normal.GetPixelBilinear(at.x, at.y));
                }
            }

            // with out-of-bounds uvs reckoned and a second LOD, the door's uvs tiled twice: each LOD merges each piece once
            Merger atlas = mergerOf("Atlas");
            atlas.calculateForOutOfBoundsUvs = true;
            atlas.lods[0].lodPercentage = 50;
            atlas.lods.Add(new MergerLOD { lodPercentage = 10, mergerMaterial = new MergerMaterial() });
            Mesh door = Run.Find("Atlas/Raw Collection/Door").GetComponent<MeshFilter>().sharedMesh;
            // Doubled uvs run out of [0, 1] and need calculateForOutOfBoundsUvs.
            door.uv = door.uv.Select(u => u * 2).ToArray();
            run.Do("call Atlas Merger GenerateFinalObject false", "frames 1");
            for (int i = 0; i < 2; i++)
                Assert.Equal(48, vertices("Atlas/Combined Collection/Atlas/Atlas_0_" + i));
        }

        [Fact]
        public void M3_the_baked_material_data_of_the_first_merge_gives_the_next_one_the_same_material_and_rects()
        {
            Run run = new Run("merger");
            MergerMaterialBakedData baked = mergerOf("Baked Atlas").lods[0].mergerMaterial.bakedData[0];
            List<MergerMaterialObjectsLink> links = baked.savedLinkedData;
            Assert.Equal(new[] { "Bricks", "Grass", "Paint" }, links.Select(l => l.originalMaterial.name));
            // All three materials map to one merged material.
            Material merged = Assert.Single(links.Select(l => l.targetMaterial).Distinct());
            // The second pass checks the regenerated merge against the same baked links.
            for (int pass = 0; pass < 2; pass++)
            {
                MeshFilter leaf = Assert.Single(leaves("Baked Atlas/Combined Collection/Baked Atlas"));
                Assert.Same(merged, leaf.GetComponent<MeshRenderer>().sharedMaterial);
                // each piece's uvs in the rect of its material
                foreach (string name in new[] { "Wall", "Door" })
                {
                    MeshFilter source = Run.Find("Baked Atlas/Raw Collection/" + name).GetComponent<MeshFilter>();
                    Rect rect = links.Single(l => l.originalMaterial == source.GetComponent<MeshRenderer>().sharedMaterial).targetRect;
                    Vector3[] vs = source.sharedMesh.vertices;
                    Vector2[] su = source.sharedMesh.uv;
                    for (int i = 0; i < vs.Length; i++)
                        Near(Vector2.Scale(su[i], rect.size) + rect.min, leaf.sharedMesh.uv[vertexAt(leaf, world(source, vs[i]))]);
                }
                run.Do("call \"Baked Atlas\" Merger GenerateFinalObject false", "frames 1");
                // The saved links are the same list, not rebuilt.
                Assert.Same(links, baked.savedLinkedData);
            }
        }

        [Fact]
        public void M6_skinned_meshes_and_a_static_one_merge_into_one_skinned_mesh_on_the_skeleton()
        {
            Run run = new Run("merger");
            const string Armature = "Character/Raw Collection/Armature";
            SkinnedMeshRenderer merged = Run.Find("Character/Raw Collection/mergerSM_Character").GetComponentInChildren<SkinnedMeshRenderer>();
            Assert.Equal("mergerSM_Character_0_0_Skin_0_0_0", merged.name);
            SkinnedMeshRenderer body = Run.Find("Character/Raw Collection/Body").GetComponent<SkinnedMeshRenderer>(), sleeve = Run.Find("Character/Raw Collection/Sleeve").GetComponent<SkinnedMeshRenderer>();
            MeshFilter hat = Run.Find(Armature + "/Hips/Spine/Head/Hat").GetComponent<MeshFilter>();
            Assert.True(merged.enabled);
            // The source renderers are switched off, not removed.
            Assert.All(new Renderer[] { body, sleeve, hat.GetComponent<Renderer>() }, r => Assert.False(r.enabled));
            // the bones of each skinned mesh, then the hat as one bone; bind poses at the skeleton's pose of now
            Transform[] bones = merged.bones;
            // Bones are not merged by name: Spine comes once from the body and once from the
            // sleeve, then the hat as a bone of its own.
            Assert.Equal(new[] { "Hips", "Spine", "Spine", "Arm", "Hat" }, bones.Select(b => b.name));
            Matrix4x4[] bindposes = merged.sharedMesh.bindposes;
            for (int b = 0; b < bones.Length; b++)
                for (int k = 0; k < 16; k++)
                    Assert.True(Mathf.Abs(bones[b].worldToLocalMatrix[k] - bindposes[b][k]) < 1e-4f);
            BoneWeight[] weights = merged.sharedMesh.boneWeights;
            Assert.Equal(merged.sharedMesh.vertexCount, weights.Length);
            // The vertices after the first 18 are the hat's, all weighted fully to bone 4.
            Assert.All(weights.Skip(18), w => Assert.True(w.boneIndex0 == 4 && w.weight0 == 1));
            // The first 18 use only the skinned parts' bones, 0 to 3.
            Assert.Equal(new[] { 0, 1, 2, 3 }, weights.Take(18).SelectMany(w => new[] { w.boneIndex0, w.boneIndex1 }).Distinct().OrderBy(i => i));

            // the spine bent: the merged mesh follows as the parts do
            Run.Find(Armature + "/Hips/Spine").transform.localRotation = Quaternion.Euler(0, 20, 40);
            List<Vector3> baked(SkinnedMeshRenderer r)
            {
                Mesh m = new Mesh();
                r.BakeMesh(m);
                // BakeMesh gives vertices relative to the renderer; they are placed here by its
                // position and rotation only.
                return m.vertices.Select(v => Matrix4x4.TRS(r.transform.position, r.transform.rotation, Vector3.one).MultiplyPoint3x4(v)).ToList();
            }
            SameCloud(baked(body).Concat(baked(sleeve)).Concat(hat.sharedMesh.vertices.Select(v => world(hat, v))).ToList(), baked(merged));

            // a copy of the character holds the merged mesh on its copy of the skeleton, the original keeps its meshes
            const string Copy = "Character Copy/Combined Collection";
            // The second pass checks that merging again leaves the same result.
            for (int pass = 0; pass < 2; pass++)
            {
                Assert.Equal(new[] { "Armature", "Body", "mergerSM_Character Copy", "Sleeve" }, Run.Find(Copy).transform.Cast<Transform>().Select(t => t.name).OrderBy(n => n));
                SkinnedMeshRenderer copy = Assert.Single(Run.Find(Copy).GetComponentsInChildren<Renderer>(true)) as SkinnedMeshRenderer;
                Assert.Equal("mergerSM_Character Copy_0_0_Skin_0_0_0", copy.name);
                Assert.All(copy.bones, b => Assert.True(b.IsChildOf(Run.Find(Copy + "/Armature").transform)));
                // The copy's raw collection keeps its three renderers.
                Assert.Equal(3, Run.Find("Character Copy/Raw Collection").GetComponentsInChildren<Renderer>(true).Length);
                run.Do("call \"Character Copy\" Merger GenerateFinalObject false", "frames 1");
            }
        }

        [Fact]
        public void M8_lightmapped_objects_merge_per_lightmap_with_their_uv2_in_its_part_and_the_others_in_rects_of_their_own()
        {
            new Run("merger");
            MeshFilter[] parts = leaves("Lightmapped/Combined Collection/Lightmapped");
            // -1 is the unbaked part; 0 and 1 are one part per lightmap.
            Assert.Equal(new[] { -1, 0, 1 }, parts.Select(f => f.GetComponent<Renderer>().lightmapIndex).OrderBy(i => i));
            foreach (MeshFilter f in parts)
            {
                MergerManualLightmapSetup setup = f.GetComponent<MergerManualLightmapSetup>();
                Assert.Equal(f.GetComponent<Renderer>().lightmapIndex == -1, setup == null);
                // The merged uv2 already carry each source's scale and offset, so the renderer's
                // is identity.
                Assert.Equal(new Vector4(1, 1, 0, 0), f.GetComponent<Renderer>().lightmapScaleOffset);
                Assert.True(setup == null || setup.bakedLightmapIndex == f.GetComponent<Renderer>().lightmapIndex);
            }
            List<Rect> own = new List<Rect>();
            foreach (MeshRenderer source in Run.Find("Lightmapped/Raw Collection").GetComponentsInChildren<MeshRenderer>(true))
            {
                MeshFilter part = parts.Single(f => f.GetComponent<Renderer>().lightmapIndex == source.lightmapIndex);
                Mesh mesh = source.GetComponent<MeshFilter>().sharedMesh;
                Vector2[] uv2 = mesh.uv2;
                Vector2[] mapped = mesh.vertices.Select(v => part.sharedMesh.uv2[vertexAt(part, world(source, v))]).ToArray();
                // the unbaked: the rect that its uv2 (0 to 1) fills
                Vector4 so = source.lightmapScaleOffset;
                if (source.lightmapIndex == -1)
                {
                    // Taken as the unbaked object's own rect, on the assumption that its uv2 span
                    // 0 to 1.
                    Rect r = Rect.MinMaxRect(mapped.Min(u => u.x), mapped.Min(u => u.y), mapped.Max(u => u.x), mapped.Max(u => u.y));
                    own.Add(r);
                    so = new Vector4(r.width, r.height, r.x, r.y);
                }
                for (int i = 0; i < uv2.Length; i++)
                    Near(new Vector2(uv2[i].x * so.x + so.z, uv2[i].y * so.y + so.w), mapped[i]);
            }
            Assert.Equal(2, own.Count);
            Assert.False(own[0].Overlaps(own[1]));
            // Each rect lies within the unit square and is wider than 0.1.
            Assert.All(own, r => Assert.True(r.xMin >= 0 && r.yMin >= 0 && r.xMax <= 1 && r.yMax <= 1 && r.width > 0.1f));
        }
    }
}
