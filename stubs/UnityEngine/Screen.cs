// Stand-in for Unity's Screen: a 960x640 screen.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 960;
        public static int height { get; private set; } = 640;
    }
}
