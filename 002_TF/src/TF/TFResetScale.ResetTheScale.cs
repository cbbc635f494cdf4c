/*
 * Bakes a GameObject's world scale into its mesh vertices and collider sizes, and keeps the object
 * registered with TFEngine while enabled. SaveTransform records the world pose and lossyScale
 * first. ResetTheScale then uses them to rescale the attached mesh and colliders and to restore
 * the pose with unit local scale. CompareTo orders instances by depthInHierarchy.
 */
using UnityEngine;
using System;


namespace TF
{
  public partial class TFResetScale : MonoBehaviour, IComparable<TFResetScale>
  {
    /// <summary>
    /// Captured in Awake so later baking scales the unscaled box size.
    /// </summary>
    internal Vector3 originalBoxSize = Vector3.one;

    public int depthInHierarchy;
    public Vector3 worldPosition;
    public Quaternion worldRotation;
    public Vector3 worldScale;

    bool registered = false;

    void Awake()
    {
      BoxCollider box = gameObject.GetComponent<BoxCollider>();

      if (box != null)
      {
        originalBoxSize = box.size;
      }
    }

    void OnEnable()
    {
      // The flag keeps registration and unregistration paired, so repeated OnEnable or OnDisable
      // calls do not register twice or unregister something not registered.
      if (registered) return;

      Singleton<TFEngine>.Instance.RegisterResetScale(this);
      registered = true;
    }

    void OnDisable()
    {
      if (!registered) return;

      Singleton<TFEngine>.Instance.UnregisterResetScale(this);
      registered = false;
    }

    public void SaveTransform()
    {
      worldPosition = transform.position;
      worldRotation = transform.rotation;
      worldScale = transform.lossyScale;
    }

    /// <summary>
    /// SaveTransform must run first. Otherwise worldScale is the default zero vector and every
    /// baked size collapses.
    /// </summary>
    public void ResetTheScale()
    {
      // At the origin with identity rotation and the saved scale as localScale, TransformPoint and
      // TransformVector below mainly apply the scale.
      transform.position = Vector3.zero;
      transform.localScale = worldScale;
      transform.rotation = Quaternion.identity;

      // meshes
      MeshFilter mf = gameObject.GetComponent<MeshFilter>();
      if (mf != null)
      {
        Mesh m = mf.mesh;

        Vector3[] verts = new Vector3[m.vertexCount];
        for (int i = 0; i < m.vertexCount; ++i)
        {
          verts[i] = transform.TransformPoint(m.vertices[i]);
        }

        m.vertices = verts;
        m.RecalculateBounds();
        m.RecalculateNormals();
      }

      // box
      BoxCollider box = gameObject.GetComponent<BoxCollider>();
      if (box != null)
      {
        box.size = transform.TransformVector(originalBoxSize);
      }

      // ray
      TFRayCollider ray = gameObject.GetComponent<TFRayCollider>();
      if (ray != null)
      {
        // Only the z component is kept. For example, length 2 with worldScale (1, 1, 3) becomes 6.
        ray.length = transform.TransformVector(new Vector3(0, 0, ray.length)).z;
      }

      // sphere
      SphereCollider sphere = gameObject.GetComponent<SphereCollider>();
      if (sphere != null)
      {
        // The radius scales by the z scale alone, so radius 0.5 with worldScale (2, 2, 3) becomes
        // 1.5.
        sphere.radius = transform.TransformVector(new Vector3(0, 0, sphere.radius)).z;
      }

      // trimesh
      TFTrimeshCollider trimesh = gameObject.GetComponent<TFTrimeshCollider>();
      if (trimesh != null)
      {
        trimesh.worldScale = worldScale;
      }

      // terrain
      TFTerrainCollider terrain = gameObject.GetComponent<TFTerrainCollider>();
      if (terrain != null)
      {
        terrain.worldScale = worldScale;
      }

      // back to original
      transform.localScale = Vector3.one;
      transform.position = worldPosition;
      transform.rotation = worldRotation;
    }

    /// <summary>
    /// A lower depth sorts first, and equal depths compare as 0.
    /// </summary>
    public int CompareTo(TFResetScale other)
    {
      if (depthInHierarchy > other.depthInHierarchy) return 1;
      else if (depthInHierarchy < other.depthInHierarchy) return -1;
      else return 0;
    }
  }
}
