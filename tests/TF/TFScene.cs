using TF;
using UnityEngine;

// Builds the TF pieces the way a scene holds them: an engine, a ground plane, boxes and spheres.
public static class TFScene
{
    // The object holding TFEngine (its TFSurfaceParameters and TFProfiler come with it).
    public static GameObject Engine()
    {
        var go = new GameObject("TFEngine");
        go.AddComponent<TFEngine>();
        return go;
    }

    // A static TFPlaneCollider at y = 0 facing up; its trigger box reaches 0.5 above and below.
    public static GameObject Ground()
    {
        var go = new GameObject("Ground");
        go.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
        go.AddComponent<TFPlaneCollider>();
        return go;
    }

    // A body with a TFBoxCollider of that size and unit density.
    public static GameObject Box(Vector3 pos, Vector3 size)
    {
        var go = new GameObject("Box");
        go.transform.position = pos;
        go.AddComponent<BoxCollider>().size = size;
        go.AddComponent<TFBoxCollider>();
        go.AddComponent<TFMassBehaviour>();
        go.AddComponent<TFRigidbody>();
        return go;
    }

    // A body with a TFSphereCollider of that radius and unit density.
    public static GameObject Sphere(Vector3 pos, float radius)
    {
        var go = new GameObject("Sphere");
        go.transform.position = pos;
        go.AddComponent<SphereCollider>().radius = radius;
        go.AddComponent<TFSphereCollider>();
        go.AddComponent<TFMassBehaviour>();
        go.AddComponent<TFRigidbody>();
        return go;
    }
}
