/*
 * Pairs surface parameters with a contact direction vector.
 */
using UnityEngine;

namespace TF
{
  public struct TFContactInfo
  {
    public TFSurfaceParameters surface;
    public Vector3 fdir1;
  }
}
