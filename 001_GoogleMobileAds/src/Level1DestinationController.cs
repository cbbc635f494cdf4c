/*
 * When a collider tagged Train enters this trigger, the scene's GameplayController shows the
 * level-complete screen, and this object is deactivated so it cannot fire again.
 */
using UnityEngine;

public class Level1DestinationController : MonoBehaviour
{
    GameplayController gpc;
    // Start is called before the first frame update
    void Start()
    {
        gpc = FindObjectOfType<GameplayController>();
    }

    private void OnTriggerEnter(Collider obj)
    {
       
        Debug.Log("Trigger enter for game completion");
        
        if(obj.gameObject.CompareTag("Train"))
        {
            gpc.ShowLevelCompelteScreen();
            gameObject.SetActive(false);
        }
       

    }
}
