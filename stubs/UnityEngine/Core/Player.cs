// Stand-in for the Unity engine: the player loop (Player, host side, not in Unity) and Time.
using System;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    // Host side, not in Unity: plays frames the way the engine's player loop does.
    public static class Player {
        public const float FrameTime = 1 / 60f;

        // Plays frames of FrameTime until about that many seconds have passed.
        public static void Run(float seconds) { for (int i = (int)Math.Round(seconds / FrameTime); i > 0; i--) Frame(); }

        public static void Frame() {
            Object.DestroyDue();
            Time.Advance();
            MonoBehaviour.StartPending();
            while (Time.fixedTimeValue + Time.fixedDeltaTime <= Time.timeValue && Time.fixedDeltaTime > 0) {
                Time.fixedTimeValue += Time.fixedDeltaTime;
                Time.inFixedStep = true;
                MonoBehaviour.Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.inFixedStep = false;
                MonoBehaviour.StartPending();
            }
            MonoBehaviour.Broadcast("Update");
            MonoBehaviour.RunTimers();
            MonoBehaviour.Broadcast("LateUpdate");
            GUI.BeginFrame();
            MonoBehaviour.Broadcast("OnGUI");
            MonoBehaviour.RunEndOfFrame();
            Input.EndFrame();
            Object.DestroyDue();
            SceneManager.LoadPending();
        }

        // Sends OnApplicationFocus(hasFocus) to the enabled scripts of active objects, as when the window gains or loses focus.
        public static void SetFocus(bool hasFocus) => MonoBehaviour.Broadcast("OnApplicationFocus", hasFocus, false);

        // Destroys every object (DontDestroyOnLoad ones too) and resets time, input, prefs, GUI record and scene.
        public static void Reset() {
            while (GameObject.all.Count > 0) GameObject.Kill(GameObject.all.FindAll(g => g.transform.parent is null));
            Object.ClearPending();
            MonoBehaviour.ClearAll();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            GUI.BeginFrame();
            Debug.DrawLineCount = 0;
            SceneManager.Reset();
            UnityEditor.AssetDatabase.Clear();
        }
    }

    public static class Time {
        internal static double timeValue, fixedTimeValue, realTime;
        internal static bool inFixedStep;
        static float frameDelta;

        // Inside FixedUpdate and the physics step, deltaTime and time are the fixed ones, as in Unity.
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static float time => (float)(inFixedStep ? fixedTimeValue : timeValue);
        public static float unscaledDeltaTime { get; private set; }
        // Played frames' time plus the real time spent in this frame, so code can time its own work.
        static readonly System.Diagnostics.Stopwatch inFrame = new System.Diagnostics.Stopwatch();
        public static float realtimeSinceStartup => (float)(realTime + inFrame.Elapsed.TotalSeconds);
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float maximumDeltaTime { get; set; } = 1 / 3f;

        internal static void Advance() {
            frameDelta = Math.Min(Player.FrameTime * timeScale, maximumDeltaTime);
            unscaledDeltaTime = Player.FrameTime;
            timeValue += frameDelta;
            realTime += Player.FrameTime;
            inFrame.Restart();
            frameCount++;
        }
        internal static void Reset() {
            timeValue = fixedTimeValue = realTime = 0;
            frameDelta = unscaledDeltaTime = 0;
            frameCount = 0;
            timeScale = 1;
            fixedDeltaTime = 0.02f;
            maximumDeltaTime = 1 / 3f;
            inFixedStep = false;
        }
    }
}
