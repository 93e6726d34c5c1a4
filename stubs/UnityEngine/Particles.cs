// Stand-in for Unity's ParticleSystem (with the modules the game calls: main, emission), ParticleSystemRenderer, Particle, MinMaxCurve and MinMaxGradient,
// headless: nothing is drawn, but the system keeps its settings and simulates its particles plainly
// (emitted at the emitter by rate, moving at start speed along the emitter's forward axis, living
// their start lifetime), so Play/Stop/Clear/isPlaying/particleCount/GetParticles/SetParticles behave as
// Unity's do. The simulation runs lazily on the frame clock whenever the system is asked about.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Every query and control call first runs Advance, which takes the frame-clock time since the
    /// last call, scales it by simulation speed and feeds it to Step in slices of at most 0.1 s.
    /// Step ages and moves the particles, then emits by adding rate times elapsed time to a debt
    /// and spawning one particle for each whole unit of that debt. MainModule and EmissionModule
    /// hold only a reference to their system, so every setter writes straight into the system's own
    /// fields.
    /// </summary>
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }
    public enum ParticleSystemSortMode { None = 0, Distance = 1, OldestInFront = 2, YoungestInFront = 3 }

    public sealed class ParticleSystem : Component
    {
        #region Value types
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float curveMultiplier;
            public AnimationCurve curveMin;
            public AnimationCurve curveMax;
            public float constantMin;
            public float constantMax;

            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant; curveMultiplier = 0f; curveMin = null; curveMax = null;
                constantMin = 0f; constantMax = constant;
            }

            public MinMaxCurve(float min, float max) : this(max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this(0f)
            {
                mode = ParticleSystemCurveMode.Curve;
                curveMultiplier = multiplier;
                curveMax = curve;
            }

            public float constant { get { return constantMax; } set { constantMax = value; } }
            public AnimationCurve curve { get { return curveMax; } set { curveMax = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }

            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant: return constantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax == null ? 0f : curveMax.Evaluate(time) * curveMultiplier;
                    default:
                        float a = curveMin == null ? 0f : curveMin.Evaluate(time), b = curveMax == null ? 0f : curveMax.Evaluate(time);
                        return Mathf.Lerp(a, b, lerpFactor) * curveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Gradient gradientMin;
            public Gradient gradientMax;
            public Color colorMin;
            public Color colorMax;

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this(max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                gradientMax = gradient;
            }

            public Color color { get { return colorMax; } set { colorMax = value; } }
            public Gradient gradient { get { return gradientMax; } set { gradientMax = value; } }

            public Color Evaluate(float time) { return Evaluate(time, 1f); }

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.Color: return colorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return gradientMax == null ? Color.white : gradientMax.Evaluate(time);
                    default:
                        Color a = gradientMin == null ? Color.white : gradientMin.Evaluate(time), b = gradientMax == null ? Color.white : gradientMax.Evaluate(time);
                        return Color.Lerp(a, b, lerpFactor);
                }
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct Particle
        {
            public Vector3 position;
            public Vector3 velocity;
            public Vector3 angularVelocity3D;
            public Vector3 rotation3D;
            public Vector3 startSize3D;
            public float startLifetime;
            public float remainingLifetime;
            public float startSize;
            public Color32 startColor;
            public uint randomSeed;

            public float rotation { get { return rotation3D.z; } set { rotation3D = new Vector3(0f, 0f, value); } }
            public float angularVelocity { get { return angularVelocity3D.z; } set { angularVelocity3D = new Vector3(0f, 0f, value); } }
            public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
            public Color32 color { get { return startColor; } set { startColor = value; } }
            public float size { get { return startSize; } set { startSize = value; } }

        }

        #endregion

        #region Modules
        public struct MainModule
        {
            readonly ParticleSystem m_PS;
            internal MainModule(ParticleSystem ps) { m_PS = ps; }

            public float duration { get { return m_PS.m_Duration; } set { m_PS.m_Duration = value; } }
            public bool loop { get { return m_PS.m_Looping; } set { m_PS.m_Looping = value; } }
            public bool prewarm { get { return m_PS.m_Prewarm; } set { m_PS.m_Prewarm = value; } }
            public MinMaxCurve startDelay { get { return m_PS.m_StartDelay; } set { m_PS.m_StartDelay = value; } }
            public float startDelayMultiplier { get { return m_PS.m_StartDelay.constant; } set { m_PS.m_StartDelay.constant = value; } }
            public MinMaxCurve startLifetime { get { return m_PS.m_StartLifetime; } set { m_PS.m_StartLifetime = value; } }
            public float startLifetimeMultiplier { get { return m_PS.m_StartLifetime.constant; } set { m_PS.m_StartLifetime.constant = value; } }
            public MinMaxCurve startSpeed { get { return m_PS.m_StartSpeed; } set { m_PS.m_StartSpeed = value; } }
            public float startSpeedMultiplier { get { return m_PS.m_StartSpeed.constant; } set { m_PS.m_StartSpeed.constant = value; } }
            public MinMaxCurve startSize { get { return m_PS.m_StartSize; } set { m_PS.m_StartSize = value; } }
            public float startSizeMultiplier { get { return m_PS.m_StartSize.constant; } set { m_PS.m_StartSize.constant = value; } }
            public MinMaxCurve startRotation { get { return m_PS.m_StartRotation; } set { m_PS.m_StartRotation = value; } }
            public MinMaxGradient startColor { get { return m_PS.m_StartColor; } set { m_PS.m_StartColor = value; } }
            public MinMaxCurve gravityModifier { get { return m_PS.m_GravityModifier; } set { m_PS.m_GravityModifier = value; } }
            public ParticleSystemSimulationSpace simulationSpace { get { return m_PS.m_SimulationSpace; } set { m_PS.m_SimulationSpace = value; } }
            public Transform customSimulationSpace { get { return m_PS.m_CustomSpace; } set { m_PS.m_CustomSpace = value; } }
            public float simulationSpeed { get { return m_PS.m_SimulationSpeed; } set { m_PS.m_SimulationSpeed = value; } }
            public bool useUnscaledTime { get { return m_PS.m_Unscaled; } set { m_PS.m_Unscaled = value; } }
            public ParticleSystemScalingMode scalingMode { get { return m_PS.m_ScalingMode; } set { m_PS.m_ScalingMode = value; } }
            public bool playOnAwake { get { return m_PS.m_PlayOnAwake; } set { m_PS.m_PlayOnAwake = value; } }
            public int maxParticles { get { return m_PS.m_MaxParticles; } set { m_PS.m_MaxParticles = Math.Max(0, value); } }
            public ParticleSystemStopAction stopAction { get { return m_PS.m_StopAction; } set { m_PS.m_StopAction = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_PS;
            internal EmissionModule(ParticleSystem ps) { m_PS = ps; }

            public bool enabled { get { return m_PS.m_EmissionEnabled; } set { m_PS.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_PS.m_RateOverTime; } set { m_PS.m_RateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return m_PS.m_RateOverTime.constant; } set { m_PS.m_RateOverTime.constant = value; } }
            /// <summary>
            /// Rate over distance is kept for its getter and setter, but Step emits only by
            /// rateOverTime, so moving the emitter never adds particles here, unlike Unity.
            /// </summary>
            public MinMaxCurve rateOverDistance { get { return m_PS.m_RateOverDistance; } set { m_PS.m_RateOverDistance = value; } }
            public MinMaxCurve rate { get { return rateOverTime; } set { rateOverTime = value; } }
        }

        #endregion

        #region Settings (kept, copied by Instantiate)
        float m_Duration = 5f;
        bool m_Looping = true;
        bool m_Prewarm;
        MinMaxCurve m_StartDelay = 0f;
        MinMaxCurve m_StartLifetime = 5f;
        MinMaxCurve m_StartSpeed = 5f;
        MinMaxCurve m_StartSize = 1f;
        MinMaxCurve m_StartRotation = 0f;
        MinMaxGradient m_StartColor = Color.white;
        MinMaxCurve m_GravityModifier = 0f;
        ParticleSystemSimulationSpace m_SimulationSpace;
        Transform m_CustomSpace;
        float m_SimulationSpeed = 1f;
        bool m_Unscaled;
        ParticleSystemScalingMode m_ScalingMode = ParticleSystemScalingMode.Local;
        bool m_PlayOnAwake = true;
        int m_MaxParticles = 1000;
        ParticleSystemStopAction m_StopAction;
        bool m_EmissionEnabled = true;
        MinMaxCurve m_RateOverTime = 10f;
        MinMaxCurve m_RateOverDistance = 0f;
        public bool useAutoRandomSeed = true;
        #endregion

        #region Runtime state
        [NonSerialized] readonly List<Particle> m_Particles = new List<Particle>();
        [NonSerialized] bool m_Playing;
        [NonSerialized] bool m_Paused;
        [NonSerialized] bool m_Emitting;
        [NonSerialized] float m_Time;
        [NonSerialized] float m_LastClock = -1f;
        [NonSerialized] float m_EmitDebt;
        [NonSerialized] uint m_Seed = 1;
        #endregion

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        #region Old API (Unity 5.4 and before)
        public float duration { get { return m_Duration; } }
        public bool loop { get { return m_Looping; } set { m_Looping = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float startDelay { get { return m_StartDelay.constant; } set { m_StartDelay = value; } }
        public float startLifetime { get { return m_StartLifetime.constant; } set { m_StartLifetime = value; } }
        public float startSpeed { get { return m_StartSpeed.constant; } set { m_StartSpeed = value; } }
        public float startSize { get { return m_StartSize.constant; } set { m_StartSize = value; } }
        public float startRotation { get { return m_StartRotation.constant; } set { m_StartRotation = value; } }
        public Color startColor { get { return m_StartColor.color; } set { m_StartColor = value; } }
        public float gravityModifier { get { return m_GravityModifier.constant; } set { m_GravityModifier = value; } }
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = Math.Max(0, value); } }
        public float playbackSpeed { get { return m_SimulationSpeed; } set { m_SimulationSpeed = value; } }
        public ParticleSystemSimulationSpace simulationSpace { get { return m_SimulationSpace; } set { m_SimulationSpace = value; } }
        public bool enableEmission { get { return m_EmissionEnabled; } set { m_EmissionEnabled = value; } }
        public float emissionRate { get { return m_RateOverTime.constant; } set { m_RateOverTime = value; } }
        #endregion

        #region State
        public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }
        public bool isPaused { get { Advance(); return m_Paused; } }
        public bool isStopped { get { Advance(); return !m_Playing && !m_Paused && m_Particles.Count == 0; } }
        public bool isEmitting { get { Advance(); return m_Playing && !m_Paused && m_Emitting; } }
        public int particleCount { get { Advance(); return m_Particles.Count; } }

        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = value; }
        }

        /// <summary>
        /// The seed is stored, and re-rolled on Play when useAutoRandomSeed is on, but start delay,
        /// emission and each particle's start values all draw from UnityEngine.Random. Turning
        /// useAutoRandomSeed off and fixing a seed therefore does not make runs repeat here, as it
        /// does in Unity.
        /// </summary>
        public uint randomSeed { get { return m_Seed; } set { m_Seed = value; } }

        public bool IsAlive() { return IsAlive(true); }

        public bool IsAlive(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps.m_Playing || ps.m_Particles.Count > 0) return true;
            }
            return false;
        }
        #endregion

        #region Control
        IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return gameObject.GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (var ps in Systems(withChildren)) ps.PlaySelf();
        }

        void PlaySelf()
        {
            Advance();
            if (m_Paused)
            {
                m_Paused = false;
                return;
            }
            if (m_Playing && m_Emitting) return;
            m_Playing = true;
            m_Emitting = true;
            m_Time = -m_StartDelay.Evaluate(0f, Random.value);
            m_EmitDebt = 0f;
            if (useAutoRandomSeed) m_Seed = (uint)Random.Range(1, int.MaxValue);
            if (m_Prewarm && m_Looping) Simulate(m_Duration, false, false);
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                ps.m_Playing = false;
                ps.m_Paused = false;
                ps.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.m_Particles.Clear();
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps.m_Playing || ps.m_Particles.Count > 0) ps.m_Paused = true;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                ps.m_Particles.Clear();
            }
        }

        public void Simulate(float t) { Simulate(t, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true); }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (var ps in Systems(withChildren))
            {
                ps.Advance();
                if (restart)
                {
                    ps.m_Particles.Clear();
                    ps.m_Time = 0f;
                    ps.m_EmitDebt = 0f;
                }
                bool wasPlaying = ps.m_Playing;
                ps.m_Playing = true;
                ps.m_Emitting = true;
                for (float left = t; left > 1e-6f; left -= 0.02f) ps.Step(Math.Min(0.02f, left));
                ps.m_Playing = wasPlaying || !restart;
                ps.m_Paused = true;
            }
        }

        public void Emit(int count)
        {
            Advance();
            for (int i = 0; i < count; i++) Spawn();
        }

        public int GetParticles(Particle[] particles)
        {
            Advance();
            int n = Math.Min(particles.Length, m_Particles.Count);
            for (int i = 0; i < n; i++) particles[i] = m_Particles[i];
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            Advance();
            m_Particles.Clear();
            for (int i = 0; i < Math.Min(size, particles.Length); i++)
            {
                if (particles[i].remainingLifetime > 0f) m_Particles.Add(particles[i]);
            }
        }
        #endregion

        #region Simulation
        /// <summary>Plays when its object comes alive (playOnAwake); stops and clears when it goes inactive, as Unity does.</summary>
        internal override void OnHostEnable()
        {
            if (m_PlayOnAwake) PlaySelf();
        }

        internal override void OnHostDisable()
        {
            m_Playing = false;
            m_Paused = false;
            m_Emitting = false;
            m_Particles.Clear();
        }

        void Advance()
        {
            var go = gameObject;
            if (go == null) return;
            float clock = m_Unscaled ? Time.unscaledTime : Time.time;
            if (m_LastClock < 0f || clock < m_LastClock) m_LastClock = clock;
            float dt = (clock - m_LastClock) * m_SimulationSpeed;
            m_LastClock = clock;
            if (!go.activeInHierarchy || m_Paused || dt <= 0f) return;
            while (dt > 1e-6f)
            {
                float step = Math.Min(dt, 0.1f);
                Step(step);
                dt -= step;
            }
        }

        void Step(float dt)
        {
            for (int i = m_Particles.Count - 1; i >= 0; i--)
            {
                var p = m_Particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f)
                {
                    m_Particles.RemoveAt(i);
                    continue;
                }
                // Gravity reads only the modifier's constantMax, whereas Unity honours the
                // modifier's mode. For example, a MinMaxCurve(0.5f, 2f) modifier always pulls at 2
                // × 9.81 here. A curve-mode modifier has constantMax 0, so it gives no gravity at
                // all.
                p.velocity += Physics.gravity * m_GravityModifier.constant * dt;
                p.position += p.velocity * dt;
                m_Particles[i] = p;
            }
            if (!m_Playing) return;
            m_Time += dt;
            if (m_Time < 0f) return;
            if (m_Emitting && m_EmissionEnabled)
            {
                float cycleT = m_Duration <= 0f ? 0f : Mathf.Repeat(Math.Max(0f, m_Time), m_Duration) / m_Duration;
                m_EmitDebt += m_RateOverTime.Evaluate(cycleT, Random.value) * Math.Min(dt, m_Time);
                while (m_EmitDebt >= 1f)
                {
                    m_EmitDebt -= 1f;
                    Spawn();
                }
            }
            if (!m_Looping && m_Time >= m_Duration)
            {
                m_Emitting = false;
                if (m_Particles.Count == 0) Finish();
            }
            else if (!m_Emitting && m_Particles.Count == 0) Finish();
        }

        void Finish()
        {
            m_Playing = false;
            if (m_StopAction == ParticleSystemStopAction.Destroy) Destroy(gameObject);
            else if (m_StopAction == ParticleSystemStopAction.Disable) gameObject.SetActive(false);
            else if (m_StopAction == ParticleSystemStopAction.Callback)
            {
                foreach (var mb in gameObject.GetComponents<MonoBehaviour>()) Messages.Send(mb, "OnParticleSystemStopped", null);
            }
        }

        void Spawn()
        {
            if (m_Particles.Count >= m_MaxParticles) return;
            float t = m_Duration <= 0f ? 0f : Mathf.Clamp01(m_Time / m_Duration);
            float life = m_StartLifetime.Evaluate(t, Random.value);
            var dir = transform.forward;
            var p = new Particle
            {
                position = m_SimulationSpace == ParticleSystemSimulationSpace.Local ? Vector3.zero : transform.position,
                velocity = dir * m_StartSpeed.Evaluate(t, Random.value),
                startLifetime = life,
                remainingLifetime = life,
                startSize = m_StartSize.Evaluate(t, Random.value),
                startColor = m_StartColor.Evaluate(t, Random.value),
                rotation = m_StartRotation.Evaluate(t, Random.value),
                randomSeed = (uint)Random.Range(1, int.MaxValue)
            };
            if (p.remainingLifetime > 0f) m_Particles.Add(p);
        }
        #endregion
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode;
        public ParticleSystemSortMode sortMode;
        public float sortingFudge;
        public float lengthScale = 2f;
        public float velocityScale;
        public float cameraVelocityScale;
        public float minParticleSize;
        public float maxParticleSize = 0.5f;
        public Mesh mesh;
        public Material trailMaterial;
        public Vector3 pivot;
    }
}
