// Stand-in for the engine's Time and Screen (simulated clock; a fixed screen size).
namespace UnityEngine
{
    public static class Time
    {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        public static int width { get; } = 1024;
        public static int height { get; } = 768;
    }
}
