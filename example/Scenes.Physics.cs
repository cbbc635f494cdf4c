// The TF demo scene (Physics) as its scene file would hold it; the terrain and trimesh data are made
// the way the editor makes them, through TFUtilsEditor.
using System.Collections.Generic;
using TF;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

static partial class Host
{
    static void Physics()
    {
        // The engine and TFGUI keep themselves across loads (Singleton); the engine makes the logo.
        if (Object.FindObjectOfType<TFEngine>() == null)
        {
            var engine = Add<TFEngine>(Obj("TFEngine"));
            engine.drawPhysics = true;
            engine.GetComponent<TFSurfaceParameters>().mu = 1; // the contacts' surface
        }
        if (Object.FindObjectOfType<TFGUI>() == null) Add<TFGUI>(Obj("TFGUI"));
        Add<TFTimeSettings>(Obj("TFTimeSettings"));
        Add<FileLogger>(Obj("FileLogger"));

        // Cameras: the main one with mouse control, a pad one keeping its pose in an asset.
        GameObject main = Obj("MainCamera", null, V(0, 1, -12));
        main.tag = "MainCamera";
        Add<Camera>(main);
        Add<MouseCameraControl>(main);
        GameObject pad = Obj("PadCamera", null, V(0, 5, -15));
        Add<Camera>(pad).enabled = false;
        var pose = AssetDatabase.LoadAssetAtPath<CameraSavePosRot>("Assets/PadCamera.asset");
        if (pose == null)
        {
            pose = ScriptableObject.CreateInstance<CameraSavePosRot>();
            pose.position = V(0, 5, -15);
            pose.eulerAngles = V(15, 0, 0);
            AssetDatabase.CreateAsset(pose, "Assets/PadCamera.asset");
        }
        Add<CameraControl>(pad).cameraSavePosRot = pose;

        // The mouse hand (its ray collider and line come with it) and the grabbing hand.
        GameObject ph = Obj("PhysicsHand");
        Box(ph, V(0.1f, 0.1f, 0.1f), true);
        Add<LineRenderer>(ph);
        var hand = Add<PhysicsHand>(ph);
        hand.force = 20;
        hand.friction = 1;
        hand.showHelp = true;
        ph.GetComponent<TFRayCollider>().length = 100;
        GameObject h = Obj("Hand", null, V(0, 3, -3));
        Box(h, V(1.5f, 1.5f, 1.5f), true);
        Add<Hand>(h).grabbed = Obj("Grabbed", h, V(0, 3, -3)).transform;

        // The ground, a box and a sphere, and bodies dropped on them.
        GameObject ground = Obj("Ground");
        Box(ground, V(100, 1, 100), false);
        Add<TFPlaneCollider>(ground);
        Add<TFDrawPosition>(BoxBody("Box", null, V(0, 2, 0), Vector3.one));
        SphereBody("Sphere", null, V(2.5f, 2, 0), 0.5f);
        BoxBody("Box2", null, V(0, 4, 0), Vector3.one);
        SphereBody("Sphere2", null, V(2.6f, 4, 0), 0.5f);
        SphereBody("Sphere3", null, V(0.1f, 6.5f, 0), 0.5f);
        // A body held up by the four rays under it.
        GameObject probe = BoxBody("RayProbe", null, V(5, 2, -3), V(1, 0.3f, 1));
        for (int i = 0; i < 4; i++)
        {
            GameObject ray = Obj("Ray" + i, probe, V(i < 2 ? 4.6f : 5.4f, 2, i % 2 == 0 ? -3.4f : -2.6f));
            ray.transform.rotation = Quaternion.Euler(90, 0, 0);
            Box(ray, V(0.1f, 0.1f, 3), false);
            Add<LineRenderer>(ray);
            Add<TFRayCollider>(ray).length = 1.5f;
        }
        // A wheel lying flat, a wheel and a sphere dropped on it.
        Wheel("Wheel", V(-4, 1, 0));
        Wheel("Wheel2", V(-4, 2.5f, 0.3f));
        SphereBody("WheelSphere", null, V(-4.4f, 4, 0), 0.3f);

        // Joints at their anchors.
        TFRigidbody bob = BoxBody("PendulumBob", null, V(10, 5, 0), V(0.4f, 0.4f, 0.4f)).GetComponent<TFRigidbody>();
        Add<TFDrawDirection>(bob.gameObject).axis = Axis.Y;
        Joint<TFHinge>("Pendulum", V(8, 5, 0), bob).axis = Axis.Z;
        TFRigidbody arm = BoxBody("MotorArm", null, V(12, 3, 1), V(0.2f, 0.2f, 2)).GetComponent<TFRigidbody>();
        arm.noGravity = true;
        TFHinge motor = Joint<TFHinge>("MotorHinge", V(12, 3, 0), arm);
        motor.axis = Axis.X;
        motor.limot.vel = 1;
        motor.limot.fmax = 10;
        motor.limot.lostop = -45;
        motor.limot.histop = 45;
        TFSlider slider = Joint<TFSlider>("SliderJoint", V(15, 3, 0), BoxBody("SliderBody", null, V(15, 3, 0), V(0.5f, 0.5f, 0.5f)).GetComponent<TFRigidbody>());
        slider.limot.vel = 0.5f;
        slider.limot.fmax = 10;
        slider.limot.lostop = -1;
        slider.limot.histop = 1;
        Joint<TFBall>("BallJoint", V(18, 5, 0), BoxBody("BallBody", null, V(18, 4, 1), V(0.4f, 0.4f, 0.4f)).GetComponent<TFRigidbody>());
        TFUniversal uni = Joint<TFUniversal>("UniversalJoint", V(21, 5, 0), BoxBody("UniversalBody", null, V(21, 4, 0.5f), V(0.4f, 0.4f, 0.4f)).GetComponent<TFRigidbody>());
        uni.limot0.lostop = uni.limot1.lostop = -20;
        uni.limot0.histop = uni.limot1.histop = 20;
        TFRigidbody fixedA = BoxBody("FixedA", null, V(24, 2, 0), Vector3.one).GetComponent<TFRigidbody>();
        Joint<TFFixed>("FixedJoint", V(24, 2.5f, 0), fixedA, BoxBody("FixedB", null, V(24, 3, 0.5f), V(0.5f, 0.5f, 0.5f)).GetComponent<TFRigidbody>());
        TFRigidbody chassis = BoxBody("Chassis", null, V(27, 1.5f, 0), V(1, 0.4f, 2)).GetComponent<TFRigidbody>();
        chassis.noGravity = true;
        TFHinge3 susp = Joint<TFHinge3>("Suspension", V(27, 0.8f, 0.5f), chassis, SphereBody("SuspensionWheel", null, V(27, 0.8f, 0.6f), 0.4f).GetComponent<TFRigidbody>());
        susp.susp_erp = 0.4f;
        susp.susp_cfm = 0.01f;

        // A body whose mass sums its two colliders'; scaled bodies baked by TFResetScale;
        // a floating body its testrbody spins.
        GameObject compound = Obj("Compound", null, V(-8, 2, 0));
        BoxBody("CompoundBox", compound, V(-8.5f, 2, 0), Vector3.one, false);
        SphereBody("CompoundSphere", compound, V(-7.5f, 2, 0), 0.5f, false).GetComponent<TFMassBehaviour>().value = 3;
        Add<TFRigidbody>(compound);
        GameObject scaled = BoxBody("ScaledBox", null, V(-11, 2, 0), Vector3.one);
        scaled.transform.localScale = V(2, 1, 1);
        Add<TFResetScale>(scaled);
        Add<MeshFilter>(scaled).sharedMesh = new Mesh
        {
            name = "Cube",
            vertices = new[] { V(-0.5f, -0.5f, -0.5f), V(0.5f, -0.5f, -0.5f), V(-0.5f, 0.5f, -0.5f), V(0.5f, 0.5f, -0.5f),
                V(-0.5f, -0.5f, 0.5f), V(0.5f, -0.5f, 0.5f), V(-0.5f, 0.5f, 0.5f), V(0.5f, 0.5f, 0.5f) },
        };
        GameObject scaledSphere = SphereBody("ScaledSphere", null, V(-14, 2, 0), 0.5f);
        scaledSphere.transform.localScale = V(2, 2, 2);
        Add<TFResetScale>(scaledSphere);
        GameObject spinner = BoxBody("Spinner", null, V(-6, 3, 3), V(1, 0.2f, 1));
        spinner.GetComponent<TFRigidbody>().noGravity = true;
        Add<testrbody>(spinner).torque = V(0, 0.01f, 0);

        // A terrain from a height map, flat then rising past x 10, and bodies on it; at unit scale, as
        // the terrain collider takes none, and its trigger box within the height data (1.5..13.5 of 0..15).
        var map = new Texture2D(16, 16) { name = "HeightMap" };
        for (int y = 0; y < 16; y++)
            for (int x = 0; x < 16; x++)
            {
                float g = 0.25f + Mathf.Max(0, x - 10) * 0.1f;
                map.SetPixel(x, y, new Color(g, g, g, 1));
            }
        map.Apply();
        var terrainData = ScriptableObject.CreateInstance<TFTerrainData>();
        terrainData.name = "TerrainData";
        terrainData.heightMap = map;
        terrainData.length = 16;
        terrainData.verticalScale = 2;
        terrainData.CreateFromTexture(true, new TFUtilsEditor());
        GameObject terrain = Obj("Terrain", null, V(20, 0, 10));
        Box(terrain, V(12, 10, 12), false).center = V(7.5f, 0, 7.5f);
        Add<TFTerrainCollider>(terrain).terrainData = terrainData;
        Add<TFResetScale>(terrain);
        BoxBody("TerrainBox", null, V(23, 3, 13), Vector3.one);
        SphereBody("TerrainSphere", null, V(28, 3, 14), 0.5f);
        Wheel("TerrainWheel", V(25, 3, 20));

        // A trimesh from a mesh (8 x 8 quads, three vertices a triangle, flat then rising past x 8)
        // and bodies on it; scaled, and TFResetScale bakes the scale into it.
        var verts = new List<Vector3>();
        var tris = new List<int>();
        for (int z = 0; z < 8; z++)
            for (int x = 0; x < 8; x++)
                foreach (var (dx, dz) in new[] { (0, 0), (0, 1), (1, 0), (1, 0), (0, 1), (1, 1) })
                {
                    tris.Add(verts.Count);
                    verts.Add(V(2 * (x + dx), 0.5f + 0.1f * Mathf.Max(0, x + dx - 4), 2 * (z + dz)));
                }
        var mesh = new Mesh { name = "Ramp", vertices = verts.ToArray(), triangles = tris.ToArray() };
        var trimeshData = ScriptableObject.CreateInstance<TFTrimeshData>();
        trimeshData.name = "TrimeshData";
        trimeshData.mesh = mesh;
        trimeshData.CreateFromMesh(new TFUtilsEditor());
        GameObject trimesh = Obj("Trimesh", null, V(-30, 0, 10));
        Box(trimesh, V(18, 10, 18), false).center = V(8, 0, 8);
        trimesh.transform.localScale = V(1.5f, 2, 1.5f);
        Add<MeshFilter>(trimesh).sharedMesh = mesh;
        Add<TFTrimeshCollider>(trimesh).trimeshData = trimeshData;
        Add<TFResetScale>(trimesh);
        BoxBody("TrimeshBox", null, V(-27, 3, 13), Vector3.one);
        SphereBody("TrimeshSphere", null, V(-22, 3, 14), 0.5f);
        Wheel("TrimeshWheel", V(-25, 3, 20));

        // Unity bodies (no TF) with their sleep colours; the capsule's skin sized by the editor.
        GameObject physx = Obj("PhysxBox", null, V(-2, 0.5f, -3));
        Box(physx, Vector3.one, false);
        Add<Rigidbody>(physx);
        Paint(physx, Add<MeshRenderer>(physx));
        Add<ShowPhysxSleeping>(physx);
        GameObject capsule = Obj("Capsule", null, V(-4, 1, -3));
        CapsuleCollider cc = Add<CapsuleCollider>(capsule);
        cc.height = 3;
        Add<Rigidbody>(capsule);
        var helper = Add<CapsuleHelper>(capsule);
        GameObject skin = Obj("CapsuleSkin", capsule, V(-4, 1, -3));
        Paint(skin, Add<SkinnedMeshRenderer>(skin));
        later.Add(helper.UpdateSize);
    }

    static void Paint(GameObject go, Renderer r) =>
        r.sharedMaterial = new Material(Shader.Find("Standard")) { name = go.name, color = new Color(0.2f, 0.5f, 1, 1) };

    // A TF body: mass from its collider, recoloured while asleep.
    static GameObject Body(GameObject go, bool body)
    {
        Add<TFMassBehaviour>(go);
        Paint(go, Add<MeshRenderer>(go));
        Add<ShowAutodisabled>(go);
        if (body) Add<TFRigidbody>(go);
        return go;
    }

    static GameObject BoxBody(string name, GameObject parent, Vector3 pos, Vector3 size, bool body = true)
    {
        GameObject go = Obj(name, parent, pos);
        Box(go, size, false);
        Add<TFBoxCollider>(go);
        return Body(go, body);
    }

    static GameObject SphereBody(string name, GameObject parent, Vector3 pos, float radius, bool body = true)
    {
        GameObject go = Obj(name, parent, pos);
        Add<SphereCollider>(go).radius = radius;
        Add<TFSphereCollider>(go);
        return Body(go, body);
    }

    // A wheel (torus r 0.5, s 0.1, its mesh generated) lying flat.
    static GameObject Wheel(string name, Vector3 pos)
    {
        GameObject go = Obj(name, null, pos);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        Add<SphereCollider>(go);
        Add<TFWheelCollider>(go);
        return Body(go, true);
    }

    static T Joint<T>(string name, Vector3 anchor, TFRigidbody body0, TFRigidbody body1 = null) where T : TFJoint
    {
        T j = Add<T>(Obj(name, null, anchor));
        j.body0 = body0;
        j.body1 = body1;
        return j;
    }
}
