using UnityEngine;

/// <summary>
/// Has no behaviour; level 5 completion is not handled here.
/// </summary>
public class levelCompletionlevel5 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
