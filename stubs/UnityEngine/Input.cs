// Stand-in of Unity's Input: the pointer (mouse button 0) and keys as the host sets them through SetPointer and PressKey, latched at the start of each frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        A = 97,
        F = 102,
        N = 110,
        Home = 278
    }

    public static partial class Input
    {
        private struct PointerEvent
        {
            public Vector2 Position;
            public bool Pressed;
        }

        private static readonly Queue<PointerEvent> s_Pointer = new Queue<PointerEvent>();
        private static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static bool s_Pressed;
        private static bool s_Down;
        private static bool s_Up;

        public static Vector3 mousePosition { get; private set; }

        // host: the pointer moves to a screen point and is pressed or not; at most one press or release lands per frame
        public static void SetPointer(Vector2 screenPosition, bool pressed)
        {
            s_Pointer.Enqueue(new PointerEvent { Position = screenPosition, Pressed = pressed });
        }

        // host: the key is down during the next frame
        public static void PressKey(KeyCode key)
        {
            s_PendingKeys.Add(key);
        }

        public static bool GetMouseButton(int button) => button == 0 && s_Pressed;
        public static bool GetMouseButtonDown(int button) => button == 0 && s_Down;
        public static bool GetMouseButtonUp(int button) => button == 0 && s_Up;
        public static bool GetKeyDown(KeyCode key) => s_KeysDown.Contains(key);

        internal static void BeginFrame()
        {
            s_Down = false;
            s_Up = false;
            while (s_Pointer.Count > 0)
            {
                PointerEvent e = s_Pointer.Peek();
                if (e.Pressed != s_Pressed)
                {
                    if (s_Down || s_Up)
                    {
                        break;
                    }
                    s_Pressed = e.Pressed;
                    s_Down = e.Pressed;
                    s_Up = !e.Pressed;
                }
                mousePosition = e.Position;
                s_Pointer.Dequeue();
            }
            s_KeysDown = new HashSet<KeyCode>(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        internal static void Reset()
        {
            s_Pointer.Clear();
            s_PendingKeys.Clear();
            s_KeysDown.Clear();
            s_Pressed = false;
            s_Down = false;
            s_Up = false;
            mousePosition = Vector3.zero;
        }
    }
}
