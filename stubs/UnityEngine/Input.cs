// Stand-in for the Unity engine: mouse, touch and key input, set by whoever drives the game.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Nothing reads a real device; the host or a test sets the input and then runs frames:
    /// <list type="bullet">
    /// <item>SetMousePosition(pos) moves the pointer (screen pixels, origin bottom left).</item>
    /// <item>SetMouseButton(button, true) presses a button: GetMouseButtonDown is true until the end
    /// of the next frame, and GetMouseButton stays true until the button is released.
    /// SetMouseButton(button, false) releases it: GetMouseButtonUp is true until the end of the
    /// next frame.</item>
    /// <item>PressKey(key) presses and lets go of a key: GetKeyDown is true until the end of the
    /// next frame. The Android back key is KeyCode.Escape.</item>
    /// </list>
    /// The frame runner calls EndFrame() after every frame; it clears the one-frame "down" and "up"
    /// states. While mouse button 0 is held, touchCount is 1 (a finger on the screen), else 0.
    /// Reset() clears everything, for a fresh start between runs.
    /// </summary>
    public static class Input
    {
        private const int ButtonCount = 3;

        private static readonly object gate = new object();
        private static Vector3 s_MousePosition = Vector3.zero;
        private static readonly bool[] s_Held = new bool[ButtonCount];
        private static readonly bool[] s_Down = new bool[ButtonCount];
        private static readonly bool[] s_Up = new bool[ButtonCount];
        private static readonly HashSet<KeyCode> s_KeysDown = new HashSet<KeyCode>();
        private static bool s_MultiTouchEnabled = true;

        public static Vector3 mousePosition
        {
            get
            {
                lock (gate)
                {
                    return s_MousePosition;
                }
            }
        }

        public static bool multiTouchEnabled
        {
            get { return s_MultiTouchEnabled; }
            set { s_MultiTouchEnabled = value; }
        }

        /// <summary>1 while mouse button 0 is held (one finger down), else 0.</summary>
        public static int touchCount
        {
            get
            {
                lock (gate)
                {
                    return s_Held[0] ? 1 : 0;
                }
            }
        }

        public static bool GetMouseButton(int button)
        {
            lock (gate)
            {
                return InRange(button) && s_Held[button];
            }
        }

        public static bool GetMouseButtonDown(int button)
        {
            lock (gate)
            {
                return InRange(button) && s_Down[button];
            }
        }

        public static bool GetMouseButtonUp(int button)
        {
            lock (gate)
            {
                return InRange(button) && s_Up[button];
            }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            lock (gate)
            {
                return s_KeysDown.Contains(key);
            }
        }

        /// <summary>Moves the pointer to a screen position in pixels.</summary>
        public static void SetMousePosition(Vector3 position)
        {
            lock (gate)
            {
                s_MousePosition = position;
            }
        }

        /// <summary>Presses (true) or releases (false) a mouse button (0 left, 1 right, 2 middle).</summary>
        public static void SetMouseButton(int button, bool pressed)
        {
            lock (gate)
            {
                if (!InRange(button) || s_Held[button] == pressed)
                {
                    return;
                }
                s_Held[button] = pressed;
                if (pressed)
                {
                    s_Down[button] = true;
                }
                else
                {
                    s_Up[button] = true;
                }
            }
        }

        /// <summary>Presses a key for the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            lock (gate)
            {
                s_KeysDown.Add(key);
            }
        }

        /// <summary>Called by the frame runner after each frame: clears the one-frame down/up states.</summary>
        public static void EndFrame()
        {
            lock (gate)
            {
                for (int i = 0; i < ButtonCount; i++)
                {
                    s_Down[i] = false;
                    s_Up[i] = false;
                }
                s_KeysDown.Clear();
            }
        }

        /// <summary>Releases every button and key without reporting it, and puts the pointer at 0.</summary>
        public static void Reset()
        {
            lock (gate)
            {
                for (int i = 0; i < ButtonCount; i++)
                {
                    s_Held[i] = false;
                    s_Down[i] = false;
                    s_Up[i] = false;
                }
                s_KeysDown.Clear();
                s_MousePosition = Vector3.zero;
                s_MultiTouchEnabled = true;
            }
        }

        private static bool InRange(int button)
        {
            return button >= 0 && button < ButtonCount;
        }
    }
}
