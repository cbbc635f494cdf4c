/*
 * Each frame, places this marker a fixed Distance from the player toward the map point. It shows
 * this marker only while the map point is farther away than that, and shows the map point's own
 * sprite otherwise.
 */
using UnityEngine;

public class MidPoint : MonoBehaviour
{

    public GameObject Player;
    public GameObject MapPoint;
    public SpriteRenderer Image;
    public SpriteRenderer MapPointImage;
    public float Distance = 250;
    void Start()
    {
        Image = gameObject.GetComponent<SpriteRenderer>();
        MapPointImage = MapPoint.GetComponent<SpriteRenderer>();
    }

    public Vector3 LerpByDistance(Vector3 A, Vector3 B, float x)
    {
        // Steps x units from A toward B; e.g. A at the origin, B at (1000,0,0) and x 250 give
        // (250,0,0). This passes beyond B when B is closer than x.
        Vector3 P = x * Vector3.Normalize(B - A) + A;
        return P;
    }

    void Update()
    {
        if (MapPoint && Player)
        {
            transform.position = LerpByDistance(Player.transform.position, MapPoint.transform.position, Distance);
            float d = Vector3.Distance(Player.transform.position, MapPoint.transform.position);
            if (d < Distance)
            {
                Image.enabled = false;
                MapPointImage.enabled = true;
            }
            else
            {
                Image.enabled = true;
                MapPointImage.enabled = false;
            }
        }
        else
        {
            // The player is looked up again by tag until one is found, so the marker stays idle
            // while no tagged Player exists.
            Player = GameObject.FindGameObjectWithTag("Player");
        }
    }
}
