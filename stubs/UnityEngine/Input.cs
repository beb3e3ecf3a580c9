// Stand-in for Unity's Input: no device; reports what the host set (mouse buttons, position, keys) for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
        static readonly HashSet<KeyCode> s_KeyHeld = new HashSet<KeyCode>(), s_KeyDown = new HashSet<KeyCode>(), s_KeyUp = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }
        public static int touchCount { get { return 0; } }
        public static bool anyKey { get { return s_Held.Count > 0 || s_KeyHeld.Count > 0; } }
        public static bool anyKeyDown { get { return s_Down.Count > 0 || s_KeyDown.Count > 0; } }
        public static bool multiTouchEnabled { get; set; }

        public static bool GetMouseButton(int button) { return s_Held.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return s_Down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return s_Up.Contains(button); }
        public static bool GetKey(KeyCode key) { return s_KeyHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_KeyDown.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_KeyUp.Contains(key); }
        public static float GetAxis(string axisName) { return 0f; }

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
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, End = 279, Menu = 319,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }
}
