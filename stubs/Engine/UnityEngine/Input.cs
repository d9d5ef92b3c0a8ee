// Stand-in for UnityEngine.Input and Touch, with a simulation API for the host and tests (simulated input lasts one frame).
using System.Collections.Generic;

namespace UnityEngine
{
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
    }

    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325 }

    public static class Input
    {
        static readonly List<Touch> nextTouches = new List<Touch>(), current = new List<Touch>();
        static readonly bool[] nextDown = new bool[3], nextUp = new bool[3], down = new bool[3], up = new bool[3], held = new bool[3];
        static readonly HashSet<KeyCode> nextKeys = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        static Vector3 m_MousePosition, nextMousePosition;

        public static bool simulateMouseWithTouches { get; set; }
        public static bool multiTouchEnabled { get; set; }
        public static bool touchSupported { get { return true; } }
        public static bool mousePresent { get { return true; } }
        public static Vector3 mousePosition { get { return m_MousePosition; } }
        public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
        public static int touchCount { get { return current.Count; } }
        public static Touch[] touches { get { return current.ToArray(); } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= current.Count) throw new UnityException("Index out of bounds.");
            return current[index];
        }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && up[button]; }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && (held[button] || down[button]); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool anyKeyDown { get { return keys.Count > 0 || down[0] || down[1] || down[2]; } }
        public static float GetAxis(string axisName) { return 0f; }

        // --- simulation: each call applies to the next frame only (a held button stays held until SimulateMouseUp) ---
        public static void SimulateMouseDown(Vector3 position, int button = 0) { nextMousePosition = position; nextDown[button] = true; }
        public static void SimulateMouseUp(Vector3 position, int button = 0) { nextMousePosition = position; nextUp[button] = true; }
        public static void SimulateMousePosition(Vector3 position) { nextMousePosition = position; }
        public static void SimulateTouch(int fingerId, TouchPhase phase, Vector2 position, Vector2 delta)
        {
            nextTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = position, rawPosition = position, deltaPosition = delta, deltaTime = Player.frameTime, tapCount = 1 });
            nextMousePosition = position;
        }
        public static void SimulateKeyDown(KeyCode key) { nextKeys.Add(key); }

        internal static void BeginFrame()
        {
            current.Clear(); current.AddRange(nextTouches); nextTouches.Clear();
            keys.Clear(); keys.UnionWith(nextKeys); nextKeys.Clear();
            m_MousePosition = nextMousePosition;
            for (int i = 0; i < 3; i++)
            {
                down[i] = nextDown[i]; up[i] = nextUp[i];
                if (down[i]) held[i] = true;
                if (up[i]) held[i] = false;
                nextDown[i] = nextUp[i] = false;
            }
        }
        internal static void EndFrame()
        {
            current.Clear(); keys.Clear();
            for (int i = 0; i < 3; i++) down[i] = up[i] = false;
        }
        internal static void Reset()
        {
            EndFrame();
            nextTouches.Clear(); nextKeys.Clear();
            for (int i = 0; i < 3; i++) nextDown[i] = nextUp[i] = held[i] = false;
            m_MousePosition = nextMousePosition = Vector3.zero;
            simulateMouseWithTouches = false;
        }
    }
}
