// Stand-in for the Simple Waypoint System plug-in (asset store): moves its object along a PathManager's
// waypoints in straight lines at speed units per second of scaled time, while enabled.
using UnityEngine;

namespace SWS
{
    public class splineMove : MonoBehaviour
    {
        public PathManager pathContainer;
        public float speed = 5;
        // true: goes from where it stands to the first waypoint; false: starts on the first waypoint.
        public bool moveToPath;
        int next = -1;

        // Starts over at the path's first waypoint; the move itself happens in Update.
        public void StartMove()
        {
            next = 0;
        }

        void Update()
        {
            if (pathContainer == null || next < 0) return;
            Transform[] points = pathContainer.waypoints;
            if (next == 0 && !moveToPath && points.Length > 0) transform.position = points[0].position;
            float step = speed * Time.deltaTime;
            while (next < points.Length)
            {
                Vector3 to = points[next].position - transform.position;
                float d = to.magnitude;
                if (d > step)
                {
                    transform.position += to * (step / d);
                    return;
                }
                transform.position = points[next].position;
                step -= d;
                next++;
            }
            next = -1;
        }
    }
}
