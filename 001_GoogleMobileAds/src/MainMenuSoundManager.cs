using UnityEngine;

public class MainMenuSoundManager : MonoBehaviour
{
    public AudioClip ButtonClick;
    public AudioSource  audio;
    // Start is called before the first frame update
    void Start()
    {
        audio = GetComponent<AudioSource>();
        // Kept across scene loads so button clicks still play while scenes change. The copy kept
        // from an earlier load gives way to this scene's own, which its buttons call.
        foreach (MainMenuSoundManager other in FindObjectsOfType<MainMenuSoundManager>())
            if (other != this) Destroy(other.gameObject);
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ButtonClickPlay()
    {
        // Swaps the clip each time, cutting off any sound that is still playing.
        audio.clip=ButtonClick;
        audio.Play();
    }
}
