// Stand-in for Unity's UnityEngine.SceneManagement. Scenes are not written here, so a loaded scene holds only
// what DontDestroyOnLoad kept; loading raises sceneUnloaded, sceneLoaded and activeSceneChanged as Unity does.
// LoadScene takes effect at the next frame; LoadSceneAsync over two frames, holding at 0.9 while
// allowSceneActivation is false.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        public int handle { get { return m_Handle; } }
        public string name { get { var d = SceneManager.Data(m_Handle); return d == null ? null : d.name; } }
        /// <summary>
        /// The path is always built from the name under Assets/Scenes, whatever folder the scene
        /// sits in; Unity gives the scene asset's real path.
        /// </summary>
        public string path { get { var d = SceneManager.Data(m_Handle); return d == null ? null : "Assets/Scenes/" + d.name + ".unity"; } }
        public int buildIndex { get { var d = SceneManager.Data(m_Handle); return d == null ? -1 : d.buildIndex; } }
        public bool isLoaded { get { var d = SceneManager.Data(m_Handle); return d != null && d.loaded; } }
        public bool IsValid() { return SceneManager.Data(m_Handle) != null; }
        public int rootCount { get { return GetRootGameObjects().Length; } }

        public GameObject[] GetRootGameObjects()
        {
            int h = m_Handle;
            // A scene that is not loaded or not valid matches no objects, so this stub gives an
            // empty array, where Unity throws an ArgumentException for a scene that is not loaded.
            return GameObject.s_All.Where(g => !g.m_Destroyed && g.m_Scene == h && g.m_Transform.m_Parent == null).ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene o) { return m_Handle == o.m_Handle; }
        public override bool Equals(object o) { return o is Scene && Equals((Scene)o); }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int handle;
            public string name;
            public int buildIndex = -1;
            public bool loaded;
        }

        class PendingLoad
        {
            public string name;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public int framesLeft;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<PendingLoad> s_Pending = new List<PendingLoad>();
        static int s_NextHandle = 1;
        internal static int s_ActiveHandle;

        /// <summary>The scene names in build order (Unity's build settings); a name not listed has build index -1.</summary>
        public static readonly List<string> BuildScenes = new List<string>();

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        static SceneManager()
        {
            ResetScenes();
        }

        internal static void ResetScenes()
        {
            s_Scenes.Clear();
            s_Pending.Clear();
            s_Scenes.Add(new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", loaded = true });
            s_ActiveHandle = NewScene("Untitled").handle;
        }

        static SceneData NewScene(string name)
        {
            var d = new SceneData { handle = s_NextHandle++, name = name, buildIndex = BuildScenes.IndexOf(name), loaded = true };
            s_Scenes.Add(d);
            return d;
        }

        internal static SceneData Data(int handle) { return s_Scenes.FirstOrDefault(s => s.handle == handle); }

        internal static Scene SceneFromHandle(int handle) { return new Scene { m_Handle = handle }; }

        internal static void OpenFirstScene(string name)
        {
            var d = Data(s_ActiveHandle);
            d.name = name;
            d.buildIndex = BuildScenes.IndexOf(name);
        }

        public static int sceneCount { get { return s_Scenes.Count(s => s.handle != DontDestroyOnLoadHandle); } }
        public static int sceneCountInBuildSettings { get { return BuildScenes.Count; } }

        public static Scene GetActiveScene() { return SceneFromHandle(s_ActiveHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.m_Handle == DontDestroyOnLoadHandle) return false;
            var old = GetActiveScene();
            s_ActiveHandle = scene.m_Handle;
            var e = activeSceneChanged;
            if (e != null && old != scene) e(old, scene);
            return true;
        }

        /// <summary>Moves a root object (and its children) into a loaded scene.</summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A child object or an invalid scene is silently ignored in this stub; Unity throws an
            // ArgumentException for an object that is not a root and for an invalid scene.
            if (go == null || go.transform.parent != null || !scene.IsValid()) return;
            go.SetSceneRecursive(scene.m_Handle);
        }

        public static Scene GetSceneAt(int index)
        {
            return SceneFromHandle(s_Scenes.Where(s => s.handle != DontDestroyOnLoadHandle).ElementAt(index).handle);
        }

        public static Scene GetSceneByName(string name)
        {
            var d = s_Scenes.FirstOrDefault(s => s.name == name && s.handle != DontDestroyOnLoadHandle);
            return SceneFromHandle(d == null ? 0 : d.handle);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            var d = s_Scenes.FirstOrDefault(s => s.buildIndex == buildIndex && s.handle != DontDestroyOnLoadHandle);
            return SceneFromHandle(d == null ? 0 : d.handle);
        }

        static string NameOf(int buildIndex)
        {
            if (buildIndex < 0 || buildIndex >= BuildScenes.Count) throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build settings");
            return BuildScenes[buildIndex];
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { LoadScene(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) { LoadScene(NameOf(sceneBuildIndex), mode); }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            // Any name is accepted. A name missing from BuildScenes becomes a new, empty scene
            // with build index -1, whereas Unity logs an error and loads nothing for a scene that
            // is not in the build settings.
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, framesLeft = 0 });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(NameOf(sceneBuildIndex), LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new PendingLoad { name = sceneName, mode = mode, op = op, framesLeft = 1 });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // The unload happens at once, and the operation is already complete on return, even
            // for an invalid scene; Unity finishes an unload over later frames. This stub also
            // unloads the last loaded scene, which Unity refuses to do.
            var op = new AsyncOperation();
            if (scene.IsValid()) Unload(scene);
            op.Complete();
            return op;
        }

        [Obsolete("Use UnloadSceneAsync")]
        public static bool UnloadScene(string sceneName)
        {
            var s = GetSceneByName(sceneName);
            if (!s.IsValid()) return false;
            Unload(s);
            return true;
        }

        static void Unload(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) Host.DestroyNow(root);
            var d = Data(scene.m_Handle);
            s_Scenes.Remove(d);
            d.loaded = false;
            var e = sceneUnloaded;
            if (e != null) e(scene);
            if (s_ActiveHandle == scene.m_Handle)
            {
                var next = s_Scenes.FirstOrDefault(s => s.handle != DontDestroyOnLoadHandle);
                if (next != null) SetActiveScene(SceneFromHandle(next.handle));
            }
        }

        /// <summary>Runs the loads that are due (the frame driver calls it at the start of each frame).</summary>
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.op != null)
                {
                    if (p.framesLeft > 0)
                    {
                        p.framesLeft--;
                        p.op.m_Progress = 0.9f;
                        continue;
                    }
                    if (!p.op.allowSceneActivation)
                    {
                        p.op.m_Progress = 0.9f;
                        continue;
                    }
                }
                s_Pending.Remove(p);
                Load(p.name, p.mode);
                if (p.op != null) p.op.Complete();
            }
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Scenes.Where(s => s.handle != DontDestroyOnLoadHandle).ToList()) Unload(SceneFromHandle(s.handle));
            }
            var d = NewScene(name);
            var scene = SceneFromHandle(d.handle);
            if (mode == LoadSceneMode.Single)
            {
                var old = GetActiveScene();
                s_ActiveHandle = d.handle;
                Time.LevelLoaded();
                var changed = activeSceneChanged;
                if (changed != null) changed(old, scene);
                var loaded = sceneLoaded;
                if (loaded != null) loaded(scene, mode);
            }
            else
            {
                var loaded = sceneLoaded;
                if (loaded != null) loaded(scene, mode);
            }
        }
    }
}
