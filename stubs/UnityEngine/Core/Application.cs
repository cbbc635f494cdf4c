// Stand-in for the Unity engine: Application, PlayerPrefs (in memory), Debug (to the console) and LogType.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    public static class Application {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static bool isPlaying => true;
        // A folder in the system temp folder (UnityStandIn/Assets), made on first use.
        public static string dataPath => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "UnityStandIn", "Assets")).FullName;
        public static void LoadLevel(string name) => SceneManager.LoadScene(name);
        public static void LoadLevel(int index) => SceneManager.LoadScene(index);
        public static int loadedLevel => SceneManager.GetActiveScene().buildIndex;
        // The player quits: scripts get OnApplicationQuit (the host calls it when its input ends).
        public static void Quit() => MonoBehaviour.Broadcast("OnApplicationQuit", null, false);
        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class PlayerPrefs {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        // Host side, not in Unity: everything stored, for printing.
        public static IReadOnlyDictionary<string, object> All => prefs;
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => prefs[key] = value;
        public static void DeleteAll() => prefs.Clear();
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug {
        // Host side, not in Unity: how many lines DrawLine was asked to draw.
        public static int DrawLineCount { get; set; }
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void DrawLine(Vector3 start, Vector3 end) => DrawLineCount++;
        public static void DrawLine(Vector3 start, Vector3 end, Color color) => DrawLineCount++;
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) => DrawLineCount++;

        static void Write(LogType type, object message) {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Warning ? "Warning: " + text : type == LogType.Error ? "Error: " + text : text);
            Application.Log(text, "", type);
        }
        internal static void Exception(Exception e) {
            string text = e.GetType().Name + ": " + e.Message;
            Console.WriteLine("Exception: " + text + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
            Application.Log(text, e.StackTrace ?? "", LogType.Exception);
        }
    }
}
