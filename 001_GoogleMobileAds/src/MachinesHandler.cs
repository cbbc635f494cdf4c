using UnityEngine;
using UnityEngine.UI;

public class MachinesHandler : MonoBehaviour
{
    public Button JointButton;

    public Slider Healthbar;
    public bool isAnimating= true;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The joint button appears only while an object tagged CAR is inside this trigger.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
       
        if (other.gameObject.tag == "CAR")
        {
            JointButton.gameObject.SetActive(true);
        }

     
    }
    /// <summary>
    /// Hides the button again once the car leaves; a second CAR leaving also hides it while another
    /// remains.
    /// </summary>
    private void OnTriggerExit(Collider other)
    {
        
        if (other.gameObject.tag == "CAR")
        {
            JointButton.gameObject.SetActive(false);
        }
    }
}
