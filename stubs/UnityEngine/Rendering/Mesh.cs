// Stand-in for Unity's Mesh, CombineInstance and the primitive meshes (Unity is not available here); a renderer is not
// rebuilt: nothing is drawn, but the vertex data, submeshes, bounds and CombineMeshes are real.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    internal sealed class SubMeshState
    {
        internal int[] idx = new int[0];
        internal MeshTopology topology = MeshTopology.Triangles;
        internal SubMeshState copy() { return new SubMeshState { idx = (int[])idx.Clone(), topology = topology }; }
    }

    // A Mesh's data (Mesh itself declares no field: lands.cs serialises it through its properties).
    internal sealed class MeshState : ICloneable
    {
        internal Vector3[] v = new Vector3[0], n = new Vector3[0];
        internal Vector4[] t = new Vector4[0];
        internal Color[] c = new Color[0];
        internal Vector4[][] uv = new Vector4[8][]; // null: no such channel
        internal int[] uvdim = new int[8];
        internal BoneWeight[] bw = new BoneWeight[0];
        internal Matrix4x4[] bp = new Matrix4x4[0];
        internal List<SubMeshState> subs = new List<SubMeshState> { new SubMeshState() };
        internal Bounds bounds;
        internal IndexFormat format;
        internal bool readable = true;

        public object Clone()
        {
            MeshState r = (MeshState)MemberwiseClone();
            r.v = (Vector3[])v.Clone(); r.n = (Vector3[])n.Clone(); r.t = (Vector4[])t.Clone(); r.c = (Color[])c.Clone();
            r.uv = uv.Select(a => a == null ? null : (Vector4[])a.Clone()).ToArray();
            r.uvdim = (int[])uvdim.Clone();
            r.bw = (BoneWeight[])bw.Clone(); r.bp = (Matrix4x4[])bp.Clone();
            r.subs = subs.Select(s => s.copy()).ToList();
            return r;
        }

        internal static T[] resized<T>(T[] a, int k) { if (a.Length == 0) return a; T[] r = a; Array.Resize(ref r, k); return r; }
        internal void resize(int k)
        {
            n = resized(n, k); t = resized(t, k); c = resized(c, k); bw = resized(bw, k);
            for (int i = 0; i < 8; i++) if (uv[i] != null) uv[i] = resized(uv[i], k);
        }
        internal int maxindex() { int m = -1; foreach (SubMeshState s in subs) foreach (int i in s.idx) if (i > m) m = i; return m; }
        internal Bounds calcbounds()
        {
            if (v.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            Vector3 lo = v[0], hi = v[0];
            foreach (Vector3 p in v) { lo = Vector3.Min(lo, p); hi = Vector3.Max(hi, p); }
            Bounds b = new Bounds(); b.SetMinMax(lo, hi); return b;
        }
        // the triangle list of a submesh (quads are split, lines and points have none)
        internal int[] triangles(int s)
        {
            SubMeshState m = subs[s];
            if (m.topology == MeshTopology.Triangles) return (int[])m.idx.Clone();
            if (m.topology != MeshTopology.Quads) return new int[0];
            List<int> r = new List<int>();
            for (int i = 0; i + 3 < m.idx.Length; i += 4) r.AddRange(new[] { m.idx[i], m.idx[i + 1], m.idx[i + 2], m.idx[i], m.idx[i + 2], m.idx[i + 3] });
            return r.ToArray();
        }
    }

    public sealed class Mesh : Object
    {
        internal MeshState D { get { return (MeshState)(state ?? (state = new MeshState())); } }
        public Mesh() { state = new MeshState(); }

        // property order matters to lands.cs, which sets them back in this order (vertices, then subMeshCount, then triangles)
        public IndexFormat indexFormat { set { D.format = value; } }
        public Vector3[] vertices { get { return read(D.v, "vertices"); } set { setvertices(value); } }
        public Vector3[] normals { get { return read(D.n, "normals"); } set { if (fits(value, "normals")) D.n = copy(value); } }
        public Vector4[] tangents { get { return read(D.t, "tangents"); } set { if (fits(value, "tangents")) D.t = copy(value); } }
        public Vector2[] uv { get { return getuv(0); } set { setuv(0, value?.Select(x => (Vector4)x).ToArray(), 2); } }
        public Vector2[] uv2 { get { return getuv(1); } set { setuv(1, value?.Select(x => (Vector4)x).ToArray(), 2); } }
        public Bounds bounds { get { return D.bounds; } set { D.bounds = value; } }
        public Color32[] colors32
        {
            get { return read(D.c, "colors32").Select(x => (Color32)x).ToArray(); }
            set { if (fits(value, "colors32")) D.c = value == null ? new Color[0] : value.Select(x => (Color)x).ToArray(); }
        }
        public int subMeshCount
        {
            get { return D.subs.Count; }
            set
            {
                if (value < 0) { Debug.LogError("Mesh.subMeshCount can't be negative"); return; }
                while (D.subs.Count > value) D.subs.RemoveAt(D.subs.Count - 1);
                while (D.subs.Count < value) D.subs.Add(new SubMeshState());
            }
        }
        public int[] triangles
        {
            get { return D.readable ? Enumerable.Range(0, D.subs.Count).SelectMany(s => D.triangles(s)).ToArray() : read(new int[0], "triangles"); }
            set
            {
                int[] a = value ?? new int[0];
                if (!checkindices(a, MeshTopology.Triangles, 0)) return;
                subMeshCount = 1;
                D.subs[0] = new SubMeshState { idx = (int[])a.Clone() };
                D.bounds = D.calcbounds();
            }
        }
        public BoneWeight[] boneWeights { get { return read(D.bw, "boneWeights"); } set { if (fits(value, "boneWeights")) D.bw = copy(value); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])D.bp.Clone(); } set { D.bp = copy(value); } }
        public int vertexCount { get { return D.v.Length; } }

        static T[] copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
        T[] read<T>(T[] a, string what)
        {
            if (D.readable) return (T[])a.Clone();
            Debug.LogError("Not allowed to access " + what + " on mesh '" + name + "' (isReadable is false; Read/Write must be enabled in import settings)");
            return new T[0];
        }
        bool fits(Array a, string what)
        {
            if (a == null || a.Length == 0 || a.Length == D.v.Length) return true;
            Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
            return false;
        }
        void setvertices(Vector3[] a)
        {
            a = a ?? new Vector3[0];
            if (D.format == IndexFormat.UInt16 && a.Length > 65535)
            {
                Debug.LogError("Mesh.vertices is too large. A mesh may not have more than 65535 vertices when using the 16 bit index format.");
                return;
            }
            if (D.maxindex() >= a.Length)
            {
                Debug.LogError("Mesh.vertices is too small. The supplied vertex array has less vertices than are referenced by the triangles array.");
                return;
            }
            if (a.Length != D.v.Length) D.resize(a.Length);
            D.v = (Vector3[])a.Clone();
        }
        Vector2[] getuv(int ch)
        {
            Vector4[] a = read(D.uv[ch] ?? new Vector4[0], "uv");
            return a.Select(x => (Vector2)x).ToArray();
        }
        void setuv(int ch, Vector4[] a, int dim)
        {
            if (ch < 0 || ch > 7) { Debug.LogError("The uv channel index " + ch + " is out of range [0..7]"); return; }
            if (!fits(a, "uv")) return;
            D.uv[ch] = a == null || a.Length == 0 ? null : a;
            D.uvdim[ch] = dim;
        }
        bool checkindices(int[] a, MeshTopology topology, int baseVertex)
        {
            int per = topology == MeshTopology.Triangles ? 3 : topology == MeshTopology.Quads ? 4 : topology == MeshTopology.Lines ? 2 : 1;
            if (a.Length % per != 0) { Debug.LogError("Failed setting triangles. The number of supplied indices must be a multiple of " + per + "."); return false; }
            foreach (int i in a)
                if (i + baseVertex < 0 || i + baseVertex >= D.v.Length)
                {
                    Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices. IndexCount: " + a.Length + ", VertexCount: " + D.v.Length);
                    return false;
                }
            return true;
        }
        bool checksub(int submesh)
        {
            if (submesh >= 0 && submesh < D.subs.Count) return true;
            Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
            return false;
        }

        public void Clear() { Clear(true); }
        public void Clear(bool keepVertexLayout)
        {
            IndexFormat f = D.format;
            state = new MeshState { format = f };
        }

        public void SetVertices(List<Vector3> inVertices) { setvertices(inVertices?.ToArray()); }
        public void SetNormals(List<Vector3> inNormals) { normals = inNormals?.ToArray(); }
        public void SetTangents(List<Vector4> inTangents) { tangents = inTangents?.ToArray(); }
        public void SetColors(List<Color32> inColors) { colors32 = inColors?.ToArray(); }

        public void SetUVs(int channel, List<Vector2> uvs) { setuv(channel, uvs?.Select(x => (Vector4)x).ToArray(), 2); }
        Vector4[] uvsof(int channel)
        {
            if (channel < 0 || channel > 7) { Debug.LogError("The uv channel index " + channel + " is out of range [0..7]"); return new Vector4[0]; }
            return read(D.uv[channel] ?? new Vector4[0], "uv");
        }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(uvsof(channel).Select(x => (Vector2)x)); }

        public int[] GetTriangles(int submesh) { return GetTriangles(submesh, true); }
        public int[] GetTriangles(int submesh, bool applyBaseVertex)
        {
            if (!checksub(submesh)) return new int[0];
            return D.readable ? D.triangles(submesh) : read(new int[0], "triangles");
        }
        public void SetTriangles(int[] triangles, int submesh) { SetIndices(triangles, MeshTopology.Triangles, submesh, true, 0); }
        public void SetTriangles(List<int> triangles, int submesh) { SetIndices(triangles?.ToArray(), MeshTopology.Triangles, submesh, true, 0); }
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds, int baseVertex)
        {
            int[] a = indices ?? new int[0];
            if (!checksub(submesh) || !checkindices(a, topology, baseVertex)) return;
            D.subs[submesh] = new SubMeshState { idx = a.Select(i => i + baseVertex).ToArray(), topology = topology };
            if (calculateBounds) D.bounds = D.calcbounds();
        }

        public void RecalculateBounds() { D.bounds = D.calcbounds(); }
        public void RecalculateNormals()
        {
            Vector3[] r = new Vector3[D.v.Length];
            for (int s = 0; s < D.subs.Count; s++)
            {
                int[] t = D.triangles(s);
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    Vector3 f = Vector3.Cross(D.v[t[i + 1]] - D.v[t[i]], D.v[t[i + 2]] - D.v[t[i]]);
                    r[t[i]] += f; r[t[i + 1]] += f; r[t[i + 2]] += f;
                }
            }
            D.n = r.Select(x => x.normalized).ToArray();
        }
        // per-vertex tangents from uv0 (w is the handedness), as Unity computes them
        public void RecalculateTangents()
        {
            int k = D.v.Length;
            Vector4[] uv0 = D.uv[0];
            if (uv0 == null || D.n.Length != k) { D.t = Enumerable.Repeat(new Vector4(1, 0, 0, 1), k).ToArray(); return; }
            Vector3[] tan = new Vector3[k], bit = new Vector3[k];
            for (int s = 0; s < D.subs.Count; s++)
            {
                int[] t = D.triangles(s);
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    int a = t[i], b = t[i + 1], c = t[i + 2];
                    Vector3 e1 = D.v[b] - D.v[a], e2 = D.v[c] - D.v[a];
                    float s1 = uv0[b].x - uv0[a].x, s2 = uv0[c].x - uv0[a].x, t1 = uv0[b].y - uv0[a].y, t2 = uv0[c].y - uv0[a].y;
                    float d = s1 * t2 - s2 * t1;
                    if (Mathf.Abs(d) < 1e-12f) continue;
                    float q = 1f / d;
                    Vector3 sd = (e1 * t2 - e2 * t1) * q, td = (e2 * s1 - e1 * s2) * q;
                    tan[a] += sd; tan[b] += sd; tan[c] += sd; bit[a] += td; bit[b] += td; bit[c] += td;
                }
            }
            D.t = new Vector4[k];
            for (int i = 0; i < k; i++)
            {
                Vector3 n = D.n[i], tt = (tan[i] - n * Vector3.Dot(n, tan[i])).normalized;
                if (tt.sqrMagnitude < 1e-12f) tt = Vector3.Cross(n, Mathf.Abs(n.y) < 0.99f ? Vector3.up : Vector3.right).normalized;
                D.t[i] = new Vector4(tt.x, tt.y, tt.z, Vector3.Dot(Vector3.Cross(n, tt), bit[i]) < 0f ? -1f : 1f);
            }
        }

        // Appends every instance's vertices (moved by its matrix when useMatrices) and the indices of its submesh: one
        // submesh in all when mergeSubMeshes, else one per instance. A channel that some instance has is filled for
        // all. With hasLightmapData the lightmap uv (uv2, else uv) goes through lightmapScaleOffset.
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true, bool hasLightmapData = false)
        {
            List<CombineInstance> list = new List<CombineInstance>();
            for (int i = 0; i < (combine?.Length ?? 0); i++)
            {
                Mesh m = combine[i].mesh;
                if (m == null) { Debug.LogError("Combine mesh instance " + i + " is null"); continue; }
                if (combine[i].subMeshIndex < 0 || combine[i].subMeshIndex >= m.subMeshCount)
                {
                    Debug.LogError("Submesh index " + combine[i].subMeshIndex + " is invalid for mesh '" + m.name + "'");
                    continue;
                }
                list.Add(combine[i]);
            }
            int total = list.Sum(x => x.mesh.D.v.Length);
            if (D.format == IndexFormat.UInt16 && total > 65535)
            {
                Debug.LogError("Mesh.CombineMeshes: the combined mesh has " + total + " vertices, more than 65535: set Mesh.indexFormat to IndexFormat.UInt32 first.");
                return;
            }
            MeshState r = new MeshState { format = D.format, readable = D.readable };
            List<MeshState> src = list.Select(x => x.mesh.D).ToList();
            bool hasn = src.Any(s => s.n.Length > 0), hast = src.Any(s => s.t.Length > 0), hasc = src.Any(s => s.c.Length > 0), hasw = src.Any(s => s.bw.Length > 0);
            r.v = new Vector3[total];
            if (hasn) r.n = new Vector3[total];
            if (hast) r.t = new Vector4[total];
            if (hasc) r.c = new Color[total];
            if (hasw) r.bw = new BoneWeight[total];
            for (int ch = 0; ch < 8; ch++)
            {
                bool lm = hasLightmapData && (ch == 1 || ch == 2) && src.Any(s => s.uv[0] != null || s.uv[1] != null);
                if (!lm && !src.Any(s => s.uv[ch] != null)) continue;
                r.uv[ch] = new Vector4[total];
                r.uvdim[ch] = Math.Max(2, src.Max(s => s.uv[ch] != null ? s.uvdim[ch] : 0));
            }
            r.subs.Clear();
            List<int> merged = new List<int>();
            int off = 0;
            for (int k = 0; k < list.Count; k++)
            {
                MeshState s = src[k];
                Matrix4x4 m = useMatrices ? list[k].transform : Matrix4x4.identity;
                Matrix4x4 nm = m.inverse.transpose;
                bool flip = useMatrices && m.determinant < 0f;
                int cnt = s.v.Length;
                for (int j = 0; j < cnt; j++)
                {
                    r.v[off + j] = m.MultiplyPoint3x4(s.v[j]);
                    if (hasn) r.n[off + j] = s.n.Length > j ? nm.MultiplyVector(s.n[j]).normalized : Vector3.zero;
                    if (hast)
                    {
                        Vector4 tg = s.t.Length > j ? s.t[j] : Vector4.zero;
                        Vector3 d = m.MultiplyVector(tg).normalized;
                        r.t[off + j] = new Vector4(d.x, d.y, d.z, tg.w);
                    }
                    if (hasc) r.c[off + j] = s.c.Length > j ? s.c[j] : Color.white;
                    if (hasw) r.bw[off + j] = s.bw.Length > j ? s.bw[j] : new BoneWeight();
                }
                for (int ch = 0; ch < 8; ch++)
                {
                    if (r.uv[ch] == null) continue;
                    Vector4[] a = s.uv[ch];
                    Vector4 so = ch == 1 ? list[k].lightmapScaleOffset : list[k].realtimeLightmapScaleOffset;
                    if (hasLightmapData && (ch == 1 || ch == 2)) a = a ?? s.uv[1] ?? s.uv[0];
                    for (int j = 0; j < cnt; j++)
                    {
                        Vector4 u = a != null ? a[j] : Vector4.zero;
                        if (hasLightmapData && (ch == 1 || ch == 2)) u = new Vector4(u.x * so.x + so.z, u.y * so.y + so.w, u.z, u.w);
                        r.uv[ch][off + j] = u;
                    }
                }
                SubMeshState sub = s.subs[list[k].subMeshIndex];
                MeshTopology topo = sub.topology;
                int[] idx = sub.idx;
                if (mergeSubMeshes && topo != MeshTopology.Triangles) { idx = s.triangles(list[k].subMeshIndex); topo = MeshTopology.Triangles; }
                idx = idx.Select(i => i + off).ToArray();
                if (flip && topo == MeshTopology.Triangles)
                    for (int i = 0; i + 2 < idx.Length; i += 3) { int x = idx[i + 1]; idx[i + 1] = idx[i + 2]; idx[i + 2] = x; }
                if (mergeSubMeshes) merged.AddRange(idx);
                else r.subs.Add(new SubMeshState { idx = idx, topology = topo });
                off += cnt;
            }
            if (mergeSubMeshes) r.subs.Add(new SubMeshState { idx = merged.ToArray() });
            r.bounds = r.calcbounds();
            state = r;
        }
    }

    public struct CombineInstance
    {
        Mesh m_Mesh;
        int m_SubMeshIndex;
        Matrix4x4 m_Transform;
        Vector4 m_LightmapScaleOffset, m_RealtimeLightmapScaleOffset;
        public Mesh mesh { get { return m_Mesh; } set { m_Mesh = value; } }
        public int subMeshIndex { get { return m_SubMeshIndex; } set { m_SubMeshIndex = value; } }
        public Matrix4x4 transform { get { return m_Transform; } set { m_Transform = value; } }
        public Vector4 lightmapScaleOffset { get { return m_LightmapScaleOffset; } }
        public Vector4 realtimeLightmapScaleOffset { get { return m_RealtimeLightmapScaleOffset; } }
    }

    // GameObject.CreatePrimitive: Unity's built-in meshes (shared by all primitives of a kind), the default material
    // and the matching collider.
    internal static class Primitives
    {
        static readonly Dictionary<PrimitiveType, Mesh> meshes = new Dictionary<PrimitiveType, Mesh>();
        static Material material;

        internal static void attach(GameObject g, PrimitiveType type)
        {
            Mesh m = mesh(type);
            g.AddComponent<MeshFilter>().sharedMesh = m;
            if (material == null) material = new Material(Shader.Find("Standard")) { name = "Default-Material" };
            g.AddComponent<MeshRenderer>().sharedMaterial = material;
            switch (type)
            {
                case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Capsule: case PrimitiveType.Cylinder: g.AddComponent<CapsuleCollider>(); break;
                default: g.AddComponent<MeshCollider>().sharedMesh = m; break;
            }
        }

        internal static void reset() { material = null; }

        internal static Mesh mesh(PrimitiveType type)
        {
            if (meshes.TryGetValue(type, out Mesh m) && m != null) return m;
            List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            List<Vector2> uv = new List<Vector2>();
            List<int> t = new List<int>();
            // a triangle turned so that its face normal (Unity: Cross(b - a, c - a)) points along the vertex normals
            void tri(int a, int b, int c)
            {
                Vector3 f = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
                if (f.sqrMagnitude < 1e-12f) return;
                if (Vector3.Dot(f, n[a] + n[b] + n[c]) < 0) { int x = b; b = c; c = x; }
                t.Add(a); t.Add(b); t.Add(c);
            }
            int add(Vector3 p, Vector3 nn, Vector2 u) { v.Add(p); n.Add(nn); uv.Add(u); return v.Count - 1; }
            void grid(int rows, int cols, Func<int, int, Vector3> pos, Func<int, int, Vector3> nrm)
            {
                int b = v.Count;
                for (int i = 0; i <= rows; i++)
                    for (int j = 0; j <= cols; j++) add(pos(i, j), nrm(i, j), new Vector2((float)j / cols, 1f - (float)i / rows));
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                    {
                        int a = b + i * (cols + 1) + j, c = a + cols + 1;
                        tri(a, a + 1, c + 1); tri(a, c + 1, c);
                    }
            }
            const int seg = 24, rings = 16;
            Vector3 round(float th, float ph) { return new Vector3(Mathf.Sin(th) * Mathf.Cos(ph), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(ph)); }
            switch (type)
            {
                case PrimitiveType.Cube:
                    foreach (Vector3 f in new[] { Vector3.forward, Vector3.back, Vector3.up, Vector3.down, Vector3.right, Vector3.left })
                    {
                        Vector3 a = Mathf.Abs(f.y) > 0 ? Vector3.right : Vector3.up, b = Vector3.Cross(f, a);
                        grid(1, 1, (i, j) => f * 0.5f + a * (j - 0.5f) + b * (0.5f - i), (i, j) => f);
                    }
                    break;
                case PrimitiveType.Sphere:
                    grid(rings, seg, (i, j) => round(Mathf.PI * i / rings, 2 * Mathf.PI * j / seg) * 0.5f, (i, j) => round(Mathf.PI * i / rings, 2 * Mathf.PI * j / seg));
                    break;
                case PrimitiveType.Capsule:
                    // the two half spheres, the equator row twice (once per half) so the band between them is the side
                    grid(rings + 1, seg, (i, j) =>
                    {
                        int r = i <= rings / 2 ? i : i - 1;
                        return round(Mathf.PI * r / rings, 2 * Mathf.PI * j / seg) * 0.5f + (i <= rings / 2 ? Vector3.up : Vector3.down) * 0.5f;
                    }, (i, j) => round(Mathf.PI * (i <= rings / 2 ? i : i - 1) / rings, 2 * Mathf.PI * j / seg));
                    break;
                case PrimitiveType.Cylinder:
                    grid(1, seg, (i, j) => round(Mathf.PI / 2, 2 * Mathf.PI * j / seg) * 0.5f + (i == 0 ? Vector3.up : Vector3.down), (i, j) => round(Mathf.PI / 2, 2 * Mathf.PI * j / seg));
                    foreach (float y in new[] { 1f, -1f })
                    {
                        int c = add(new Vector3(0, y, 0), new Vector3(0, y, 0), new Vector2(0.5f, 0.5f)), b = v.Count;
                        for (int j = 0; j < seg; j++)
                        {
                            Vector3 p = round(Mathf.PI / 2, 2 * Mathf.PI * j / seg) * 0.5f;
                            add(p + new Vector3(0, y, 0), new Vector3(0, y, 0), new Vector2(p.x + 0.5f, p.z + 0.5f));
                        }
                        for (int j = 0; j < seg; j++) tri(c, b + j, b + (j + 1) % seg);
                    }
                    break;
                case PrimitiveType.Plane:
                    grid(10, 10, (i, j) => new Vector3(5f - j, 0, i - 5f), (i, j) => Vector3.up);
                    break;
                default: // Quad: Unity's four vertices and two triangles, facing -z
                    add(new Vector3(-0.5f, -0.5f, 0), Vector3.back, new Vector2(0, 0));
                    add(new Vector3(0.5f, -0.5f, 0), Vector3.back, new Vector2(1, 0));
                    add(new Vector3(-0.5f, 0.5f, 0), Vector3.back, new Vector2(0, 1));
                    add(new Vector3(0.5f, 0.5f, 0), Vector3.back, new Vector2(1, 1));
                    t.AddRange(new[] { 0, 3, 1, 3, 0, 2 });
                    break;
            }
            m = new Mesh { name = type.ToString() };
            m.SetVertices(v); m.SetNormals(n); m.SetUVs(0, uv); m.SetTriangles(t, 0);
            m.RecalculateTangents();
            meshes[type] = m;
            return m;
        }
    }
}
