// Stand-in for Unity (UnityEngine): ParticleSystem with a real particle list, its modules, curves and bursts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoColors, TwoGradients }

    public sealed class ParticleSystem : Component, IEngineTick
    {
        [Serializable]
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }
            public float constant { get => constantMax; set => constantMax = value; }
            public AnimationCurve curve { get => curveMax; set => curveMax = value; }

            public MinMaxCurve(float constant) : this() { constantMax = constant; curveMultiplier = 1f; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
            public MinMaxCurve(float multiplier, AnimationCurve curve) : this() { mode = ParticleSystemCurveMode.Curve; curveMultiplier = multiplier; curveMax = curve; }
            public MinMaxCurve(float multiplier, AnimationCurve min, AnimationCurve max) : this() { mode = ParticleSystemCurveMode.TwoCurves; curveMultiplier = multiplier; curveMin = min; curveMax = max; }

            public float Evaluate(float time) => Evaluate(time, 1f);
            public float Evaluate(float time, float lerp) => mode switch
            {
                ParticleSystemCurveMode.TwoConstants => Mathf.Lerp(constantMin, constantMax, lerp),
                ParticleSystemCurveMode.Curve => curveMax == null ? 0f : curveMax.Evaluate(time) * curveMultiplier,
                ParticleSystemCurveMode.TwoCurves => curveMax == null || curveMin == null ? 0f : Mathf.Lerp(curveMin.Evaluate(time), curveMax.Evaluate(time), lerp) * curveMultiplier,
                _ => constantMax
            };

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        [Serializable]
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }
            public Color color { get => colorMax; set => colorMax = value; }
            public Gradient gradient { get => gradientMax; set => gradientMax = value; }

            public MinMaxGradient(Color color) : this() { colorMax = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public MinMaxGradient(Gradient gradient) : this() { mode = ParticleSystemGradientMode.Gradient; gradientMax = gradient; }

            public Color Evaluate(float time) => Evaluate(time, 1f);
            public Color Evaluate(float time, float lerp) => mode switch
            {
                ParticleSystemGradientMode.TwoColors => Color.Lerp(colorMin, colorMax, lerp),
                ParticleSystemGradientMode.Gradient => gradientMax == null ? colorMax : gradientMax.Evaluate(time),
                ParticleSystemGradientMode.TwoGradients => gradientMax == null || gradientMin == null ? colorMax : Color.Lerp(gradientMin.Evaluate(time), gradientMax.Evaluate(time), lerp),
                _ => colorMax
            };

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        [Serializable]
        public struct Burst
        {
            public float time { get; set; }
            public short minCount { get; set; }
            public short maxCount { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }

            public Burst(float time, short count) : this(time, count, count) { }
            public Burst(float time, short minCount, short maxCount) : this() { this.time = time; this.minCount = minCount; this.maxCount = maxCount; cycleCount = 1; repeatInterval = 0.01f; }
            public Burst(float time, MinMaxCurve count) : this(time, (short)count.constantMin, (short)count.constantMax)
            {
                if (count.mode == ParticleSystemCurveMode.Constant) minCount = maxCount;
            }

            public MinMaxCurve count
            {
                get => minCount == maxCount ? new MinMaxCurve(maxCount) : new MinMaxCurve(minCount, maxCount);
                set { maxCount = (short)value.constantMax; minCount = value.mode == ParticleSystemCurveMode.TwoConstants ? (short)value.constantMin : maxCount; }
            }
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
        }

        public struct EmitParams
        {
            internal bool hasPosition, hasVelocity, hasSize, hasLifetime, hasColor;
            Vector3 m_Position, m_Velocity;
            float m_Size, m_Lifetime;
            Color32 m_Color;

            public Vector3 position { get => m_Position; set { m_Position = value; hasPosition = true; } }
            public Vector3 velocity { get => m_Velocity; set { m_Velocity = value; hasVelocity = true; } }
            public float startSize { get => m_Size; set { m_Size = value; hasSize = true; } }
            public float startLifetime { get => m_Lifetime; set { m_Lifetime = value; hasLifetime = true; } }
            public Color32 startColor { get => m_Color; set { m_Color = value; hasColor = true; } }
            /// <summary>
            /// applyShapeToPosition is stored but never read; EmitOne places particles without any
            /// shape.
            /// </summary>
            public bool applyShapeToPosition { get; set; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public float duration { get => ps.m_Duration; set => ps.m_Duration = value; }
            public bool loop { get => ps.m_Loop; set => ps.m_Loop = value; }
            public bool playOnAwake { get => ps.m_PlayOnAwake; set => ps.m_PlayOnAwake = value; }
            public MinMaxCurve startLifetime { get => ps.m_StartLifetime; set => ps.m_StartLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.m_StartSpeed; set => ps.m_StartSpeed = value; }
            public MinMaxCurve startSize { get => ps.m_StartSize; set => ps.m_StartSize = value; }
            public MinMaxCurve startRotation { get => ps.m_StartRotation; set => ps.m_StartRotation = value; }
            public MinMaxGradient startColor { get => ps.m_StartColor; set => ps.m_StartColor = value; }
            public MinMaxCurve gravityModifier { get => ps.m_GravityModifier; set => ps.m_GravityModifier = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => ps.m_SimulationSpace; set => ps.m_SimulationSpace = value; }
            public int maxParticles { get => ps.m_MaxParticles; set => ps.m_MaxParticles = value; }
            public bool useUnscaledTime { get => ps.m_UseUnscaledTime; set => ps.m_UseUnscaledTime = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_EmissionEnabled; set => ps.m_EmissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => ps.m_RateOverTime; set => ps.m_RateOverTime = value; }
            /// <summary>
            /// rateOverDistance is stored but never read, so moving the system emits nothing extra;
            /// Unity emits particles in proportion to the distance the system travels.
            /// </summary>
            public MinMaxCurve rateOverDistance { get => ps.m_RateOverDistance; set => ps.m_RateOverDistance = value; }
            public int burstCount { get => ps.m_Bursts.Length; set { var b = ps.m_Bursts; Array.Resize(ref b, value); ps.m_Bursts = b; } }
            public void SetBursts(Burst[] bursts) => SetBursts(bursts, bursts.Length);
            public void SetBursts(Burst[] bursts, int size) { var b = new Burst[size]; Array.Copy(bursts, b, size); ps.m_Bursts = b; }
            public int GetBursts(Burst[] bursts) { int n = Math.Min(bursts.Length, ps.m_Bursts.Length); Array.Copy(ps.m_Bursts, bursts, n); return n; }
            public Burst GetBurst(int index) => ps.m_Bursts[index];
            public void SetBurst(int index, Burst burst) { var b = (Burst[])ps.m_Bursts.Clone(); b[index] = burst; ps.m_Bursts = b; }
        }

        /// <summary>
        /// These values are only stored: EmitOne never reads them, so every particle starts at the
        /// origin (local) or at the transform position (world) and moves along forward; Unity picks
        /// each start position and direction from the shape.
        /// </summary>
        public struct ShapeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_ShapeEnabled; set => ps.m_ShapeEnabled = value; }
            public float radius { get => ps.m_ShapeRadius; set => ps.m_ShapeRadius = value; }
            public float angle { get => ps.m_ShapeAngle; set => ps.m_ShapeAngle = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_VelocityEnabled; set => ps.m_VelocityEnabled = value; }
            public MinMaxCurve x { get => ps.m_VelocityX; set => ps.m_VelocityX = value; }
            public MinMaxCurve y { get => ps.m_VelocityY; set => ps.m_VelocityY = value; }
            public MinMaxCurve z { get => ps.m_VelocityZ; set => ps.m_VelocityZ = value; }
            /// <summary>
            /// space is stored but never read, and Advance adds the x, y and z values unchanged;
            /// Unity uses this setting to choose between local and world axes. The same holds for
            /// ForceOverLifetimeModule.space.
            /// </summary>
            public ParticleSystemSimulationSpace space { get => ps.m_VelocitySpace; set => ps.m_VelocitySpace = value; }
        }

        public struct ForceOverLifetimeModule
        {
            internal ParticleSystem ps;
            public bool enabled { get => ps.m_ForceEnabled; set => ps.m_ForceEnabled = value; }
            public MinMaxCurve x { get => ps.m_ForceX; set => ps.m_ForceX = value; }
            public MinMaxCurve y { get => ps.m_ForceY; set => ps.m_ForceY = value; }
            public MinMaxCurve z { get => ps.m_ForceZ; set => ps.m_ForceZ = value; }
            public ParticleSystemSimulationSpace space { get => ps.m_ForceSpace; set => ps.m_ForceSpace = value; }
        }

        internal float m_Duration = 5f, m_SimulationSpeed = 1f;
        internal bool m_Loop = true, m_PlayOnAwake = true, m_UseUnscaledTime;
        internal MinMaxCurve m_StartLifetime = 5f, m_StartSpeed = 5f, m_StartSize = 1f, m_StartRotation = 0f, m_GravityModifier = 0f;
        internal MinMaxGradient m_StartColor = Color.white;
        internal ParticleSystemSimulationSpace m_SimulationSpace;
        internal int m_MaxParticles = 1000;
        internal bool m_EmissionEnabled = true;
        internal MinMaxCurve m_RateOverTime = 10f, m_RateOverDistance = 0f;
        internal Burst[] m_Bursts = new Burst[0];
        internal bool m_ShapeEnabled = true;
        internal float m_ShapeRadius = 1f, m_ShapeAngle = 25f;
        internal bool m_VelocityEnabled, m_ForceEnabled;
        internal MinMaxCurve m_VelocityX, m_VelocityY, m_VelocityZ, m_ForceX, m_ForceY, m_ForceZ;
        internal ParticleSystemSimulationSpace m_VelocitySpace, m_ForceSpace;

        [NonSerialized] List<Particle> m_Particles;
        [NonSerialized] bool m_Woken, m_Playing, m_Paused, m_Emitting;
        [NonSerialized] float m_Time, m_EmitDebt;

        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public ShapeModule shape => new ShapeModule { ps = this };
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule { ps = this };
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule { ps = this };

        List<Particle> Particles => m_Particles ??= new List<Particle>();

        void Wake()
        {
            if (m_Woken) return;
            m_Woken = true;
            if (m_PlayOnAwake) { m_Playing = m_Emitting = true; m_Time = 0f; }
        }

        public bool isPlaying { get { Wake(); return m_Playing && !m_Paused; } }
        public bool isEmitting { get { Wake(); return m_Playing && m_Emitting && !m_Paused; } }
        public bool isStopped { get { Wake(); return !m_Playing && !m_Paused; } }
        public bool isPaused { get { Wake(); return m_Paused; } }
        public int particleCount => Particles.Count;
        public float time { get => m_Time; set => m_Time = value; }

        void ForEach(bool withChildren, Action<ParticleSystem> action)
        {
            if (!withChildren) { action(this); return; }
            foreach (var ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
        }

        public void Play() => Play(true);
        public void Play(bool withChildren) => ForEach(withChildren, ps =>
        {
            ps.m_Woken = true;
            if (ps.m_Paused) { ps.m_Paused = false; return; }
            if (ps.m_Playing && ps.m_Emitting) return;
            ps.m_Playing = ps.m_Emitting = true;
            ps.m_Time = ps.m_EmitDebt = 0f;
        });

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren) => Stop(withChildren, ParticleSystemStopBehavior.StopEmitting);
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => ForEach(withChildren, ps =>
        {
            ps.m_Woken = true;
            ps.m_Emitting = ps.m_Paused = false;
            ps.m_Time = 0f;
            if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.Particles.Clear();
            if (ps.Particles.Count == 0) ps.m_Playing = false;
        });

        public void Pause() => Pause(true);
        public void Pause(bool withChildren) => ForEach(withChildren, ps => { ps.Wake(); if (ps.m_Playing) ps.m_Paused = true; });

        public void Clear() => Clear(true);
        public void Clear(bool withChildren) => ForEach(withChildren, ps => ps.Particles.Clear());

        public void Simulate(float t) => Simulate(t, true, true, true);
        public void Simulate(float t, bool withChildren) => Simulate(t, withChildren, true, true);
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep) => ForEach(withChildren, ps =>
        {
            ps.m_Woken = true;
            if (restart) { ps.Particles.Clear(); ps.m_Time = ps.m_EmitDebt = 0f; ps.m_Playing = ps.m_Emitting = true; }
            else if (!ps.m_Playing) ps.m_Playing = ps.m_Emitting = true;
            // fixedTimeStep is ignored: t is always consumed in steps of at most 0.02 s, so
            // Simulate(0.05f) runs steps of 0.02, 0.02 and 0.01.
            for (float left = t; left > 0f; left -= 0.02f) ps.Advance(Mathf.Min(left, 0.02f));
            ps.m_Paused = true;
        });

        public void Emit(int count)
        {
            for (int i = 0; i < count; i++) EmitOne(default);
        }

        public void Emit(EmitParams emitParams, int count)
        {
            for (int i = 0; i < count; i++) EmitOne(emitParams);
        }

        void EmitOne(in EmitParams p)
        {
            if (Particles.Count >= m_MaxParticles) return;
            float t = m_Duration > 0f ? m_Time / m_Duration : 0f;
            bool world = m_SimulationSpace == ParticleSystemSimulationSpace.World;
            float life = p.hasLifetime ? p.startLifetime : m_StartLifetime.Evaluate(t, Random.value);
            Vector3 forward = world ? transform.forward : Vector3.forward;
            Particles.Add(new Particle
            {
                position = p.hasPosition ? p.position : world ? transform.position : Vector3.zero,
                velocity = p.hasVelocity ? p.velocity : forward * m_StartSpeed.Evaluate(t, Random.value),
                startLifetime = life,
                remainingLifetime = life,
                startSize = p.hasSize ? p.startSize : m_StartSize.Evaluate(t, Random.value),
                startColor = p.hasColor ? p.startColor : (Color32)m_StartColor.Evaluate(t, Random.value),
                rotation = m_StartRotation.Evaluate(t, Random.value) * Mathf.Rad2Deg
            });
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, Particles.Count);
            Particles.CopyTo(0, particles, 0, n);
            return n;
        }

        public void SetParticles(Particle[] particles) => SetParticles(particles, particles.Length);
        public void SetParticles(Particle[] particles, int size)
        {
            Particles.Clear();
            for (int i = 0; i < size && i < particles.Length; i++) if (particles[i].remainingLifetime > 0f) Particles.Add(particles[i]);
        }

        void EmitBursts(float from, float to)
        {
            // cycleCount and repeatInterval are ignored: each burst fires once per pass over the
            // duration, when its time falls in [from, to); Unity repeats a burst cycleCount times,
            // repeatInterval apart.
            foreach (var b in m_Bursts)
                if (b.time >= from && b.time < to) Emit(Random.Range(b.minCount, b.maxCount + 1));
        }

        void Advance(float dt)
        {
            dt *= m_SimulationSpeed;
            if (dt <= 0f) return;
            if (m_Playing && m_Emitting)
            {
                float from = m_Time;
                m_Time += dt;
                if (m_EmissionEnabled)
                {
                    m_EmitDebt += m_RateOverTime.Evaluate(m_Duration > 0f ? from / m_Duration : 0f, Random.value) * dt;
                    int n = (int)m_EmitDebt;
                    m_EmitDebt -= n;
                    Emit(n);
                    EmitBursts(from, Mathf.Min(m_Time, m_Duration));
                }
                if (m_Time >= m_Duration)
                {
                    if (!m_Loop) m_Emitting = false;
                    else
                    {
                        m_Time = m_Duration > 0f ? m_Time % m_Duration : 0f;
                        if (m_EmissionEnabled) EmitBursts(0f, m_Time);
                    }
                }
            }
            var list = Particles;
            var gravity = Physics.gravity;
            for (int i = list.Count - 1; i >= 0; i--)
            {
                var p = list[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { list.RemoveAt(i); continue; }
                float age = p.startLifetime > 0f ? 1f - p.remainingLifetime / p.startLifetime : 0f;
                var accel = gravity * m_GravityModifier.Evaluate(age);
                if (m_ForceEnabled) accel += new Vector3(m_ForceX.Evaluate(age), m_ForceY.Evaluate(age), m_ForceZ.Evaluate(age));
                p.velocity += accel * dt;
                var extra = m_VelocityEnabled ? new Vector3(m_VelocityX.Evaluate(age), m_VelocityY.Evaluate(age), m_VelocityZ.Evaluate(age)) : Vector3.zero;
                p.position += (p.velocity + extra) * dt;
                list[i] = p;
            }
            if (m_Playing && !m_Emitting && list.Count == 0) m_Playing = false;
        }

        void IEngineTick.EngineTick()
        {
            Wake();
            if (!m_Paused) Advance(m_UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
