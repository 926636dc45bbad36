// Stand-in for the RLD (Runtime Level Design) asset, not available here.
// Plain state holders for the object selection, the prefab library, the selection gizmos and the focus camera, with
// the entry points a user's clicks and drags would reach (ClickSelect, RTPrefabLibDb.Spawn,
// Gizmo.DragUpdate/DragEnd).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RLD
{
    // One instance per type, made on first use as a component of its own GameObject in the current scene (so a scene
    // load drops it, as it drops the scene's RLD object) unless the scene already holds one.
    public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
    {
        static T instance;
        public static T Get
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null) instance = new GameObject("RLD." + typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }
    }

    public struct AABB
    {
        public Vector3 Center { get; set; }
        public Vector3 Size { get; set; }
        public bool IsValid { get; set; }
    }

    public class ObjectSelectionChangedEventArgs : EventArgs { }
    public delegate void ObjectSelectionChangedHandler(ObjectSelectionChangedEventArgs args);

    public class ObjectSelectionSettings { public bool CanClickSelect { get; set; } = true; }

    public class RTObjectSelection : MonoSingleton<RTObjectSelection>
    {
        List<GameObject> selected = new List<GameObject>();
        readonly ObjectSelectionSettings settings = new ObjectSelectionSettings();
        public ObjectSelectionSettings Settings { get { return settings; } }
        public event ObjectSelectionChangedHandler Changed;

        // a copy; destroyed objects drop out
        public List<GameObject> SelectedObjects { get { selected.RemoveAll(o => o == null); return new List<GameObject>(selected); } }

        // raises Changed only when the set really changes
        public void SetSelectedObjects(List<GameObject> objects, bool allowUndoRedo = false)
        {
            List<GameObject> n = new List<GameObject>();
            if (objects != null) foreach (GameObject o in objects) if (o != null && !n.Contains(o)) n.Add(o);
            selected.RemoveAll(o => o == null);
            bool same = n.Count == selected.Count && n.TrueForAll(selected.Contains);
            selected = n;
            if (!same) Changed?.Invoke(new ObjectSelectionChangedEventArgs());
        }
        public void ClearSelection() { SetSelectedObjects(null); }

        // the user clicks an object in the scene (null: clicks the void); ignored while click-select is off
        public bool ClickSelect(GameObject o)
        {
            if (!settings.CanClickSelect) return false;
            SetSelectedObjects(o == null ? null : new List<GameObject> { o });
            return true;
        }

        // the box around the selected objects' renderers (their positions when they have none)
        public AABB GetWorldAABB()
        {
            AABB box = new AABB();
            Bounds b = new Bounds();
            foreach (GameObject o in SelectedObjects)
            {
                Renderer[] rs = o.GetComponentsInChildren<Renderer>();
                if (rs.Length == 0) add(ref box, ref b, new Bounds(o.transform.position, Vector3.zero));
                foreach (Renderer r in rs) add(ref box, ref b, r.bounds);
            }
            if (box.IsValid) { box.Center = b.center; box.Size = b.size; }
            return box;
        }
        static void add(ref AABB box, ref Bounds b, Bounds o)
        {
            if (!box.IsValid) { b = o; box.IsValid = true; }
            else b.Encapsulate(o);
        }
    }

    public class RTPrefab
    {
        public GameObject UnityPrefab { get; set; }
        public Texture2D PreviewTexture { get; set; }
        public Sprite PreviewSprite { get; set; }
        public string Name { get { return UnityPrefab != null ? UnityPrefab.name : ""; } }
    }

    public class RTPrefabLib
    {
        readonly List<RTPrefab> prefabs = new List<RTPrefab>();
        public string Name { get; set; }
        public int NumPrefabs { get { return prefabs.Count; } }
        public RTPrefab GetPrefab(int index) { return prefabs[index]; }
        public void Add(RTPrefab prefab) { prefabs.Add(prefab); }
        public RTPrefab CreatePrefab(GameObject unityPrefab, Texture2D previewTexture = null)
        {
            RTPrefab p = new RTPrefab { UnityPrefab = unityPrefab, PreviewTexture = previewTexture };
            prefabs.Add(p);
            return p;
        }
    }

    public delegate void PrefabSpawnedHandler(RTPrefab prefab, GameObject spawnedObject);

    public class RTPrefabLibDb : MonoSingleton<RTPrefabLibDb>
    {
        readonly List<RTPrefabLib> libs = new List<RTPrefabLib>();
        public event PrefabSpawnedHandler PrefabSpawned;

        public int NumLibs { get { return libs.Count; } }
        // the current library's index (-1 when there is none)
        public int _LibIndex { get; set; } = -1;
        public RTPrefabLib Lib { get { return _LibIndex >= 0 && _LibIndex < libs.Count ? libs[_LibIndex] : null; } }
        public RTPrefabLib GetLib(int index) { return libs[index]; }
        public RTPrefabLib CreateLib(string name)
        {
            RTPrefabLib lib = new RTPrefabLib { Name = name };
            libs.Add(lib);
            if (_LibIndex < 0) _LibIndex = 0;
            return lib;
        }

        // the user clicks a prefab in the library panel: a copy of it enters the scene
        public GameObject Spawn(RTPrefab prefab)
        {
            GameObject o = Instantiate(prefab.UnityPrefab);
            o.SetActive(true);
            PrefabSpawned?.Invoke(prefab, o);
            return o;
        }
    }

    public enum ObjectSelectionGizmoId { MoveGizmo, RotationGizmo, ScaleGizmo, BoxScaleGizmo, UniversalGizmo, ExtrudeGizmo }

    public delegate void GizmoPostDragEndHandler(Gizmo gizmo, int handleId);
    public delegate void GizmoPostDragUpdateHandler(Gizmo gizmo, int handleId);

    public class Gizmo
    {
        public ObjectSelectionGizmoId Id { get; }
        public bool IsEnabled { get; private set; }
        public event GizmoPostDragEndHandler PostDragEnd;
        public event GizmoPostDragUpdateHandler PostDragUpdate;
        public Gizmo(ObjectSelectionGizmoId id) { Id = id; }
        public void SetEnabled(bool enabled) { IsEnabled = enabled; }

        // the user drags one of the gizmo's handles (the host moves the objects): only an enabled gizmo can be dragged
        public bool DragUpdate(int handleId)
        {
            if (!IsEnabled) return false;
            PostDragUpdate?.Invoke(this, handleId);
            return true;
        }
        public bool DragEnd(int handleId)
        {
            if (!IsEnabled) return false;
            PostDragEnd?.Invoke(this, handleId);
            return true;
        }
    }

    public class RTObjectSelectionGizmos : MonoSingleton<RTObjectSelectionGizmos>
    {
        readonly Dictionary<ObjectSelectionGizmoId, Gizmo> gizmos = new Dictionary<ObjectSelectionGizmoId, Gizmo>();
        public Gizmo GetGizmoById(ObjectSelectionGizmoId id)
        {
            if (!gizmos.TryGetValue(id, out Gizmo g)) gizmos[id] = g = new Gizmo(id);
            return g;
        }
    }

    public class FocusCameraSettings { public bool CanProcessInput { get; set; } = true; }

    public class RTFocusCamera : MonoSingleton<RTFocusCamera>
    {
        readonly FocusCameraSettings settings = new FocusCameraSettings();
        public FocusCameraSettings Settings { get { return settings; } }
        // the last box focused on (IsValid false before any)
        public AABB LastFocus { get; private set; }
        public void Focus(AABB aabb) { LastFocus = aabb; }
    }
}
