/*
 * Builds the MainMenu and vehicleselection scenes in code, runs frames, and checks which panels
 * are shown, which PlayerPrefs keys get written and which scene ends up active. Menu wires a
 * levelSelectionController to its panels, level buttons and click sound, and runs one frame before
 * handing it back. Locks then reads each level's lock overlay. Click wires a Button the way the
 * scene does and invokes it. Some tests write PlayerPrefs or set billing before calling Menu or
 * Load, so that the first frame sees those values.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static GameScene;

namespace Tests.Game
{
    // The MainMenu and vehicleselection scenes.
    public class MenuTests
    {
        /// <summary>
        /// xUnit makes a new instance for every test, so this runs before each one. Billing starts
        /// unpaid, and the unpaid purchase test relies on that without setting it itself.
        /// </summary>
        public MenuTests()
        {
            Player.Reset();
            Billing.SetPaid(false);
        }

        // The MainMenu scene: the panels, levels whose child 1 is the lock overlay, the click sound, the ads.
        static levelSelectionController Menu(int levels)
        {
            Load("MainMenu");
            GameObject sound = Obj("MainMenuSoundManager");
            // The AudioSource is added before the manager, and the first test later reads the
            // manager's audio to check that a click played.
            sound.AddComponent<AudioSource>();
            sound.AddComponent<MainMenuSoundManager>().ButtonClick = new AudioClip();
            Add<AdsCallingManager>("Ads");
            var lsc = Add<levelSelectionController>("levelSelectionController");
            lsc.MainMenu = Obj("MainMenu");
            // These panels are created inactive, so only MainMenu is visible at first.
            lsc.enviromentselection = Obj("enviromentselection", default, false);
            lsc.levelselection = Obj("levelselection", default, false);
            lsc.loadingImage = Obj("loadingImage", default, false);
            lsc.levelbutton = Obj("unlockAllLevels");
            // Each level gets exactly two children, LevelSelected at index 0 and lock at index 1.
            // Locks reads child 1, so this order must not change.
            lsc.LevelsArray = Enumerable.Range(0, levels).Select(i =>
            {
                GameObject level = Obj("Level" + i);
                Obj("LevelSelected" + i, default, true, level);
                Obj("lock", default, true, level);
                return level;
            }).ToArray();
            // One frame runs before returning, so the lock overlays already reflect LevelLock and
            // buy_level.
            Player.Frame();
            return lsc;
        }

        /// <summary>
        /// For each level, true means its lock overlay is shown.
        /// </summary>
        static bool[] Locks(levelSelectionController lsc) => lsc.LevelsArray.Select(l => Shown(l.transform.GetChild(1).gameObject)).ToArray();

        // A menu button as the scene wires it: its method, then the click sound.
        static void Click(UnityAction call)
        {
            var button = Add<Button>(call.Method.Name);
            button.onClick.AddListener(call);
            // This listener is added after the handler, so the sound plays once the handler has
            // run.
            button.onClick.AddListener(Object.FindObjectOfType<MainMenuSoundManager>().ButtonClickPlay);
            button.onClick.Invoke();
        }

        [Fact]
        public void MenuPanelsSwitchWithAClickSoundThatSurvivesSceneLoads()
        {
            var lsc = Menu(2);
            AudioSource audio = Object.FindObjectOfType<MainMenuSoundManager>().audio;
            Click(lsc.backleveltoenv);
            Assert.True(Shown(lsc.enviromentselection) && !Shown(lsc.MainMenu) && !Shown(lsc.levelselection));
            Assert.True(audio.isPlaying);
            // Stopping here makes the next isPlaying check prove that the second click played the
            // sound again.
            audio.Stop();
            Click(lsc.envtolevelselectionsnow);
            Assert.True(Shown(lsc.levelselection) && !Shown(lsc.enviromentselection));
            // The snow route stores snowset 1, and the plain route below stores 0.
            Assert.Equal(1, PlayerPrefs.GetInt("snowset"));
            Assert.True(audio.isPlaying);
            Click(lsc.backleveltoenv);
            Click(lsc.envtolevelselection);
            Assert.Equal(0, PlayerPrefs.GetInt("snowset"));
            Click(lsc.BackToMAin);
            Assert.True(Shown(lsc.MainMenu) && !Shown(lsc.levelselection) && !Shown(lsc.enviromentselection));
            Click(lsc.backtolevelselection);
            Assert.True(Shown(lsc.levelselection) && !Shown(lsc.MainMenu));

            // After the scene switch the controller is gone but the sound manager is still there,
            // so the click sound carries across scene loads.
            Load("vehicleselection");
            Assert.Null(Object.FindObjectOfType<levelSelectionController>());
            Assert.NotNull(Object.FindObjectOfType<MainMenuSoundManager>());
        }

        [Fact]
        public void LocksBelowLevelLockAreHiddenAndOnlyUnlockedLevelsLoad()
        {
            // This is set before Menu, so the first frame reads it.
            PlayerPrefs.SetInt("LevelLock", 3);
            var lsc = Menu(5);
            // With LevelLock 3, only indexes 1 and 2 lose their overlay, and index 0 keeps it, as
            // do 3 and 4.
            Assert.Equal(new[] { true, false, false, true, true }, Locks(lsc));
            // Index 4 is refused: nothing is saved and the loading image stays hidden. Index 3 is
            // accepted below even though its overlay is shown.
            lsc.LevelSelected(4);
            Assert.Equal(-1, PlayerPrefs.GetInt("SelectedLevel", -1));
            Assert.False(Shown(lsc.loadingImage));
            lsc.LevelSelected(3);
            Assert.Equal(3, PlayerPrefs.GetInt("SelectedLevel"));
            Assert.True(Shown(lsc.loadingImage));
            // The switch to vehicleselection only happens on a later frame.
            Player.Frame();
            Assert.Equal("vehicleselection", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void APaidPurchaseUnlocksEveryLevelNowAndOnEveryMenuLoad()
        {
            Billing.SetPaid(true);
            var lsc = Menu(3);
            // With billing paid, unlocking writes buy_level 1, hides every overlay and hides the
            // unlock button.
            lsc.unlockAllLevels();
            Assert.Equal(1, PlayerPrefs.GetInt("buy_level"));
            Assert.Equal(new[] { false, false, false }, Locks(lsc));
            Assert.False(Shown(lsc.levelbutton));
            lsc.LevelSelected(2);
            Assert.Equal(2, PlayerPrefs.GetInt("SelectedLevel"));
            Player.Frame();

            // Rebuilding the menu in the same test keeps buy_level, so the new controller starts
            // with every level unlocked.
            lsc = Menu(3);
            Assert.Equal(new[] { false, false, false }, Locks(lsc));
            Assert.False(Shown(lsc.levelbutton));
        }

        [Fact]
        public void AnUnpaidPurchaseLeavesEveryLevelLocked()
        {
            var lsc = Menu(3);
            // Unpaid, buy_level stays 0, every overlay stays shown, and level 1 can't be chosen.
            lsc.unlockAllLevels();
            Assert.Equal(0, PlayerPrefs.GetInt("buy_level"));
            Assert.Equal(new[] { true, true, true }, Locks(lsc));
            Assert.True(Shown(lsc.levelbutton));
            lsc.LevelSelected(1);
            Assert.False(Shown(lsc.loadingImage));
        }

        [Fact]
        public void VehicleSelectionMovesTheCameraShowsPricesAndBuysWithEnoughCoins()
        {
            // This is set before Load, so the first frame shows "500".
            PlayerPrefs.SetInt("Coins", 500);
            Load("vehicleselection");
            var vs = Add<vehicleSelection>("vehicleSelection");
            vs.UsercoinsText = Add<Text>("coins");
            vs.RequiresCoinsText = Add<Text>("price");
            // The vehicles are 10 units apart on x, and the camera travels between them.
            vs.VehicleArray = Enumerable.Range(0, 4).Select(i => Obj("Vehicle" + i, new Vector3(10 * i, 0, 0))).ToArray();
            vs.vehicles = Obj("vehicles");
            vs.vehiclesPrice = new[] { 0, 300, 1000, 2000 };
            vs.RequireCoinsButton = Obj("Purchase", default, false);
            vs.playButton = Obj("GoToGameplay");
            vs.loadingscreen = Obj("loading", default, false);
            vs.Camera = Obj("Camera");
            vs.NextBtn = Add<Button>("NextVehicle");
            vs.PreviousBtn = Add<Button>("PreviousVehicle");
            vs.sm = Add<SoundManager>("SoundManager");
            Player.Frame();
            Assert.Equal("500", vs.UsercoinsText.text);

            // While the camera moves, both arrows are disabled. Vehicle 1 costs 300, so the
            // purchase button replaces play.
            vs.NextVehicle();
            Assert.False(vs.NextBtn.interactable || vs.PreviousBtn.interactable);
            Assert.Equal("300", vs.RequiresCoinsText.text);
            Assert.True(Shown(vs.RequireCoinsButton) && !Shown(vs.playButton));
            // After 0.5 s the camera is about halfway (x near 5), and it reaches 10 by about 1.05
            // s, when the arrows come back.
            Player.Run(0.5f);
            Assert.Equal(5f, vs.Camera.transform.position.x, 0);
            Player.Run(0.55f);
            Assert.Equal(10f, vs.Camera.transform.position.x, 3);
            Assert.True(vs.NextBtn.interactable && vs.PreviousBtn.interactable);

            // 500 − 300 leaves 200, and VehiclePurchaseIndex1 = 1 marks vehicle 1 as owned.
            vs.Purchase();
            Assert.Equal("200", vs.UsercoinsText.text);
            Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
            Assert.Equal(1, PlayerPrefs.GetInt("VehiclePurchaseIndex1"));
            Assert.True(Shown(vs.playButton) && !Shown(vs.RequireCoinsButton));

            vs.NextVehicle();
            // Vehicle 2 costs 1000, which is more than 200, so the purchase changes nothing.
            vs.Purchase();
            Assert.Equal(200, PlayerPrefs.GetInt("Coins"));
            Assert.True(Shown(vs.RequireCoinsButton));
            Player.Run(1.05f);
            // The first move has to finish before going back; vehicle 1 is owned, so play is
            // shown.
            vs.PreviousVehicle();
            Player.Run(1.05f);
            Assert.Equal(10f, vs.Camera.transform.position.x, 3);
            Assert.True(Shown(vs.playButton));

            // The current vehicle index 1 is saved, and Gameplay loads on the next frame.
            vs.GoToGameplay();
            Player.Frame();
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentVehicle"));
            Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ShowAddsShowsAnInterstitialEachTime()
        {
            var ads = Add<AdsCallingManager>("Ads");
            // Clearing the log makes only these two calls count: each one logs one interstitial
            // line.
            Log.Clear();
            ads.showAdds();
            ads.showAdds();
            Assert.Equal(2, Log.Count(l => l.StartsWith("Interstitial advert shown")));
        }
    }
}
