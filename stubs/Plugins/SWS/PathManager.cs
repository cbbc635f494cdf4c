// Stand-in for the Simple Waypoint System plug-in (asset store): a path is its list of waypoints.
using UnityEngine;

namespace SWS
{
    public class PathManager : MonoBehaviour
    {
        public Transform[] waypoints;
    }
}
