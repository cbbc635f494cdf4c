/*
 * An asset holding a camera position and Euler angles that CameraControl reads and writes.
 */
using UnityEngine;

[CreateAssetMenu(fileName="New CameraSavePosRot")]
public class CameraSavePosRot : ScriptableObject {
  public Vector3 position;
  public Vector3 eulerAngles;
}
