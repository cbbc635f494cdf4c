using UnityEngine;

namespace TF {

public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    /// <summary>
    /// Instance is never cleared, so it still refers to the first object after that object is
    /// destroyed.
    /// </summary>
    public static T Instance { get; private set; }

    protected virtual void Awake()
    {
        // The first Awake wins; later instances log an error and stay alive but are not recorded.
        if (Instance == null)
        {
            Instance = (T)this;
        }
        else
        {
            Debug.LogError("Got a second instance of the class " + GetType());
        }
    }
}

}
