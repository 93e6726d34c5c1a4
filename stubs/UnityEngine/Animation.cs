// Stand-in for Unity's animation: Animator, AnimatorStateInfo, RuntimeAnimatorController, StateMachineBehaviour,
// the legacy Animation/AnimationState, AnimationClip and Gradient, headless (nothing is drawn).
// There are no controller assets, so the Animator keeps its parameters and the state it is told to play:
// Play/CrossFade enter the named state at once; a trigger is consumed on the next frame, as Unity's animation
// step does, entering a state of the trigger's name, which plays for its length and then returns to the
// layer's default state (the one-shot pattern trigger-driven controllers use). A state's length is that of
// the controller's clip of the same name, else 1 second (Unity's length for a state without motion).
// A controller given in data (see Serialization.cs) may name its entry state and give its clips animation
// events: the animator enters the entry state when it is enabled and calls each event when its state's time
// passes it, on the components of its object, as Unity does. A clip may also turn objects below the animator on
// or off when its state is entered (Unity's curves on m_IsActive), move them along curves of their local position
// while its state plays (Unity's curves on m_LocalPosition), and a state may hold state machine
// behaviours, called on entering, updating and leaving it (each animator gets its own copies, as in Unity).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }


    public struct AnimatorStateInfo
    {
        internal int m_FullPath;
        internal int m_ShortName;
        internal float m_Length;
        internal float m_NormalizedTime;
        internal float m_Speed;
        internal bool m_Loop;

        public int fullPathHash { get { return m_FullPath; } }
        public int nameHash { get { return m_FullPath; } }
        public int shortNameHash { get { return m_ShortName; } }
        public float normalizedTime { get { return m_NormalizedTime; } }
        public float length { get { return m_Length; } }
        public float speed { get { return m_Speed; } }
        public bool loop { get { return m_Loop; } }

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h == m_FullPath || h == m_ShortName;
        }

    }

    public sealed class AnimationClip : Object
    {
        public float length;
        public float frameRate = 60f;
        public WrapMode wrapMode;
        public bool legacy;
        public AnimationEvent[] events = new AnimationEvent[0];
        /// <summary>The objects (by path below the animator's object) the clip turns on or off.</summary>
        public ActiveCurve[] activeCurves = new ActiveCurve[0];

        [Serializable]
        public sealed class ActiveCurve
        {
            public string path;
            public bool value;
        }

        /// <summary>The local positions of objects below the animator's object along the clip (Unity's curves on m_LocalPosition).</summary>
        public PositionCurve[] positionCurves = new PositionCurve[0];

        [Serializable]
        public sealed class PositionCurve
        {
            public string path;
            public AnimationCurve x;
            public AnimationCurve y;
            public AnimationCurve z;
        }

        /// <summary>
        /// Unity's empty is true when the clip has no curves and no events; here it only tests for
        /// a length of zero or less, whatever curves or events the clip holds.
        /// </summary>
        public bool empty { get { return length <= 0f; } }

        public void AddEvent(AnimationEvent evt)
        {
            events = events.Concat(new[] { evt }).OrderBy(e => e.time).ToArray();
        }
    }

    /// <summary>A call a clip makes at its time on the components of the animator's object, as Unity's animation events do.</summary>
    [Serializable]
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        public string stringParameter;
        public float floatParameter;
        public int intParameter;
        public Object objectReferenceParameter;

        internal void Fire(GameObject target)
        {
            // When no component has a method of the event's name, nothing happens, where Unity
            // logs that the event has no receiver.
            foreach (var mb in target.GetComponents<MonoBehaviour>())
            {
                for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    var m = t.GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == functionName && x.GetParameters().Length <= 1);
                    if (m == null) continue;
                    var ps = m.GetParameters();
                    object arg = null;
                    if (ps.Length == 1)
                    {
                        var pt = ps[0].ParameterType;
                        arg = pt == typeof(string) ? stringParameter : pt == typeof(float) ? floatParameter : pt == typeof(int) ? (object)intParameter
                            : pt == typeof(AnimationEvent) ? this : pt.IsEnum ? Enum.ToObject(pt, intParameter) : (object)objectReferenceParameter;
                    }
                    try { m.Invoke(mb, ps.Length == 0 ? null : new[] { arg }); }
                    catch (System.Reflection.TargetInvocationException e) { Host.Report(e); }
                    break;
                }
            }
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];

        /// <summary>The state the controller enters when the animator starts (Unity keeps it in the controller asset).</summary>
        public string entryState;

        /// <summary>The state machine behaviours of the controller's states.</summary>
        public StateBehaviours[] stateBehaviours = new StateBehaviours[0];

        [Serializable]
        public sealed class StateBehaviours
        {
            public string state;
            public StateMachineBehaviour[] behaviours = new StateMachineBehaviour[0];
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        /// <summary>
        /// The animator here calls only OnStateEnter, OnStateUpdate and OnStateExit, so this one
        /// and the three below are never called, where Unity can call them for root motion, IK and
        /// sub-state machines.
        /// </summary>
        public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateMachineEnter(Animator animator, int stateMachinePathHash) { }
        public virtual void OnStateMachineExit(Animator animator, int stateMachinePathHash) { }
    }

    public class Animator : Behaviour
    {
        public const string DefaultState = "Default";

        class LayerState
        {
            public string name = DefaultState;
            public float time;
            public bool oneShot;
            public float weight = 1f;
            public bool fresh;
        }

        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        /// <summary>
        /// Ignored: the layers' states and times are kept across a disable, where Unity resets them
        /// unless this flag is set.
        /// </summary>
        public bool keepAnimatorControllerStateOnDisable;
        public bool logWarnings = true;
        public bool fireEvents = true;
        [SerializeField] float m_Speed = 1f;

        [NonSerialized] readonly Dictionary<int, float> m_Floats = new Dictionary<int, float>();
        [NonSerialized] readonly Dictionary<int, int> m_Ints = new Dictionary<int, int>();
        [NonSerialized] readonly Dictionary<int, bool> m_Bools = new Dictionary<int, bool>();
        [NonSerialized] readonly List<KeyValuePair<int, int>> m_Triggers = new List<KeyValuePair<int, int>>();
        [NonSerialized] readonly Dictionary<int, string> m_Names = new Dictionary<int, string>();
        [NonSerialized] readonly Dictionary<int, LayerState> m_Layers = new Dictionary<int, LayerState>();
        [NonSerialized] float m_LastTime = -1f;

        /// <summary>Every state entered, in order, as "layer:name" (not a Unity API: for tests).</summary>
        [NonSerialized] public readonly List<string> PlayedStates = new List<string>();

        public float speed
        {
            get { Advance(); return m_Speed; }
            set { Advance(); m_Speed = value; }
        }

        public bool isInitialized { get { return m_GameObject != null && m_GameObject.activeInHierarchy; } }
        public bool hasBoundPlayables { get { return runtimeAnimatorController != null; } }
        /// <summary>
        /// Counts the layers touched so far (highest index plus one), not the controller's layers
        /// as Unity does; playing a state on layer 2 first gives 3.
        /// </summary>
        public int layerCount { get { return Math.Max(1, m_Layers.Count == 0 ? 1 : m_Layers.Keys.Max() + 1); } }


        #region Hash
        static readonly uint[] s_Crc = MakeCrcTable();

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                uint c = i;
                for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[i] = c;
            }
            return table;
        }

        /// <summary>Unity's name hash: the CRC-32 of the UTF-8 name.</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) crc = s_Crc[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        int Hash(string name)
        {
            int h = StringToHash(name);
            m_Names[h] = name;
            return h;
        }

        string NameOf(int hash)
        {
            string n;
            return m_Names.TryGetValue(hash, out n) ? n : hash.ToString();
        }
        #endregion

        #region Parameters
        /// <summary>
        /// Parameters need no declaration here: any name can be set, and one never set reads as 0
        /// or false, where Unity warns about a parameter its controller lacks.
        /// </summary>
        public void SetFloat(string name, float value) { SetFloat(Hash(name), value); }
        public void SetFloat(int id, float value) { m_Floats[id] = value; }
        /// <summary>
        /// The damping is ignored: the value is set at once, where Unity moves it toward the target
        /// over dampTime.
        /// </summary>
        public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
        public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) { SetInteger(Hash(name), value); }
        public void SetInteger(int id, int value) { m_Ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetBool(string name, bool value) { SetBool(Hash(name), value); }
        public void SetBool(int id, bool value) { m_Bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id)
        {
            bool v;
            if (m_Bools.TryGetValue(id, out v)) return v;
            Advance();
            return m_Triggers.Any(t => t.Key == id);
        }

        /// <summary>Sets the trigger; the next frame's animation step consumes it (see the file's top).</summary>
        public void SetTrigger(string name) { SetTrigger(Hash(name)); }

        public void SetTrigger(int id)
        {
            Advance();
            if (m_Triggers.Any(t => t.Key == id)) return;
            m_Triggers.Add(new KeyValuePair<int, int>(id, Time.frameCount));
            // the state it leads to runs on the frames that follow, its clip's events with it
            WatchEvents(NameOf(id));
        }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
        public void ResetTrigger(int id) { m_Triggers.RemoveAll(t => t.Key == id); }

        /// <summary>True while the trigger is set and not yet consumed (not a Unity API: for tests).</summary>
        public bool IsTriggerSet(string name) { Advance(); return m_Triggers.Any(t => t.Key == StringToHash(name)); }
        #endregion

        #region States
        LayerState Layer(int layer)
        {
            LayerState s;
            if (!m_Layers.TryGetValue(layer < 0 ? 0 : layer, out s))
            {
                s = new LayerState();
                m_Layers[layer < 0 ? 0 : layer] = s;
            }
            return s;
        }

        float LengthOf(string state)
        {
            var rac = runtimeAnimatorController;
            var clip = rac == null ? null : rac.animationClips.FirstOrDefault(c => c != null && c.name == state);
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        void Enter(int layer, string state, float normalizedTime, bool oneShot)
        {
            var s = Layer(layer);
            string exited = s.name;
            s.name = state;
            s.oneShot = oneShot;
            s.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * LengthOf(state);
            s.fresh = s.time == 0f;
            Hash(state);
            PlayedStates.Add(layer + ":" + state);
            WatchEvents(state);
            Move(s);
            var clip = ClipOf(state);
            if (clip != null && clip.activeCurves != null)
            {
                foreach (var c in clip.activeCurves)
                {
                    var t = string.IsNullOrEmpty(c.path) ? transform : transform.Find(c.path);
                    if (t != null) t.gameObject.SetActive(c.value);
                }
            }
            foreach (var b in BehavioursOf(exited)) b.OnStateExit(this, StateInfo(layer, exited, 1f), layer);
            foreach (var b in BehavioursOf(state)) b.OnStateEnter(this, StateInfo(layer, state, 0f), layer);
        }

        [NonSerialized] Dictionary<string, StateMachineBehaviour[]> m_Behaviours;

        /// <summary>This animator's copies of the behaviours of a state.</summary>
        StateMachineBehaviour[] BehavioursOf(string state)
        {
            var rac = runtimeAnimatorController;
            if (rac == null || rac.stateBehaviours == null || rac.stateBehaviours.Length == 0) return new StateMachineBehaviour[0];
            if (m_Behaviours == null) m_Behaviours = new Dictionary<string, StateMachineBehaviour[]>();
            StateMachineBehaviour[] list;
            if (!m_Behaviours.TryGetValue(state, out list))
            {
                list = rac.stateBehaviours.Where(x => x.state == state).SelectMany(x => x.behaviours).Where(b => b != null)
                    .Select(b => (StateMachineBehaviour)Instantiate(b)).ToArray();
                m_Behaviours[state] = list;
            }
            return list;
        }

        AnimatorStateInfo StateInfo(int layer, string state, float normalizedTime)
        {
            string layerName = layer <= 0 ? "Base Layer" : "Layer " + layer;
            // loop is always false here, where Unity gives whether the state's motion loops.
            return new AnimatorStateInfo
            {
                m_FullPath = StringToHash(layerName + "." + state), m_ShortName = StringToHash(state), m_Length = LengthOf(state),
                m_NormalizedTime = normalizedTime, m_Speed = m_Speed, m_Loop = false
            };
        }

        /// <summary>The animation step, run lazily: time passes for the states, triggers set in an earlier frame are consumed.</summary>
        void Advance()
        {
            float now = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
            if (m_LastTime < 0f || now < m_LastTime) m_LastTime = now;
            bool running = enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
            if (!running)
            {
                m_LastTime = now;
                return;
            }
            float dt = (now - m_LastTime) * m_Speed;
            m_LastTime = now;
            Step(dt);
            while (m_Triggers.Count > 0 && m_Triggers[0].Value < Time.frameCount)
            {
                var t = m_Triggers[0];
                m_Triggers.RemoveAt(0);
                Enter(0, NameOf(t.Key), 0f, true);
            }
        }

        void Step(float dt)
        {
            foreach (var kv in m_Layers.ToArray())
            {
                var s = kv.Value;
                float before = s.time;
                s.time += dt;
                Move(s);
                FireEvents(s, before);
                foreach (var b in BehavioursOf(s.name)) b.OnStateUpdate(this, StateInfo(kv.Key, s.name, s.time / LengthOf(s.name)), kv.Key);
                if (s.oneShot && s.time >= LengthOf(s.name)) Enter(kv.Key, DefaultState, 0f, false);
            }
        }

        /// <summary>Places the objects the state's clip moves where its curves are at the state's time.</summary>
        void Move(LayerState s)
        {
            var clip = ClipOf(s.name);
            if (clip == null || clip.positionCurves == null) return;
            foreach (var c in clip.positionCurves)
            {
                var t = string.IsNullOrEmpty(c.path) ? transform : transform.Find(c.path);
                if (t == null) continue;
                Vector3 p = t.localPosition;
                t.localPosition = new Vector3(c.x != null && c.x.length > 0 ? c.x.Evaluate(s.time) : p.x, c.y != null && c.y.length > 0 ? c.y.Evaluate(s.time) : p.y,
                    c.z != null && c.z.length > 0 ? c.z.Evaluate(s.time) : p.z);
            }
        }

        AnimationClip ClipOf(string state)
        {
            var rac = runtimeAnimatorController;
            return rac == null ? null : rac.animationClips.FirstOrDefault(c => c != null && c.name == state);
        }

        /// <summary>The clip's animation events whose time the state passed in this step (the entry's at time 0 included).</summary>
        void FireEvents(LayerState s, float before)
        {
            var clip = ClipOf(s.name);
            if (clip == null || clip.events == null || !fireEvents) return;
            string state = s.name;
            foreach (var e in clip.events.ToArray())
            {
                bool passed = e.time > before || (before == 0f && e.time == 0f && s.fresh);
                if (passed && e.time <= s.time && s.name == state && m_GameObject != null) e.Fire(m_GameObject);
            }
            s.fresh = false;
        }

        static readonly List<Animator> s_WithEvents = new List<Animator>();
        static bool s_Registered;

        /// <summary>Animators whose clips have events, or whose states have behaviours, are stepped every frame, so they come on time.</summary>
        void WatchEvents(string state)
        {
            var clip = ClipOf(state);
            bool watched = clip != null && (clip.events != null && clip.events.Length > 0 || clip.activeCurves != null && clip.activeCurves.Length > 0
                || clip.positionCurves != null && clip.positionCurves.Length > 0);
            if (!watched && BehavioursOf(state).Length == 0 || s_WithEvents.Contains(this)) return;
            s_WithEvents.Add(this);
            if (s_Registered) return;
            s_Registered = true;
            HeadlessHost.AddUpdater(() =>
            {
                foreach (var a in s_WithEvents.ToArray())
                {
                    if (a == null) s_WithEvents.Remove(a);
                    else a.Advance();
                }
            });
        }

        /// <summary>
        /// A layer of -1 ends up on layer 0 because Layer maps negative indices there, where Unity
        /// picks the first layer that holds the state.
        /// </summary>
        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            Advance();
            string shortName = stateName.Contains(".") ? stateName.Substring(stateName.LastIndexOf('.') + 1) : stateName;
            Enter(layer, shortName, normalizedTime, false);
        }

        public void Play(int stateNameHash) { Play(NameOf(stateNameHash), -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(NameOf(stateNameHash), layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { Play(NameOf(stateNameHash), layer, normalizedTime); }

        public void PlayInFixedTime(string stateName, int layer = -1, float fixedTime = 0f)
        {
            Play(stateName, layer, fixedTime / LengthOf(stateName));
        }

        /// <summary>
        /// The transition duration is ignored: the state is entered at once, without the blend
        /// between the two states that Unity runs.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { Play(stateName, -1, 0f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) { Play(stateName, layer, 0f); }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer, float normalizedTimeOffset) { Play(stateName, layer, normalizedTimeOffset); }
        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = 0f) { Play(NameOf(stateHashName), layer, normalizedTimeOffset); }
        public void CrossFadeInFixedTime(string stateName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f) { PlayInFixedTime(stateName, layer, fixedTimeOffset); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            var s = Layer(layerIndex);
            return StateInfo(layerIndex, s.name, s.time / LengthOf(s.name));
        }



        public float GetLayerWeight(int layerIndex) { return Layer(layerIndex).weight; }
        public void SetLayerWeight(int layerIndex, float weight) { Layer(layerIndex).weight = weight; }
        /// <summary>
        /// Names come from the index alone, not from the controller's layer names as in Unity.
        /// </summary>
        public string GetLayerName(int layerIndex) { return layerIndex == 0 ? "Base Layer" : "Layer " + layerIndex; }
        /// <summary>
        /// Only the base layer is found by name; any other name, even one GetLayerName gives such
        /// as "Layer 1", returns -1, where Unity looks the name up in the controller.
        /// </summary>
        public int GetLayerIndex(string layerName) { return layerName == "Base Layer" ? 0 : -1; }

        /// <summary>Advances the animator by deltaTime (scaled by speed) at once.</summary>
        public void Update(float deltaTime)
        {
            Advance();
            Step(deltaTime * m_Speed);
        }

        public void Rebind()
        {
            m_Layers.Clear();
            m_Triggers.Clear();
        }

        /// <summary>Leaves the recorder's playback mode; there is no recorder here, so the animator is never in it.</summary>
        public void StopPlayback() { }

        internal override void OnHostEnable()
        {
            var rac = runtimeAnimatorController;
            if (rac != null && !string.IsNullOrEmpty(rac.entryState) && (!m_Layers.ContainsKey(0) || m_Layers[0].name == DefaultState))
            {
                Advance();
                Enter(0, rac.entryState, 0f, false);
            }
        }

        /// <summary>
        /// Always null, and an empty array below, even when the states hold behaviours, where Unity
        /// returns the controller's behaviours of that type.
        /// </summary>
        public T GetBehaviour<T>() where T : StateMachineBehaviour { return null; }
        public T[] GetBehaviours<T>() where T : StateMachineBehaviour { return new T[0]; }
        #endregion
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
    public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
    public enum AnimationBlendMode { Blend = 0, Additive = 1 }

    public sealed class AnimationState
    {
        internal Animation m_Owner;
        internal float m_StartTime;
        internal bool m_Playing;
        public AnimationClip clip { get; internal set; }
        public string name { get; set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float speed { get; set; }
        public int layer { get; set; }
        public AnimationBlendMode blendMode { get; set; }
        public float length { get { return clip == null ? 0f : clip.length; } }

        public float time
        {
            get { return m_Playing ? (Time.time - m_StartTime) * speed : 0f; }
            set { m_StartTime = Time.time - value / (speed == 0f ? 1f : speed); }
        }

        public float normalizedTime
        {
            get { return length <= 0f ? 1f : time / length; }
            set { time = value * length; }
        }

        internal bool Playing
        {
            get
            {
                if (!m_Playing) return false;
                var mode = wrapMode == WrapMode.Default && clip != null ? clip.wrapMode : wrapMode;
                if (mode == WrapMode.Loop || mode == WrapMode.PingPong || mode == WrapMode.ClampForever) return true;
                if (time >= length) m_Playing = false;
                return m_Playing;
            }
        }
    }

    /// <summary>The legacy Animation component: plays its clips by name for their length.</summary>
    public sealed class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        public bool animatePhysics;
        [SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
        [NonSerialized] Dictionary<string, AnimationState> m_States;
        [NonSerialized] readonly Queue<string> m_Queue = new Queue<string>();

        Dictionary<string, AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new Dictionary<string, AnimationState>();
                    if (clip != null) AddState(clip, clip.name);
                    foreach (var c in m_Clips) if (c != null) AddState(c, c.name);
                }
                return m_States;
            }
        }

        AnimationState AddState(AnimationClip c, string n)
        {
            var s = new AnimationState { m_Owner = this, clip = c, name = n, speed = 1f, weight = 1f, wrapMode = wrapMode };
            m_States[n] = s;
            return s;
        }

        public AnimationState this[string name]
        {
            get { AnimationState s; return States.TryGetValue(name, out s) ? s : null; }
        }

        public bool isPlaying
        {
            get
            {
                RunQueue();
                return States.Values.Any(s => s.Playing);
            }
        }

        public bool IsPlaying(string name)
        {
            RunQueue();
            var s = this[name];
            return s != null && s.Playing;
        }

        public int GetClipCount() { return States.Count; }
        public AnimationClip GetClip(string name) { var s = this[name]; return s == null ? null : s.clip; }

        public void AddClip(AnimationClip clip, string newName)
        {
            m_Clips.Add(clip);
            AddState(clip, newName);
        }

        public void RemoveClip(string clipName)
        {
            States.Remove(clipName);
        }

        public bool Play() { return clip != null && Play(clip.name); }
        public bool Play(PlayMode mode) { return Play(); }
        public bool Play(string animation, PlayMode mode) { return Play(animation); }

        public bool Play(string animation)
        {
            var s = this[animation];
            if (s == null) return false;
            // Every other state stops whatever its layer, so the PlayMode overloads act as
            // StopAll, where Unity's StopSameLayer leaves states on other layers playing.
            foreach (var o in States.Values) o.m_Playing = false;
            s.enabled = true;
            s.m_Playing = true;
            s.m_StartTime = Time.time;
            return true;
        }

        public AnimationState PlayQueued(string animation) { return PlayQueued(animation, QueueMode.CompleteOthers); }

        public AnimationState PlayQueued(string animation, QueueMode queue)
        {
            var s = this[animation];
            if (s == null) return null;
            // The state returned is the named one itself, where Unity queues and returns a
            // duplicate state so the same clip can be queued more than once.
            if (queue == QueueMode.PlayNow || !isPlaying) Play(animation);
            else m_Queue.Enqueue(animation);
            return s;
        }

        void RunQueue()
        {
            while (m_Queue.Count > 0 && !States.Values.Any(s => s.Playing)) Play(m_Queue.Dequeue());
        }

        public void CrossFade(string animation) { Play(animation); }
        /// <summary>
        /// fadeLength is ignored: the state plays at once, without Unity's fade.
        /// </summary>
        public void CrossFade(string animation, float fadeLength) { Play(animation); }
        public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation); }

        public void Stop()
        {
            m_Queue.Clear();
            foreach (var s in States.Values) s.m_Playing = false;
        }

        public void Stop(string name)
        {
            var s = this[name];
            if (s != null) s.m_Playing = false;
        }

        public void Rewind()
        {
            foreach (var s in States.Values) s.time = 0f;
        }

        public void Rewind(string name)
        {
            var s = this[name];
            if (s != null) s.time = 0f;
        }

        /// <summary>
        /// Does nothing, where Unity applies the playing states' curves at their current times.
        /// </summary>
        public void Sample() { }

        public IEnumerator GetEnumerator() { return States.Values.ToList().GetEnumerator(); }
    }


    #region Gradient
    public enum GradientMode { Blend = 0, Fixed = 1 }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;
        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>Unity's Gradient: colour and alpha keys, evaluated by blending (or holding) between keys.</summary>
    [Serializable]
    public class Gradient
    {
        [SerializeField] GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        [SerializeField] GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode;

        public GradientColorKey[] colorKeys
        {
            get { return (GradientColorKey[])m_ColorKeys.Clone(); }
            set { m_ColorKeys = (value ?? new GradientColorKey[0]).OrderBy(k => k.time).ToArray(); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get { return (GradientAlphaKey[])m_AlphaKeys.Clone(); }
            set { m_AlphaKeys = (value ?? new GradientAlphaKey[0]).OrderBy(k => k.time).ToArray(); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            var c = Sample(m_ColorKeys.Select(k => new KeyValuePair<float, Color>(k.time, k.color)).ToArray(), time, Color.white);
            var a = Sample(m_AlphaKeys.Select(k => new KeyValuePair<float, Color>(k.time, new Color(k.alpha, 0f, 0f))).ToArray(), time, Color.white);
            return new Color(c.r, c.g, c.b, a.r);
        }

        Color Sample(KeyValuePair<float, Color>[] keys, float t, Color none)
        {
            if (keys.Length == 0) return none;
            t = Mathf.Clamp01(t);
            if (t <= keys[0].Key) return keys[0].Value;
            for (int i = 1; i < keys.Length; i++)
            {
                if (t <= keys[i].Key)
                {
                    if (mode == GradientMode.Fixed) return keys[i].Value;
                    float span = keys[i].Key - keys[i - 1].Key;
                    return Color.LerpUnclamped(keys[i - 1].Value, keys[i].Value, span <= 0f ? 1f : (t - keys[i - 1].Key) / span);
                }
            }
            return keys[keys.Length - 1].Value;
        }
    }
    #endregion
}
