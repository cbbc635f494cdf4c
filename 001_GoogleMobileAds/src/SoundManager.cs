/*
 * Holds the train-running AudioSource; TrainRunningStop halts its playback.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource TrainRunning;

    public void TrainRunningStop()
    {
        TrainRunning.Stop();
    }
}
