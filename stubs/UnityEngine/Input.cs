// Stand-in for Unity's Input, KeyCode and Touch, headless: there is no device, so no key, button or touch is
// ever down unless a test or the start says so through the Simulate* methods (not Unity APIs). A key or
// button pressed with SimulateKey(…, true) reads as GetKeyDown in that frame (the next one when pressed between
// frames) and GetKey until released.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127,
        Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
        Keypad8 = 264, Keypad9 = 265, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
    }

    public static class Input
    {
        static readonly Dictionary<KeyCode, int> s_Down = new Dictionary<KeyCode, int>();
        static readonly Dictionary<KeyCode, int> s_Up = new Dictionary<KeyCode, int>();
        static Touch[] s_Touches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Vector3 mousePosition { get; private set; }
        public static bool anyKey { get { return s_Down.Count > 0; } }
        public static bool anyKeyDown
        {
            get
            {
                foreach (var f in s_Down.Values) if (f == Time.frameCount) return true;
                return false;
            }
        }

        public static Vector3 acceleration { get { return new Vector3(0f, 0f, -1f); } }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static bool GetKey(KeyCode key) { return s_Down.ContainsKey(key); }
        public static bool GetKeyDown(KeyCode key) { int f; return s_Down.TryGetValue(key, out f) && f == Time.frameCount; }
        public static bool GetKeyUp(KeyCode key) { int f; return s_Up.TryGetValue(key, out f) && f == Time.frameCount; }

        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }


        public static void ResetInputAxes()
        {
            s_Down.Clear();
            s_Up.Clear();
        }

        internal static void ResetState()
        {
            ResetInputAxes();
            s_Touches = new Touch[0];
            mousePosition = Vector3.zero;
        }

        /// <summary>Not a Unity API: presses (down) or releases a key in the current frame, or in the next one when called between frames.</summary>
        public static void SimulateKey(KeyCode key, bool down)
        {
            int frame = Host.s_InFrame ? Time.frameCount : Time.frameCount + 1;
            if (down)
            {
                if (!s_Down.ContainsKey(key)) s_Down[key] = frame;
                s_Up.Remove(key);
            }
            else if (s_Down.Remove(key)) s_Up[key] = frame;
        }

        /// <summary>Not a Unity API: presses or releases a mouse button at a screen position.</summary>
        public static void SimulateMouse(int button, bool down, Vector3 position)
        {
            mousePosition = position;
            SimulateKey(KeyCode.Mouse0 + button, down);
        }

        /// <summary>Not a Unity API: the touches the screen reports from now on (none by default).</summary>
        public static void SimulateTouches(params Touch[] touches)
        {
            s_Touches = touches ?? new Touch[0];
            // As on a device with simulateMouseWithTouches, the mouse position is the first touch's.
            if (simulateMouseWithTouches && s_Touches.Length > 0) mousePosition = s_Touches[0].position;
        }
    }
}
