// Stand-in for Unity's renderer components: Renderer, MeshRenderer, MeshFilter, SkinnedMeshRenderer, LODGroup/LOD,
// LightmapSettings, TextMesh and Gizmos (Unity is not available here). A renderer is not rebuilt: nothing is drawn;
// the components keep their state, hand out material and mesh instances as Unity does and compute bounds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public class Renderer : Component
    {
        bool m_enabled = true;
        Material[] m_materials = new Material[0];
        // the material instances this renderer made (a copy of the object makes its own again, as in Unity)
        [NonSerialized] List<Material> owned = new List<Material>();

        public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);

        public Material sharedMaterial
        {
            get { return m_materials.Length > 0 ? m_materials[0] : null; }
            set { if (m_materials.Length == 0) m_materials = new Material[1]; m_materials[0] = value; }
        }
        public Material[] sharedMaterials
        {
            get { return (Material[])m_materials.Clone(); }
            set { m_materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }
        // this renderer's own copy of its first material, made on first access ("name (Instance)")
        public Material material
        {
            get { return m_materials.Length > 0 ? instance(0) : null; }
            set { sharedMaterial = value; }
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m_materials.Length; i++) instance(i); return (Material[])m_materials.Clone(); }
            set { sharedMaterials = value; }
        }
        Material instance(int i)
        {
            Material m = m_materials[i];
            if (m == null || owned.Contains(m)) return m;
            Material copy = new Material(m) { name = m.name + " (Instance)" };
            owned.Add(copy);
            m_materials[i] = copy;
            return copy;
        }

        // the mesh and local box the bounds come from
        internal virtual Bounds? localbox() { return null; }
        internal virtual Matrix4x4 boxmatrix() { return transform.localToWorldMatrix; }
        // the world axis-aligned box around the mesh's box
        public Bounds bounds
        {
            get
            {
                Bounds? l = localbox();
                if (l == null) return new Bounds(transform.position, Vector3.zero);
                return world(l.Value, boxmatrix());
            }
        }
        internal static Bounds world(Bounds local, Matrix4x4 m)
        {
            Vector3 min = local.min, max = local.max;
            Bounds b = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? localbox()
        {
            Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
            return m == null ? (Bounds?)null : m.bounds;
        }
    }

    public sealed class MeshFilter : Component
    {
        Mesh m_mesh;
        [NonSerialized] Mesh owned;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
        // this filter's own copy of its mesh, made on first access ("name Instance"); a new mesh when there is none
        public Mesh mesh
        {
            get
            {
                if (m_mesh != null && ReferenceEquals(m_mesh, owned)) return m_mesh;
                Mesh copy = new Mesh();
                if (m_mesh != null) { copy.state = m_mesh.D.Clone(); copy.name = m_mesh.name + " Instance"; }
                m_mesh = owned = copy;
                return copy;
            }
            set { m_mesh = value; }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        Mesh m_mesh;
        Transform[] m_bones = new Transform[0];
        Bounds? m_local;
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
        public Transform[] bones { get { return (Transform[])m_bones.Clone(); } set { m_bones = value == null ? new Transform[0] : (Transform[])value.Clone(); } }
        public Transform rootBone { get; }
        internal override Bounds? localbox() { return m_local ?? m_mesh?.bounds; }
        internal override Matrix4x4 boxmatrix() { return (m_local != null && rootBone != null ? rootBone : transform).localToWorldMatrix; }

        public void BakeMesh(Mesh mesh) { BakeMesh(mesh, false); }
        // the skinned pose in this renderer's space (its scale left out unless useScale)
        public void BakeMesh(Mesh mesh, bool useScale)
        {
            if (mesh == null) throw new ArgumentNullException("mesh");
            if (m_mesh == null) { mesh.Clear(); return; }
            MeshState s = (MeshState)m_mesh.D.Clone();
            Matrix4x4 back = Matrix4x4.TRS(transform.position, transform.rotation, useScale ? transform.lossyScale : Vector3.one).inverse;
            Matrix4x4[] bp = m_mesh.D.bp;
            if (s.bw.Length == s.v.Length && bp.Length > 0)
            {
                Matrix4x4[] skin = new Matrix4x4[bp.Length];
                for (int b = 0; b < bp.Length; b++) skin[b] = b < m_bones.Length && m_bones[b] != null ? back * m_bones[b].localToWorldMatrix * bp[b] : Matrix4x4.identity;
                for (int i = 0; i < s.v.Length; i++)
                {
                    BoneWeight w = s.bw[i];
                    Vector3 p = Vector3.zero, n = Vector3.zero;
                    foreach (var (bi, bw) in new[] { (w.boneIndex0, w.weight0), (w.boneIndex1, w.weight1), (w.boneIndex2, w.weight2), (w.boneIndex3, w.weight3) })
                    {
                        if (bw == 0 || bi < 0 || bi >= skin.Length) continue;
                        p += skin[bi].MultiplyPoint3x4(s.v[i]) * bw;
                        if (s.n.Length > i) n += skin[bi].MultiplyVector(s.n[i]) * bw;
                    }
                    s.v[i] = p;
                    if (s.n.Length > i) s.n[i] = n.normalized;
                }
            }
            else
            {
                Matrix4x4 m = back * transform.localToWorldMatrix;
                for (int i = 0; i < s.v.Length; i++) s.v[i] = m.MultiplyPoint3x4(s.v[i]);
            }
            s.bounds = s.calcbounds();
            mesh.state = s;
        }
    }

    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;
        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public class LODGroup : Component
    {
        // kept as arrays, so that Instantiate points the renderers at the copies
        float[] m_heights = new float[0], m_fades = new float[0];
        Renderer[][] m_renderers = new Renderer[0][];
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }
        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;
        public int lodCount { get { return m_heights.Length; } }

        public LOD[] GetLODs()
        {
            return Enumerable.Range(0, m_heights.Length)
                .Select(i => new LOD(m_heights[i], (Renderer[])m_renderers[i].Clone()) { fadeTransitionWidth = m_fades[i] }).ToArray();
        }
        public void SetLODs(LOD[] lods)
        {
            lods = lods ?? new LOD[0];
            m_heights = lods.Select(l => l.screenRelativeTransitionHeight).ToArray();
            m_fades = lods.Select(l => l.fadeTransitionWidth).ToArray();
            m_renderers = lods.Select(l => l.renderers == null ? new Renderer[0] : (Renderer[])l.renderers.Clone()).ToArray();
        }
        // the box around all the LODs' renderers: its centre and largest side in this object's space
        public void RecalculateBounds()
        {
            Renderer[] all = m_renderers.SelectMany(r => r).Where(r => r != null).ToArray();
            if (all.Length == 0) return;
            Bounds b = all[0].bounds;
            foreach (Renderer r in all) b.Encapsulate(r.bounds);
            localReferencePoint = transform.InverseTransformPoint(b.center);
            Vector3 s = transform.lossyScale;
            float scale = Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            size = Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z)) / (scale == 0 ? 1 : scale);
        }
    }

    public sealed class LightmapData { }

    public static class LightmapSettings
    {
        public static LightmapData[] lightmaps { set { } }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    // draws nothing
    public static class Gizmos
    {
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    static class RenderingInit
    {
        // GameObject.CreatePrimitive builds its mesh, renderer and collider here; Reset clears the rendering state (the
        // shaders found, which learn their properties from their materials, are found anew)
        [ModuleInitializer]
        internal static void init()
        {
            PlayerLoop.primitive = Primitives.attach;
            PlayerLoop.resethooks += () =>
            {
                RenderTexture.reset();
                GL.reset();
                LightmapSettings.lightmaps = null;
                Shader.reset();
                Primitives.reset();
            };
        }
    }
}
