// Stand-in for the Unity engine: Time (simulated frame clock advanced by the engine host).
namespace UnityEngine
{
    public static class Time
    {
        static double s_time, s_unscaledTime, s_fixedTime;
        static float s_deltaTime, s_unscaledDeltaTime;
        internal static bool s_inFixed;
        static int s_frameCount;

        public static float time => (float)(s_inFixed ? s_fixedTime : s_time);
        public static float deltaTime => s_inFixed ? fixedDeltaTime : s_deltaTime;
        public static float unscaledTime => (float)s_unscaledTime;
        public static float unscaledDeltaTime => s_unscaledDeltaTime;
        internal static bool FixedStepDue => s_fixedTime + fixedDeltaTime <= s_time + 1e-6;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount => s_frameCount;
        /// <summary>
        /// Same value as unscaledTime, so it stays constant within a frame; Unity reads a live
        /// clock on each call.
        /// </summary>
        public static float realtimeSinceStartup => (float)s_unscaledTime;

        internal static void BeginFrame(float dt)
        {
            s_frameCount++;
            s_unscaledDeltaTime = dt;
            s_unscaledTime += dt;
            // Not capped, unlike Unity, which limits deltaTime to maximumDeltaTime.
            s_deltaTime = dt * timeScale;
            s_time += s_deltaTime;
        }

        internal static void BeginFixed()
        {
            s_fixedTime += fixedDeltaTime;
            s_inFixed = true;
        }

        public static void ResetStandIn()
        {
            s_time = s_unscaledTime = s_fixedTime = 0;
            s_deltaTime = s_unscaledDeltaTime = 0f;
            s_frameCount = 0;
            s_inFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
