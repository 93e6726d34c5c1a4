// Not a Unity API: the frame driver of the headless Unity stand-in. Unity's player loop is replaced by
// HeadlessHost.Step/Advance, which the start and the tests call to advance frames and time. Each frame runs,
// in Unity's order: pending scene loads, Start, the physics triggers, Update, Invoke timers, coroutines, frame updaters (DOTween),
// LateUpdate, OnGUI, end-of-frame coroutines, the objects destroyed during the frame, then a quit that was asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class HeadlessHost
    {
        /// <summary>Seconds per frame (default 1/30).</summary>
        public static float FrameTime = 1f / 30f;

        /// <summary>Exceptions thrown by the project's messages, coroutines and callbacks (Unity logs and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        /// <summary>Runs one or more frames.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++) Host.Frame(FrameTime);
        }

        /// <summary>Runs frames until the given game time has passed.</summary>
        public static void Advance(float seconds)
        {
            float end = Time.time + seconds - 1e-4f;
            while (Time.time < end) Host.Frame(Math.Min(FrameTime, Math.Max(end - Time.time + 1e-4f, 1e-4f)));
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Host.Frame(FrameTime);
            }
            return condition();
        }

        /// <summary>Adds a callback run every frame after the coroutines (DOTween's stand-in uses it).</summary>
        public static void AddUpdater(Action update) { Host.s_Updaters.Add(update); }

        /// <summary>Points Application.dataPath and persistentDataPath at the given folders.</summary>
        public static void SetPaths(string dataPath, string persistentDataPath)
        {
            if (dataPath != null) Application.s_DataPath = dataPath.Replace('\\', '/').TrimEnd('/');
            if (persistentDataPath != null)
            {
                Application.s_PersistentDataPath = persistentDataPath.Replace('\\', '/').TrimEnd('/');
                System.IO.Directory.CreateDirectory(Application.s_PersistentDataPath);
            }
            PlayerPrefs.Reload();
        }

        /// <summary>Opens the first scene by name, as the player does at launch (it holds what the caller then creates).</summary>
        public static void OpenScene(string sceneName) { SceneManager.OpenFirstScene(sceneName); }

        /// <summary>What the player does after Quit: every object is destroyed (OnDisable, OnDestroy); no frame runs.</summary>
        public static void Shutdown()
        {
            foreach (var go in GameObject.s_All.Where(g => g.m_Transform.m_Parent == null).ToArray()) Host.DestroyNow(go);
        }

        /// <summary>Destroys every object, clears time, scenes, caches and callbacks: a fresh player (for tests).</summary>
        public static void Reset()
        {
            // an object made while the others go (a singleton asked for in an OnDestroy) goes too
            for (int pass = 0; pass < 8 && GameObject.s_All.Count > 0; pass++)
            {
                foreach (var go in GameObject.s_All.ToArray()) Host.DestroyNow(go);
            }
            foreach (var so in ScriptableObject.s_Live.ToArray()) so.m_Destroyed = true;
            ScriptableObject.s_Live.Clear();
            GameObject.s_All.Clear();
            Host.ResetState();
            TriggerStep.Reset();
            Time.ResetTime();
            Resources.ClearCache();
            SceneManager.ResetScenes();
            Application.ResetState();
            Exceptions.Clear();
            PlayerPrefs.Reload();
            Input.ResetState();
            GUILayout.ResetState();
            AndroidJavaObject.Calls.Clear();
            Prime31.GoogleIAB.ResetState();
        }
    }

    internal static class Host
    {
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Action> s_Updaters = new List<Action>();
        static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        internal static bool s_InFrame;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
            public float repeat;
        }

        internal static void ResetState()
        {
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_PendingDestroy.Clear();
            s_Invokes.Clear();
        }

        internal static void Report(Exception e)
        {
            while (e is System.Reflection.TargetInvocationException && e.InnerException != null) e = e.InnerException;
            HeadlessHost.Exceptions.Add(e);
            Debug.LogException(e);
        }

        internal static void RegisterBehaviour(MonoBehaviour mb)
        {
            s_Behaviours.Add(mb);
        }

        #region Frame
        internal static void Frame(float dt)
        {
            s_InFrame = true;
            try
            {
                Time.BeginFrame(dt);
                SceneManager.ProcessPending();
                var snapshot = s_Behaviours.ToArray();
                foreach (var mb in snapshot)
                {
                    if (!mb.m_Started && mb.m_Awoken && !mb.m_Destroyed && mb.isActiveAndEnabled)
                    {
                        mb.m_Started = true;
                        Messages.Call(mb, "Start");
                    }
                }
                TriggerStep.Run();
                foreach (var mb in snapshot)
                {
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "Update");
                }
                RunInvokes();
                ResumeCoroutines(false);
                foreach (var u in s_Updaters.ToArray())
                {
                    try { u(); } catch (Exception e) { Report(e); }
                }
                foreach (var mb in snapshot)
                {
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Messages.Call(mb, "LateUpdate");
                }
                foreach (var mb in snapshot)
                {
                    // OnGUI runs once per frame here, whereas Unity calls it once for each GUI
                    // event, which is usually at least a layout pass and a repaint pass per frame.
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled && Messages.Has(mb, "OnGUI")) Messages.Call(mb, "OnGUI");
                }
                ResumeCoroutines(true);
                ProcessDestroys();
                Application.QuitIfRequested();
            }
            finally
            {
                s_InFrame = false;
            }
        }
        #endregion

        #region Destroy
        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void ProcessDestroys()
        {
            var due = s_PendingDestroy.Where(p => p.Value <= Time.time + 1e-5f).ToList();
            foreach (var p in due) s_PendingDestroy.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go, true);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform)
                {
                    Debug.LogError("Destroying the transform component is not allowed.");
                    return;
                }
                DestroyComponent(comp);
                return;
            }
            var so = obj as ScriptableObject;
            if (so != null)
            {
                Messages.Call(so, "OnDisable");
                Messages.Call(so, "OnDestroy");
                ScriptableObject.s_Live.Remove(so);
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component comp)
        {
            var mb = comp as MonoBehaviour;
            if (mb != null)
            {
                StopCoroutines(mb);
                CancelInvoke(mb, null);
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Call(mb, "OnDisable");
                }
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                s_Behaviours.Remove(mb);
            }
            comp.m_Destroyed = true;
            if (comp.m_GameObject != null) comp.m_GameObject.m_Components.Remove(comp);
        }

        static void DestroyGameObject(GameObject go, bool detach)
        {
            if (go.m_Destroyed) return;
            if (detach && go.m_Transform.m_Parent != null)
            {
                bool wasActive = go.activeInHierarchy;
                go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                go.m_Transform.m_Parent = null;
                if (wasActive) { }
            }
            var tree = new List<GameObject>();
            go.CollectTree(tree);
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb == null) continue;
                    StopCoroutines(mb);
                    CancelInvoke(mb, null);
                    if (mb.m_OnEnableCalled)
                    {
                        mb.m_OnEnableCalled = false;
                        Messages.Call(mb, "OnDisable");
                    }
                }
            }
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (mb != null && mb.m_Awoken) Messages.Call(mb, "OnDestroy");
                }
            }
            foreach (var g in tree)
            {
                foreach (var c in g.m_Components)
                {
                    c.m_Destroyed = true;
                    var mb = c as MonoBehaviour;
                    if (mb != null) s_Behaviours.Remove(mb);
                }
                g.m_Destroyed = true;
                GameObject.s_All.Remove(g);
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine { m_Owner = owner, m_Routine = routine, m_MethodName = methodName };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Run(co);
            return co;
        }

        static void Run(Coroutine co)
        {
            co.m_Wait = null;
            while (!co.m_Done)
            {
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    return;
                }
                var top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0)
                    {
                        Finish(co);
                        // As in Unity, a coroutine that waits for this one goes on in the same frame.
                        foreach (var waiting in s_Coroutines.ToArray())
                        {
                            if (!waiting.m_Done && waiting.m_Wait == co) Run(waiting);
                        }
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is CustomYieldInstruction)
                {
                    if (!((CustomYieldInstruction)y).keepWaiting) continue;
                    co.m_Wait = y;
                    return;
                }
                var nested = y as IEnumerator;
                if (nested != null)
                {
                    co.m_Stack.Push(nested);
                    continue;
                }
                var other = y as Coroutine;
                if (other != null)
                {
                    if (other.m_Done) continue;
                    co.m_Wait = other;
                    return;
                }
                var op = y as AsyncOperation;
                if (op != null)
                {
                    if (op.isDone) continue;
                    co.m_Wait = op;
                    return;
                }
                var w = y as WaitForSeconds;
                if (w != null)
                {
                    co.m_Wait = w;
                    co.m_WakeTime = Time.time + w.m_Seconds;
                    return;
                }
                co.m_Wait = y is WaitForEndOfFrame ? y : null;
                co.m_WaitFrame = Time.frameCount;
                return;
            }
        }

        static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed)
                {
                    Finish(co);
                    continue;
                }
                object w = co.m_Wait;
                bool ready;
                if (endOfFrame) ready = w is WaitForEndOfFrame;
                else if (w is WaitForEndOfFrame) ready = false;
                else if (w == null) ready = co.m_WaitFrame < Time.frameCount;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_WakeTime - 1e-5f;
                else if (w is CustomYieldInstruction) ready = !((CustomYieldInstruction)w).keepWaiting;
                else if (w is Coroutine) ready = ((Coroutine)w).m_Done;
                else if (w is AsyncOperation) ready = ((AsyncOperation)w).isDone;
                else ready = true;
                if (ready) Run(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner) Finish(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && co.m_Routine == routine) Finish(co);
            }
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null && routine.m_Owner == owner) Finish(routine);
        }

        internal static void StopCoroutine(MonoBehaviour owner, string methodName)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Owner == owner && co.m_MethodName == methodName) Finish(co);
            }
        }
        #endregion

        #region Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { owner = owner, method = method, time = Time.time + delay, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.owner == owner && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => i.owner == owner && (method == null || i.method == method));
        }

        static void RunInvokes()
        {
            foreach (var inv in s_Invokes.ToArray())
            {
                if (!s_Invokes.Contains(inv) || inv.time > Time.time + 1e-5f) continue;
                if (inv.owner.m_Destroyed)
                {
                    s_Invokes.Remove(inv);
                    continue;
                }
                if (inv.repeat > 0f) inv.time += inv.repeat;
                else s_Invokes.Remove(inv);
                if (inv.owner.gameObject.activeInHierarchy) Messages.Send(inv.owner, inv.method, null);
            }
        }
        #endregion
    }
}
