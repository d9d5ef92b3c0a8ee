// Stand-in for UnityEngine.Input and Touch, with a simulation API for the host and tests (simulated input lasts one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> nextTouches = new List<Touch>(), current = new List<Touch>();
        static readonly bool[] nextDown = new bool[3], down = new bool[3];
        static Vector3 m_MousePosition, nextMousePosition;

        public static bool simulateMouseWithTouches { get; set; }
        public static Vector3 mousePosition { get { return m_MousePosition; } }
        public static int touchCount { get { return current.Count; } }
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= current.Count) throw new UnityException("Index out of bounds.");
            return current[index];
        }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }

        // --- simulation: each call applies to the next frame only ---
        public static void SimulateMouseDown(Vector3 position, int button = 0) { nextMousePosition = position; nextDown[button] = true; }
        public static void SimulateMouseUp(Vector3 position, int button = 0) { nextMousePosition = position; }
        public static void SimulateTouch(int fingerId, TouchPhase phase, Vector2 position, Vector2 delta)
        {
            nextTouches.Add(new Touch { fingerId = fingerId, phase = phase, position = position, deltaPosition = delta });
            nextMousePosition = position;
        }

        internal static void BeginFrame()
        {
            current.Clear(); current.AddRange(nextTouches); nextTouches.Clear();
            m_MousePosition = nextMousePosition;
            for (int i = 0; i < 3; i++)
            {
                down[i] = nextDown[i];
                nextDown[i] = false;
            }
        }
        internal static void EndFrame()
        {
            current.Clear();
            for (int i = 0; i < 3; i++) down[i] = false;
        }
        internal static void Reset()
        {
            EndFrame();
            nextTouches.Clear();
            for (int i = 0; i < 3; i++) nextDown[i] = false;
            m_MousePosition = nextMousePosition = Vector3.zero;
            // Unity's default for simulateMouseWithTouches is true. This stub resets it to false.
            simulateMouseWithTouches = false;
        }
    }
}
