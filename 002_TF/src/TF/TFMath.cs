/*
 * Holds static vector and tolerance helpers for the engine.
 */
using UnityEngine;

namespace TF
{
  class TFMath
  {
    /// <summary>
    /// Each access returns a new vector, so callers may change it freely.
    /// </summary>
    static public Vector3 UnitX { get { return new Vector3(1, 0, 0); } }
    static public Vector3 UnitY { get { return new Vector3(0, 1, 0); } }
    static public Vector3 UnitZ { get { return new Vector3(0, 0, 1); } }
    
    public const float Epsilon = 1.1920929e-07f;
    public const float SMALL = .001f;
    public const float VERYSMALL = 1.0e-9f;

    /// <summary>
    /// Takes the absolute value of the rotation/scale 3×3 block only. The translation column and
    /// the bottom row are copied unchanged. For example, m01 = −0.5 becomes 0.5, while m03 = −2
    /// stays −2.
    /// </summary>
    static public Matrix4x4 Abs3x3(Matrix4x4 m)
    {
      Matrix4x4 result = new Matrix4x4();
      result.m00 = Mathf.Abs(m.m00); result.m01 = Mathf.Abs(m.m01); result.m02 = Mathf.Abs(m.m02); result.m03 = m.m03;
      result.m10 = Mathf.Abs(m.m10); result.m11 = Mathf.Abs(m.m11); result.m12 = Mathf.Abs(m.m12); result.m13 = m.m13;
      result.m20 = Mathf.Abs(m.m20); result.m21 = Mathf.Abs(m.m21); result.m22 = Mathf.Abs(m.m22); result.m23 = m.m23;
      result.m30 = m.m30; result.m31 = m.m31; result.m32 = m.m32; result.m33 = m.m33;
      return result;
    }
    static public Vector3 Abs3(Vector3 v)
    {
      return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
    }
  }
}
