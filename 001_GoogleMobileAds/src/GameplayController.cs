/*
 * Runs one train level: it reads the chosen level, vehicle and snow setting from PlayerPrefs and
 * switches on the matching level object, HUD sliders, brakes, cameras and environment. Start must
 * run initLevel first, because the timer, objective text and level objects all read SelectedLevel.
 * The countdown in Update only runs once initFurtherLevelObjects clears WaitingFlag, and it opens
 * the failed screen when it reaches zero. The objective, pause, failed and complete screens slow
 * or stop play through Time.timeScale, and ResumeClick, DisableLevelObjectiveScreen or a scene
 * reload set it back to 1. PathSelected and the left-right slider steer the player's splineMove
 * onto the next correct path or onto the wrong path.
 */
using UnityEngine;
using UnityEngine.UI;
using SWS;
using UnityEngine.Events;

public class GameplayController : MonoBehaviour
{
    /// <summary>
    /// Indexed in step with LevelsInfoArray by level number; initLevel loops over
    /// LevelsInfoArray.Length and indexes this array with the same i, so it needs at least as many
    /// entries.
    /// </summary>
    public GameObject[] Levels;
    public LevelInfo[] LevelsInfoArray;
    /// <summary>
    /// Assigned only in initLevel, and only when the saved level index falls inside
    /// LevelsInfoArray; otherwise it keeps its Inspector value.
    /// </summary>
    public LevelInfo SelectedLevel;
    public GameObject SelectedPlayer, SelectedCar, oponentPlayer,opeenettrain;
    public int CurrentLevel;
    public int CurrentPlayerIndex;
    public Text TimerText;
    /// <summary>
    /// Start sets this from SetTimer before the first Update, so the starting value of 1 never
    /// reaches the countdown.
    /// </summary>
    private float currentTimeRemaning = 1;
    public float slidervalue = 0.5f;
    /// <summary>
    /// All four camangle methods share this counter, so switching vehicle type does not reset the
    /// cycle position.
    /// </summary>
    public int indexcam;
    public static int currentAddnum = 0;
    public GameObject camtrain, camsteam, camred, camgreen, cameinner, cameouter, cameinnerpublic, camrotatetrain, cameinnersteam, cameoutersteam, cameinnersteampublic, camrotatesteam, cameinnerred, cameouterred, cameinnerredublic, camrotatered, cameinnergreen, cameoutergreen, cameinnergreenublic, camrotategreen;
    public GameObject levelFailedScreen;
    public GameObject levelCompleteScreen, Endlevelcompletescreen;
    public GameObject levelPauseScreen;
    public GameObject levelObjectiveScreen;
    public Text levelObjectiveText;
    /// <summary>
    /// While true the countdown in Update is frozen; Start sets it and initFurtherLevelObjects
    /// clears it.
    /// </summary>
    public bool WaitingFlag;
    public GameObject skipButton;
    public GameObject train;
    public Slider Speedslider, speedslidersteam, speedsliderred, speedslidergreen;
    public GameObject breaktrain, brakesteam, brakered, brakegreen;
    public int currentpathIndex;
    public Slider LeftRightSlider;
    /// <summary>
    /// While true, MovementLeftRight ignores slider changes; SetCorrectPathFlag clears it two
    /// seconds after each correct path starts.
    /// </summary>
    public bool correctpathflag;
    public bool wrongpathflag;
    public bool handbrakeapply;
    public Text TrainSpeedText;
    public GameObject TafficTrain;
    public GameObject humanTrafficController;
    public AudioSource HandBrakeSound;
    public AudioSource TrainRunningEngine, TrainStartSound;
    MainMenuSoundManager sm;
    public ParticleSystem SparkParticles;
    public GameObject enviroment, enviromentsnow, EnemyTrain;
    private AdsCallingManager admanager;
    public bool leftIndicatorFlag, RightIndicatorFlag, CorrectPathSelected;

    /// <summary>
    /// Indexed by the saved "CurrentVehicle" value; initPlayer has HUD branches for indices 0 to 3.
    /// </summary>
    public GameObject[] totalplayer;

    private void Awake()
    {

        // Awake runs before any Start in the scene, so SelectedPlayer is already set when Start
        // methods run; initPlayer repeats the same lookup.
        SelectedPlayer = totalplayer[PlayerPrefs.GetInt("CurrentVehicle")].gameObject;

    }



    // Start is called before the first frame update
    void Start()
    {
        
		// The pause, failed, complete and restart methods call showAdds on this without a null
		// check, so the scene must contain an AdsCallingManager.
		admanager = FindObjectOfType<AdsCallingManager>();
        EnemyTrain.GetComponent<splineMove>().enabled = false;
        // Fires on every value change, including the reset to 0.5 done by sliderpostionpointerup.
        LeftRightSlider.onValueChanged.AddListener(delegate {
            MovementLeftRight();
        });
		
		sm = FindObjectOfType<MainMenuSoundManager>();
		
        WaitingFlag = true;
        // Time.timeScale is global and survives scene loads, so a reload from the pause or
        // complete screens would otherwise start at 0.001.
        Time.timeScale = 1;
        initLevel();
        SetLevelTextObjective();
        SetTimer();
        // initPlayer must run before initEnviornment, because the snow branch switches on a child
        // of SelectedPlayer.
        initPlayer();
        initEnviornment();
        // With a start animation, the path, level objects and objective screen are not set up
        // here.
        if (SelectedLevel.havestartAnimation)
        {
            initStartAnimation();
        }
        else
        {
            initFurtherLevelObjects();
        }

    }

    /// <summary>
    /// Starts the player on the first correct path, hides the level's disable list, places the
    /// player and any enemy train, opens the objective screen and releases the timer.
    /// </summary>
    public void initFurtherLevelObjects()
    {
        initOponentPath();
        DisableLevelObjects();
        SelectedLevel.waitForStartAnimation = 1;
        SelectedPlayer.GetComponent<splineMove>().enabled = true;
        // This sets timeScale to 0, so Time.deltaTime is 0 and the timer does not drop even after
        // WaitingFlag is cleared below, until the objective screen is closed.
        EnableLevelObjectiveScreen();
        SetOponentPlayerPostion();
        WaitingFlag = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (!WaitingFlag)
        {
            // Time.deltaTime is scaled, so at a timeScale of 0.001 the timer nearly stops and at 0
            // it stops.
            currentTimeRemaning -= Time.deltaTime;
        }
        if (currentTimeRemaning <= 0)
        {
            // The failed screen, once shown, stays until a restart or the main menu reloads the
            // scene, so the time-out shows it and its advert only once.
            if (levelFailedScreen.activeSelf) return;
            Debug.Log("currentTime is" + currentTimeRemaning);
            ShowLevelFailedScreen();
        }
        else
        {
            // Example: 125.34 seconds gives 125 / 60 = 2 minutes, and 125.34 % 60 = 5.34 formatted
            // to "5.3", so the text is "2:5.3" with no zero padding.
            string minutes = ((int)currentTimeRemaning / 60).ToString();
            string seconds = (currentTimeRemaning % 60).ToString("f1");
            TimerText.text = minutes + ":" + seconds + string.Empty;
        }
    }

    /// <summary>
    /// Cycles four views of the vehicle-0 camera set. From 0 it shows the outer view and sets 1;
    /// from 1 the inner view; from 2 the inner public view; from 3 the rotating view, then it wraps
    /// to 0.
    /// </summary>
    public void camangle()
    {

        if (indexcam == 0)
        {
            cameouter.gameObject.SetActive(true);
            cameinner.gameObject.SetActive(false);
            cameinnerpublic.gameObject.SetActive(false);
            camrotatetrain.gameObject.SetActive(false);
            indexcam = 1;
        }
        else if (indexcam == 1)
        {

            cameouter.gameObject.SetActive(false);
            cameinner.gameObject.SetActive(true);
            cameinnerpublic.gameObject.SetActive(false);
            camrotatetrain.gameObject.SetActive(false);
            indexcam = 2;
        }
        else if (indexcam == 2)
        {
            cameouter.gameObject.SetActive(false);
            cameinner.gameObject.SetActive(false);
            cameinnerpublic.gameObject.SetActive(true);

            camrotatetrain.gameObject.SetActive(false);
            indexcam = 3;

        }
        else if (indexcam == 3)
        {
            cameouter.gameObject.SetActive(false);
            cameinner.gameObject.SetActive(false);
            cameinnerpublic.gameObject.SetActive(false);
            camrotatetrain.gameObject.SetActive(true);
            indexcam = 0;


        }


    }

    /// <summary>
    /// Same four-step cycle for the vehicle-1 camera set, using the shared indexcam.
    /// </summary>
    public void camanglesteam()
    {

        if (indexcam == 0)
        {
            cameoutersteam.gameObject.SetActive(true);
            cameinnersteam.gameObject.SetActive(false);
            cameinnersteampublic.gameObject.SetActive(false);
            camrotatesteam.gameObject.SetActive(false);
            indexcam = 1;
        }
        else if (indexcam == 1)
        {

            cameoutersteam.gameObject.SetActive(false);
            cameinnersteam.gameObject.SetActive(true);
            cameinnersteampublic.gameObject.SetActive(false);
            camrotatesteam.gameObject.SetActive(false);
            indexcam = 2;
        }
        else if (indexcam == 2)
        {
            cameoutersteam.gameObject.SetActive(false);
            cameinnersteam.gameObject.SetActive(false);
            cameinnersteampublic.gameObject.SetActive(true);

            camrotatesteam.gameObject.SetActive(false);
            indexcam = 3;

        }
        else if (indexcam == 3)
        {
            cameoutersteam.gameObject.SetActive(false);
            cameinnersteam.gameObject.SetActive(false);
            cameinnersteampublic.gameObject.SetActive(false);
            camrotatesteam.gameObject.SetActive(true);
            indexcam = 0;


        }

    }
    /// <summary>
    /// Same four-step cycle for the vehicle-2 camera set, using the shared indexcam.
    /// </summary>
    public void camanglered()
    {

        if (indexcam == 0)
        {
            cameouterred.gameObject.SetActive(true);
            cameinnerred.gameObject.SetActive(false);
            cameinnerredublic.gameObject.SetActive(false);
            camrotatered.gameObject.SetActive(false);
            indexcam = 1;
        }
        else if (indexcam == 1)
        {

            cameouterred.gameObject.SetActive(false);
            cameinnerred.gameObject.SetActive(true);
            cameinnerredublic.gameObject.SetActive(false);
            camrotatered.gameObject.SetActive(false);
            indexcam = 2;
        }
        else if (indexcam == 2)
        {
            cameouterred.gameObject.SetActive(false);
            cameinnerred.gameObject.SetActive(false);
            cameinnerredublic.gameObject.SetActive(true);

            camrotatered.gameObject.SetActive(false);
            indexcam = 3;

        }
        else if (indexcam == 3)
        {
            cameouterred.gameObject.SetActive(false);
            cameinnerred.gameObject.SetActive(false);
            cameinnerredublic.gameObject.SetActive(false);
            camrotatered.gameObject.SetActive(true);
            indexcam = 0;


        }

    }
    /// <summary>
    /// Same four-step cycle for the vehicle-3 camera set, using the shared indexcam.
    /// </summary>
    public void camanglegreen()
    {

        if (indexcam == 0)
        {
            cameoutergreen.gameObject.SetActive(true);
            cameinnergreen.gameObject.SetActive(false);
            cameinnergreenublic.gameObject.SetActive(false);
            camrotategreen.gameObject.SetActive(false);
            indexcam = 1;
        }
        else if (indexcam == 1)
        {

            cameoutergreen.gameObject.SetActive(false);
            cameinnergreen.gameObject.SetActive(true);
            cameinnergreenublic.gameObject.SetActive(false);
            camrotategreen.gameObject.SetActive(false);
            indexcam = 2;
        }
        else if (indexcam == 2)
        {
            cameoutergreen.gameObject.SetActive(false);
            cameinnergreen.gameObject.SetActive(false);
            cameinnergreenublic.gameObject.SetActive(true);

            camrotategreen.gameObject.SetActive(false);
            indexcam = 3;

        }
        else if (indexcam == 3)
        {
            cameoutergreen.gameObject.SetActive(false);
            cameinnergreen.gameObject.SetActive(false);
            cameinnergreenublic.gameObject.SetActive(false);
            camrotategreen.gameObject.SetActive(true);
            indexcam = 0;


        }

    }

    //func to intialize the level number and everything regarding it
    void initLevel()
    {
        // PlayerPrefs.GetInt returns 0 when the key is missing, so a fresh install loads level 0.
        CurrentLevel = PlayerPrefs.GetInt("SelectedLevel");

        // Only the matching level object stays active and every other one is switched off.
        for (int i = 0; i < LevelsInfoArray.Length; i++)
        {
            if (i == CurrentLevel)
            {
                Levels[i].gameObject.SetActive(true);
                SelectedLevel = LevelsInfoArray[CurrentLevel];
            }
            else
            {
                Levels[i].gameObject.SetActive(false);
            }
        }

        // Reads SelectedLevel, so it relies on the loop above having found the saved level.
        EnableLevelObjects();

        if (SelectedLevel.haveTrainInTraffic)
        {
            Debug.Log("enemytrainpath" + SelectedLevel.EnemyTrainPath[0]);
            // The enemy train always takes the first entry of EnemyTrainPath.
            EnemyTrain.GetComponent<splineMove>().pathContainer = SelectedLevel.EnemyTrainPath[0];
        }

    }

    public void initStartAnimation()
    {
        SelectedLevel.LevelStartAnimation.gameObject.SetActive(true);
    }

    public void initPlayer()
    {
        SelectedPlayer = totalplayer[PlayerPrefs.GetInt("CurrentVehicle")].gameObject;
        SelectedPlayer.gameObject.SetActive(true);

        // Movement stays off until initFurtherLevelObjects enables it, so the vehicle does not
        // move during a start animation.
        SelectedPlayer.GetComponent<splineMove>().enabled = false;

        // Each branch shows one speed slider, camera root and brake control and hides the other
        // three; a vehicle index outside 0 to 3 changes none of them.
        if (PlayerPrefs.GetInt("CurrentVehicle") == 0)
        {
            Speedslider.gameObject.SetActive(true);
            speedslidersteam.gameObject.SetActive(false);
            speedsliderred.gameObject.SetActive(false);
            speedslidergreen.gameObject.SetActive(false);
            camtrain.gameObject.SetActive(true);
            camsteam.gameObject.SetActive(false);
            camgreen.gameObject.SetActive(false);
            camred.gameObject.SetActive(false);
            breaktrain.gameObject.SetActive(true);
            brakesteam.gameObject.SetActive(false);
            brakered.gameObject.SetActive(false);
            brakegreen.gameObject.SetActive(false);
        }
        else if (PlayerPrefs.GetInt("CurrentVehicle") == 1)
        {
            Speedslider.gameObject.SetActive(false);
            speedslidersteam.gameObject.SetActive(true);
            speedsliderred.gameObject.SetActive(false);
            speedslidergreen.gameObject.SetActive(false);
            camtrain.gameObject.SetActive(false);
            camsteam.gameObject.SetActive(true);
            camgreen.gameObject.SetActive(false);
            camred.gameObject.SetActive(false);
            breaktrain.gameObject.SetActive(false);
            brakesteam.gameObject.SetActive(true);
            brakered.gameObject.SetActive(false);
            brakegreen.gameObject.SetActive(false);
        }

        else if (PlayerPrefs.GetInt("CurrentVehicle") == 2)
        {
            Speedslider.gameObject.SetActive(false);
            speedslidersteam.gameObject.SetActive(false);
            speedsliderred.gameObject.SetActive(true);
            speedslidergreen.gameObject.SetActive(false);
            camtrain.gameObject.SetActive(false);
            camsteam.gameObject.SetActive(false);
            camgreen.gameObject.SetActive(false);
            camred.gameObject.SetActive(true);
            breaktrain.gameObject.SetActive(false);
            brakesteam.gameObject.SetActive(false);
            brakered.gameObject.SetActive(true);
            brakegreen.gameObject.SetActive(false);
        }



        else if (PlayerPrefs.GetInt("CurrentVehicle") == 3)
        {
            Speedslider.gameObject.SetActive(false);
            speedslidersteam.gameObject.SetActive(false);
            speedsliderred.gameObject.SetActive(false);
            speedslidergreen.gameObject.SetActive(true);
            camtrain.gameObject.SetActive(false);
            camsteam.gameObject.SetActive(false);
            camgreen.gameObject.SetActive(true);
            camred.gameObject.SetActive(false);
            breaktrain.gameObject.SetActive(false);
            brakesteam.gameObject.SetActive(false);
            brakered.gameObject.SetActive(false);
            brakegreen.gameObject.SetActive(true);
        }






    }

    public void initEnviornment()
    {
        // A value of 0 shows the normal environment; 1 shows the snow environment and the player's
        // first child; any other value changes nothing.
        if (PlayerPrefs.GetInt("snowset") == 0)
        {
            enviromentsnow.gameObject.SetActive(false);
            enviroment.gameObject.SetActive(true);
        }
        else if (PlayerPrefs.GetInt("snowset") == 1)
        {
            SelectedPlayer.transform.GetChild(0).gameObject.SetActive(true);
            enviromentsnow.SetActive(true);
            enviroment.SetActive(false);
        }
    }

    //func to intialize the timer
    public void SetTimer()
    {
        Debug.Log("Timer is set");
        // Counted in seconds, because Update subtracts Time.deltaTime from it.
        currentTimeRemaning = SelectedLevel.levelEndTime;
    }


    void SetLevelTextObjective()
    {
        levelObjectiveText.text = SelectedLevel.LevelObjectiveText;
    }

    public void EnableLevelObjects()
    {
        for (int i = 0; i < SelectedLevel.levelEnableObjects.Length; i++)
        {
            SelectedLevel.levelEnableObjects[i].gameObject.SetActive(true);
        }
    }
    public void DisableLevelObjects()
    {
        for (int i = 0; i < SelectedLevel.levelDisAbleObjects.Length; i++)
        {
            Debug.Log("Disable objects");
            SelectedLevel.levelDisAbleObjects[i].gameObject.SetActive(false);
        }
    }

    //func to show level Failed screen
    public void ShowLevelFailedScreen()
    {


		admanager.showAdds();
		
		Debug.Log("level failed form gpc");
        levelFailedScreen.gameObject.SetActive(true);
        // 0.001 rather than 0, so play slows almost to a halt instead of stopping.
        Time.timeScale = 0.001f;
    }

    public void ShowLevelCompelteScreen()
    {
		
		admanager.showAdds();
		
		// Adds 300 coins on every call, before either completion branch runs.
		PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + 300);
        // The end-animation branch leaves LevelLock and timeScale untouched here; only
        // ShowLevelCompelteWithoutEndAnimation unlocks the next level.
        if (SelectedLevel.haveEndAnimation)
        {
            ShowLevelEndAnimation();
            Endlevelcompletescreen.gameObject.SetActive(true);
        }
        else
        {
            ShowLevelCompelteWithoutEndAnimation();
        }

    }

    //func to show level complete
    public void ShowLevelCompelteWithoutEndAnimation()
    {
        Debug.Log("level complete form gpc");
        Debug.Log("in level compelte Screen");
        levelCompleteScreen.gameObject.SetActive(true);
        int levelLOcked = PlayerPrefs.GetInt("LevelLock");
        int currentLevel = PlayerPrefs.GetInt("SelectedLevel");
        // Example: with LevelLock 3, finishing level 3 raises it to 4, while finishing level 2
        // leaves it at 3; it never rises past 8.
        if (currentLevel >= levelLOcked && levelLOcked < 8)
        {
            levelLOcked++;
        }
        PlayerPrefs.SetInt("LevelLock", levelLOcked);
        Time.timeScale = 0.001f;
    }

    public void NextLevelClick()
    {
        int current = PlayerPrefs.GetInt("SelectedLevel");
        // Level 8 is the last, so from 8 the button replays level 8; from 5 it saves 6.
        if (current >= 8)
        {
            current = 8;
        }
        else
        {
            current++;
        }
        PlayerPrefs.SetInt("SelectedLevel", current);
        // Reloading the scene runs Start again, which reads the new "SelectedLevel" and resets
        // timeScale to 1.
        Application.LoadLevel("Gameplay");

    }

    // func to show the pause scrren
    public void ShowPauseScreen()
    {
		admanager.showAdds();
        levelPauseScreen.gameObject.SetActive(true);
        Time.timeScale = 0.001f;
    }
    public void ResumeClick()
    {
        levelPauseScreen.gameObject.SetActive(false);
        Time.timeScale = 1;
    }
    //func to restart the level
    public void LevelRestart()
    {
		admanager.showAdds();
        Time.timeScale = 1;
        // timeScale is set to 1 first so the reloaded scene does not keep the paused rate.
        Application.LoadLevel(Application.loadedLevel);
    }

    //func to get back to main menu
    public void BackToMainMenu()
    {
        Debug.Log("BacktoMainMnu");
        Time.timeScale = 1;
        Application.LoadLevel("MainMenu");
    }

    //func to level objective screen on and off
    public void EnableLevelObjectiveScreen()
    {
        levelObjectiveScreen.gameObject.SetActive(true);
        // Unlike the pause and result screens, this stops scaled time completely until
        // DisableLevelObjectiveScreen sets it to 1.
        Time.timeScale = 0;
    }

    public void DisableLevelObjectiveScreen()
    {
        levelObjectiveScreen.gameObject.SetActive(false);
        Time.timeScale = 1;
    }

    //func to call on start animation end
    public void StartAnimationTrigger()
    {
        // Hides the start animation and opens the objective screen, which sets timeScale to 0.
        SelectedLevel.LevelStartAnimation.gameObject.SetActive(false);
        EnableLevelObjectiveScreen();
    }

    //func to set training range path
    public void initOponentPath()
    {
        Debug.Log("right path set");
        // The index starts at 0 for the first call from initFurtherLevelObjects, and PathSelected
        // raises it before each later call; an index past the end of TrainPathContainer throws.
        SelectedPlayer.GetComponent<splineMove>().pathContainer = SelectedLevel.TrainPathContainer[currentpathIndex];
        SelectedPlayer.GetComponent<splineMove>().StartMove();
        SelectedPlayer.GetComponent<splineMove>().moveToPath = true;
       
        // Invoke uses scaled time, so the slider stays locked longer while timeScale is below 1.
        Invoke("SetCorrectPathFlag", 2);
    }

    public void initWrongPath()
    {
        Debug.Log("wrong path set");
        // Every wrong turn uses the first WrongPathContainer entry.
        SelectedPlayer.GetComponent<splineMove>().pathContainer = SelectedLevel.WrongPathContainer[0];
        SelectedPlayer.GetComponent<splineMove>().StartMove();
        SelectedPlayer.GetComponent<splineMove>().moveToPath = true;
        wrongpathflag = false;
        
        
    }
    
    public void SetOponentPlayerPostion()
    {
        Debug.Log("Set train postion");
        // Moves SelectedPlayer itself to the level's OponentStartPostion transform, position and
        // rotation.
        SelectedPlayer.transform.position = SelectedLevel.OponentStartPostion.transform.position;
        SelectedPlayer.transform.rotation = SelectedLevel.OponentStartPostion.transform.rotation;
        if (SelectedLevel.haveTrainInTraffic)
        {
            EnemyTrain.gameObject.SetActive(true);
            SetEnemyTrainPostion();
        }
    }
    public void SetEnemyTrainPostion()
    {
        EnemyTrain.transform.position = SelectedLevel.enemytrainstartpostion.transform.position;
        EnemyTrain.transform.rotation = SelectedLevel.enemytrainstartpostion.transform.rotation;
    }

    public void ResetPlayer()
    {
        // Lifts SelectedCar 5 units and clears its pitch and roll while keeping its yaw.
        SelectedCar.transform.position = new Vector3(SelectedCar.transform.position.x, SelectedCar.transform.position.y + 5, SelectedCar.transform.position.z);
        SelectedCar.transform.rotation = Quaternion.Euler(0, SelectedCar.transform.eulerAngles.y, 0);
    }

    public void LevelEnableObjectsAfterCutScene()
    {
        for (int i = 0; i < SelectedLevel.levelDisAbleObjects.Length; i++)
        {

            SelectedLevel.levelDisAbleObjects[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A num of 0 takes the next correct path and any other value takes the wrong path;
    /// currentpathIndex rises in both cases and the speed is set to 8 first.
    /// </summary>
    public void PathSelected(int num)
    {
        currentpathIndex++;
        SelectedPlayer.GetComponent<splineMove>().speed = 8;
        if (num == 0)
        {
            initOponentPath();
            Debug.Log("left");
        }
        else
        {
            initWrongPath();
            Debug.Log("right got wrong path after this path complition game will end");
        }


    }

    public void MovementLeftRight()
    {
        Debug.Log("slider value is" + LeftRightSlider.value + "and indicator left value is" + leftIndicatorFlag);
        Debug.Log("slider value is" + LeftRightSlider.value + "and indicator right value is" + RightIndicatorFlag);
		
        // Only the first slider change after the flag clears is read: the flag is set at once, so
        // later changes are ignored until SetCorrectPathFlag runs again. Example: value 0.8 with
        // RightIndicatorFlag set resumes time and records a correct pick; value 0.8 without that
        // flag records nothing but still closes the gate.
        if (!correctpathflag)
        {
            correctpathflag = true;
            if (LeftRightSlider.value > 0.5 && RightIndicatorFlag)
            {
                Time.timeScale = 1;
                CorrectPathSelected = true;
                RightIndicatorFlag = false;
            }
            else if (LeftRightSlider.value < 0.5 && leftIndicatorFlag)
            {
                Time.timeScale = 1;
                CorrectPathSelected = true;
                leftIndicatorFlag = false;
            }
            else if (LeftRightSlider.value == 0.5)
            {
                CorrectPathSelected = false;
            }
            
        
        }
    }
    
    public void sliderpostionpointerup()
    {


        // Any value from 0 to 1 snaps back to the centre 0.5, which fires the onValueChanged
        // listener and so MovementLeftRight again.
        if (LeftRightSlider.value <= 1 && LeftRightSlider.value >= 0)
        {
            LeftRightSlider.value = 0.5f;
        }


    }
    private void SetCorrectPathFlag()
    {
        correctpathflag = false;
    }

    //func to correct the speed to zero due to handBrake
    public void SetSliderValueZeroDueToHandBrake()
    {
        // Only the vehicle-0 speed slider is zeroed; the steam, red and green sliders are left as
        // they are.
        Speedslider.value = 0;
    }

    public void ShowLevelEndAnimation()
    {
        SelectedLevel.LevelEndAnimation.gameObject.SetActive(true);
    }

}
