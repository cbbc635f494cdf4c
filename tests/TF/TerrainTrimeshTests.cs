using System.Collections.Generic;
using TF;
using UnityEditor;
using UnityEngine;
using Xunit;

// A terrain and a trimesh made the way the editor makes them, and a box, a
// sphere and a wheel dropped on each coming to rest on the surface.
public class TerrainTrimeshTests
{
    public TerrainTrimeshTests()
    {
        Player.Reset();
    }

    // 16 x 16 nodes 1 unit apart: height 0.5 up to x = 10, then rising 0.2 a node.
    static TFTerrainData TerrainData()
    {
        var map = new Texture2D(16, 16);
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
            {
                float g = 0.25f + Mathf.Max(0, x - 10) * 0.1f;
                map.SetPixel(x, y, new Color(g, g, g, 1));
            }
        map.Apply();
        var data = ScriptableObject.CreateInstance<TFTerrainData>();
        data.heightMap = map;
        data.length = 16;
        data.verticalScale = 2;
        data.CreateFromTexture(true, new TFUtilsEditor());
        return data;
    }

    // A flat grid of 8 x 8 quads, 2 units each, at height 0.5, its vertices shared.
    static TFTrimeshData TrimeshData()
    {
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        for (int z = 0; z <= 8; z++)
            for (int x = 0; x <= 8; x++)
                vertices.Add(new Vector3(2 * x, 0.5f, 2 * z));
        for (int z = 0; z < 8; z++)
            for (int x = 0; x < 8; x++)
            {
                int v = z * 9 + x;
                triangles.AddRange(new[] { v, v + 9, v + 1, v + 1, v + 9, v + 10 });
            }
        var data = ScriptableObject.CreateInstance<TFTrimeshData>();
        data.mesh = new Mesh { vertices = vertices.ToArray(), triangles = triangles.ToArray() };
        data.CreateFromMesh(new TFUtilsEditor());
        return data;
    }

    [Fact]
    public void TerrainFromHeightMap()
    {
        var data = TerrainData();
        Assert.Equal(0.5f, data.GetHeight(3.3f, 7.7f), 3);
        Assert.Equal(1.0f, data.GetHeight(12.5f, 4f), 3);
        Assert.Equal(256, AssetDatabase.LoadAssetAtPath<Mesh>("Assets/TheForce/terrain/terrainMesh000.asset").vertexCount);
    }

    [Fact]
    public void TrimeshFromMesh()
    {
        var data = TrimeshData();
        Assert.Equal(128, data.triangles.Length);
        Assert.Equal(81, data.mesh.colors32.Length); // one colour a vertex
        List<int> touched = data.GetTouchedPrimitives(new Bounds(new Vector3(5, 0.5f, 5), Vector3.one));
        Assert.Contains(36, touched); // quad (2, 2) holds (5, 5)
        Assert.InRange(touched.Count, 2, 40);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void BodiesComeToRest(bool trimesh)
    {
        TFScene.Engine();
        var ground = new GameObject(trimesh ? "Trimesh" : "Terrain");
        ground.AddComponent<BoxCollider>().size = new Vector3(40, 20, 40);
        if (trimesh) ground.AddComponent<TFTrimeshCollider>().trimeshData = TrimeshData();
        else ground.AddComponent<TFTerrainCollider>().terrainData = TerrainData();

        var box = TFScene.Box(new Vector3(3, 2, 3), Vector3.one);
        var sphere = TFScene.Sphere(new Vector3(8, 2, 3), 0.5f);
        var wheel = new GameObject("Wheel");
        wheel.transform.position = new Vector3(5, 2, 8);
        wheel.transform.rotation = Quaternion.Euler(90, 0, 0); // lying flat
        wheel.AddComponent<SphereCollider>();
        wheel.AddComponent<TFWheelCollider>();
        wheel.AddComponent<TFMassBehaviour>();
        wheel.AddComponent<TFRigidbody>();
        var byTheEdge = TFScene.Sphere(new Vector3(8, 2, 14.5f), 0.5f); // its bounds reach the grid's last node row
        var beside = TFScene.Sphere(new Vector3(-1.5f, 2, 8), 0.5f); // off the surface, within the trigger box

        Player.Run(4);

        // The surface is at 0.5 under all three; the wheel's tube (s 0.1) lies on it.
        AssertRests(box, new Vector3(3, 1, 3));
        AssertRests(sphere, new Vector3(8, 1, 3));
        AssertRests(wheel, new Vector3(5, 0.6f, 8));
        AssertRests(byTheEdge, new Vector3(8, 1, 14.5f));
        Assert.True(beside.transform.position.y < -5, "fell past the surface");
    }

    static void AssertRests(GameObject body, Vector3 expected)
    {
        Vector3 p = body.transform.position;
        Assert.InRange(p.y, expected.y - 0.05f, expected.y + 0.05f);
        Assert.InRange(new Vector3(p.x - expected.x, 0, p.z - expected.z).magnitude, 0, 0.2f);
        Assert.InRange(body.GetComponent<TFRigidbody>().velocities.current.linear.magnitude, 0, 0.05f);
    }
}
