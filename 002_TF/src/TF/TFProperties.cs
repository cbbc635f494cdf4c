/*
 * Debug helpers that draw a transform's axis line or position when TFEngine.drawPhysics is set.
 * Each reads Singleton<TFEngine>.Instance, so an engine instance must exist.
 */
using UnityEngine;


namespace TF
{
  public enum Axis
  {
    X = 0,
    Y = 1,
    Z = 2,
  };

  public class TFDrawDirection : MonoBehaviour
  {
    public Axis axis;
    
    [Tooltip("Draw size if drawPhysics")]
    public float size = 1.0f;

    internal void Update()
    {
      if (Singleton<TFEngine>.Instance.drawPhysics)
        Debug.DrawLine(transform.position, transform.position + transform.GetAxis(axis) * size, transform.GetColor(axis));
    }
  }

  public class TFDrawPosition : MonoBehaviour
  {
    [Tooltip("Draw size if drawPhysics")]
    public float size = 0.1f;

    [Tooltip("Color if drawPhysics")]
    public Color color = Color.white;

    internal void Update()
    {
      if (Singleton<TFEngine>.Instance.drawPhysics)
        transform.position.Draw(size, color);
    }
  }
}
