/*
 * Data-only record for one level with no behavior of its own. [System.Serializable] lets Unity
 * edit and save its fields inline in the Inspector of whatever component holds it.
 */
using UnityEngine;
[System.Serializable]
public class LevelInfo
{
    public GameObject enemytrainstartpostion;

    public GameObject OponentStartPostion;

    public GameObject LevelDestinationPosition;

    public int levelNo;

    /// <summary>
    /// Seconds the level allows (the timer counts them down); stored as a whole number.
    /// </summary>
    public int levelEndTime;

    public GameObject[] levelEnableObjects;
    public GameObject[] levelDisAbleObjects;

    public string LevelObjectiveText;

    /// <summary>
    /// This flag is paired with LevelStartAnimation and waitForStartAnimation. Nothing here checks
    /// that the object is assigned when the flag is true.
    /// </summary>
    public bool havestartAnimation;

    public GameObject LevelStartAnimation;
    public float waitForStartAnimation;
    public bool haveEndAnimation;

    public GameObject LevelEndAnimation;

    public SWS.PathManager[] TrainPathContainer;
    public SWS.PathManager[] WrongPathContainer;
    public bool haveTrainInTraffic;

    public SWS.PathManager[] EnemyTrainPath;




}
