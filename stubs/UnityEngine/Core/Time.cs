// Stand-in for Unity's engine (UnityEngine): Time, the clocks the host advances frame by frame.
using System;

namespace UnityEngine
{
    public static class Time
    {
        internal const float FixedStep = 0.02f;
        internal static double s_Time, s_UnscaledTime;
        internal static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        static float s_TimeScale = 1f;

        public static int frameCount { get; internal set; }

        /// <summary>Scaled seconds since the start.</summary>
        public static float time => (float)s_Time;

        /// <summary>Scaled seconds of this frame (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime => s_InFixedStep ? FixedStep : s_DeltaTime;

        public static float unscaledDeltaTime => s_UnscaledDeltaTime;

        /// <summary>The host's clock (unscaled), not the wall clock, so runs repeat.</summary>
        public static float realtimeSinceStartup => (float)s_UnscaledTime;

        public static float timeScale
        {
            get => s_TimeScale;
            set => s_TimeScale = Math.Max(0f, value);
        }

        internal static void Advance(float dt)
        {
            frameCount++;
            s_UnscaledDeltaTime = dt;
            s_UnscaledTime += dt;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void Reset()
        {
            s_Time = s_UnscaledTime = 0.0;
            s_DeltaTime = s_UnscaledDeltaTime = 0f;
            s_TimeScale = 1f;
            frameCount = 0;
        }
    }
}
