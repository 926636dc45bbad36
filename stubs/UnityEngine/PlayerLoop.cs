// Stand-in for Unity's player loop, scene hierarchy, coroutines, Time and Instantiate (Unity is not available here).
// The host (example/ and the tests) drives it: PlayerLoop.Frame() runs one frame of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime { get { return fixedDeltaTime * timeScale; } }
        public static float unscaledDeltaTime { get { return fixedDeltaTime; } }
        public static int frameCount { get; internal set; }
    }

    // the root objects of the scene, in creation order
    internal static class Hierarchy
    {
        static readonly List<GameObject> rootlist = new List<GameObject>();

        internal static void add(GameObject g) { if (!rootlist.Contains(g)) rootlist.Add(g); }
        internal static void removeroot(GameObject g) { rootlist.Remove(g); }
        internal static GameObject[] roots() { return rootlist.Where(g => !g.destroyed && !g.isasset).ToArray(); }
        internal static GameObject[] allroots() { return rootlist.Where(g => !g.destroyed).ToArray(); }
        internal static IEnumerable<GameObject> gameobjects(bool includeInactive)
        {
            return roots().SelectMany(r => r.selfandchildren(includeInactive));
        }
        internal static IEnumerable<Object> objects(bool includeInactive, Type t)
        {
            if (t == typeof(GameObject)) return gameobjects(includeInactive).Cast<Object>();
            return gameobjects(includeInactive).SelectMany(g => g.GetComponents(t))
                .Where(c => includeInactive || !(c is Behaviour b) || b.enabled);
        }
        // everything loaded, prefabs included (Resources.FindObjectsOfTypeAll)
        internal static IEnumerable<Object> all(Type t)
        {
            IEnumerable<GameObject> gs = allroots().SelectMany(r => r.selfandchildren(true));
            if (t == typeof(GameObject)) return gs.Cast<Object>();
            return gs.SelectMany(g => g.GetComponents(t)).Concat(Resources.assets.Values.Where(t.IsInstanceOfType));
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
        public event Action<AsyncOperation> completed;
        internal void complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting; // what the coroutine waits for; null = the next frame
        internal float until;
        internal bool done;
    }

    public static class PlayerLoop
    {
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object o, float t)> destroys = new List<(Object, float)>();
        static readonly List<(MonoBehaviour m, string name, float t, float repeat)> invokes = new List<(MonoBehaviour, string, float, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static int loading;
        static readonly List<GameObject> pending = new List<GameObject>();

        // hooks filled by the other parts of the stand-in
        internal static Action physicsstep;
        internal static Action<GameObject, PrimitiveType> primitive;

        // what a frame logged as an exception; the host and tests read it
        public static readonly List<Exception> exceptions = new List<Exception>();

        // Objects created inside build() wake (Awake/OnEnable) together when it ends, as a loaded scene does.
        public static void Build(Action builder)
        {
            loading++;
            try { builder(); }
            finally
            {
                loading--;
                if (loading == 0)
                {
                    GameObject[] p = pending.ToArray();
                    pending.Clear();
                    foreach (GameObject g in p) refresh(g);
                }
            }
        }

        public static void Frame()
        {
            SceneManagement.SceneManager.loadpending();
            Time.frameCount++;
            if (Time.frameCount > 1) { Time.time += Time.deltaTime; Time.unscaledTime += Time.unscaledDeltaTime; }
            foreach (MonoBehaviour m in live()) if (!m.started && m.isActiveAndEnabled) { m.started = true; call(m, "Start"); }
            foreach (MonoBehaviour m in live()) if (m.started && m.isActiveAndEnabled) call(m, "FixedUpdate");
            physicsstep?.Invoke();
            runcoroutines(w => w is WaitForFixedUpdate);
            foreach (MonoBehaviour m in live()) if (m.started && m.isActiveAndEnabled) call(m, "Update");
            runinvokes();
            runcoroutines(w => !(w is WaitForFixedUpdate) && !(w is WaitForEndOfFrame));
            foreach (MonoBehaviour m in live()) if (m.started && m.isActiveAndEnabled) call(m, "LateUpdate");
            GUI.labels.Clear();
            List<Event> events = Event.queue.ToList();
            Event.queue.Clear();
            events.Add(new Event { type = EventType.Repaint });
            foreach (Event e in events)
            {
                Event.current = e;
                foreach (MonoBehaviour m in live()) if (m.started && m.isActiveAndEnabled) call(m, "OnGUI");
            }
            Event.current = null;
            runcoroutines(w => w is WaitForEndOfFrame);
            Input.endframe();
            foreach (var d in destroys.ToArray())
                if (d.t <= Time.time) { destroys.Remove(d); destroynow(d.o); }
        }

        static MonoBehaviour[] live()
        {
            behaviours.RemoveAll(m => !m.alive);
            return behaviours.ToArray();
        }

        // Brings every behaviour of g's hierarchy in line with its active and enabled state (Awake, OnEnable,
        // OnDisable), as Unity does when an object is created, activated, deactivated or reparented.
        internal static void refresh(GameObject g)
        {
            if (g == null) return;
            if (loading > 0) { if (!pending.Contains(g)) pending.Add(g); return; }
            foreach (GameObject o in g.selfandchildren(true).ToArray())
            {
                bool active = o.activeInHierarchy;
                foreach (Component c in o.components.ToArray())
                {
                    if (!(c is MonoBehaviour m) || m.destroyed) continue;
                    if (active && !m.awoken)
                    {
                        m.awoken = true;
                        if (!behaviours.Contains(m)) behaviours.Add(m);
                        call(m, "Awake");
                    }
                    bool on = active && m.enabled && m.awoken && m.alive;
                    if (on && !m.onenabled) { m.onenabled = true; call(m, "OnEnable"); }
                    else if (!on && m.onenabled) { m.onenabled = false; call(m, "OnDisable"); }
                    if (!active) stopcoroutines(m, x => true);
                }
            }
        }

        internal static void destroylater(Object o, float t) { destroys.Add((o, Time.time + t)); }

        internal static void destroynow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject g)
            {
                foreach (GameObject x in g.selfandchildren(true).Reverse().ToArray())
                {
                    foreach (Component c in x.components.ToArray()) destroycomponent(c);
                    x.destroyed = true;
                }
                if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
                Hierarchy.removeroot(g);
            }
            else if (o is Component c)
            {
                if (c is Transform) return;
                destroycomponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void destroycomponent(Component c)
        {
            if (c is MonoBehaviour m)
            {
                if (m.onenabled) { m.onenabled = false; call(m, "OnDisable"); }
                if (m.awoken) call(m, "OnDestroy");
                stopcoroutines(m, x => true);
                invokes.RemoveAll(i => i.m == m);
            }
            c.destroyed = true;
        }

        // Unity messages are found by name, private ones and those of base classes included.
        internal static MethodInfo findmethod(Type t, string name)
        {
            if (methods.TryGetValue((t, name), out MethodInfo r)) return r;
            for (Type x = t; x != null && r == null; x = x.BaseType)
                r = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(mi => mi.Name == name && mi.GetParameters().Length <= 1)
                    .OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
            methods[(t, name)] = r;
            return r;
        }

        static void call(MonoBehaviour m, string name) { message(m, name, null, false); }

        // calls the message; true if the object has it. Exceptions are logged, as Unity does.
        internal static bool message(Object o, string name, object arg, bool witharg)
        {
            MethodInfo mi = findmethod(o.GetType(), name);
            if (mi == null) return false;
            try
            {
                object[] args = mi.GetParameters().Length == 1 ? new[] { arg } : null;
                object r = mi.Invoke(o, args);
                if (r is IEnumerator e && o is MonoBehaviour mb) startcoroutine(mb, e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        internal static Coroutine startcoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            step(c);
            return c;
        }

        internal static void stopcoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.owner == (object)owner && which(c)) { c.done = true; coroutines.Remove(c); }
        }

        static bool ready(Coroutine c)
        {
            object w = c.waiting;
            if (w is WaitForSeconds) return Time.time >= c.until - 1e-5f;
            if (w is Coroutine other) return other.done;
            if (w is AsyncOperation a) return a.isDone;
            if (w is CustomYieldInstruction y) return !y.keepWaiting;
            return true;
        }

        static void runcoroutines(Func<object, bool> phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done || !coroutines.Contains(c)) continue;
                if (!c.owner.alive) { c.done = true; coroutines.Remove(c); continue; }
                if (phase(c.waiting) && ready(c)) step(c);
            }
        }

        // runs the coroutine to its next wait
        static void step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    more = false;
                    c.stack.Clear();
                }
                if (c.done) return;
                if (!more)
                {
                    if (c.stack.Count > 0) c.stack.Pop();
                    if (c.stack.Count == 0) { c.done = true; coroutines.Remove(c); return; }
                    continue;
                }
                object w = top.Current;
                if (w is IEnumerator nested && !(w is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                if (w is Coroutine other && other.done) continue;
                c.waiting = w;
                if (w is WaitForSeconds s) c.until = Time.time + s.m_Seconds;
                if (w is CustomYieldInstruction y && !y.keepWaiting) { c.waiting = null; }
                return;
            }
        }

        static void runinvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.t > Time.time + 1e-5f || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (i.repeat >= 0) invokes.Add((i.m, i.name, i.t + Mathf.Max(i.repeat, Time.deltaTime), i.repeat));
                if (i.m.isActiveAndEnabled) call(i.m, i.name);
            }
        }

        // the scene change of SceneManager.LoadScene
        internal static void unloadscene()
        {
            foreach (GameObject g in Hierarchy.allroots())
                if (!g.dontdestroyonload) destroynow(g);
            destroys.Clear();
        }

        // Resets the whole engine state: the tests start each case from nothing.
        public static void Reset()
        {
            foreach (GameObject g in Hierarchy.allroots()) destroynow(g);
            behaviours.Clear(); coroutines.Clear(); destroys.Clear(); invokes.Clear(); pending.Clear(); exceptions.Clear();
            loading = 0;
            Time.time = 0; Time.unscaledTime = 0; Time.frameCount = 0; Time.timeScale = 1; Time.fixedDeltaTime = 0.02f;
            Event.queue.Clear();
            Input.reset();
            resethooks?.Invoke();
        }
        internal static Action resethooks;
    }

    // Instantiate: a deep copy of a hierarchy with its components; references inside the copied hierarchy are
    // pointed at the copies, as Unity does.
    internal static class Cloner
    {
        internal static Object instantiate(Object original, Transform parent, bool worldstays, Action<Transform> place)
        {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                copy.copyfrom(original);
                copy.name = original.name + "(Clone)";
                copyfields(original, copy, new Dictionary<object, object>());
                return copy;
            }
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject clone = null;
            PlayerLoop.Build(() =>
            {
                clone = clonetree(src, map);
                clone.name = src.name + "(Clone)";
                foreach (var pair in map.ToArray())
                    if (pair.Key is Component c && !(c is Transform)) copyfields(c, (Object)pair.Value, map);
                Hierarchy.add(clone);
                // in world space, the clone starts at the original's world position and rotation
                if (worldstays) clone.transform.SetPositionAndRotation(src.transform.position, src.transform.rotation);
                if (parent != null) clone.transform.SetParent(parent, worldstays);
                place?.Invoke(clone.transform);
                PlayerLoop.refresh(clone);
            });
            if (original is Component oc) return (Object)map[oc];
            return clone;
        }

        static GameObject clonetree(GameObject src, Dictionary<object, object> map)
        {
            GameObject g = new GameObject(src.name, false);
            g.m_active = src.m_active;
            g.layer = src.layer;
            g.tag = src.tag;
            g.hideFlags = src.hideFlags;
            map[src] = g;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Component n = c is Transform ? (src.transform is RectTransform ? new RectTransform() : new Transform())
                    : (Component)Activator.CreateInstance(c.GetType(), true);
                n.copyfrom(c);
                if (n is Behaviour b) b.m_enabled = ((Behaviour)c).m_enabled;
                g.attach(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                if (child.gameObject.destroyed) continue;
                GameObject cg = clonetree(child.gameObject, map);
                Hierarchy.removeroot(cg);
                g.transform.adopt(cg.transform);
            }
            return g;
        }

        // Unity copies the serialized fields: public ones and [SerializeField] ones.
        // The stand-in's own components keep their state in private fields: those are all copied.
        internal static void copyfields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                bool all = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!all && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) continue;
                    f.SetValue(dst, remap(f.GetValue(src), map));
                }
            }
        }

        static object remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object n) ? n : o;
            if (v is Array a)
            {
                Array r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) r.SetValue(remap(a.GetValue(i), map), i);
                return r;
            }
            Type t = v.GetType();
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object x in (IList)v) l.Add(remap(x, map));
                return l;
            }
            if (t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace != "UnityEngine")
            {
                object copy = Activator.CreateInstance(t);
                copyfields(v, copy, map);
                return copy;
            }
            if (v is Events.UnityEventBase ev) return ev.clone(map);
            if (t.IsClass && t != typeof(string) && t.IsSerializable && !(v is Delegate))
            {
                object copy = Activator.CreateInstance(t, true);
                copyfields(v, copy, map);
                return copy;
            }
            return v;
        }
    }
}
