// Stand-in for Unity's Input: no device; reports what the host set (mouse buttons, position, keys) for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
        static readonly HashSet<KeyCode> s_KeyHeld = new HashSet<KeyCode>(), s_KeyDown = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetMouseButton(int button) { return s_Held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(button); }
        public static bool GetKeyUp(KeyCode key) { return s_KeyUp.Contains(key); }

        /// <summary>Host (not Unity's): press or release a mouse button; Down/Up last until the end of the next frame.</summary>
        public static void HostMouseButton(int button, bool pressed)
        {
            if (pressed) { if (s_Held.Add(button)) s_Down.Add(button); }
            else if (s_Held.Remove(button)) s_Up.Add(button);
        }

        /// <summary>Host (not Unity's): press or release a key.</summary>
        public static void HostKey(KeyCode key, bool pressed)
        {
            if (pressed) { if (s_KeyHeld.Add(key)) s_KeyDown.Add(key); }
            else if (s_KeyHeld.Remove(key)) s_KeyUp.Add(key);
        }

        internal static void EndFrame()
        {
            s_Down.Clear(); s_Up.Clear(); s_KeyDown.Clear(); s_KeyUp.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            s_Held.Clear(); s_KeyHeld.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }
}
