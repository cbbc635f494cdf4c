/*
 * Tests the gameplay controller and the level scripts, mostly through a scene built by
 * GameScene.Gameplay and driven by Player.Frame and Player.Run, which run frames over the given
 * seconds. Prefs the controller reads at start are set before Gameplay is called. The checks cover
 * what is shown (GameScene.Shown), texts, Time.timeScale, saved prefs and the log. Train movement
 * is checked by position: the selected train runs its first path at speed 10, so each second of
 * play moves it 10 units along z.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Utility;
using Xunit;
using static GameScene;

namespace Tests.Game
{
    // The Gameplay scene (GameScene.Gameplay) and the scripts its levels hold.
    public class GameplayTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Player.Reset runs before every test here.
        /// </summary>
        public GameplayTests()
        {
            Player.Reset();
        }

        /// <summary>
        /// True once any log line starts with the advert message; tests clear Log first when an
        /// earlier advert must not count.
        /// </summary>
        static bool Advert() => Log.Any(l => l.StartsWith("Interstitial advert shown"));

        [Fact]
        public void StartSetsLevelVehicleSnowObjectiveTimerAndMovesTheTrainOnItsPath()
        {
            // CurrentVehicle is left unset here, and the first train is expected.
            PlayerPrefs.SetInt("SelectedLevel", 1);
            PlayerPrefs.SetInt("snowset", 1);
            var gpc = Gameplay();
            GameObject train = gpc.Train();
            Assert.Same(gpc.totalplayer[0], train);
            // Child 0 of the train is the snow object Gameplay gives each train, shown because
            // snowset is 1.
            Assert.True(Shown(train) && Shown(train.transform.GetChild(0).gameObject));
            Assert.True(Shown(gpc.enviromentsnow) && !Shown(gpc.enviroment));
            Assert.True(Shown(gpc.Levels[1]) && !Shown(gpc.Levels[0]));
            Assert.True(Shown(gpc.SelectedLevel.levelEnableObjects[0]) && !Shown(gpc.SelectedLevel.levelDisAbleObjects[0]));
            Assert.True(Shown(gpc.levelObjectiveScreen));
            Assert.Equal("Reach the station 1", gpc.levelObjectiveText.text);
            // The enemy train is moved to the level's enemy start at (5, 0, 0) and put on the
            // level's enemy path.
            Assert.True(Shown(gpc.EnemyTrain));
            Assert.Equal(new Vector3(5, 0, 0), gpc.EnemyTrain.transform.position);
            Assert.Same(gpc.SelectedLevel.EnemyTrainPath[0], gpc.EnemyTrain.Move().pathContainer);

            // While the objective screen is up, a second of play moves neither the clock nor the
            // train.
            string held = gpc.TimerText.text;
            Player.Run(1);
            Assert.Equal(held, gpc.TimerText.text);
            Assert.True(train.transform.position.z < 0.5f);

            gpc.DisableLevelObjectiveScreen();
            Player.Run(1.5f);
            // After dismissal, 1.5 s out of 60 leaves 58.5, shown as 0:58.5; at speed 10 the train
            // has gone 15 units along z, checked to whole units, and stays on x 0.
            Assert.Equal("0:58.5", gpc.TimerText.text);
            Assert.Equal(15f, train.transform.position.z, 0);
            Assert.Equal(0f, train.transform.position.x, 3);
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        [InlineData(3)]
        public void EachVehicleShowsOnlyItsOwnSliderCameraRigAndBrake(int vehicle)
        {
            // Vehicles 1 to 3 each select the train at their index.
            PlayerPrefs.SetInt("CurrentVehicle", vehicle);
            var gpc = Gameplay();
            Assert.Same(gpc.totalplayer[vehicle], gpc.Train());
            GameObject[][] parts =
            {
                new[] { gpc.Speedslider.gameObject, gpc.speedslidersteam.gameObject, gpc.speedsliderred.gameObject, gpc.speedslidergreen.gameObject },
                new[] { gpc.camtrain, gpc.camsteam, gpc.camred, gpc.camgreen },
                new[] { gpc.breaktrain, gpc.brakesteam, gpc.brakered, gpc.brakegreen },
            };
            foreach (GameObject[] part in parts)
                Assert.Equal(Enumerable.Range(0, 4).Select(i => i == vehicle), part.Select(Shown));
            // snowset is not set here, and the plain environment is expected.
            Assert.True(Shown(gpc.enviroment) && !Shown(gpc.enviromentsnow));
        }

        [Fact]
        public void TheTimerShowsWholeMinutesAndSecondsToATenth()
        {
            PlayerPrefs.SetInt("SelectedLevel", 1);
            // A 125 s level after 0.5 s of play leaves 124.5 s, that is 2 whole minutes and 4.5
            // seconds, written without padding as 2:4.5.
            var gpc = Gameplay(125);
            gpc.DisableLevelObjectiveScreen();
            Player.Run(0.5f);
            Assert.Equal("2:4.5", gpc.TimerText.text);
        }

        [Fact]
        public void TheTimerRunningOutShowsTheFailedScreenWithAnAdvert()
        {
            // With a 1 s limit, the level is still running after 0.5 s and has run out by 1.5 s.
            var gpc = Gameplay(1);
            gpc.DisableLevelObjectiveScreen();
            Player.Run(0.5f);
            Assert.False(Shown(gpc.levelFailedScreen));
            Player.Run(1);
            Assert.True(Shown(gpc.levelFailedScreen));
            // Failure slows time to 0.001 rather than stopping it.
            Assert.Equal(0.001f, Time.timeScale);
            // Assert.Single requires exactly one matching line, so the advert is not repeated on
            // the frames after the time runs out.
            Assert.Single(Log, l => l.StartsWith("Interstitial advert shown"));
        }

        [Fact]
        public void PauseResumeRestartAndMainMenu()
        {
            var gpc = Gameplay();
            gpc.DisableLevelObjectiveScreen();
            // Pausing shows the pause screen with an advert and slows time to 0.001; resuming
            // hides it and restores 1.
            gpc.ShowPauseScreen();
            Assert.True(Shown(gpc.levelPauseScreen) && Advert());
            Assert.Equal(0.001f, Time.timeScale);
            gpc.ResumeClick();
            Assert.False(Shown(gpc.levelPauseScreen));
            Assert.Equal(1f, Time.timeScale);

            // Cleared so the pause advert cannot satisfy the restart check.
            Log.Clear();
            gpc.LevelRestart();
            Assert.True(Advert());
            // The restart only queues the load; this frame reloads Gameplay, and the old
            // controller, a root object, is destroyed with the rest of the scene.
            Player.Frame();
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
            Assert.Null(Object.FindObjectOfType<GameplayController>());

            // A fresh scene for the main-menu check; going back also restores normal time.
            gpc = Gameplay();
            gpc.BackToMainMenu();
            Player.Frame();
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void TheTrainOnItsPathReachesTheDestinationAndCompletesTheLevel()
        {
            PlayerPrefs.SetInt("Coins", 100);
            var gpc = Gameplay();
            gpc.DisableLevelObjectiveScreen();
            // At 1.5 s the train is at z 15, short of the destination trigger at z 20; by 2.5 s it
            // has reached it.
            Player.Run(1.5f);
            Assert.False(Shown(gpc.levelCompleteScreen));
            Player.Run(1);
            Assert.True(Shown(gpc.levelCompleteScreen) && Advert());
            // 100 plus a 300 reward gives 400, and LevelLock, unset before, becomes 1.
            Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
            Assert.Equal(1, PlayerPrefs.GetInt("LevelLock"));
            Assert.Equal(0.001f, Time.timeScale);
            // Child 0 of Level0 is the destination, hidden once reached.
            Assert.False(Shown(gpc.Levels[0].transform.GetChild(0).gameObject));

            // NextLevelClick saves the next level and queues a reload of Gameplay, which the frame
            // carries out.
            gpc.NextLevelClick();
            Player.Frame();
            Assert.Equal(1, PlayerPrefs.GetInt("SelectedLevel"));
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void Coins300WithAnEndAnimationWhichNeitherUnlocksNorSlowsTime()
        {
            PlayerPrefs.SetInt("Coins", 100);
            // The edit gives level 0 an end animation before the controller starts.
            var gpc = Gameplay(60, levels => levels[0].haveEndAnimation = true);
            gpc.DisableLevelObjectiveScreen();
            Player.Run(2.5f);
            Assert.True(Shown(gpc.Endlevelcompletescreen) && Shown(gpc.SelectedLevel.LevelEndAnimation));
            Assert.False(Shown(gpc.levelCompleteScreen));
            // The same 300 coins are paid, but LevelLock stays at its unset 0 and time runs at 1.
            Assert.Equal(400, PlayerPrefs.GetInt("Coins"));
            Assert.Equal(0, PlayerPrefs.GetInt("LevelLock"));
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void LevelLockRisesOnlyOnTheHighestLevelAndStopsAt8AsDoesTheNextLevel()
        {
            // Built with defaults and the prefs changed afterwards, so the calls below read the
            // new values, not the ones used at start.
            var gpc = Gameplay();
            PlayerPrefs.SetInt("LevelLock", 5);
            PlayerPrefs.SetInt("SelectedLevel", 2);
            // Selected level 2 is below the lock of 5, so the lock does not rise.
            gpc.ShowLevelCompelteWithoutEndAnimation();
            Assert.Equal(5, PlayerPrefs.GetInt("LevelLock"));
            PlayerPrefs.SetInt("LevelLock", 8);
            PlayerPrefs.SetInt("SelectedLevel", 8);
            // On level 8 with the lock at 8, the lock does not rise to 9.
            gpc.ShowLevelCompelteWithoutEndAnimation();
            Assert.Equal(8, PlayerPrefs.GetInt("LevelLock"));
            // No frame runs afterwards, so only the saved level is checked, and it stays 8.
            gpc.NextLevelClick();
            Assert.Equal(8, PlayerPrefs.GetInt("SelectedLevel"));
        }

        [Fact]
        public void JunctionSliderIndicatorsPathChoiceAndLevelFailed()
        {
            PlayerPrefs.SetInt("SelectedLevel", 1);
            var gpc = Gameplay();
            // A solid box and a trigger box with LevelFailed at z 5 and z 8, both before the first
            // waypoint at z 10.
            Box("LevelFailedCrash", new Vector3(0, 0, 5)).AddComponent<LevelFailed>();
            Box("LevelFailedTrigger", new Vector3(0, 0, 8), true).AddComponent<LevelFailed>();
            gpc.DisableLevelObjectiveScreen();
            // After 1 s at speed 10 the train is at z 10 and has passed both boxes; the slider
            // must be shown and wrongpathflag set.
            Player.Run(1);
            Assert.True(Shown(gpc.LeftRightSlider.gameObject));
            Assert.True(gpc.wrongpathflag);

            // With the right indicator up, moving the slider to 0.9 counts as the correct path and
            // clears the indicator.
            gpc.RightIndicatorFlag = true;
            gpc.LeftRightSlider.value = 0.9f;
            Assert.True(gpc.CorrectPathSelected && gpc.correctpathflag && !gpc.RightIndicatorFlag);
            // Releasing recentres the slider to 0.5 without undoing the choice.
            gpc.sliderpostionpointerup();
            Assert.Equal(0.5f, gpc.LeftRightSlider.value);
            Assert.True(gpc.CorrectPathSelected);

            // Choice 0 puts the train on the level's second train path at speed 8; choice 1 puts
            // it on the wrong path and clears wrongpathflag.
            gpc.PathSelected(0);
            Assert.Same(gpc.SelectedLevel.TrainPathContainer[1], gpc.Train().Move().pathContainer);
            Assert.Equal(8f, gpc.Train().Move().speed);
            gpc.PathSelected(1);
            Assert.Same(gpc.SelectedLevel.WrongPathContainer[0], gpc.Train().Move().pathContainer);
            Assert.False(gpc.wrongpathflag);
            // Half a second on the wrong path, whose only waypoint is at x -20, takes the train
            // past x -1.
            Player.Run(0.5f);
            Assert.True(gpc.Train().transform.position.x < -1);
        }

        [Fact]
        public void TheJunctionLatchTakesOneReadingPerPathUntil2SAfterItStarts()
        {
            PlayerPrefs.SetInt("SelectedLevel", 1);
            var gpc = Gameplay();
            gpc.DisableLevelObjectiveScreen();
            gpc.leftIndicatorFlag = true;
            // Left indicator with the slider pushed right to 0.9: the reading is taken
            // (correctpathflag) but it is wrong, so no correct path is chosen.
            gpc.LeftRightSlider.value = 0.9f;
            Assert.True(gpc.correctpathflag);
            Assert.False(gpc.CorrectPathSelected);
            // A second reading, now to the left, is ignored while the latch holds.
            gpc.LeftRightSlider.value = 0.1f;
            Assert.False(gpc.CorrectPathSelected);

            gpc.PathSelected(0);
            // 1.9 s after the path starts the latch still holds; by 2.1 s it is released, so a
            // left reading of 0.2 counts as correct and clears the indicator.
            Player.Run(1.9f);
            Assert.True(gpc.correctpathflag);
            Player.Run(0.2f);
            gpc.LeftRightSlider.value = 0.2f;
            Assert.True(gpc.CorrectPathSelected && !gpc.leftIndicatorFlag);
        }

        [Fact]
        public void ATrainInTheBlastTriggerSetsOffTheBlastsStopsItsSoundThenFails()
        {
            PlayerPrefs.SetInt("SelectedLevel", 1);
            var gpc = Gameplay();
            // A playing TrainRunning source, registered with the SoundManager, for the blast to
            // stop.
            var sound = Add<AudioSource>("TrainRunning");
            sound.clip = new AudioClip();
            sound.Play();
            Add<SoundManager>("SoundManager").TrainRunning = sound;
            // A blast trigger at z 5, which the train reaches after 0.5 s at speed 10.
            var blast = Box("Blast", new Vector3(0, 0, 5), true).AddComponent<LevelFailedWithBlast>();
            // One hidden effect for each blast field; all four are expected to show at once.
            GameObject[] effects = Enumerable.Range(0, 4).Select(i => Obj("blast" + i, default, false)).ToArray();
            blast.blastPartical = effects[0];
            blast.blaststeam = effects[1];
            blast.blastred = effects[2];
            blast.blastgreen = effects[3];
            gpc.DisableLevelObjectiveScreen();
            Player.Run(0.5f);
            Assert.True(effects.All(Shown));
            Assert.False(sound.isPlaying);
            // The failed screen is not shown at the blast but within the following second.
            Assert.False(Shown(gpc.levelFailedScreen));
            Player.Run(1);
            Assert.True(Shown(gpc.levelFailedScreen));
        }

        [Fact]
        public void CameraViewsCycleOuterInnerPublicRotatingWithOneSharedIndex()
        {
            var gpc = Gameplay();
            // The four views in the order camangle steps through them.
            GameObject[] views = { gpc.cameouter, gpc.cameinner, gpc.cameinnerpublic, gpc.camrotatetrain };
            for (int press = 0; press < 5; press++)
            {
                // Press k shows view k mod 4, so the fifth press wraps back to the outer view.
                gpc.camangle();
                Assert.Equal(Enumerable.Range(0, 4).Select(i => i == press % 4), views.Select(Shown));
            }
            // The index is shared with camangle: it is 0 after the fifth press, so the green
            // control steps to 1 and shows the inner green view.
            gpc.camanglegreen();
            Assert.True(Shown(gpc.cameinnergreen) && !Shown(gpc.cameoutergreen));
        }

        [Fact]
        public void StartAnimationCutSceneHandbrakeAndReset()
        {
            // Level 0 is given a start animation before the controller starts, so the objective
            // screen waits.
            var gpc = Gameplay(60, levels => levels[0].havestartAnimation = true);
            Assert.True(Shown(gpc.SelectedLevel.LevelStartAnimation));
            Assert.False(Shown(gpc.levelObjectiveScreen));
            gpc.StartAnimationTrigger();
            Assert.False(Shown(gpc.SelectedLevel.LevelStartAnimation));
            Assert.True(Shown(gpc.levelObjectiveScreen));
            // Ending the start animation shows the objective screen with time stopped at 0; the
            // level's object to disable stays shown until the cut-scene call below.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Shown(gpc.SelectedLevel.levelDisAbleObjects[0]));
            gpc.LevelEnableObjectsAfterCutScene();
            Assert.False(Shown(gpc.SelectedLevel.levelDisAbleObjects[0]));

            gpc.Speedslider.value = 0.7f;
            // The handbrake sets the speed slider to 0.
            gpc.SetSliderValueZeroDueToHandBrake();
            Assert.Equal(0f, gpc.Speedslider.value);
            // A car at (1, 2, 3), tilted by (30, 90, 20) degrees.
            gpc.SelectedCar = Obj("Car", new Vector3(1, 2, 3));
            gpc.SelectedCar.transform.rotation = Quaternion.Euler(30, 90, 20);
            gpc.ResetPlayer();
            // Reset raises the car by 5 units, from y 2 to 7, and clears pitch and roll; yaw 90
            // turns forward from +z to +x, so up is +y and forward is +x.
            Assert.Equal(new Vector3(1, 7, 3), gpc.SelectedCar.transform.position);
            Transform car = gpc.SelectedCar.transform; // upright, its heading kept
            Assert.True((car.up - Vector3.up).magnitude < 1e-3f && (car.forward - Vector3.right).magnitude < 1e-3f);
        }

        [Fact]
        public void Level4EventShowsSlowDownThenTrafficAndLevel1HandlerTurnsItsObjectOn()
        {
            // A trigger at the origin with the event handler and slowDownTextFlag set; nothing
            // tagged Train overlaps it yet.
            var ev = Box("Level4Event", Vector3.zero, true).AddComponent<Level4EventHandler>();
            ev.slowDownTextFlag = true;
            ev.SlowDownText = Obj("SlowDownText", default, false);
            ev.TrafficTrain = Obj("TrafficTrain", default, false);
            var handler = Add<Level1Handler>("Level1Handler");
            handler.levelHandlerGameobject = Obj("Level1Objects", default, false);
            // The Level1Handler has turned its object on within the first 0.1 s.
            Player.Run(0.1f);
            Assert.True(Shown(handler.levelHandlerGameobject));
            Assert.False(Shown(ev.SlowDownText));

            // A solid Train-tagged unit box at z 0.5 overlaps the unit trigger at the origin.
            Box("Train", new Vector3(0, 0, 0.5f), false, "Train");
            Player.Run(0.1f);
            Assert.True(Shown(ev.SlowDownText) && !Shown(ev.TrafficTrain));
            // 2 s later the slow-down text is hidden again and the traffic train is shown.
            Player.Run(2);
            Assert.True(!Shown(ev.SlowDownText) && Shown(ev.TrafficTrain));
        }

        [Fact]
        public void TutorialDialogsFollowEachOther5SAfterEachDismissal()
        {
            // Each GameObject field gets a hidden object holding a disabled Animator while the
            // root is inactive, so the handler starts only at the SetActive below.
            GameObject root = Obj("levelDialougeHandler", default, false);
            var t = root.AddComponent<levelDialougeHandler>();
            foreach (var f in typeof(levelDialougeHandler).GetFields().Where(f => f.FieldType == typeof(GameObject)))
            {
                GameObject go = Obj(f.Name, default, false);
                go.AddComponent<Animator>().enabled = false;
                f.SetValue(t, go);
            }
            root.SetActive(true);
            // The first dialog appears between 5.4 and 5.6 s after start.
            Player.Run(5.4f);
            Assert.False(Shown(t.RaceDialouge));
            Player.Run(0.2f);
            Assert.True(Shown(t.RaceDialouge) && Shown(t.RaceButton) && t.RaceButton.GetComponent<Animator>().enabled);
            // The race dialog slows time to 0.0001, and hiding it restores 1.
            Assert.Equal(0.0001f, Time.timeScale);
            t.HideRaceDialuge();
            Assert.False(Shown(t.RaceDialouge));
            Assert.Equal(1f, Time.timeScale);
            // Each following dialog, brake then camera then pause, shows within 5.1 s of the
            // previous one being hidden.
            Player.Run(5.1f);
            Assert.True(Shown(t.BrakeDialouge));
            t.HideBrakeDialuge();
            Player.Run(5.1f);
            Assert.True(Shown(t.CamDialouge));
            t.hideCam();
            Player.Run(5.1f);
            Assert.True(Shown(t.pauseDialouge) && Shown(t.pauseButton));
            // The pause dialog slows time to 0.001 instead.
            Assert.Equal(0.001f, Time.timeScale);
            t.FinishPauseButtonAnimation();
            Assert.True(Shown(t.reRestButton));
        }

        [Fact]
        public void RadarFollowsFromAboveAndMapPointMarkerShowsByDistance()
        {
            PlayerPrefs.SetInt("SelectedLevel", 1);
            // Level 1 is played with its levelNo changed to 3.
            var gpc = Gameplay(60, levels => levels[1].levelNo = 3);
            gpc.DisableLevelObjectiveScreen();
            // A radar camera 50 units up, following the train.
            var radar = Obj("RadarCamera", new Vector3(0, 50, 0)).AddComponent<RadarCameraFollow>();
            radar.target = gpc.Train().transform;
            // After 5.1 s of play the camera is over the train in x and z, still at height 50 and
            // looking straight down (forward y of -1).
            Player.Run(5.1f);
            Vector3 train = gpc.Train().transform.position, cam = radar.transform.position;
            Assert.Equal(train.z, cam.z, 3);
            Assert.Equal(train.x, cam.x, 3);
            Assert.Equal(50f, cam.y, 3);
            Assert.Equal(-1f, radar.transform.forward.y, 3);

            // An object tagged Player at the origin, and a map point 500 units away along z.
            GameObject player = Obj("Player");
            player.tag = "Player";
            GameObject point = Obj("MapPoint", new Vector3(0, 0, 500));
            point.AddComponent<SpriteRenderer>();
            GameObject prefab = Obj("MapPointMidPoint");
            prefab.AddComponent<SpriteRenderer>();
            // The prefab's MidPoint refers back to the map point.
            prefab.AddComponent<MidPoint>().MapPoint = point;
            var map = point.AddComponent<MapPoint>();
            map.MapPointMidPoint = prefab;
            Player.Run(0.1f);
            GameObject marker = map.MapPointMidPointInstance;
            // The marker is a new copy of the prefab, placed halfway between the player at z 0 and
            // the point at z 500, that is at z 250.
            Assert.NotSame(prefab, marker);
            Assert.Equal(new Vector3(0, 0, 250), marker.transform.position);
            // At 500 units the marker's sprite shows and the point's own sprite is hidden; at 100
            // units, after the player moves to z 400, this is reversed.
            Assert.True(marker.GetComponent<SpriteRenderer>().enabled && !point.GetComponent<SpriteRenderer>().enabled);
            player.transform.position = new Vector3(0, 0, 400);
            Player.Run(0.1f);
            Assert.True(!marker.GetComponent<SpriteRenderer>().enabled && point.GetComponent<SpriteRenderer>().enabled);
        }

        [Fact]
        public void MachineJointButtonWhileACARIsInsideAndTheCutterToggles()
        {
            // A trigger at the origin with the machine handler; its joint button starts hidden.
            var machine = Box("Machine", Vector3.zero, true).AddComponent<MachinesHandler>();
            machine.JointButton = Add<UnityEngine.UI.Button>("JointUnjointbtn", false);
            var anim = Add<MachineAnimationHandler>("MachineAnimationHandler");
            anim.AnimationButton = Add<UnityEngine.UI.Button>("Animaterbtnclick", false);
            anim.anim = Add<Animator>("Cutter");
            // A solid box tagged CAR at z 5, clear of the unit trigger at the origin.
            GameObject car = Box("Car", new Vector3(0, 0, 5), false, "CAR");
            Player.Run(0.1f);
            Assert.False(Shown(machine.JointButton.gameObject));
            // Moving the car onto the trigger shows the joint button.
            car.transform.position = Vector3.zero;
            Player.Run(0.1f);
            Assert.True(Shown(machine.JointButton.gameObject));

            // Each joint press toggles the animation button, and each animation press toggles the
            // cutterOn parameter.
            anim.JointUnjointbtn();
            Assert.True(Shown(anim.AnimationButton.gameObject));
            anim.Animaterbtnclick();
            Assert.True(anim.anim.GetBool("cutterOn"));
            anim.Animaterbtnclick();
            Assert.False(anim.anim.GetBool("cutterOn"));
            anim.JointUnjointbtn();
            Assert.False(Shown(anim.AnimationButton.gameObject));

            // Moving the car out again hides the joint button.
            car.transform.position = new Vector3(0, 0, 5);
            Player.Run(0.1f);
            Assert.False(Shown(machine.JointButton.gameObject));
        }
    }
}
