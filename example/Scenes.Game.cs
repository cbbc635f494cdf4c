// The train game's scenes (MainMenu, vehicleselection, Gameplay) as their scene files would hold them.
using SWS;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityStandardAssets.Utility;

static partial class Host
{
    /// <summary>
    /// Index i names the i-th selectable vehicle and the i-th gameplay train, and the four-entry
    /// arrays below (prices, sliders, rigs, brakes, views) use the same index, so reordering one
    /// means reordering all.
    /// </summary>
    static readonly string[] trains = { "Train", "SteamTrain", "RedTrain", "GreenTrain" };

    /// <summary>
    /// Only the MainMenu panel starts active; the environment, level and loading panels are built
    /// with on false and stay hidden until a script switches them on.
    /// </summary>
    static void MainMenu()
    {
        // The scene holds the sound object on every load; the copy kept from the last load gives way to it.
        GameObject s = Obj("MainMenuSoundManager");
        AudioSource src = Add<AudioSource>(s);
        var sm = Add<MainMenuSoundManager>(s);
        sm.audio = src;
        sm.ButtonClick = new AudioClip { name = "ButtonClick" };
        // AdsCallingManager's Awake initialises MobileAds and requests the first interstitial; it
        // runs only when Build switches this root on, after every object of the scene exists.
        Add<AdsCallingManager>(Obj("AdsCallingManager"));
        var lsc = Add<levelSelectionController>(Obj("levelSelectionController"));
        GameObject canvas = Obj("Canvas");
        lsc.MainMenu = Obj("MainMenu", canvas);
        lsc.enviromentselection = Obj("enviromentselection", canvas, default, false);
        lsc.levelselection = Obj("levelselection", canvas, default, false);
        lsc.loadingImage = Obj("loadingImage", canvas, default, false);
        // Each menu button also plays the click sound.
        UnityAction click = sm.ButtonClickPlay;
        // Wraps Btn so the click-sound listener is added first and the menu action second, on the
        // same onClick.
        Button MenuBtn(string name, GameObject panel, UnityAction call)
        {
            Button b = Btn(name, panel, click);
            b.onClick.AddListener(call);
            return b;
        }
        MenuBtn("backleveltoenv", lsc.MainMenu, lsc.backleveltoenv);
        lsc.levelbutton = MenuBtn("unlockAllLevels", lsc.MainMenu, lsc.unlockAllLevels).gameObject;
        MenuBtn("envtolevelselection", lsc.enviromentselection, lsc.envtolevelselection);
        MenuBtn("envtolevelselectionsnow", lsc.enviromentselection, lsc.envtolevelselectionsnow);
        MenuBtn("backtolevelselection", lsc.enviromentselection, lsc.backtolevelselection);
        MenuBtn("BackToMAin", lsc.enviromentselection, lsc.BackToMAin);
        lsc.LevelsArray = new GameObject[9];
        for (int i = 0; i < 9; i++)
        {
            // A for variable is one variable for the whole loop, so each lambda needs its own
            // copy; without it every button would call LevelSelected(9). LevelSelected0 calls
            // LevelSelected(0) and is labelled Level 1.
            int level = i;
            GameObject b = MenuBtn("LevelSelected" + i, lsc.levelselection, () => lsc.LevelSelected(level)).gameObject;
            // The label is created before the lock, making it child 0 of the button.
            Txt("LevelLabel" + i, b, "Level " + (i + 1));
            Obj("Lock" + i, b); // child 1: the lock overlay
            lsc.LevelsArray[i] = b;
        }
        // A second button named backleveltoenv: Find returns whichever copy is active in the
        // hierarchy, and when neither panel is shown it falls back to the first one built, the
        // MainMenu copy.
        MenuBtn("backleveltoenv", lsc.levelselection, lsc.backleveltoenv);
    }

    static void VehicleSelection()
    {
        var vs = Add<vehicleSelection>(Obj("vehicleSelection"));
        GameObject snd = Obj("SoundManager");
        // This SoundManager's AudioSource gets no clip here, unlike the one in Gameplay.
        vs.sm = Add<SoundManager>(snd);
        vs.sm.TrainRunning = Add<AudioSource>(snd);
        vs.vehicles = Obj("vehicles");
        vs.VehicleArray = new GameObject[4];
        // The trains stand 10 units apart along x, the camera's step.
        for (int i = 0; i < 4; i++) vs.VehicleArray[i] = Obj(trains[i], vs.vehicles, V(10 * i, 0, 0));
        // Prices line up with VehicleArray: Train costs 0, SteamTrain 1000, RedTrain 2000,
        // GreenTrain 3000.
        vs.vehiclesPrice = new[] { 0, 1000, 2000, 3000 };
        // The camera starts at x 0, level with the first train, 10 units behind it and 3 above.
        vs.Camera = Obj("Camera", null, V(0, 3, -10));
        Add<Camera>(vs.Camera);
        GameObject ui = Obj("Canvas");
        vs.UsercoinsText = Txt("UsercoinsText", ui, "0");
        vs.NextBtn = Btn("NextVehicle", ui, vs.NextVehicle);
        vs.PreviousBtn = Btn("PreviousVehicle", ui, vs.PreviousVehicle);
        // The purchase button starts hidden, and RequiresCoinsText, built as its child, is hidden
        // with it.
        vs.RequireCoinsButton = Btn("Purchase", ui, vs.Purchase, false).gameObject;
        vs.RequiresCoinsText = Txt("RequiresCoinsText", vs.RequireCoinsButton, "0");
        vs.playButton = Btn("GoToGameplay", ui, vs.GoToGameplay).gameObject;
        Btn("BackToMain", ui, vs.BackToMain);
        vs.loadingscreen = Obj("loadingscreen", ui, default, false);
    }

    static void Gameplay()
    {
        var gpc = Add<GameplayController>(Obj("GameplayController"));
        // Each Gameplay load builds its own AdsCallingManager, so an interstitial is requested
        // again on every entry to this scene.
        Add<AdsCallingManager>(Obj("AdsCallingManager"));
        GameObject snd = Obj("SoundManager");
        SoundManager sm = Add<SoundManager>(snd);
        sm.TrainRunning = Add<AudioSource>(snd);
        sm.TrainRunning.clip = new AudioClip { name = "TrainRunning" };
        sm.TrainRunning.Play(); // plays on awake
        // Field reaches private fields too; each of these names must match a GameplayController
        // field exactly, or GetField returns null and SetValue throws.
        foreach (string n in new[] { "HandBrakeSound", "TrainRunningEngine", "TrainStartSound" }) Field(gpc, n, Add<AudioSource>(Obj(n)));
        gpc.SparkParticles = Add<ParticleSystem>(Obj("SparkParticles"));
        gpc.enviroment = Obj("enviroment");
        gpc.enviromentsnow = Obj("enviromentsnow", null, default, false);
        gpc.humanTrafficController = Obj("humanTrafficController", null, default, false);

        // The HUD and the screens.
        GameObject hud = Obj("Canvas");
        gpc.TimerText = Txt("TimerText", hud, "");
        gpc.TrainSpeedText = Txt("TrainSpeedText", hud, "0");
        Btn("ShowPauseScreen", hud, gpc.ShowPauseScreen);
        gpc.levelObjectiveScreen = Obj("levelObjectiveScreen", hud, default, false);
        gpc.levelObjectiveText = Txt("levelObjectiveText", gpc.levelObjectiveScreen, "");
        Btn("DisableLevelObjectiveScreen", gpc.levelObjectiveScreen, gpc.DisableLevelObjectiveScreen);
        gpc.levelPauseScreen = Obj("levelPauseScreen", hud, default, false);
        Btn("ResumeClick", gpc.levelPauseScreen, gpc.ResumeClick);
        gpc.levelFailedScreen = Obj("levelFailedScreen", hud, default, false);
        gpc.levelCompleteScreen = Obj("levelCompleteScreen", hud, default, false);
        gpc.Endlevelcompletescreen = Obj("Endlevelcompletescreen", hud, default, false);
        // Pause and failed screens get LevelRestart and BackToMainMenu; the complete screen gets
        // all three; the end screen gets NextLevelClick and BackToMainMenu. Same-named buttons on
        // different screens are told apart by Find, which prefers the active copy.
        foreach (GameObject s in new[] { gpc.levelPauseScreen, gpc.levelFailedScreen, gpc.levelCompleteScreen, gpc.Endlevelcompletescreen })
        {
            if (s != gpc.levelFailedScreen && s != gpc.levelPauseScreen) Btn("NextLevelClick", s, gpc.NextLevelClick);
            if (s != gpc.Endlevelcompletescreen) Btn("LevelRestart", s, gpc.LevelRestart);
            Btn("BackToMainMenu", s, gpc.BackToMainMenu);
        }
        // The junction slider, shown by a LevelFailed collision, with the path buttons; the
        // indicator of level 2's junction points left.
        gpc.LeftRightSlider = Sld("LeftRightSlider", hud, 0.5f, false);
        // The path buttons are children of the slider, so Touch refuses them until the slider is
        // shown.
        Btn("PathSelected0", gpc.LeftRightSlider.gameObject, () => gpc.PathSelected(0));
        Btn("PathSelected1", gpc.LeftRightSlider.gameObject, () => gpc.PathSelected(1));
        gpc.leftIndicatorFlag = true;
        // The tutorial's reset button.
        GameObject reset = Btn("ResetPlayer", hud, gpc.ResetPlayer, false).gameObject;

        // The four trains, each with its speed slider, camera rig (and radar) and brake panel.
        string[] sliders = { "Speedslider", "speedslidersteam", "speedsliderred", "speedslidergreen" };
        // These name arrays double as field and method names: Field and CreateDelegate look each
        // entry up on GameplayController by its exact spelling.
        string[] rigs = { "camtrain", "camsteam", "camred", "camgreen" };
        string[] brakes = { "breaktrain", "brakesteam", "brakered", "brakegreen" };
        string[] camangles = { "camangle", "camanglesteam", "camanglered", "camanglegreen" };
        string[][] views = {
            new[] { "cameouter", "cameinner", "cameinnerpublic", "camrotatetrain" },
            new[] { "cameoutersteam", "cameinnersteam", "cameinnersteampublic", "camrotatesteam" },
            new[] { "cameouterred", "cameinnerred", "cameinnerredublic", "camrotatered" },
            new[] { "cameoutergreen", "cameinnergreen", "cameinnergreenublic", "camrotategreen" } };
        gpc.totalplayer = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            GameObject t = Obj(trains[i], null, default, false);
            t.tag = "Train";
            // A kinematic Rigidbody on a solid box lets the train raise trigger and collision
            // events without physics moving it.
            Box(t, V(2, 3, 8), false);
            Add<Rigidbody>(t).isKinematic = true;
            splineMove move = Add<splineMove>(t);
            move.speed = 10;
            move.moveToPath = true;
            Obj(trains[i] + "Snow", t, default, false); // child 0: the snow on the train
            // The marker, child 1, carries the Player tag and a sprite, while the train itself is
            // tagged Train.
            GameObject marker = Obj(trains[i] + "Marker", t);
            marker.tag = "Player";
            Add<SpriteRenderer>(marker);
            gpc.totalplayer[i] = t;

            // Each speed slider sits on the HUD rather than under its train, so all four are
            // active from the start at 0.5.
            Field(gpc, sliders[i], Sld(sliders[i], hud, 0.5f));
            GameObject rig = Obj(rigs[i]);
            Field(gpc, rigs[i], rig);
            // Four views per rig; only the first, the outer camera, is built active.
            for (int v = 0; v < 4; v++)
            {
                GameObject cam = Obj(views[i][v], rig, default, v == 0);
                Add<Camera>(cam);
                Field(gpc, views[i][v], cam);
            }
            // The radar camera hangs 50 units above its rig and follows its own train; height and
            // both dampings go through Field, which reaches private fields.
            GameObject radar = Obj("RadarCamera" + i, rig, V(0, 50, 0));
            Add<Camera>(radar);
            var follow = Add<RadarCameraFollow>(radar);
            follow.target = t.transform;
            Field(follow, "height", 50f);
            Field(follow, "heightDamping", 2f);
            Field(follow, "rotationDamping", 2f);
            GameObject brake = Obj(brakes[i], hud);
            Field(gpc, brakes[i], brake);
            Btn("SetSliderValueZeroDueToHandBrake", brake, gpc.SetSliderValueZeroDueToHandBrake);
            // CreateDelegate binds the GameplayController method named by camangles[i] and throws
            // ArgumentException if no matching parameterless void method exists.
            Btn(camangles[i], brake, (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), gpc, camangles[i]));
        }
        gpc.train = gpc.totalplayer[0];
        // Built like a player train but slower, speed 8, and with no marker, slider or camera.
        GameObject enemy = Obj("EnemyTrain", null, default, false);
        Box(enemy, V(2, 3, 8), false);
        Add<Rigidbody>(enemy).isKinematic = true;
        Add<splineMove>(enemy).speed = 8;
        gpc.EnemyTrain = enemy;

        // The machine yard: a CAR driven into the machine's trigger shows its joint button.
        GameObject machine = Obj("Machine", null, V(40, 0, 20));
        Box(machine, V(6, 4, 6), true);
        var mh = Add<MachinesHandler>(machine);
        var mah = Add<MachineAnimationHandler>(machine);
        // The joint button and the health bar are single objects referenced by both machine
        // scripts; the joint and animation buttons start hidden.
        mh.JointButton = mah.JointButton = Btn("JointUnjointbtn", hud, mah.JointUnjointbtn, false);
        mah.AnimationButton = Btn("Animaterbtnclick", hud, mah.Animaterbtnclick, false);
        mh.Healthbar = mah.Healthbar = Sld("Healthbar", hud, 1);
        mah.anim = Add<Animator>(Obj("Cutter", machine, V(40, 2, 20)));
        mah.OnJointimg = new Sprite { name = "OnJoint" };
        mah.OffJointimg = new Sprite { name = "OffJoint" };
        GameObject car = Obj("Car", null, V(40, 0, 40));
        car.tag = "CAR";
        Box(car, V(2, 2, 4), false);
        // The machine has no Rigidbody, so the car's kinematic one is what lets the pair raise
        // trigger events.
        Add<Rigidbody>(car).isKinematic = true;
        gpc.SelectedCar = car;

        // The radar marker that MapPoint spawns, kept as a prefab under an inactive holder.
        GameObject prefabs = Obj("Prefabs", null, default, false);
        GameObject midPoint = Obj("MidPoint", prefabs);
        Add<SpriteRenderer>(midPoint);
        Add<MidPoint>(midPoint).Distance = 30;

        // The levels: 1 plain (Level1Handler), 2 junction and blast, 3 traffic and tutorial,
        // 4 slow-down event, 5 end animation, 6 start animation, 7 to 9 plain.
        gpc.Levels = new GameObject[9];
        gpc.LevelsInfoArray = new LevelInfo[9];
        for (int i = 0; i < 9; i++)
        {
            int n = i + 1;
            // The time limit grows with the track: 30 + len/5 in integer division, e.g. level 1
            // gives 30 + 50/5 = 40, level 3 gives 30 + 260/5 = 82.
            float len = new[] { 50, 140, 260, 150, 80, 60, 100, 120, 140 }[i];
            // Each level root starts inactive; its Signals child is also hidden and listed in
            // levelEnableObjects, while its Start child is built active.
            GameObject lv = Obj("Level" + n, null, default, false);
            var info = new LevelInfo
            {
                levelNo = n,
                levelEndTime = 30 + (int)len / 5,
                LevelObjectiveText = "Level " + n + ": bring the train to the station before the time runs out",
                levelEnableObjects = new[] { Obj("Signals" + n, lv, default, false) },
                levelDisAbleObjects = new GameObject[0],
                OponentStartPostion = Obj("Start" + n, lv),
                WrongPathContainer = new PathManager[0],
                EnemyTrainPath = new PathManager[0],
            };
            // Level 2's station is at the end of the left branch, (-10, 0, 140); every other level
            // ends straight ahead at (0, 0, len).
            Vector3 end = n == 2 ? V(-10, 0, len) : V(0, 0, len);
            // Every level, not only level 1, uses Level1DestinationController on a 6 by 4 by 2
            // trigger at the end point.
            GameObject dest = Obj("Destination" + n, lv, end);
            Box(dest, V(6, 4, 2), true);
            Add<Level1DestinationController>(dest);
            info.LevelDestinationPosition = dest;
            GameObject point = Obj("MapPoint" + n, lv, end);
            Add<SpriteRenderer>(point);
            Add<MapPoint>(point).MapPointMidPoint = midPoint;
            // A straight path from z 10 to the level length; level 2 builds its two-part path
            // below instead.
            if (n != 2) info.TrainPathContainer = new[] { Path("Path" + n, lv, V(0, 0, 10), V(0, 0, len)) };
            if (n == 1)
                Add<Level1Handler>(Obj("Level1Handler", lv)).levelHandlerGameobject = Obj("Level1Objects", lv, default, false);
            if (n == 2)
            {
                // The junction at z 60: left to the station, right (wrong) into the blast.
                info.TrainPathContainer = new[] { Path("Path2", lv, V(0, 0, 10), V(0, 0, 60)),
                    Path("Path2Left", lv, V(-10, 0, 100), end) };
                // The wrong branch runs along x 10 from z 100 to the blast at z 140, mirroring the
                // left branch at x -10.
                info.WrongPathContainer = new[] { Path("WrongPath2", lv, V(10, 0, 100), V(10, 0, len)) };
                // A solid box, not a trigger, at z 50, ten units before Path2 ends at z 60.
                GameObject signal = Obj("JunctionSignal", lv, V(0, 0, 50));
                Box(signal, V(4, 4, 1), false);
                Add<LevelFailed>(signal);
                // A trigger at the start of the wrong branch, also carrying LevelFailed.
                GameObject wrong = Obj("WrongPathTrigger", lv, V(10, 0, 100));
                Box(wrong, V(6, 4, 2), true);
                Add<LevelFailed>(wrong);
                GameObject blast = Obj("Blast", lv, V(10, 0, len));
                Box(blast, V(6, 4, 2), true);
                var lfb = Add<LevelFailedWithBlast>(blast);
                // Four inactive effects at the blast's position, each stored in the
                // LevelFailedWithBlast field of the same name.
                foreach (string b in new[] { "blastPartical", "blaststeam", "blastred", "blastgreen" })
                {
                    GameObject fx = Obj(b, blast, V(10, 0, len), false);
                    Add<ParticleSystem>(fx);
                    Field(lfb, b, fx);
                }
            }
            if (n == 3)
            {
                info.haveTrainInTraffic = true;
                // The traffic train starts on a parallel track 6 units to the right at z 260, and
                // its path runs back toward z 0, against the player's direction.
                info.enemytrainstartpostion = Obj("EnemyStart3", lv, V(6, 0, len));
                info.EnemyTrainPath = new[] { Path("EnemyPath3", lv, V(6, 0, len), V(6, 0, 0)) };
                // The tutorial is handed the HUD's hidden ResetPlayer button.
                Tutorial(lv, reset);
            }
            if (n == 4)
            {
                // The slow-down trigger stands at z 80 of level 4's 150-unit track; its text
                // starts hidden.
                GameObject zone = Obj("SlowDownZone", lv, V(0, 0, 80));
                Box(zone, V(6, 4, 2), true);
                var ev = Add<Level4EventHandler>(zone);
                ev.slowDownTextFlag = true;
                ev.SlowDownText = Txt("SlowDownText", lv, "Slow down!", false).gameObject;
                // One object serves both the event handler and the controller's TafficTrain field;
                // it waits inactive at the far end with a solid box but no Rigidbody.
                ev.TrafficTrain = gpc.TafficTrain = Obj("TafficTrain", lv, V(6, 0, len), false);
                Box(ev.TrafficTrain, V(2, 3, 8), false);
            }
            if (n == 5)
            {
                info.haveEndAnimation = true;
                info.LevelEndAnimation = Obj("EndAnimation5", lv, end, false);
                Add<levelCompletionlevel5>(info.LevelEndAnimation);
            }
            if (n == 6)
            {
                info.havestartAnimation = true;
                info.waitForStartAnimation = 3;
                info.LevelStartAnimation = Obj("StartAnimation6", lv, default, false);
                // The skip button is a child of the start animation, so it can be clicked only
                // while that object is shown.
                gpc.skipButton = Btn("StartAnimationTrigger", info.LevelStartAnimation, gpc.StartAnimationTrigger).gameObject;
                // CutsceneProps6 is built active and listed in levelDisAbleObjects, replacing the
                // empty array the other levels keep.
                info.levelDisAbleObjects = new[] { Obj("CutsceneProps6", lv) };
            }
            gpc.Levels[i] = lv;
            gpc.LevelsInfoArray[i] = info;
        }
    }

    // The tutorial of level 3: race, brake, cam and pause dialogs, each with its highlighted control.
    static void Tutorial(GameObject lv, GameObject reset)
    {
        var dh = Add<levelDialougeHandler>(Obj("levelDialougeHandler", lv));
        // All four dialogs start hidden; race, brake and cam each get a hide button, the pause
        // dialog gets none.
        dh.RaceDialouge = Obj("RaceDialouge", lv, default, false);
        Btn("HideRaceDialuge", dh.RaceDialouge, dh.HideRaceDialuge);
        dh.BrakeDialouge = Obj("BrakeDialouge", lv, default, false);
        Btn("HideBrakeDialuge", dh.BrakeDialouge, dh.HideBrakeDialuge);
        dh.CamDialouge = Obj("CamDialouge", lv, default, false);
        Btn("hideCam", dh.CamDialouge, dh.hideCam);
        dh.pauseDialouge = Obj("pauseDialouge", lv, default, false);
        // Four hidden highlight objects, each with an Animator, stored through Field in
        // levelDialougeHandler fields of the same names.
        foreach (string n in new[] { "RaceButton", "BrakeButton", "CamButton", "pauseButton" })
        {
            GameObject g = Obj(n, lv, default, false);
            Add<Animator>(g);
            Field(dh, n, g);
        }
        // The reset button is the one Gameplay put on the HUD, so it lies outside the level
        // object.
        dh.reRestButton = reset;
    }

    // A path and its waypoints.
    static PathManager Path(string name, GameObject parent, params Vector3[] points)
    {
        GameObject go = Obj(name, parent);
        PathManager pm = Add<PathManager>(go);
        pm.waypoints = new Transform[points.Length];
        // Waypoints become children named name_0, name_1 and so on, in the order given, which is
        // also their order in the waypoints array.
        for (int i = 0; i < points.Length; i++) pm.waypoints[i] = Obj(name + "_" + i, go, points[i]).transform;
        return pm;
    }
}
