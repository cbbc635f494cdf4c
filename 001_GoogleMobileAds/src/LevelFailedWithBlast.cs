/*
 * Turns a hit by the object tagged Train into a failure sequence, whether the hit is a trigger
 * entry or a physical collision. Four blast effect objects are switched on, and one second later
 * the GameplayController shows the level-failed screen.
 */
using UnityEngine;

public class LevelFailedWithBlast : MonoBehaviour
{
    public GameObject blastPartical;
    public GameObject blaststeam;
    public GameObject blastred;
    public GameObject blastgreen;
    GameplayController gpc;
    SoundManager sm;
    // Start is called before the first frame update
    void Start()
    {
        gpc=FindObjectOfType<GameplayController>();
        sm=FindObjectOfType<SoundManager>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Both the trigger and the collision path stop the running-train sound.
    /// </summary>
    private void OnTriggerEnter(Collider obj)
    {
        Debug.Log("going to call" + obj.gameObject.name);
        // Collider.CompareTag checks the tag of the collider's GameObject, so this test matches
        // the collision path's obj.gameObject check.
        if(obj.CompareTag("Train"))
        {
            
            sm.TrainRunningStop();
            blastPartical.gameObject.SetActive(true);
            blaststeam.gameObject.SetActive(true);
            blastred.gameObject.SetActive(true);
            blastgreen.gameObject.SetActive(true);
            // Invoke counts scaled time, so the one-second delay stretches if Time.timeScale is
            // lowered. A second hit before it fires schedules another call.
            Invoke("showlevelFailed", 1f);
        }
    }

    private void OnCollisionEnter(Collision obj)
    {
        
        Debug.Log("going to call" + obj.gameObject.name);
        if(obj.gameObject.CompareTag("Train"))
        {
            sm.TrainRunningStop();
            blastPartical.gameObject.SetActive(true);
            blaststeam.gameObject.SetActive(true);
            blastred.gameObject.SetActive(true);
            blastgreen.gameObject.SetActive(true);
            Invoke("showlevelFailed", 1f);
        }
    }
    void showlevelFailed()
    {
        gpc.ShowLevelFailedScreen();
    }
}
