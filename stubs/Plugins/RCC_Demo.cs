// Stand-in for RCC_Demo of the Realistic Car Controller plug-in (asset store): only the type, which
// RadarCameraFollow names in a field it never uses.
using UnityEngine;

public class RCC_Demo : MonoBehaviour
{
}
