// Stand-in for the Unity engine (UnityEngine): Time. Each frame of the stand-in's loop advances the
// clock by a fixed step, scaled by timeScale for the game clock.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 0.02f;

        private static float s_timeScale = 1f;
        internal static int s_fixedStepCount;
        internal static bool s_inFixedTimeStep;

        public static float time { get; private set; }

        public static float deltaTime
        {
            get { return s_inFixedTimeStep ? fixedDeltaTime : FrameStep * s_timeScale; }
        }

        public static float unscaledTime { get; private set; }

        public static float unscaledDeltaTime
        {
            // Always one fixed step here, whatever the time scale; in Unity it is the real time
            // the last frame took.
            get { return FrameStep; }
        }

        public static float smoothDeltaTime
        {
            // Returns deltaTime unchanged, while Unity smooths it over recent frames.
            get { return deltaTime; }
        }

        public static float fixedTime { get; private set; }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale
        {
            get { return s_timeScale; }
            set { s_timeScale = Mathf.Max(0f, value); }
        }

        public static int frameCount { get; private set; }

        public static float realtimeSinceStartup
        {
            // Counts frame steps of 0.02 seconds here rather than real wall-clock time as in
            // Unity.
            get { return unscaledTime; }
        }

        public static float timeSinceLevelLoad
        {
            get { return time - s_levelLoadTime; }
        }

        private static float s_levelLoadTime;

        internal static void AdvanceFrame()
        {
            frameCount++;
            unscaledTime += FrameStep;
            time += FrameStep * s_timeScale;
        }

        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || fixedTime + fixedDeltaTime > time + 0.0001f)
            {
                return false;
            }
            fixedTime += fixedDeltaTime;
            s_fixedStepCount++;
            return true;
        }

        internal static void Reset()
        {
            time = unscaledTime = fixedTime = s_levelLoadTime = 0f;
            frameCount = s_fixedStepCount = 0;
            s_timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }

        internal static void LevelLoaded()
        {
            s_levelLoadTime = time;
        }
    }
}
