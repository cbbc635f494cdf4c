using UnityEngine;

/// <summary>
/// Turns on the level 1 object set at scene start.
/// </summary>
public class Level1Handler : MonoBehaviour
{
    // Start is called before the first frame update
    public GameObject levelHandlerGameobject;
    void Start()
    {
        levelHandlerGameobject.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
