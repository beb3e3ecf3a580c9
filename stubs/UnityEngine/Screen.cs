// Stand-in for Unity's Screen: a 960x640 screen unless the host sets another size with SetResolution.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; private set; } = 960;
        public static int height { get; private set; } = 640;
        public static float dpi { get { return 160f; } }
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; }

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }
}
