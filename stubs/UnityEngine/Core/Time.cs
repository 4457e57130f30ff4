// Stand-in for Unity's engine (UnityEngine): Time, the clocks the host advances frame by frame.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_Time;
        internal static double s_UnscaledTime;
        internal static float s_DeltaTime;
        internal static float s_UnscaledDeltaTime;
        internal static bool s_InFixedStep;
        private static float s_TimeScale = 1f;

        public static int frameCount { get; internal set; }

        /// <summary>Scaled seconds since the start.</summary>
        public static float time { get { return (float)s_Time; } }

        /// <summary>Scaled seconds of this frame (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime { get { return s_InFixedStep ? fixedDeltaTime : s_DeltaTime; } }

        public static float unscaledTime { get { return (float)s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }

        /// <summary>The host's clock (unscaled), not the wall clock, so runs repeat.</summary>
        public static float realtimeSinceStartup { get { return (float)s_UnscaledTime; } }

        public static float timeScale
        {
            get { return s_TimeScale; }
            set { s_TimeScale = value < 0f ? 0f : value; }
        }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        internal static void Advance(float dt)
        {
            s_UnscaledDeltaTime = dt;
            s_UnscaledTime += dt;
            s_DeltaTime = dt * s_TimeScale;
            s_Time += s_DeltaTime;
        }

        internal static void ResetClock()
        {
            s_Time = 0.0;
            s_UnscaledTime = 0.0;
            s_DeltaTime = 0f;
            s_UnscaledDeltaTime = 0f;
            s_InFixedStep = false;
            s_TimeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}
