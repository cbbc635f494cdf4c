// Stand-in for the Unity engine: SceneManager, Scene and LoadSceneMode (a load happens at the end of the frame).
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager {
        // Host side, not in Unity: the scenes of the build settings, by build index.
        public static string[] buildScenes = { "MainMenu", "vehicleselection", "Gameplay", "Physics" };
        static Scene active = new Scene("", -1);
        static int pending = -1;

        // Raised after the old scene's objects are gone; the host builds the new scene in its handler.
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => LoadScene(Array.IndexOf(buildScenes, sceneName), "Scene '" + sceneName + "'");
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, "Scene with build index: " + sceneBuildIndex);
        static void LoadScene(int index, string what) {
            if (index < 0 || index >= buildScenes.Length) Debug.LogError(what + " couldn't be loaded because it has not been added to the build settings");
            else pending = index;
        }

        internal static void LoadPending() {
            if (pending < 0) return;
            int index = pending;
            pending = -1;
            GameObject.Kill(GameObject.all.FindAll(g => g.transform.parent is null && !g.dontDestroy));
            active = new Scene(buildScenes[index], index);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
        internal static void Reset() { active = new Scene("", -1); pending = -1; }
    }
}
