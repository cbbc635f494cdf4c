using UnityEngine;

/// <summary>
/// Shows the slow-down warning for 2 seconds when something enters, then spawns the traffic train.
/// </summary>
public class Level4EventHandler : MonoBehaviour
{
    public bool slowDownTextFlag;
    public GameObject SlowDownText;
    public GameObject TrafficTrain;
    GameplayController gpc;
    // Start is called before the first frame update
    void Start()
    {
        gpc= FindObjectOfType<GameplayController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider obj)
    {
        // Any collider entering starts this, not only the train; the flag is cleared here, so
        // only the first entry starts it.
        if(slowDownTextFlag)
        {
            slowDownTextFlag = false;
            SlowDownText.gameObject.SetActive(true);
            Invoke("hideText",2f);
        }
    }
    void hideText()
    {
        SlowDownText.gameObject.SetActive(false);
        TrafficTrain.gameObject.SetActive(true);
    }
}
