/*
 * Drives a vehicle-selection screen. It loads the coin balance and per-vehicle purchase records
 * from PlayerPrefs, and moves a camera sideways between vehicles while updating the price text and
 * the play and buy buttons. It also spends coins on purchases and saves the chosen index before
 * loading the Gameplay scene. vehiclenum is the index being viewed, while UserCurrentVehicle
 * changes only when an unlocked vehicle is viewed or bought. unlockVehicleFlag is static, so it
 * outlasts scene loads, and Start rebuilds it from PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class vehicleSelection : MonoBehaviour
{
    public int Usercoins;
    public Text UsercoinsText;
    public SoundManager sm;

    public GameObject[] VehicleArray;
    public GameObject vehicles;
    public int vehiclenum;
    public GameObject RequireCoinsButton;
    public Text RequiresCoinsText;
    int UserCurrentVehicle;
    public GameObject playButton;
    int UnlockVehicles;
    public int[] vehiclesPrice;
    /// <summary>
    /// This array is static with four entries, and vehiclePurchaseing writes one entry per element
    /// of VehicleArray, so VehicleArray must hold at most four vehicles.
    /// </summary>
    public static bool[] unlockVehicleFlag = new bool[] { true, false,false,false };
    public GameObject Camera;
    public Button NextBtn;
    public Button PreviousBtn;
    public GameObject loadingscreen;
    // Start is called before the first frame update
    void Start()
    {
        Usercoins = PlayerPrefs.GetInt("Coins", 0);
        UsercoinsText.text = Usercoins.ToString();
        vehiclePurchaseing();

    }
   void vehiclePurchaseing()
    {
        for (int i =0;i<VehicleArray.Length;i++)
        {
            // Keys look like VehiclePurchaseIndex2. Any nonzero value counts as bought, and a
            // missing key reads as 0. Index 0 is unlocked whatever its stored value.
            int index = PlayerPrefs.GetInt("VehiclePurchaseIndex" + i, 0);
            if (i > 0)
            {
                if (index == 0)
                    unlockVehicleFlag[i] = false;
                else
                    unlockVehicleFlag[i] = true;



            }
            else
            {
                unlockVehicleFlag[0] = true;
            }

        }
    }
    // Update is called once per frame
    void Update()
    {
    }
    public void NextVehicle()
    {
        NextBtn.interactable = false;
        PreviousBtn.interactable = false;
        // Both arrows stay disabled for one second, matching the one-second camera tween, so a tap
        // cannot start an overlapping move.
        Invoke("EnableButton", 1f);

        if (vehiclenum <= VehicleArray.Length)
        {
            // The last index is a stop. With four vehicles, a vehiclenum of 3 leaves everything
            // unchanged, while 2 becomes 3 and the camera shifts 10 units along x.
            if (vehiclenum != VehicleArray.Length-1)
            {
                vehiclenum++;

                iTween.MoveBy(Camera, iTween.Hash("x", 10, "delay", 0f, "time", 1f));
                RequiresCoinsText.text = vehiclesPrice[vehiclenum].ToString();


                Debug.Log("vehicnume" + vehiclenum);
                if (unlockVehicleFlag[vehiclenum])
                {
                    UserCurrentVehicle = vehiclenum;
                    RequireCoinsButton.gameObject.SetActive(false);
                    playButton.gameObject.SetActive(true);
                }
                else
                {
                    RequireCoinsButton.gameObject.SetActive(true);
                    playButton.gameObject.SetActive(false);
                }
            }
        }
    }
    public void PreviousVehicle()
    {
        PreviousBtn.interactable = false;
        NextBtn.interactable = false;
        Invoke("EnableButton", 1f);
        if (vehiclenum >= 0)
        {
            if (vehiclenum != 0)
            {
                iTween.MoveBy(Camera, iTween.Hash("x", -10, "delay", 0f, "time", 1f));
                vehiclenum--;

                RequiresCoinsText.text = vehiclesPrice[vehiclenum].ToString();


                Debug.Log("vehicnume" + vehiclenum);
                if (unlockVehicleFlag[vehiclenum])
                {
                    playButton.gameObject.SetActive(true);
                    UserCurrentVehicle = vehiclenum;
                    RequireCoinsButton.gameObject.SetActive(false);
                }
                else
                {
                    playButton.gameObject.SetActive(false);
                    RequireCoinsButton.gameObject.SetActive(true);
                }
            }
        }
    }
    public void BackToMain()
    {
        vehicles.gameObject.SetActive(false);
        loadingscreen.gameObject.SetActive(true);
        SceneManager.LoadScene("MainMenu");
    }
    public void GoToGameplay()
    {
        loadingscreen.gameObject.SetActive(true);
        vehicles.gameObject.SetActive(false);
        Debug.Log("vehicle selected" + UserCurrentVehicle);
        PlayerPrefs.SetInt("CurrentVehicle", UserCurrentVehicle);
        // The fallback value only affects this log; coins are written to PlayerPrefs only in
        // Purchase.
        Debug.Log("User coins in hand" + PlayerPrefs.GetInt("Coins", Usercoins));
        SceneManager.LoadScene("Gameplay");
    }
    public void Purchase()
    {
        // A purchase succeeds when the price is at most the balance. For example, 500 coins and a
        // price of 300 leave 200, which is displayed and saved under Coins. The vehicle is then
        // marked bought both in the static flags and under its VehiclePurchaseIndex key.
        if (vehiclesPrice[vehiclenum] <= Usercoins)
        {
            Debug.Log("congratx");
        
            playButton.gameObject.SetActive(true);
            UserCurrentVehicle = vehiclenum;
            RequireCoinsButton.gameObject.SetActive(false);
            Usercoins = Usercoins - (vehiclesPrice[vehiclenum]);
            
           
            UsercoinsText.text = Usercoins.ToString();
           
            PlayerPrefs.SetInt("Coins", Usercoins);
            unlockVehicleFlag[vehiclenum] = true;
            PlayerPrefs.SetInt("VehiclePurchaseIndex" + vehiclenum, 1);

            Debug.Log("unlockvehicleflage" + unlockVehicleFlag[vehiclenum] + "from index" + vehiclenum);
        }
        else
        {
            Debug.Log("sorry better luck next time");
        }

    }

    void EnableButton()
    {
        PreviousBtn.interactable = true;
        NextBtn.interactable = true;

    }
}
