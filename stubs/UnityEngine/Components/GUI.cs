// Stand-in for the Unity engine: GUI, keeping what OnGUI drew in the last frame for the host to print.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    public class GUI {
        public static Color color { get; set; } = Color.white;

        // Host side, not in Unity: one line per call made by OnGUI in the last frame, e.g. "Label (20, 200, 1000, 100) text".
        public static List<string> Drawn { get; } = new List<string>();
        // Host side, not in Unity: called by the player loop before OnGUI.
        public static void BeginFrame() { Drawn.Clear(); color = Color.white; }

        public static void Label(Rect position, string text) => Record("Label", position, text);
        public static void Box(Rect position, string text) => Record("Box", position, text);
        public static void DrawTexture(Rect position, Texture image) => Record("DrawTexture", position, image == null ? "" : !string.IsNullOrEmpty(image.name) ? image.name : image.GetType().Name + " " + image.width + "x" + image.height);

        static void Record(string call, Rect r, string text) =>
            Drawn.Add(string.Format(CultureInfo.InvariantCulture, "{0} ({1}, {2}, {3}, {4}) {5}", call, r.x, r.y, r.width, r.height, text));
    }
}
