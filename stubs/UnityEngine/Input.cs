// Stand-in for the Unity engine: Input as set by the host each frame (keys, mouse, touches).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; internal set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool touchSupported => Engine.touchSupported;

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 can ever read as pressed here, whatever the host does, while Unity also
        /// reports button 1 (right) and button 2 (middle).
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        internal static void setKey(KeyCode key, bool on)
        {
            if (on && held.Add(key)) down.Add(key);
            if (!on && held.Remove(key)) up.Add(key);
        }

        internal static void setMouse(Vector3 position, bool button0)
        {
            mousePosition = position;
            if (button0 && !mouseHeld) mouseDown = true;
            if (!button0 && mouseHeld) mouseUp = true;
            mouseHeld = button0;
        }

        // After a frame: the down/up edges are over, ended touches are gone, the others rest.
        internal static void endFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = mouseUp = false;
            touches = Array.ConvertAll(Array.FindAll(touches, t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled),
                t => { t.phase = TouchPhase.Stationary; return t; });
        }

        internal static void reset()
        {
            held.Clear();
            endFrame();
            mouseHeld = false;
            mousePosition = Vector3.zero;
            touches = new Touch[0];
        }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow
    }
}
