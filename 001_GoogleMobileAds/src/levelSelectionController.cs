/*
 * Drives the level menus. It reads the saved unlock count from PlayerPrefs, hides lock children on
 * unlocked level buttons, stores the chosen level and loads the vehicle selection scene, and swaps
 * between the main, environment and level panels. A saved purchase flag unlocks every level, and
 * the environment buttons save a snow choice for later scenes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
public class levelSelectionController : MonoBehaviour
{

    public GameObject[] LevelsArray;
    public GameObject MainMenu;
    public GameObject enviromentselection;
    public GameObject levelselection;
    public GameObject loadingImage;
    GameplayController gpc;
    public int levelUnlockIndex;
    MainMenuSoundManager sm;
    public GameObject levelbutton;
    AdsCallingManager admanage;

    public static int addNum = 0;

    void Start()
    {
        admanage = FindObjectOfType<AdsCallingManager>();
        initLevels();
        sm = FindObjectOfType<MainMenuSoundManager>();
        gpc = FindObjectOfType<GameplayController>();

        unlockAllLevelsAfterPurchase();

    }
    // Update is called once per frame
    void Update()
    {

    }
    void initLevels()
    {
        levelUnlockIndex = PlayerPrefs.GetInt("LevelLock");
        Debug.Log("levelunlock" + levelUnlockIndex);


        //jis max levelunlock ho gya ht unse ghaht waale levels k lock k btn hata do
        for (int i = 0; i < LevelsArray.Length; i++)
        {
            if (i < levelUnlockIndex)
            {
                Debug.Log("level index to unlock" + levelUnlockIndex);
                // Button 0 is skipped. With a saved LevelLock of 3, buttons 1 and 2 have their
                // child at index 1 hidden.
                if (i == 0) continue;
                LevelsArray[i].transform.GetChild(1).gameObject.SetActive(false);
            }

        }
    }

    public void LevelSelected(int index)
    {
        // The comparison includes levelUnlockIndex itself, so with LevelLock 3, index 3 is also
        // accepted; with no saved key, only index 0 is accepted.
        if (index <= levelUnlockIndex)
        {
            PlayerPrefs.SetInt("SelectedLevel", index);

            loadingImage.gameObject.SetActive(true);
            SceneManager.LoadScene("vehicleselection");
            Invoke("GoToLevelPlay", 4);
        }
    }
    public void unlockAllLevels()
    {
        Debug.Log("On BUtton Click " + PlayerPrefs.GetInt("buy_level", 0));
        admanage.Purchase_AllLevels();
        // The flag is read right after the purchase call, so the buttons change here only if that
        // call has already saved buy_level as 1; otherwise they change at the next Start.
        if (PlayerPrefs.GetInt("buy_level", 0) == 1)
        {

            levelbutton.gameObject.SetActive(false);
            unlockAllLevelsAfterPurchase();
        }
    }
    public void unlockAllLevelsAfterPurchase()
    {
        if (PlayerPrefs.GetInt("buy_level", 0) == 1)
        {

            for (int i = 0; i < LevelsArray.Length; i++)
            {
                LevelsArray[i].transform.GetChild(1).gameObject.SetActive(false);

                // Each button adds one, e.g. 10 buttons and a saved 3 give 13, so LevelSelected
                // then accepts every index.
                levelUnlockIndex++;


            }
            levelbutton.gameObject.SetActive(false);

        }

    }
    public void GoToLevelPlay()
    {
        Application.LoadLevel("vehicleselection");
    }
    public void backtolevelselection()
    {
        enviromentselection.SetActive(false);
        MainMenu.gameObject.SetActive(false);
        levelselection.SetActive(true);

    }
    public void envtolevelselection()
    {
        levelselection.SetActive(true);
        enviromentselection.SetActive(false);
        MainMenu.SetActive(false);
        Debug.Log("snownot");
        // Saved as 0 here and 1 in the snow variant, for later scenes to read.
        PlayerPrefs.SetInt("snowset",0);
    }
    public void envtolevelselectionsnow()
    {
        levelselection.SetActive(true);
        enviromentselection.SetActive(false);
        MainMenu.SetActive(false);
        Debug.Log("snowset");
        PlayerPrefs.SetInt("snowset",1);
    }
    public void backleveltoenv()
    {
        enviromentselection.SetActive(true);
        levelselection.SetActive(false);
        MainMenu.gameObject.SetActive(false);

    }
    public void BackToMAin()
    {
        enviromentselection.SetActive(false);
        levelselection.SetActive(false);
        MainMenu.gameObject.SetActive(true);

    }
}
