/*
 * Builds the game's scene objects in code for the tests and records every log message. Obj is the
 * base step: a named object, optionally parented, placed at a world position, then set active or
 * not; Add, Box and Path build on it. Gameplay loads the Gameplay scene, which clears the earlier
 * scene's root objects. It then assembles a GameplayController on an inactive root, wires its
 * fields and levels, and lets the caller edit the levels. Only then does it activate the root and
 * run one frame, so the controller starts with everything in place.
 */
using System;
using System.Collections.Generic;
using SWS;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// Builds the game's objects as its scenes hold them, and keeps the log.
static class GameScene
{
    /// <summary>
    /// Filled by the handler that the static constructor adds, keeping only each message's text;
    /// callers clear it, and Gameplay does so right after its scene load so messages raised by the
    /// load are dropped.
    /// </summary>
    public static readonly List<string> Log = new List<string>();
    static GameScene() { Application.logMessageReceived += (text, stack, type) => Log.Add(text); }

    public static GameObject Obj(string name, Vector3 at = default, bool active = true, GameObject parent = null)
    {
        var go = new GameObject(name);
        // Parenting comes before the position so that at is taken as a world position under the
        // parent; SetParent keeps the new object's world pose, which is still the origin here.
        if (parent != null) go.transform.SetParent(parent.transform);
        go.transform.position = at;
        // Components are added by the caller after this returns, so an object made with active
        // false receives them while inactive.
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// The object is a root at the origin, and the component is added after its activity has been
    /// set.
    /// </summary>
    public static T Add<T>(string name, bool active = true) where T : Component => Obj(name, default, active).AddComponent<T>();

    // An object with a 1-unit box collider.
    public static GameObject Box(string name, Vector3 at, bool trigger = false, string tag = "Untagged", GameObject parent = null)
    {
        GameObject go = Obj(name, at, true, parent);
        go.tag = tag;
        go.AddComponent<BoxCollider>().isTrigger = trigger;
        return go;
    }

    public static PathManager Path(string name, params Vector3[] points)
    {
        var path = Add<PathManager>(name);
        // Each waypoint is a separate root object named after the path plus wp, placed at its
        // point in world space, in the order given.
        path.waypoints = Array.ConvertAll(points, p => Obj(name + "wp", p).transform);
        return path;
    }

    public static void Load(string scene)
    {
        // LoadScene only records the request, and an unknown name logs an error instead; the load
        // happens at the end of the frame run here, destroying the root objects not kept across
        // loads and raising sceneLoaded.
        SceneManager.LoadScene(scene);
        Player.Frame();
    }

    /// <summary>
    /// Reads the object's own active flag, not activeInHierarchy, so a shown child of a hidden
    /// parent still counts as shown.
    /// </summary>
    public static bool Shown(GameObject go) => go.activeSelf;

    // The Gameplay scene: two levels (0 plain, its destination trigger at the end of its 20-unit path;
    // 1 with traffic), four trains tagged Train, every screen, rig and camera view, an AdsCallingManager.
    // The level and vehicle come from PlayerPrefs as the game saves them; edit changes the levels first.
    public static GameplayController Gameplay(int endTime = 60, Action<LevelInfo[]> edit = null)
    {
        // The load comes first because it destroys the previous scene's root objects, so
        // everything below is made after it and survives.
        Load("Gameplay");
        Log.Clear();
        Add<AdsCallingManager>("Ads");
        // The root stays inactive until every field is wired, so the controller's start-up code
        // runs only after the SetActive(true) below.
        GameObject root = Obj("GameplayController", default, false);
        var gpc = root.AddComponent<GameplayController>();
        // Fields by role; screens, rigs and views start hidden as in the scene.
        foreach (var f in typeof(GameplayController).GetFields())
        {
            // Every public GameObject field gets an inactive object named after the field, and
            // Slider and Text fields get active objects holding a fresh component; fields of other
            // types are filled below.
            if (f.FieldType == typeof(GameObject)) f.SetValue(gpc, Obj(f.Name, default, false));
            else if (f.FieldType == typeof(Slider)) f.SetValue(gpc, Add<Slider>(f.Name));
            else if (f.FieldType == typeof(Text)) f.SetValue(gpc, Add<Text>(f.Name));
        }
        // The junction slider starts centred at 0.5 and hidden.
        gpc.LeftRightSlider.value = 0.5f;
        gpc.LeftRightSlider.gameObject.SetActive(false);
        // Replaces the plain object the loop gave EnemyTrain with one that carries a splineMove
        // for the enemy path.
        gpc.EnemyTrain = Obj("EnemyTrain", default, false);
        gpc.EnemyTrain.AddComponent<splineMove>();
        gpc.totalplayer = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            // Each train is a solid unit box tagged Train, with speed 10 on its splineMove and a
            // hidden child named snow at index 0; it is hidden before start, and the tests expect
            // the controller to show the selected one.
            GameObject train = Box("Train" + i, default, false, "Train");
            train.AddComponent<splineMove>().speed = 10;
            Obj("snow", default, false, train);
            train.SetActive(false);
            gpc.totalplayer[i] = train;
        }
        // Both levels start shown; the tests expect the controller to hide the one not selected.
        gpc.Levels = new[] { Obj("Level0"), Obj("Level1") };
        gpc.LevelsInfoArray = new LevelInfo[2];
        for (int i = 0; i < 2; i++)
        {
            // Level i gets its own objects named with i: an enemy start at x 5, one hidden object
            // to enable and one shown object to disable, a train path from z 10 to z 20 followed
            // by one to z 40, a wrong path towards x -20, and an enemy path. Only level 1 has
            // traffic.
            gpc.LevelsInfoArray[i] = new LevelInfo
            {
                levelNo = i, levelEndTime = endTime, LevelObjectiveText = "Reach the station " + i,
                OponentStartPostion = Obj("start" + i), enemytrainstartpostion = Obj("enemyStart" + i, new Vector3(5, 0, 0)),
                levelEnableObjects = new[] { Obj("enable" + i, default, false) }, levelDisAbleObjects = new[] { Obj("disable" + i) },
                LevelStartAnimation = Obj("startAnimation" + i, default, false), LevelEndAnimation = Obj("endAnimation" + i, default, false),
                TrainPathContainer = new[] { Path("path" + i, new Vector3(0, 0, 10), new Vector3(0, 0, 20)), Path("next" + i, new Vector3(0, 0, 40)) },
                WrongPathContainer = new[] { Path("wrong" + i, new Vector3(-20, 0, 20)) },
                EnemyTrainPath = new[] { Path("enemyPath" + i, new Vector3(5, 0, 30)) },
                haveTrainInTraffic = i == 1,
            };
        }
        // The destination trigger sits at z 20, the end of level 0's first path, and is child 0 of
        // Level0; level 1 has none.
        Box("Destination", new Vector3(0, 0, 20), true, "Untagged", gpc.Levels[0]).AddComponent<Level1DestinationController>();
        // Runs while the root is still inactive, so the controller sees the edited levels when it
        // starts.
        edit?.Invoke(gpc.LevelsInfoArray);
        root.SetActive(true);
        // One frame lets the controller start and update once before the test takes over.
        Player.Frame();
        return gpc;
    }

    /// <summary>
    /// The train the controller selected when it started.
    /// </summary>
    public static GameObject Train(this GameplayController gpc) => gpc.SelectedPlayer;
    public static splineMove Move(this GameObject go) => go.GetComponent<splineMove>();
}
