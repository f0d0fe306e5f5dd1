// Stand-in for Unity (UnityEngine): Time (simulated clock) and FrameTimingManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time, s_Unscaled, s_FixedTime, s_LevelLoad;
        internal static float s_Delta, s_UnscaledDelta, s_Smooth;
        internal static bool s_InFixed;
        static float s_TimeScale = 1f;

        public static float time => (float)(s_InFixed ? s_FixedTime : s_Time);
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_Delta;
        public static float unscaledTime => (float)s_Unscaled;
        public static float unscaledDeltaTime => s_UnscaledDelta;
        public static float fixedTime => (float)s_FixedTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = Math.Max(0f, value); }
        public static int frameCount { get; private set; }
        /// <summary>
        /// Here this is the sum of the simulated frame times fed to Advance, not wall-clock time as
        /// in Unity, so it stands still between frames and restarts at zero on Reset.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static float timeSinceLevelLoad => (float)(s_Time - s_LevelLoad);
        public static float smoothDeltaTime => s_Smooth;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float maximumParticleDeltaTime { get; set; } = 0.03f;

        static int s_ResetFrame;

        internal static void Advance(float dt)
        {
            frameCount++;
            s_UnscaledDelta = dt;
            s_Unscaled += dt;
            s_Delta = Math.Min(dt, maximumDeltaTime) * s_TimeScale;
            s_Time += s_Delta;
            s_Smooth = frameCount == s_ResetFrame + 1 ? s_Delta : s_Smooth + (s_Delta - s_Smooth) * 0.2f;
            FrameTimingManager.Record(dt);
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = s_FixedTime = s_LevelLoad = 0;
            s_Delta = s_UnscaledDelta = s_Smooth = 0f;
            s_InFixed = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1f / 3f;
            maximumParticleDeltaTime = 0.03f;
            // frameCount keeps counting across resets, so frame numbers the game keeps in statics never lie ahead.
            s_ResetFrame = frameCount;
            FrameTimingManager.s_History.Clear();
        }
    }

    public struct FrameTiming
    {
        public double cpuFrameTime;
        public double gpuFrameTime;
    }

    public static class FrameTimingManager
    {
        internal static readonly List<double> s_History = new List<double>();
        static double[] s_Captured = new double[0];

        internal static void Record(float dt)
        {
            s_History.Insert(0, dt * 1000.0);
            if (s_History.Count > 16) s_History.RemoveAt(16);
        }

        public static void CaptureFrameTimings() => s_Captured = s_History.ToArray();

        public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings)
        {
            int n = (int)Math.Min(numFrames, (uint)s_Captured.Length);
            if (timings != null) n = Math.Min(n, timings.Length);
            // cpuFrameTime and gpuFrameTime both carry the same fed frame time in milliseconds
            // here, newest first and at most 16 frames, whereas Unity measures CPU and GPU time
            // separately.
            for (int i = 0; i < n && timings != null; i++) timings[i] = new FrameTiming { cpuFrameTime = s_Captured[i], gpuFrameTime = s_Captured[i] };
            return (uint)n;
        }
    }
}
