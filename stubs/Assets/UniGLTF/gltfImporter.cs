// Stand-in for the UniGLTF package, not available here.
// The .glb/.gltf reading is handed to SharpGLTF.Core and the scene's nodes become GameObjects with a MeshFilter and a
// (hidden until ShowMeshes) MeshRenderer per mesh: positions, normals, uv0, and one submesh of triangles per
// primitive. glTF is right-handed: Z is mirrored, as UniGLTF does.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using G = SharpGLTF.Schema2;
using N = System.Numerics;

namespace UniGLTF
{
    public class ImporterContext
    {
        public GameObject Root { get; internal set; }
        public readonly List<UnityEngine.Mesh> Meshes = new List<UnityEngine.Mesh>();
        internal readonly List<Renderer> renderers = new List<Renderer>();

        public void ShowMeshes() { foreach (Renderer r in renderers) r.enabled = true; }
    }

    public static class gltfImporter
    {
        public static ImporterContext Load(string path)
        {
            G.ModelRoot model = G.ModelRoot.Load(path);
            ImporterContext context = new ImporterContext();
            context.Root = new GameObject(Path.GetFileNameWithoutExtension(path));
            Dictionary<G.Mesh, (UnityEngine.Mesh mesh, UnityEngine.Material[] materials)> made = new Dictionary<G.Mesh, (UnityEngine.Mesh, UnityEngine.Material[])>();
            G.Scene scene = model.DefaultScene ?? (model.LogicalScenes.Count > 0 ? model.LogicalScenes[0] : null);
            if (scene != null)
                foreach (G.Node n in scene.VisualChildren) node(n, context.Root.transform, context, made);
            return context;
        }

        static void node(G.Node n, Transform parent, ImporterContext context, Dictionary<G.Mesh, (UnityEngine.Mesh, UnityEngine.Material[])> made)
        {
            GameObject o = new GameObject(string.IsNullOrEmpty(n.Name) ? "node" + n.LogicalIndex : n.Name);
            o.transform.SetParent(parent, false);
            N.Matrix4x4.Decompose(n.LocalMatrix, out N.Vector3 s, out N.Quaternion r, out N.Vector3 t);
            o.transform.localPosition = new Vector3(t.X, t.Y, -t.Z);
            o.transform.localRotation = new Quaternion(-r.X, -r.Y, r.Z, r.W);
            o.transform.localScale = new Vector3(s.X, s.Y, s.Z);
            if (n.Mesh != null)
            {
                if (!made.TryGetValue(n.Mesh, out var m)) made[n.Mesh] = m = mesh(n.Mesh, context);
                o.AddComponent<MeshFilter>().sharedMesh = m.Item1;
                MeshRenderer mr = o.AddComponent<MeshRenderer>();
                mr.sharedMaterials = m.Item2;
                mr.enabled = false;
                context.renderers.Add(mr);
            }
            foreach (G.Node c in n.VisualChildren) node(c, o.transform, context, made);
        }

        static (UnityEngine.Mesh, UnityEngine.Material[]) mesh(G.Mesh gm, ImporterContext context)
        {
            List<Vector3> positions = new List<Vector3>(), normals = new List<Vector3>();
            List<Vector2> uvs = new List<Vector2>();
            List<int[]> submeshes = new List<int[]>();
            List<UnityEngine.Material> materials = new List<UnityEngine.Material>();
            bool hasnormals = true, hasuvs = true;
            foreach (G.MeshPrimitive p in gm.Primitives)
            {
                G.Accessor pa = p.GetVertexAccessor("POSITION");
                if (pa == null || p.DrawPrimitiveType != G.PrimitiveType.TRIANGLES && p.DrawPrimitiveType != G.PrimitiveType.TRIANGLE_STRIP
                    && p.DrawPrimitiveType != G.PrimitiveType.TRIANGLE_FAN) continue;
                int b = positions.Count;
                foreach (N.Vector3 v in pa.AsVector3Array()) positions.Add(new Vector3(v.X, v.Y, -v.Z));
                G.Accessor na = p.GetVertexAccessor("NORMAL"), ua = p.GetVertexAccessor("TEXCOORD_0");
                hasnormals &= na != null;
                hasuvs &= ua != null;
                if (na != null) foreach (N.Vector3 v in na.AsVector3Array()) normals.Add(new Vector3(v.X, v.Y, -v.Z));
                if (ua != null) foreach (N.Vector2 v in ua.AsVector2Array()) uvs.Add(new Vector2(v.X, 1 - v.Y));
                List<int> tris = new List<int>();
                // mirroring Z turns the faces inside out: each triangle's winding is reversed
                foreach (var (i, j, k) in p.GetTriangleIndices()) { tris.Add(b + i); tris.Add(b + k); tris.Add(b + j); }
                submeshes.Add(tris.ToArray());
                materials.Add(material(p.Material));
            }
            UnityEngine.Mesh m = new UnityEngine.Mesh();
            m.name = string.IsNullOrEmpty(gm.Name) ? "mesh" + gm.LogicalIndex : gm.Name;
            if (positions.Count > 65535) m.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
            m.vertices = positions.ToArray();
            if (hasnormals && normals.Count == positions.Count) m.normals = normals.ToArray();
            if (hasuvs && uvs.Count == positions.Count) m.uv = uvs.ToArray();
            m.subMeshCount = submeshes.Count;
            for (int i = 0; i < submeshes.Count; i++) m.SetTriangles(submeshes[i], i);
            if (!(hasnormals && normals.Count == positions.Count)) m.RecalculateNormals();
            m.RecalculateBounds();
            context.Meshes.Add(m);
            return (m, materials.ToArray());
        }

        static UnityEngine.Material material(G.Material gm)
        {
            UnityEngine.Material m = new UnityEngine.Material(Shader.Find("Standard"));
            m.name = gm == null || string.IsNullOrEmpty(gm.Name) ? "material" : gm.Name;
            G.MaterialChannel? c = gm?.FindChannel("BaseColor");
            if (c.HasValue) { N.Vector4 v = c.Value.Color; m.color = new Color(v.X, v.Y, v.Z, v.W); }
            return m;
        }
    }
}
