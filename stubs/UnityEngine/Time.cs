// Stand-in for UnityEngine.Time (Unity engine): the clock of the frame loop.
namespace UnityEngine
{
    public static class Time
    {
        static float scale = 1;

        internal static double timeAsDouble { get; private set; }
        public static float time => (float)timeAsDouble;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static int frameCount { get; private set; }

        public static float timeScale
        {
            get => scale;
            set => scale = value < 0 ? 0 : value;
        }

        internal static void Advance()
        {
            frameCount++;
            unscaledDeltaTime = Engine.FrameTime;
            deltaTime = Engine.FrameTime * scale;
            timeAsDouble += deltaTime;
            // dspTime advances here by the frame's unscaled length, while in Unity it follows the
            // audio system's own clock.
            AudioSettings.dspTime += unscaledDeltaTime;
        }

        internal static void Reset()
        {
            scale = 1;
            timeAsDouble = 0;
            deltaTime = 0;
            unscaledDeltaTime = 0;
            frameCount = 0;
        }
    }
}
