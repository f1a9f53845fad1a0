// Stand-ins for UnityEngine.Input and Screen: the device has no key and no touch unless the host
// presses one for a frame (Engine's host API: Input.PressKey, Input.Touch), holds an axis
// (Input.HoldAxis: movement) or clicks the mouse at a screen point (Input.Click: down, then up the next frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, Space = 32, Return = 13 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down_ = new HashSet<KeyCode>();
        static readonly List<Touch> touches_ = new List<Touch>();

        /// <summary>Host: the key is pressed during the next frame.</summary>
        public static void PressKey(KeyCode key) { down_.Add(key); }
        /// <summary>Host: the touch is on the screen during the next frame.</summary>
        public static void Touch(Touch touch) { touches_.Add(touch); }

        static readonly Dictionary<string, float> axes_ = new Dictionary<string, float>();
        static Vector3 mouse_;
        static int mouse_down_frames_ = -1;   // frames until the button goes down (0: this frame); then up on the next

        /// <summary>Host: holds an axis ("Horizontal", "Vertical") at this value until set back to 0.</summary>
        public static void HoldAxis(string axis, float value) { axes_[axis] = value; }
        /// <summary>Host: the mouse button goes down at the screen point during the next frame and up on the one after.</summary>
        public static void Click(Vector2 screenPoint) { mouse_ = screenPoint; mouse_down_frames_ = 0; }

        internal static void EndFrame() { down_.Clear(); touches_.Clear(); if (mouse_down_frames_ >= 0 && ++mouse_down_frames_ > 1) mouse_down_frames_ = -1; }
        internal static void Reset() { EndFrame(); axes_.Clear(); mouse_down_frames_ = -1; }

        public static bool GetKeyDown(KeyCode key) { return down_.Contains(key); }
        public static bool GetKey(KeyCode key) { return down_.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static int touchCount { get { return touches_.Count; } }
        public static Touch GetTouch(int index) { return touches_[index]; }
        public static Vector3 mousePosition { get { return mouse_down_frames_ >= 0 ? mouse_ : touches_.Count > 0 ? (Vector3)touches_[0].position : Vector3.zero; } }
        public static bool GetMouseButton(int button) { return button == 0 && (mouse_down_frames_ == 0 || touches_.Count > 0); }
        public static bool GetMouseButtonDown(int button) { return button == 0 && (mouse_down_frames_ == 0 || touches_.Exists(t => t.phase == TouchPhase.Began)); }
        public static bool GetMouseButtonUp(int button) { return button == 0 && (mouse_down_frames_ == 1 || touches_.Exists(t => t.phase == TouchPhase.Ended)); }
        public static float GetAxis(string axisName) { float v; return axes_.TryGetValue(axisName, out v) ? v : 0f; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get { return 96f; } }
        public static Rect safeArea { get { return new Rect(0, 0, width, height); } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
