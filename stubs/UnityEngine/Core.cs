// Stand-in for UnityEngine's small services: Debug, Application, Resources, Screen, QualitySettings,
// attributes, UnityEvent and SceneManager (Unity is not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        // every message logged, for the host and the tests to read; written to standard error too when echo is set
        public static readonly List<(LogType type, string text)> logs = new List<(LogType, string)>();
        public static bool echo = true;

        static void write(LogType t, object message)
        {
            string s = message == null ? "Null" : message.ToString();
            lock (logs) logs.Add((t, s));
            if (echo) Console.Error.WriteLine("[" + t + "] " + s);
        }
        public static void Log(object message) { write(LogType.Log, message); }
        public static void LogWarning(object message) { write(LogType.Warning, message); }
        public static void LogError(object message) { write(LogType.Error, message); }
        public static void LogError(object message, Object context) { write(LogType.Error, message); }
        public static void LogException(Exception e)
        {
            lock (PlayerLoop.exceptions) PlayerLoop.exceptions.Add(e);
            write(LogType.Exception, e);
        }
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f, bool depthTest = true) { }
    }

    public static class Application
    {
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; } = -1;
        public static string dataPath { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Program", "Assets");
        // the URLs the program asked to open, in order (nothing is opened)
        public static readonly List<string> openedurls = new List<string>();
        public static void OpenURL(string url) { openedurls.Add(url); }
    }

    public static class Screen
    {
        public static int width { get; } = 1280;
        public static int height { get; } = 720;
        public static bool fullScreen { get; set; }
    }

    public static class QualitySettings
    {
        public static void SetQualityLevel(int index) { }
    }

    public static class Resources
    {
        // the project's assets by path, as the host registers them (a Resources folder)
        internal static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        public static void Register(string path, Object asset) { assets[path] = asset; }

        public static Object Load(string path) { return assets.TryGetValue(path, out Object o) ? o : null; }
        public static T Load<T>(string path) where T : Object { return Load(path) as T; }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object { return Hierarchy.all(typeof(T)).Cast<T>().ToArray(); }
        public static AsyncOperation UnloadUnusedAssets() { AsyncOperation a = new AsyncOperation(); a.complete(); return a; }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Listeners added by the host as the scene's inspector would (AddPersistentListener) follow an Instantiate
    // to the copies of their targets; those added by code at run time do not, as in Unity.
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> persistent = new List<Delegate>();
        internal readonly List<Delegate> runtime = new List<Delegate>();
        protected void add(Delegate d) { runtime.Add(d); }
        public void AddPersistentListener(Delegate d) { persistent.Add(d); }
        protected void invoke(params object[] args)
        {
            foreach (Delegate d in persistent.Concat(runtime).ToArray())
            {
                try { d.DynamicInvoke(args); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
        }
        internal UnityEventBase clone(Dictionary<object, object> map)
        {
            UnityEventBase e = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (Delegate d in persistent)
            {
                Delegate n = d;
                if (d.Target != null && map.TryGetValue(d.Target, out object target))
                    n = Delegate.CreateDelegate(d.GetType(), target, d.Method);
                e.persistent.Add(n);
            }
            return e;
        }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { add(call); }
        public void Invoke() { invoke(); }
    }
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { add(call); }
        public void Invoke(T0 arg0) { invoke(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    using UnityEngine.Events;

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal int index;
        internal string m_name;
        public string name { get { return m_name; } }
        public GameObject[] GetRootGameObjects() { return Hierarchy.roots(); }
    }

    // Loading a scene destroys the scene's objects (not the DontDestroyOnLoad ones) and runs the builder that the
    // host registered for that index or name.
    public static class SceneManager
    {
        static readonly List<(int index, string name, Action build)> builders = new List<(int, string, Action)>();
        static Scene active = new Scene { index = -1, m_name = "" };
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void Register(int index, string name, Action build)
        {
            builders.RemoveAll(b => b.index == index && b.name == name);
            builders.Add((index, name, build));
        }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(sceneBuildIndex, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { load(builders.FindIndex(b => b.index == sceneBuildIndex), sceneBuildIndex.ToString(), mode); }
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { load(builders.FindIndex(b => b.name == sceneName), sceneName, mode); }

        static readonly List<(int, LoadSceneMode)> pending = new List<(int, LoadSceneMode)>();

        // As in Unity, the load happens at the start of the next frame.
        static void load(int i, string what, LoadSceneMode mode)
        {
            if (i < 0)
            {
                Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            pending.Add((i, mode));
        }

        internal static void loadpending()
        {
            var p = pending.ToArray();
            pending.Clear();
            foreach (var (i, mode) in p) loadnow(i, mode);
        }

        static void loadnow(int i, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) PlayerLoop.unloadscene();
            active = new Scene { index = builders[i].index, m_name = builders[i].name };
            PlayerLoop.Build(builders[i].build);
            sceneLoaded?.Invoke(active, mode);
        }
    }
}
