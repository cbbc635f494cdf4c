/*
 * At Start, spawns a MidPoint companion for this marker and hands it the tagged Player and this
 * marker. Afterwards the companion's active state follows this component's enable state.
 */
using UnityEngine;

public class MapPoint : MonoBehaviour
{
    public GameObject MapPointMidPoint;
    public GameObject MapPointMidPointInstance;

    void Start()
    {

        if (MapPointMidPoint != null)
        {
            MapPointMidPointInstance = Instantiate(MapPointMidPoint);
            MidPoint midPoint = MapPointMidPointInstance.GetComponent<MidPoint>();
            midPoint.Player = GameObject.FindGameObjectWithTag("Player");
            midPoint.MapPoint = this.gameObject;
        }

    }

    void OnDisable()
    {
        if (MapPointMidPointInstance != null)
        {
            MapPointMidPointInstance.SetActive(false);
        }
        print("script was removed");
    }

    void OnEnable()
    {
        // On first activation OnEnable runs before Start, when no instance exists yet, so the null
        // check is needed.
        if (MapPointMidPointInstance != null)
        {
            MapPointMidPointInstance.SetActive(true);
        }
        print("script was added");
    }

    void Update()
    {
       
    }
}
