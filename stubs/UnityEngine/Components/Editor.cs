// Stand-in for the Unity editor: AssetDatabase and EditorUtility over an in-memory asset table.
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace UnityEditor {
    public static class AssetDatabase {
        // Asset paths are case-insensitive, as on the editor's usual file systems.
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(System.StringComparer.OrdinalIgnoreCase);
        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => assets.TryGetValue(assetPath, out Object a) ? a as T : null;
        public static void CreateAsset(Object asset, string path) { assets[path] = asset; }
        // Host side, not in Unity: empties the table (Player.Reset).
        public static void Clear() { assets.Clear(); }
    }

    public static class EditorUtility {
        public static void SetDirty(Object target) { }
        public static void DisplayProgressBar(string title, string info, float progress) { }
        public static void ClearProgressBar() { }
    }
}
