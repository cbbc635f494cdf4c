using UnityEngine;

namespace TF {
/// <summary>
/// Based on  http://answers.unity3d.com/questions/356372/how-may-i-create-a-monobehaviour-as-singleton.html , avoid using static constructor
/// and use deferred loading. Also, avoid using the awake function when classes are derived from this one, use a call to base.Awake() instead.
/// </summary>
/// <typeparam name="T"></typeparam>
public class Singleton<T> : MonoBehaviour where T : Component
{
	private static T instance;
    private static bool applicationIsQuitting = false;

    /// <summary>
	/// Access singleton instance through this propriety.
	/// </summary>
    public static T Instance
	{
		get
		{
            // After quit starts this returns null instead of creating a new object during
            // teardown, so callers must accept null.
            if (applicationIsQuitting) {
                return null;
            }

            if (instance != null)
            {
                return instance;
            }

            // Only reached while no instance is cached; the lookup scans the loaded scenes, so it
            // is costly and should not run every frame.
            object[] objectsOfTypeT = FindObjectsOfType(typeof(T));

            if (objectsOfTypeT.Length == 0)
            {
                // The created object is never stored in the cache, so the next access repeats the
                // scan unless Awake of T assigns it.
                GameObject singleton = new GameObject();
                singleton.AddComponent<T>();
                singleton.name = "(singleton) " + typeof(T).ToString();

                DontDestroyOnLoad(singleton);

                return singleton.GetComponent<T>();
            }
            else
            {
                instance = (T)objectsOfTypeT[0];

                // The first object found wins; extra copies are only warned about.
                if (objectsOfTypeT.Length > 1)
                {
                    Debug.LogWarning("[Singleton] " + typeof(T).Name + " should never be more than 1 in scene!");
                    return instance;
                }

                return instance;
            }
        }
    }

    protected virtual void Awake(){
		// In edit mode the cache is left untouched and DontDestroyOnLoad is skipped, since it only
		// applies while playing.
		if (!Application.isPlaying) return;
		instance = this as T;
		DontDestroyOnLoad(instance);
	}

    void OnApplicationQuit() {
        applicationIsQuitting = true;
    }
}
}
