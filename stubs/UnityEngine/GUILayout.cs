// Stand-in for Unity's GUILayout: immediate-mode GUI that draws nothing; buttons are never pressed.
namespace UnityEngine
{
    public static class GUILayout
    {
        public static void Label(string text) { }
        public static bool Button(string text) { return false; }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }
}
