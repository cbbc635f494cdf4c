/*
 * Runs a timed tutorial chain: race, brake, camera, pause, then the reset button, beginning 5.5
 * seconds after Awake. Each show step activates a button, enables its Animator and shows a
 * dialogue, then drops Time.timeScale so play nearly stops. The matching hide method restores
 * normal speed and schedules the next step five seconds later. Each hide method is guarded by a
 * one-shot flag, so repeated taps do nothing after the first.
 */
using UnityEngine;

public class levelDialougeHandler : MonoBehaviour
{
    public GameObject RaceDialouge;
    public GameObject BrakeDialouge;
    public GameObject pauseDialouge;
    public GameObject CamDialouge;
    public GameObject RaceButton;
    public GameObject BrakeButton;
    public GameObject pauseButton;
    public GameObject CamButton;
    public bool raceflag;
    public bool brakeflag;
    public bool camflag;
    public bool pauseflag;
    public GameObject reRestButton;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    private void Awake()
    {
        Debug.Log("levelDialouge handler enable");
        // Awake runs before Start, and timeScale is still normal here, so the first dialogue
        // appears about 5.5 seconds later.
        Invoke("ShowRaceDialuge", 5.5f);
        raceflag = true;
        brakeflag = true;
        camflag = true;
        pauseflag = true;
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    public void ShowRaceDialuge()
    {
        Debug.Log("show race dialuge");
        RaceButton.gameObject.SetActive(true);
        RaceButton.GetComponent<Animator>().enabled = true;
        RaceDialouge.gameObject.SetActive(true);
        // The scale is tiny but nonzero, so gameplay slows almost to a stop; one real second
        // advances scaled time by only 0.0001 seconds.
        Time.timeScale = 0.0001f;
    }
    public void HideRaceDialuge()
    {
        if(raceflag)
        { 
        Time.timeScale = 1f;
         RaceButton.GetComponent<Animator>().enabled = false;
        RaceDialouge.gameObject.SetActive(false);
        // The five seconds are counted at timeScale 1, which is set just above, so the brake step
        // appears about five real seconds later.
        Invoke("ShowBrake", 5f);
        raceflag = false;
        }
    }
    public void ShowBrake()
    {
        Debug.Log("show brake dialuge");
        BrakeButton.gameObject.SetActive(true);
        BrakeButton.GetComponent<Animator>().enabled = true;
        Time.timeScale = 0.0001f;
        BrakeDialouge.gameObject.SetActive(true);
       
    }
    public void HideBrakeDialuge()
    {
        if(brakeflag)
        {
            Time.timeScale = 1f;
            BrakeButton.GetComponent<Animator>().enabled = false;
            BrakeDialouge.gameObject.SetActive(false);
            Invoke("showCam", 5f);
            brakeflag = false;
        }
       
    }
    public void showCam()
    {
        Debug.Log("show cam dialuge");
        CamButton.gameObject.SetActive(true);
        Time.timeScale = 0.0001f;
        CamButton.GetComponent<Animator>().enabled = true;
        CamDialouge.gameObject.SetActive(true);
       
    }
    public void hideCam()
    {
        if(camflag)
        {
            Time.timeScale = 1f;
            CamButton.GetComponent<Animator>().enabled = false;
            CamDialouge.gameObject.SetActive(false);
            Invoke("ShowPauseButton",5f);
            camflag = false;
        }
       
    }
    public void ShowPauseButton()
    {
        Debug.Log("show pause dialuge");
        pauseButton.gameObject.SetActive(true);
        // This step uses 0.001, ten times the earlier steps' scale. No method in this class sets
        // timeScale back to 1 after it.
        Time.timeScale = 0.001f;
        pauseButton.GetComponent<Animator>().enabled = true;
        pauseDialouge.gameObject.SetActive(true);
    }
    public void ShowRaceButon()
    {
        
    }
    /// <summary>
    /// Ends the chain: stops the pause button's animation and reveals the reset button, only on the
    /// first call.
    /// </summary>
    public void FinishPauseButtonAnimation()
    {
        if(pauseflag)
        {
            Debug.Log("show reset dialuge");
            pauseButton.GetComponent<Animator>().enabled = false;
            pauseflag = false;
            reRestButton.gameObject.SetActive(true);
        }
        

    }
}
