// Stand-in for the Unity engine: Input (read side as in Unity; the host holds keys, buttons and axes) and KeyCode.
using System.Collections.Generic;

namespace UnityEngine {
    public static class Input {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>(), buttonsDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetButtonDown(string buttonName) => buttonsDown.Contains(buttonName);
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);

        // Host side, not in Unity. A press is a down event for the next frame only.
        public static void SetKey(KeyCode key, bool held) {
            if (!held) Input.held.Remove(key);
            else if (Input.held.Add(key)) down.Add(key);
        }
        public static void SetMouseButton(int button, bool held) => SetKey(KeyCode.Mouse0 + button, held);
        public static void SetButton(string name, bool held) {
            if (!held) buttons.Remove(name);
            else if (buttons.Add(name)) buttonsDown.Add(name);
        }
        public static void SetAxis(string name, float value) => axes[name] = value;
        public static void SetMousePosition(Vector3 p) => mousePosition = p;
        // The wheel delta lasts one frame, like a down event.
        public static void SetMouseScrollDelta(Vector2 d) => mouseScrollDelta = d;

        internal static void EndFrame() { down.Clear(); buttonsDown.Clear(); mouseScrollDelta = default; }
        internal static void Reset() { held.Clear(); buttons.Clear(); axes.Clear(); mousePosition = default; EndFrame(); }
    }

    public enum KeyCode {
        None = 0,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, PageUp = 280, PageDown = 281,
        RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329
    }
}
