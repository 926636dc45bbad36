// Stand-in for Unity's Shader and Material (Unity is not available here); a renderer is not rebuilt: nothing is drawn.
// Shaders are art: Shader.Find gives a blank placeholder of that name. A Material holds its named properties and
// keywords.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    // A placeholder shader declares _Color (white) and _MainTex, and then every property that a material of it is
    // given: so HasProperty answers as the real shader would for the properties the project uses.
    internal sealed class ShaderState : ICloneable
    {
        internal readonly Dictionary<string, ShaderPropertyType> props = new Dictionary<string, ShaderPropertyType>
        {
            { "_Color", ShaderPropertyType.Color }, { "_MainTex", ShaderPropertyType.Texture }
        };
        internal void declare(string name, ShaderPropertyType t) { if (name != null && !props.ContainsKey(name)) props[name] = t; }
        public object Clone()
        {
            ShaderState r = new ShaderState();
            foreach (var p in props) r.props[p.Key] = p.Value;
            return r;
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        internal ShaderState D { get { return (ShaderState)(state ?? (state = new ShaderState())); } }
        Shader() { state = new ShaderState(); }

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (found.TryGetValue(name, out Shader s) && s != null) return s;
            s = new Shader { name = name };
            found[name] = s;
            return s;
        }
        internal static void reset() { found.Clear(); }
    }

    internal sealed class MaterialState : ICloneable
    {
        internal Shader shader;
        internal Dictionary<string, float> floats = new Dictionary<string, float>();
        internal Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>(); // colours too
        internal Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        internal Dictionary<string, Vector4> st = new Dictionary<string, Vector4>(); // texture scale (xy) and offset (zw)
        internal List<string> keywords = new List<string>();
        internal MaterialGlobalIlluminationFlags gi = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public object Clone()
        {
            MaterialState r = (MaterialState)MemberwiseClone();
            r.copyvalues(this);
            return r;
        }
        internal void copyvalues(MaterialState s)
        {
            floats = new Dictionary<string, float>(s.floats); vectors = new Dictionary<string, Vector4>(s.vectors);
            textures = new Dictionary<string, Texture>(s.textures); st = new Dictionary<string, Vector4>(s.st);
            keywords = new List<string>(s.keywords); gi = s.gi;
        }
    }

    public class Material : Object
    {
        internal MaterialState D { get { return (MaterialState)(state ?? (state = new MaterialState())); } }
        Material() { state = new MaterialState(); }
        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException("shader", "Cannot create a material with a null shader");
            state = new MaterialState { shader = shader };
        }
        public Material(Material source)
        {
            if (source == null) throw new ArgumentNullException("source");
            state = source.D.Clone();
            name = source.name;
        }

        // Unity's read/write properties, in its order (lands.cs writes and reads these)
        public Shader shader { get { return D.shader; } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public int renderQueue { set { } }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get { return D.gi; } set { D.gi = value; } }
        public string[] shaderKeywords
        {
            get { return D.keywords.ToArray(); }
            set { D.keywords = (value ?? new string[0]).Where(k => !string.IsNullOrEmpty(k)).Distinct().ToList(); }
        }

        void declare(string name, ShaderPropertyType t) { D.shader?.D.declare(name, t); }
        // a value was given to this material (the copy "shader" of Graphics reads only those)
        internal bool isset(string name) { return D.floats.ContainsKey(name) || D.vectors.ContainsKey(name) || D.textures.ContainsKey(name); }

        public bool HasProperty(string name)
        {
            return name != null && (isset(name) || D.shader != null && D.shader.D.props.ContainsKey(name));
        }

        public void SetColor(string name, Color value) { D.vectors[name] = value; declare(name, ShaderPropertyType.Color); }
        public Color GetColor(string name)
        {
            if (D.vectors.TryGetValue(name, out Vector4 v)) return v;
            return name == "_Color" && HasProperty(name) ? Color.white : new Color(0, 0, 0, 0);
        }
        public void SetVector(string name, Vector4 value) { D.vectors[name] = value; declare(name, ShaderPropertyType.Vector); }
        public Vector4 GetVector(string name) { return D.vectors.TryGetValue(name, out Vector4 v) ? v : (Vector4)GetColor(name); }
        public void SetFloat(string name, float value) { D.floats[name] = value; declare(name, ShaderPropertyType.Float); }
        public float GetFloat(string name) { return D.floats.TryGetValue(name, out float f) ? f : 0f; }
        public void SetInt(string name, int value) { D.floats[name] = value; declare(name, ShaderPropertyType.Float); }
        public void SetTexture(string name, Texture value) { D.textures[name] = value; declare(name, ShaderPropertyType.Texture); }
        public Texture GetTexture(string name) { return D.textures.TryGetValue(name, out Texture t) ? t : null; }
        Vector4 st(string name) { return D.st.TryGetValue(name, out Vector4 v) ? v : new Vector4(1, 1, 0, 0); }
        public Vector2 GetTextureOffset(string name) { Vector4 v = st(name); return new Vector2(v.z, v.w); }
        public Vector2 GetTextureScale(string name) { Vector4 v = st(name); return new Vector2(v.x, v.y); }
        public void SetTextureOffset(string name, Vector2 value) { Vector4 v = st(name); D.st[name] = new Vector4(v.x, v.y, value.x, value.y); declare(name, ShaderPropertyType.Texture); }
        public void SetTextureScale(string name, Vector2 value) { Vector4 v = st(name); D.st[name] = new Vector4(value.x, value.y, v.z, v.w); declare(name, ShaderPropertyType.Texture); }
        public string[] GetTexturePropertyNames()
        {
            IEnumerable<string> declared = D.shader == null ? new string[0] : D.shader.D.props.Where(p => p.Value == ShaderPropertyType.Texture).Select(p => p.Key);
            return declared.Concat(D.textures.Keys).Distinct().ToArray();
        }

        public void EnableKeyword(string keyword) { if (!string.IsNullOrEmpty(keyword) && !D.keywords.Contains(keyword)) D.keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { D.keywords.Remove(keyword); }
        public void SetOverrideTag(string tag, string val) { }

        // Unity copies the property values, keywords and GI flags (not the shader nor the name)
        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) throw new ArgumentNullException("mat");
            D.copyvalues(mat.D);
            if (D.shader != null) foreach (var p in mat.D.shader?.D.props ?? new Dictionary<string, ShaderPropertyType>()) D.shader.D.declare(p.Key, p.Value);
        }
    }
}
