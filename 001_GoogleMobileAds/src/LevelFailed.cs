/*
 * Reacts only to the object tagged Train. A physical collision switches on the
 * GameplayController's LeftRightSlider. Entering the trigger marks the wrong path as taken on that
 * controller.
 */
using UnityEngine;

public class LevelFailed : MonoBehaviour
{
    GameplayController gpc;
    // Start is called before the first frame update
    void Start()
    {
        gpc=FindObjectOfType<GameplayController>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnCollisionEnter(Collision obj)
    {
        
        if(obj.gameObject.CompareTag("Train"))
        {
            Debug.Log("Level Going to fialed");
        
             gpc.LeftRightSlider.gameObject.SetActive(true);
        }
    }

    private void OnTriggerEnter(Collider obj)
    {
        if(obj.gameObject.CompareTag("Train"))
        {
            // If the controller's correct-path flag is already set, the trigger entry leaves
            // wrongpathflag untouched.
            if(!gpc.correctpathflag)
            { 
            Debug.Log("Level Going to fialed");
           
             gpc.wrongpathflag = true;
            }
        }
    }
}
