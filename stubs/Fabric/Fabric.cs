// Stand-in for the Fabric audio middleware (Fabric.FabricManager, EventManager, Component, EventAction,
// EventNotificationType), as far as the game calls it. Nothing is heard: a component posted PlaySound
// counts as playing until the next frame, when it finishes (OnFinished is notified); StopSound stops it
// (OnAudioComponentStopped). Components are found by their path of names joined by '_', from the
// FabricManager's GameObject down ("Audio_SFX"); an asset loaded under a path takes its name without
// "(Clone)" ("Audio_SFX_Shop") and its GameObject is renamed "<name>_Proxy".
using System.Collections.Generic;
using UnityEngine;

namespace Fabric
{
    public enum EventAction { PlaySound, StopSound, SetSwitch }

    public enum EventNotificationType { OnFinished, OnAudioComponentStopped }

    public delegate void OnEventNotify(EventNotificationType type, string eventName, object info, GameObject gameObject);

    /// <summary>A node of the Fabric hierarchy, playable by the event of its name.</summary>
    public class Component : MonoBehaviour
    {
        public OnEventNotify _onEventNotify;

        [System.NonSerialized]
        internal bool m_Playing;
        [System.NonSerialized]
        internal float m_StartTime;
        [System.NonSerialized]
        internal int m_StartFrame;
        [System.NonSerialized]
        internal string m_Switch;

        public string Name
        {
            get { return name; }
        }

        /// <summary>Seconds since the component started playing (0 when it is not playing).</summary>
        public float GetTime()
        {
            return m_Playing ? Time.time - m_StartTime : 0f;
        }

        internal void Play()
        {
            m_Playing = true;
            m_StartTime = Time.time;
            m_StartFrame = Time.frameCount;
        }

        internal void Stop(EventNotificationType reason)
        {
            if (!m_Playing) return;
            m_Playing = false;
            if (_onEventNotify != null) _onEventNotify(reason, name, this, gameObject);
        }
    }

    /// <summary>The root of the Fabric hierarchy (one in the scene).</summary>
    public class FabricManager : MonoBehaviour
    {
        static FabricManager s_Instance;

        [System.NonSerialized]
        readonly Dictionary<string, Component> m_Loaded = new Dictionary<string, Component>();

        public static FabricManager Instance
        {
            get { return s_Instance; }
        }

        public static bool IsInitialised()
        {
            return s_Instance != null;
        }

        void Awake()
        {
            s_Instance = this;
        }

        void OnDestroy()
        {
            if (s_Instance == this) s_Instance = null;
        }

        /// <summary>Finishes the sounds started in an earlier frame.</summary>
        void Update()
        {
            foreach (var c in AllComponents())
            {
                if (c.m_Playing && c.m_StartFrame < Time.frameCount) c.Stop(EventNotificationType.OnFinished);
            }
        }

        public Component GetComponentByName(string name)
        {
            Component c;
            if (m_Loaded.TryGetValue(name, out c) && c != null) return c;
            foreach (var comp in GetComponentsInChildren<Component>(true))
            {
                if (PathOf(comp.transform) == name) return comp;
            }
            return null;
        }

        /// <summary>Puts a loaded asset's components under the component at targetPath.</summary>
        public void LoadAsset(GameObject asset, string targetPath)
        {
            Component target = GetComponentByName(targetPath);
            if (target == null)
            {
                Debug.LogError("[Fabric] LoadAsset: no component " + targetPath);
                return;
            }
            string rootName = asset.name.Replace("(Clone)", "");
            if (asset.transform.parent != target.transform) asset.transform.SetParent(target.transform, false);
            foreach (var comp in asset.GetComponentsInChildren<Component>(true))
            {
                string path = targetPath + "_" + rootName;
                for (Transform t = comp.transform; t != asset.transform; t = t.parent) path = path.Insert(targetPath.Length + rootName.Length + 1, "_" + t.name);
                m_Loaded[path] = comp;
            }
            asset.name = asset.name + "_Proxy";
        }

        /// <summary>Forgets the components loaded at the path (and below); destroy also destroys them.</summary>
        public void UnloadAsset(string targetPath, bool destroy)
        {
            foreach (var key in new List<string>(m_Loaded.Keys))
            {
                if (key != targetPath && !key.StartsWith(targetPath + "_")) continue;
                Component c = m_Loaded[key];
                m_Loaded.Remove(key);
                if (c != null)
                {
                    c.Stop(EventNotificationType.OnAudioComponentStopped);
                    if (destroy) Destroy(c.gameObject);
                }
            }
        }

        internal IEnumerable<Component> AllComponents()
        {
            var all = new HashSet<Component>(GetComponentsInChildren<Component>(true));
            foreach (var c in m_Loaded.Values)
            {
                if (c != null) all.Add(c);
            }
            return all;
        }

        string PathOf(Transform t)
        {
            string path = t.name;
            while (t != transform && t.parent != null)
            {
                t = t.parent;
                path = t.name + "_" + path;
            }
            return path;
        }
    }

    /// <summary>Posts events to the components of their name.</summary>
    public class EventManager : MonoBehaviour
    {
        static EventManager s_Instance;

        public static EventManager Instance
        {
            get { return s_Instance; }
        }

        public static bool IsInitialised()
        {
            return s_Instance != null;
        }

        void Awake()
        {
            s_Instance = this;
        }

        void OnDestroy()
        {
            if (s_Instance == this) s_Instance = null;
        }

        /// <summary>Plays the event's components, or plays the switch they were set to.</summary>
        public bool PostEvent(string eventName)
        {
            return PostEvent(eventName, EventAction.PlaySound, null);
        }

        public bool PostEvent(string eventName, EventAction eventAction)
        {
            return PostEvent(eventName, eventAction, null);
        }

        /// <summary>The parameter is the switch's name for SetSwitch (and the state to play for PlaySound when given).</summary>
        public bool PostEvent(string eventName, EventAction eventAction, object parameter)
        {
            if (FabricManager.Instance == null) return false;
            bool found = false;
            foreach (var c in FabricManager.Instance.AllComponents())
            {
                if (c.name != eventName) continue;
                found = true;
                var state = parameter as string;
                switch (eventAction)
                {
                    case EventAction.SetSwitch:
                        c.m_Switch = state;
                        break;
                    case EventAction.StopSound:
                        c.Stop(EventNotificationType.OnAudioComponentStopped);
                        break;
                    default:
                        if (state != null) c.m_Switch = state;
                        c.Play();
                        break;
                }
            }
            return found;
        }
    }
}
