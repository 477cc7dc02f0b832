// Stand-in of Unity's Time: a simulated clock that Engine.Step advances by Engine.FrameTime each frame.
namespace UnityEngine
{
    public static partial class Time
    {
        private static float s_DeltaTime;
        internal static float s_FixedTime;
        internal static bool s_InFixed;

        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;

        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Inside FixedUpdate, Unity's time returns fixedTime. This property does not switch while
        /// s_InFixed is set.
        /// </summary>
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unity reads the real clock here, but this stub returns the simulated unscaled time,
        /// which moves only when Advance runs.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            unscaledDeltaTime = frame;
            s_DeltaTime = frame * timeScale;
            unscaledTime += frame;
            time += s_DeltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            s_DeltaTime = 0f;
            s_FixedTime = 0f;
            s_InFixed = false;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            frameCount = 0;
        }
    }
}
