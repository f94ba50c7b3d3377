// Stand-in for UnityEngine.Time (Unity engine): frame time, advanced by EngineLoop.Step one fixed step at a time.
namespace UnityEngine
{
    /// <summary>
    /// Advance adds one fixed EngineLoop.FrameStep per frame, so realtimeSinceStartup counts steps
    /// here, unlike Unity, where it is wall-clock time.
    /// </summary>
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = EngineLoop.FrameStep;
            deltaTime = EngineLoop.FrameStep * timeScale;
            time += deltaTime;
            timeSinceLevelLoad += deltaTime;
            unscaledTime += unscaledDeltaTime;
            realtimeSinceStartup += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            deltaTime = unscaledDeltaTime = time = unscaledTime = realtimeSinceStartup = timeSinceLevelLoad = 0f;
            frameCount = 0;
        }
    }
}
