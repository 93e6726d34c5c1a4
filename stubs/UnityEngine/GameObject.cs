// Stand-in for Unity's GameObject: components, activation (with Awake/OnEnable/OnDisable as Unity calls
// them), Find, tags, layers and SendMessage, headless.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public sealed class GameObject : Object
    {
        /// <summary>Every live GameObject of the loaded scenes (assets excluded).</summary>
        internal static readonly List<GameObject> s_All = new List<GameObject>();

        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;
        internal int m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false, null) { }

        public GameObject(string name, params Type[] components) : this(name, false, components) { }

        internal GameObject(string name, bool asset, Type[] components)
        {
            this.name = name;
            m_IsAsset = asset;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            if (!asset)
            {
                m_Scene = SceneManager.s_ActiveHandle;
                s_All.Add(this);
            }
            if (components != null)
            {
                foreach (var t in components)
                {
                    if (t != typeof(Transform) && t != typeof(RectTransform)) AddComponent(t);
                }
            }
        }

        internal static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true, null);
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public bool isStatic { get; set; }
        /// <summary>
        /// This stub keeps any int as the layer, unlike Unity, which accepts only layers 0 to 31
        /// and reports an error for others.
        /// </summary>
        public int layer { get; set; }
        public Scene scene { get { return SceneManager.SceneFromHandle(m_Scene); } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = m_Transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public string tag
        {
            get { return m_Tag; }
            // This stub takes any non-empty string as a tag, unlike Unity, which rejects a tag
            // that is not defined in the project's tag list.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag) { return m_Tag == tag; }

        internal bool IsLive { get { return !m_IsAsset && !m_Destroyed; } }

        internal void SetSceneRecursive(int handle)
        {
            m_Scene = handle;
            foreach (var c in m_Transform.m_Children) c.gameObject.SetSceneRecursive(handle);
        }

        #region Activation
        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            if (!IsLive)
            {
                m_ActiveSelf = value;
                return;
            }
            var tree = new List<GameObject>();
            CollectTree(tree);
            var before = tree.Select(g => g.activeInHierarchy).ToArray();
            m_ActiveSelf = value;
            if (wasActive == activeInHierarchy) return;
            for (int i = 0; i < tree.Count; i++)
            {
                var g = tree[i];
                bool now = g.activeInHierarchy;
                if (before[i] == now || g.m_Destroyed) continue;
                if (now) g.RunActivation();
                else g.RunDeactivation();
            }
        }

        internal void CollectTree(List<GameObject> list)
        {
            list.Add(this);
            foreach (var c in m_Transform.m_Children.ToArray()) c.gameObject.CollectTree(list);
        }

        /// <summary>Awake (once) and OnEnable on each behaviour, as Unity does when the object becomes active.</summary>
        internal void RunActivation()
        {
            foreach (var c in m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null && !c.m_Destroyed && activeInHierarchy && (!(c is Behaviour) || ((Behaviour)c).m_Enabled)) c.OnHostEnable();
                if (mb == null || mb.m_Destroyed || !activeInHierarchy) continue;
                if (!mb.m_Awoken)
                {
                    mb.m_Awoken = true;
                    Messages.Call(mb, "Awake");
                }
                if (mb.m_Enabled && !mb.m_OnEnableCalled && !mb.m_Destroyed && activeInHierarchy)
                {
                    mb.m_OnEnableCalled = true;
                    Messages.Call(mb, "OnEnable");
                }
            }
        }

        internal void RunDeactivation()
        {
            foreach (var c in m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb == null && !c.m_Destroyed) c.OnHostDisable();
                if (mb == null) continue;
                Host.StopCoroutines(mb);
                if (mb.m_OnEnableCalled)
                {
                    mb.m_OnEnableCalled = false;
                    Messages.Call(mb, "OnDisable");
                }
            }
        }
        #endregion

        #region Components
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return m_Transform;
                return ReplaceTransformWithRect();
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && !t.IsAbstract && GetComponent(t) == null) AddComponent(t);
                }
            }
            var comp = (Component)Activator.CreateInstance(componentType, true);
            Serializer.InitDefaults(comp);
            AttachComponent(comp);
            if (IsLive)
            {
                var mb = comp as MonoBehaviour;
                if (mb == null && activeInHierarchy) comp.OnHostEnable();
                if (mb != null)
                {
                    Host.RegisterBehaviour(mb);
                    if (activeInHierarchy)
                    {
                        mb.m_Awoken = true;
                        Messages.Call(mb, "Awake");
                        if (mb.m_Enabled && !mb.m_Destroyed && activeInHierarchy)
                        {
                            mb.m_OnEnableCalled = true;
                            Messages.Call(mb, "OnEnable");
                        }
                    }
                }
            }
            return comp;
        }

        internal void AttachComponent(Component comp)
        {
            comp.m_GameObject = this;
            m_Components.Add(comp);
        }

        RectTransform ReplaceTransformWithRect()
        {
            var old = m_Transform;
            var rt = new RectTransform();
            rt.m_GameObject = this;
            rt.m_LocalPosition = old.m_LocalPosition;
            rt.m_LocalRotation = old.m_LocalRotation;
            rt.m_LocalScale = old.m_LocalScale;
            rt.m_Parent = old.m_Parent;
            if (old.m_Parent != null)
            {
                int i = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[i] = rt;
            }
            rt.m_Children.AddRange(old.m_Children);
            foreach (var c in rt.m_Children) c.m_Parent = rt;
            m_Components[m_Components.IndexOf(old)] = rt;
            m_Transform = rt;
            old.m_Destroyed = true;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && c is T) return (T)(object)c;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            return m_Components.Where(c => !c.m_Destroyed && c is T).Cast<T>().ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public Component[] GetComponents(Type type)
        {
            return m_Components.Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).ToArray();
        }

        bool ActiveForQuery
        {
            get
            {
                if (m_Destroyed || !m_ActiveSelf) return false;
                var p = m_Transform.m_Parent;
                return p == null || p.gameObject.ActiveForQuery;
            }
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list, bool firstOnly)
        {
            if (!includeInactive && !ActiveForQuery) return;
            foreach (var c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c))
                {
                    list.Add(c);
                    if (firstOnly) return;
                }
            }
            foreach (var child in m_Transform.m_Children.ToArray())
            {
                child.gameObject.CollectInChildren(type, includeInactive, list, firstOnly);
                if (firstOnly && list.Count > 0) return;
            }
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            var c = GetComponentInChildren(typeof(T), includeInactive);
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, true);
            return list.FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<Component>();
            CollectInChildren(typeof(T), includeInactive, list, false);
            return list.Cast<T>().ToArray();
        }

        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponentsInChildren<T>(includeInactive));
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list, false);
            return list.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            var c = GetComponentInParent(typeof(T));
            return c == null ? default(T) : (T)(object)c;
        }

        public Component GetComponentInParent(Type type)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.gameObject.ActiveForQuery && t.gameObject != this) continue;
                var c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.ActiveForQuery) continue;
                list.AddRange(t.gameObject.GetComponents<T>());
            }
            return list.ToArray();
        }

        public Component[] GetComponentsInParent(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            for (var t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.gameObject.ActiveForQuery) continue;
                list.AddRange(t.gameObject.GetComponents(type));
            }
            return list.ToArray();
        }
        #endregion

        #region Messages
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (var c in m_Components.ToArray())
            {
                var mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) received |= Messages.Send(mb, methodName, value);
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

        /// <summary>
        /// The options are ignored here: each object is sent the message with DontRequireReceiver,
        /// so nothing is logged when no behaviour receives it, unlike Unity, which logs an error
        /// for RequireReceiver when there is no receiver.
        /// </summary>
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            var tree = new List<GameObject>();
            CollectTree(tree);
            foreach (var g in tree)
            {
                if (g.activeInHierarchy) g.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>
        /// The options are ignored here as in BroadcastMessage, so a message that finds no receiver
        /// anywhere up the chain logs nothing, unlike Unity with RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent) t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
        }
        #endregion

        #region Find
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                var parts = name.Trim('/').Split('/');
                foreach (var go in s_All.ToArray())
                {
                    if (!go.activeInHierarchy || go.name != parts[parts.Length - 1]) continue;
                    var t = go.m_Transform;
                    bool ok = true;
                    for (int i = parts.Length - 2; i >= 0; i--)
                    {
                        t = t.m_Parent;
                        if (t == null || t.name != parts[i]) { ok = false; break; }
                    }
                    if (ok && (!rooted || t.m_Parent == null)) return go;
                }
                return null;
            }
            return s_All.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.name == name);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

        /// <summary>
        /// An undefined tag simply finds nothing in this stub, whereas Unity throws for a tag that
        /// is not defined.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            return s_All.FirstOrDefault(g => !g.m_Destroyed && g.activeInHierarchy && g.m_Tag == tag);
        }

        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            return s_All.Where(g => !g.m_Destroyed && g.activeInHierarchy && g.m_Tag == tag).ToArray();
        }
        #endregion

        /// <summary>
        /// This stub makes only a GameObject named after the primitive, holding its Transform,
        /// whereas Unity also adds a mesh filter, a mesh renderer and a matching collider.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            return new GameObject(type.ToString());
        }
    }

    public enum PrimitiveType { Sphere = 0, Capsule = 1, Cylinder = 2, Cube = 3, Plane = 4, Quad = 5 }
}
