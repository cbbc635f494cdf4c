/*
 * Checks the TF physics components by building scenes with TFScene, stepping time with Player, and
 * comparing positions, velocities, contacts and mass values with numbers worked out by hand. Some
 * tests step the whole engine: resting, bounce, friction, sleep, forces and time settings. Others
 * never run a frame. They prepare colliders with Ready and call TFCollision.Collide directly, then
 * check each contact's position, normal and depth. Tests that use TF colliders or bodies create
 * the engine object first. The TFMass tests check the inertia arithmetic of shapes, rotation,
 * parallel-axis translation and addition.
 */
using System.Collections.Generic;
using System.Reflection;
using TF;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace Tests.TF
{
    // Bodies, colliders, forces and time, and the rules under them: contacts of each collider pair, islands, sleep, mass sums.
    public class BodiesTests
    {
        /// <summary>
        /// xUnit constructs the class once per test, so every test starts after Player.Reset.
        /// </summary>
        public BodiesTests() { Player.Reset(); }

        static void Near(Vector3 expected, Vector3 actual, float tol = 1e-3f)
        {
            // Compares the vectors by the length of their difference, not component by component.
            Assert.True((expected - actual).magnitude < tol, "expected " + expected + " got " + actual);
        }

        // What the engine does to a collider before its first step.
        static T Ready<T>(GameObject go) where T : TFCollider
        {
            // The collision tests call this themselves because they never step the engine.
            var c = go.GetComponent<T>();
            c.InitAfterResetScales();
            return c;
        }

        static List<TFContactGeom> Collide(TFCollider a, TFCollider b)
        {
            // A fresh TFCollision per call means contactGeoms holds only this pair's contacts.
            var collision = new TFCollision();
            collision.Collide(a, b);
            return collision.contactGeoms;
        }

        static GameObject Wheel(Vector3 pos)
        {
            var go = new GameObject("Wheel");
            go.transform.position = pos;
            // With the SphereCollider's default radius, the tests below treat the wheel as a torus
            // of radius 0.5 with a 0.1 tube. Its lowest point is 0.6 below its center, and its
            // mass is 2π²·0.5·0.1².
            go.AddComponent<SphereCollider>();
            go.AddComponent<TFWheelCollider>();
            go.AddComponent<TFMassBehaviour>();
            go.AddComponent<TFRigidbody>();
            return go;
        }

        static TFRayCollider RayAlong(Vector3 pos, Quaternion rotation, float length)
        {
            var go = new GameObject("Ray");
            go.transform.position = pos;
            // The ray runs along the object's forward axis: Euler(90, 0, 0) turns it straight
            // down, and identity points it along +z.
            go.transform.rotation = rotation;
            var ray = go.AddComponent<TFRayCollider>();
            ray.length = length;
            return ray;
        }

        [Fact]
        public void BoxAndSphereDroppedOnPlaneComeToRest()
        {
            TFScene.Engine();
            TFScene.Ground();
            var box = TFScene.Box(new Vector3(0, 2, 0), Vector3.one);
            var sphere = TFScene.Sphere(new Vector3(3, 2, 0), 0.5f);
            Player.Run(4);
            // The unit box and the radius-0.5 sphere both settle with their centers at y 0.5.
            Near(new Vector3(0, 0.5f, 0), box.transform.position, 0.03f);
            Near(new Vector3(3, 0.5f, 0), sphere.transform.position, 0.03f);
            Assert.True(box.transform.up.y > 0.999f);
        }

        // Bounce from the engine's TFSurfaceParameters
        [Fact]
        public void SurfaceBounceMakesASphereRebound()
        {
            TFScene.Engine().GetComponent<TFSurfaceParameters>().bounce = 0.8f;
            TFScene.Ground();
            var sphere = TFScene.Sphere(new Vector3(0, 2.5f, 0), 0.5f);
            // low starts above any reachable height and high below it.
            float low = 9, high = 0;
            for (int i = 0; i < 90; i++)
            {
                Player.Frame();
                float y = sphere.transform.position.y;
                low = Mathf.Min(low, y);
                // Peaks only count once the sphere has come down to the ground (center below 0.6
                // with radius 0.5), so the starting height of 2.5 is never taken as the rebound.
                if (low < 0.6f) high = Mathf.Max(high, y);
            }
            // The default soft_cfm (0.01) softens the rebound: bounce 0.1 gets back to 0.55 only.
            Assert.InRange(high, 0.7f, 2.0f);
        }

        // Friction from the engine's TFSurfaceParameters
        [Fact]
        public void SurfaceFrictionStopsASlidingBox()
        {
            TFScene.Engine().GetComponent<TFSurfaceParameters>().mu = 5;
            TFScene.Ground();
            var box = TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one);
            // Without friction, 4 m/s for 2 s would carry the box about 8 units, as the x result
            // in the next test shows. With mu 5 it stops within 2.5.
            box.GetComponent<TFRigidbody>().velocities.current.linear = new Vector3(4, 0, 0);
            Player.Run(2);
            Assert.InRange(box.transform.position.x, 0.5f, 2.5f);
            Assert.InRange(box.transform.position.y, 0.45f, 0.52f);
        }

        // With AxisDependant, mu2 alone brakes the second friction direction (z on the ground)
        [Fact]
        public void SecondFrictionDirectionAloneStopsOnlyItsOwnMotion()
        {
            var surface = TFScene.Engine().GetComponent<TFSurfaceParameters>();
            // Or-ing the flag keeps the other mode bits. Only mu2 is raised, so z stops within 2.5
            // while x slides on to about 8.
            surface.mode |= TFSurfaceParameters.Mode.AxisDependant;
            surface.mu2 = 5;
            TFScene.Ground();
            var box = TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one);
            box.GetComponent<TFRigidbody>().velocities.current.linear = new Vector3(4, 0, 4);
            Player.Run(2);
            Assert.InRange(box.transform.position.z, 0.5f, 2.5f);
            Assert.InRange(box.transform.position.x, 7.5f, 8.5f);
            Assert.InRange(box.transform.position.y, 0.45f, 0.52f);
        }

        [Fact]
        public void BodiesComeToRestOnEachOther()
        {
            TFScene.Engine();
            TFScene.Ground();
            TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one);
            // The upper bodies start 0.2 above the tops of the lower ones (1.7 − 0.5 against 1.0),
            // fall that far, and settle at 1.5.
            var boxOnBox = TFScene.Box(new Vector3(0, 1.7f, 0), Vector3.one);
            TFScene.Sphere(new Vector3(3, 0.5f, 0), 0.5f);
            var sphereOnSphere = TFScene.Sphere(new Vector3(3, 1.7f, 0), 0.5f);
            TFScene.Box(new Vector3(6, 0.5f, 0), Vector3.one);
            var sphereOnBox = TFScene.Sphere(new Vector3(6, 1.7f, 0), 0.5f);
            Player.Run(3);
            Near(new Vector3(0, 1.5f, 0), boxOnBox.transform.position, 0.05f);
            Near(new Vector3(3, 1.5f, 0), sphereOnSphere.transform.position, 0.05f);
            Near(new Vector3(6, 1.5f, 0), sphereOnBox.transform.position, 0.05f);
        }

        // The ray's contact is where it enters, the normal faces back to its origin, the depth is what lies beyond
        [Fact]
        public void RayHitsBoxPlaneAndSphere()
        {
            TFScene.Engine();
            // The ray starts at y 3, points down and is 5 long, so it reaches y −2.
            var ray = RayAlong(new Vector3(0, 3, 0), Quaternion.Euler(90, 0, 0), 5);
            var plane = Ready<TFPlaneCollider>(TFScene.Ground());
            var box = Ready<TFBoxCollider>(TFScene.Box(Vector3.zero, Vector3.one));
            var sphere = Ready<TFSphereCollider>(TFScene.Sphere(Vector3.zero, 1));
            // Hit heights are the plane at 0, the unit box's top at 0.5 and the radius-1 sphere's
            // top at 1. For the box the depth is 5 − (3 − 0.5) = 2.5.
            foreach (var (other, y) in new (TFCollider, float)[] { (plane, 0), (box, 0.5f), (sphere, 1) })
            {
                var c = Collide(ray, other);
                Assert.Single(c);
                Near(new Vector3(0, y, 0), c[0].pos);
                Near(Vector3.up, c[0].normal);
                Assert.Equal(5 - (3 - y), c[0].depth, 4); // the length past the hit
            }
            // A length of 1 reaches only y 2, short of the sphere's top at 1, so there is no
            // contact.
            ray.length = 1;
            Assert.Empty(Collide(ray, sphere));
        }

        [Fact]
        public void WheelRestsOnPlaneAndMakesItsTorusMesh()
        {
            TFScene.Engine();
            TFScene.Ground();
            var wheel = Wheel(new Vector3(0, 1.5f, 0));
            Player.Run(3);
            Near(new Vector3(0, 0.6f, 0), wheel.transform.position, 0.03f);
            Assert.Equal(2 * Mathf.PI * Mathf.PI * 0.5f * 0.1f * 0.1f, wheel.GetComponent<TFRigidbody>().mass.mass, 5); // density 1 times a torus's volume
            Mesh mesh = wheel.GetComponent<MeshFilter>().sharedMesh;
            // The default mesh has 40×20 vertices, and each quad takes 6 triangle indices.
            Assert.Equal(40 * 20, mesh.vertexCount);
            Assert.Equal(40 * 20 * 6, mesh.triangles.Length);
            // Regenerating at 8×4 gives 32 vertices and saves the mesh as an asset that the filter
            // then shares.
            wheel.GetComponent<TFWheelCollider>().GenerateMesh(8, 4, new TFUtilsEditor());
            Mesh saved = AssetDatabase.LoadAssetAtPath<Mesh>("assets/TheForce/drawstuff/meshes/torus.asset");
            Assert.Same(wheel.GetComponent<MeshFilter>().sharedMesh, saved);
            Assert.Equal(32, saved.vertexCount);
        }

        // Against plane, sphere, box, wheel and ray (the last four as a sphere of r+s)
        [Fact]
        public void WheelContactsWithEachCollider()
        {
            TFScene.Engine();
            // At y 0.5 the wheel reaches down to −0.1, which gives depth 0.1 and a contact at y
            // −0.1.
            var wheel = Ready<TFWheelCollider>(Wheel(new Vector3(0, 0.5f, 0)));
            var onPlane = Collide(wheel, Ready<TFPlaneCollider>(TFScene.Ground()));
            Assert.Single(onPlane);
            Near(Vector3.up, onPlane[0].normal);
            Assert.Equal(0.1f, onPlane[0].depth, 3);
            Near(new Vector3(0, -0.1f, 0), onPlane[0].pos);

            wheel.transform.position = Vector3.zero;
            // Each collider is placed to overlap the wheel, taken as a sphere of reach 0.6 at the
            // origin, by 0.1. The sphere: 0.6 + 0.5 − 1 = 0.1. The box top at −0.5 against −0.6.
            // The other wheel: 1.2 − 1.1. The ray passes 0.5 above the center. Each normal points
            // from the other collider toward this wheel.
            var others = new (TFCollider, Vector3)[] {
                (Ready<TFSphereCollider>(TFScene.Sphere(new Vector3(1, 0, 0), 0.5f)), -Vector3.right),
                (Ready<TFBoxCollider>(TFScene.Box(new Vector3(0, -1, 0), Vector3.one)), Vector3.up),
                (Ready<TFWheelCollider>(Wheel(new Vector3(0, 0, 1.1f))), -Vector3.forward),
                (RayAlong(new Vector3(0, 0.5f, -2), Quaternion.identity, 4), -Vector3.up) };
            foreach (var (other, normal) in others)
            {
                var c = Collide(wheel, other);
                Assert.Single(c);
                Near(normal, c[0].normal);
                Assert.Equal(0.1f, c[0].depth, 3);
            }
        }

        // Contacts of the plane point into it, one per sunk point
        [Fact]
        public void PlaneContactsPointIntoThePlane()
        {
            TFScene.Engine();
            var plane = Ready<TFPlaneCollider>(TFScene.Ground());
            // The sphere's bottom is at 0.3 − 0.5 = −0.2, so it sinks 0.2.
            var sphere = Ready<TFSphereCollider>(TFScene.Sphere(new Vector3(0, 0.3f, 0), 0.5f));
            var collision = new TFCollision();
            Assert.Equal(1, collision.Collide(sphere, plane));
            // The plane was passed second but ends up as col0, so the pair is reordered to put the
            // plane first.
            Assert.Same(plane, collision.col0);
            Near(new Vector3(0, -0.2f, 0), collision.contactGeoms[0].pos);
            Near(-Vector3.up, collision.contactGeoms[0].normal);
            Assert.Equal(0.2f, collision.contactGeoms[0].depth, 4);

            // The box's bottom is at 0.4 − 0.5 = −0.1, so all four bottom corners sink by 0.1 and
            // each gives one contact.
            var box = Ready<TFBoxCollider>(TFScene.Box(new Vector3(0, 0.4f, 0), Vector3.one));
            var c = Collide(plane, box);
            Assert.Equal(4, c.Count);
            foreach (var g in c)
            {
                Near(-Vector3.up, g.normal);
                Assert.Equal(0.1f, g.depth, 4);
            }
        }

        // Body–body normals point from the other collider toward this one
        [Fact]
        public void SphereAndBoxContactsPointFromTheOtherCollider()
        {
            TFScene.Engine();
            var a = Ready<TFSphereCollider>(TFScene.Sphere(new Vector3(1.5f, 0, 0), 1));
            var b = Ready<TFSphereCollider>(TFScene.Sphere(Vector3.zero, 1));
            var c = Collide(a, b);
            // The radius-1 spheres 1.5 apart overlap by 2 − 1.5 = 0.5, and the contact lies on b's
            // surface at x 1.
            Near(Vector3.right, c[0].normal);
            Assert.Equal(0.5f, c[0].depth, 4);
            Near(Vector3.right, c[0].pos);

            var box = Ready<TFBoxCollider>(TFScene.Box(new Vector3(0, 5, 0), new Vector3(2, 2, 2)));
            // The size-2 box centered at y 5 has its top at 6. The ball's bottom is at 6.3 − 0.5 =
            // 5.8, which gives depth 0.2 on the top face.
            var ball = Ready<TFSphereCollider>(TFScene.Sphere(new Vector3(0, 6.3f, 0), 0.5f));
            c = Collide(box, ball);
            Near(Vector3.up, c[0].normal);
            Assert.Equal(0.2f, c[0].depth, 4);
            Near(new Vector3(0, 6, 0), c[0].pos);
            // Inside the box, the nearest face is x 1. The depth is 1 − 0.8 + 0.5 = 0.7, and the
            // normal points out through that face.
            ball.transform.position = new Vector3(0.8f, 5, 0);
            c = Collide(ball, box);
            Near(Vector3.right, c[0].normal);
            Assert.Equal(0.7f, c[0].depth, 4);

            // This box's bottom at 6.9 − 1 = 5.9 overlaps the lower box's top at 6 by 0.1, with
            // one contact at each of four corners.
            var top = Ready<TFBoxCollider>(TFScene.Box(new Vector3(0, 6.9f, 0), new Vector3(2, 2, 2)));
            c = Collide(top, box);
            Assert.Equal(4, c.Count);
            foreach (var g in c)
            {
                Near(Vector3.up, g.normal);
                Assert.Equal(0.1f, g.depth, 3);
            }
        }

        // A body's mass combined from its colliders' TFMassBehaviours, about the combined cog
        [Fact]
        public void BodyMassIsTheSumOfItsColliders()
        {
            TFScene.Engine();
            var body = new GameObject("Body");
            var cube = new GameObject("Cube");
            cube.transform.parent = body.transform;
            // With density 1, the unit cube weighs 1.
            cube.AddComponent<BoxCollider>();
            cube.AddComponent<TFBoxCollider>();
            cube.AddComponent<TFMassBehaviour>();
            var ball = new GameObject("Ball");
            ball.transform.parent = body.transform;
            ball.transform.localPosition = new Vector3(2, 0, 0);
            ball.AddComponent<SphereCollider>().radius = 0.5f;
            ball.AddComponent<TFSphereCollider>();
            var mb = ball.AddComponent<TFMassBehaviour>();
            // The ball's mass is taken as given, 3, so the body totals 4.
            mb.computeMode = TFMassBehaviour.ComputeMode.ValueIsFinalMass;
            mb.value = 3;
            var rb = body.AddComponent<TFRigidbody>();
            // Without gravity the body stays put, so only the mass setup moves it.
            rb.noGravity = true;
            Player.Run(0.1f);
            Assert.Equal(4f, rb.mass.mass, 4);
            // The combined cog is (0·1 + 2·3)/4 = 1.5. The body moves there, so cog reads zero,
            // and the ball keeps its world position 2.
            Near(new Vector3(1.5f, 0, 0), body.transform.position);
            Near(new Vector3(2, 0, 0), ball.transform.position);
            Near(Vector3.zero, rb.mass.cog);
            // About x: the cube gives 1·(1+1)/12 = 1/6, and the sphere gives 0.4·3·0.25 = 0.3,
            // both centered on that axis.
            Assert.Equal(1f / 6 + 0.3f, rb.mass.I[0, 0], 3);
            // About y, the parallel-axis terms are added: 1·1.5² = 2.25 for the cube and 3·0.5² =
            // 0.75 for the sphere.
            Assert.Equal(1f / 6 + 2.25f + 0.3f + 0.75f, rb.mass.I[1, 1], 3);
        }

        // Mass sums — shapes, Rotate, Translate (parallel axes), Add
        [Fact]
        public void MassTurnsMovesAndAdds()
        {
            var m = new TFMass();
            m.SetBoxTotal(12, new Vector3(1, 2, 3));
            m.Rotate(Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 90, 0), Vector3.one));
            Assert.Equal(5, m.I[0, 0], 3);
            Assert.Equal(10, m.I[1, 1], 3);
            Assert.Equal(13, m.I[2, 2], 3);
            m.Translate(new Vector3(0, 0, 1));
            Assert.Equal(17, m.I[0, 0], 3);
            Assert.Equal(13, m.I[2, 2], 3);
            var s = new TFMass();
            s.SetSphereTotal(4, 1);
            s.Translate(new Vector3(0, 0, -3));
            // The sphere gives 0.4·4·1² = 1.6. The cog comes out as (12·1 + 4·(−3))/16 = 0, and
            // the sphere's offset adds 4·3² = 36 about x.
            m.Add(s);
            Assert.Equal(16, m.mass, 4);
            Near(Vector3.zero, m.cog);
            Assert.Equal(17 + 1.6f + 36, m.I[0, 0], 3);
            Assert.Equal(13 + 1.6f, m.I[2, 2], 3);

            var body = new GameObject("Body").AddComponent<Rigidbody>();
            body.inertiaTensor = new Vector3(1, 2, 3);
            body.inertiaTensorRotation = Quaternion.Euler(0, 90, 0);
            body.centerOfMass = new Vector3(0, 1, 0);
            // The inertia (1, 2, 3) turned 90° about y becomes a diagonal of 3, 2 and 1 with zero
            // off-diagonals, and the fourth column reads zero even with a centerOfMass set.
            m.SetFromRigidBody(body);
            Assert.Equal(3, m.I[0, 0], 4);
            Assert.Equal(2, m.I[1, 1], 4);
            Assert.Equal(1, m.I[2, 2], 4);
            Assert.Equal(0, m.I[0, 2], 4);
            Assert.Equal(0, m.I[1, 3], 4);
        }

        [Fact]
        public void ResetScaleBakesTheScaleIntoShapes()
        {
            TFScene.Engine();
            var scale = new Vector3(2, 3, 4);
            // Every shape below is scaled by (2, 3, 4), with a BoxCollider unless told not to.
            GameObject Scaled(string name, bool boxCollider = true)
            {
                var go = new GameObject(name);
                go.transform.localScale = scale;
                if (boxCollider) go.AddComponent<BoxCollider>();
                return go;
            }
            var box = Scaled("Box").AddComponent<TFBoxCollider>();
            var ball = Scaled("Ball", false);
            ball.AddComponent<SphereCollider>().radius = 1;
            var sphere = ball.AddComponent<TFSphereCollider>();
            var ray = Scaled("Ray").AddComponent<TFRayCollider>();
            ray.length = 1;
            var meshObject = Scaled("Mesh", false);
            meshObject.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new[] { Vector3.one } };
            var terrain = Scaled("Terrain").AddComponent<TFTerrainCollider>();
            var trimesh = Scaled("Trimesh").AddComponent<TFTrimeshCollider>();
            foreach (var go in new GameObject[] { box.gameObject, ball, ray.gameObject, meshObject, terrain.gameObject, trimesh.gameObject })
                go.AddComponent<TFResetScale>();
            Player.Run(0.1f);
            Near(scale, box.size);
            // From a scale of (2, 3, 4), the unit sphere radius and the unit ray length both come
            // out as 4.
            Assert.Equal(4, sphere.radius, 4);
            Assert.Equal(4, ray.length, 4);
            Near(scale, meshObject.GetComponent<MeshFilter>().mesh.vertices[0]);
            // Terrain and trimesh keep the scale in a private worldScale field, which is read here
            // by reflection.
            FieldInfo worldScale(object o) => o.GetType().GetField("worldScale", BindingFlags.NonPublic | BindingFlags.Instance);
            Near(scale, (Vector3)worldScale(terrain).GetValue(terrain));
            Near(scale, (Vector3)worldScale(trimesh).GetValue(trimesh));
            Near(Vector3.one, box.transform.localScale);
        }

        [Fact]
        public void RestingBoxSleepsAndAForceWakesIt()
        {
            var engine = TFScene.Engine().GetComponent<TFEngine>();
            TFScene.Ground();
            // The box starts 0.1 above the ground.
            var box = TFScene.Box(new Vector3(0, 0.6f, 0), Vector3.one);
            var renderer = box.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = new Material(Shader.Find("Standard")) { color = Color.red };
            var show = box.AddComponent<ShowAutodisabled>();
            var rb = box.GetComponent<TFRigidbody>();
            Player.Run(3);
            // Once asleep, the body moves to the engine's static layer and ShowAutodisabled
            // recolors it.
            Assert.False(rb.autoEnabled);
            Assert.Equal(engine.LAYER_STATIC, box.layer);
            Assert.Equal(show.disabledColor, renderer.material.color);
            // The force wakes the body on the next frame and brings back the red color, and 0.2 s
            // later it has lifted above 0.7.
            rb.AddForce(new Vector3(0, 300, 0));
            Player.Frame();
            Assert.True(rb.autoEnabled);
            Assert.Equal(Color.red, renderer.material.color);
            Player.Run(0.2f);
            Assert.True(box.transform.position.y > 0.7f);
        }

        // Auto-disable needs contacts or joints and the flag on
        [Fact]
        public void OnlyTouchingBodiesWithAutoDisableOnFallAsleep()
        {
            TFScene.Engine();
            TFScene.Ground();
            var floating = TFScene.Box(new Vector3(6, 3, 0), Vector3.one).GetComponent<TFRigidbody>();
            // This box has no gravity and nothing to touch, so it never sleeps. keptAwake touches
            // the ground but has the flag off.
            floating.noGravity = true;
            var keptAwake = TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one).GetComponent<TFRigidbody>();
            keptAwake.autoDisable.enabled = false;
            var resting = TFScene.Box(new Vector3(3, 0.5f, 0), Vector3.one).GetComponent<TFRigidbody>();
            Player.Run(2);
            Assert.True(floating.autoEnabled);
            Assert.True(keptAwake.autoEnabled);
            Assert.False(resting.autoEnabled);
        }

        // An island takes in the sleeping bodies an awake body touches, and wakes them
        [Fact]
        public void IslandWakesTheSleepingBodiesAnAwakeOneTouches()
        {
            TFScene.Engine();
            TFScene.Ground();
            var under = TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one).GetComponent<TFRigidbody>();
            var alone = TFScene.Box(new Vector3(3, 0.5f, 0), Vector3.one).GetComponent<TFRigidbody>();
            // This box's bottom at 0.95 overlaps the top of under at 1.0, so that contact pulls
            // under into an awake island. alone touches only the ground and stays asleep.
            TFScene.Box(new Vector3(0, 1.45f, 0), Vector3.one);
            under.autoEnabled = false;
            alone.autoEnabled = false;
            Player.Run(0.1f);
            Assert.True(under.autoEnabled);
            Assert.False(alone.autoEnabled);
        }

        [Fact]
        public void ForcesAndTorquesPushAndTurnBodies()
        {
            var engine = TFScene.Engine().GetComponent<TFEngine>();
            var bodies = new TFRigidbody[5];
            for (int i = 0; i < 5; i++)
            {
                var go = TFScene.Sphere(new Vector3(3 * i, 0, 0), 0.5f);
                // A turn of 90° about y maps local forward to world +x, so the relative force and
                // torque act along world x.
                go.transform.rotation = Quaternion.Euler(0, 90, 0);
                bodies[i] = go.GetComponent<TFRigidbody>();
                bodies[i].noGravity = true;
            }
            bodies[0].AddForce(Vector3.right);
            // Pushing +x at a point 1 above the center gives a torque of up × right = −forward.
            bodies[1].AddForceAtPosition(Vector3.right, bodies[1].transform.position + Vector3.up);
            bodies[2].AddRelativeForce(Vector3.forward);
            bodies[3].AddTorque(Vector3.up);
            bodies[4].AddRelativeTorque(Vector3.forward);
            Player.Run(0.5f);
            // The sphere's mass is (4/3)π·0.5³. The velocities equal one 0.02 s step of each unit
            // push, and 0.1m is the sphere's 0.4·m·0.5².
            float m = 4f / 3 * Mathf.PI / 8, dv = 0.02f / m, dw = 0.02f / (0.1f * m);
            var linear = new[] { Vector3.right, Vector3.right, Vector3.right, Vector3.zero, Vector3.zero };
            var angular = new[] { Vector3.zero, -Vector3.forward, Vector3.zero, Vector3.up, Vector3.right };
            for (int i = 0; i < 5; i++)
            {
                Near(linear[i] * dv, bodies[i].velocities.current.linear);
                Near(angular[i] * dw, bodies[i].velocities.current.angular, 0.01f);
            }
            float turned = bodies[3].transform.eulerAngles.y - 90;
            // The angle is the spin rate times 0.02·EngineTime in degrees, with EngineTime used as
            // a count of 0.02 s steps, within 3%.
            float expected = dw * 0.02f * engine.EngineTime * Mathf.Rad2Deg;
            Assert.InRange(turned, expected * 0.97f, expected * 1.03f);
        }

        // The quaternion and matrix helpers change the value they are called on
        [Fact]
        public void QuaternionAndMatrixHelpersChangeTheirOwnValue()
        {
            var q = new Quaternion(0, 0, 0, 2);
            q.Normalize();
            Assert.Equal(1f, q.w);
            // 0.5 times (1, 0, 0, 0) is added to q as it stands, without normalizing, so x becomes
            // 0.5.
            q.MultiplyAdd(new Quaternion(1, 0, 0, 0), 0.5f);
            Assert.Equal(0.5f, q.x);
            q.invert_xyz();
            Assert.Equal(-0.5f, q.x);
            q.set_xyz(new Vector3(1, 2, 3));
            Near(new Vector3(1, 2, 3), q.xyz());
            Matrix4x4 R = Matrix4x4.identity;
            // The first axis is normalized to up. The second loses its part along up and becomes
            // right, and the third column is up × right = (0, 0, −1).
            R.dRFrom2Axes(new Vector3(0, 2, 0), new Vector3(1, 1, 0));
            Near(Vector3.up, R.GetColumn3(0));
            Near(Vector3.right, R.GetColumn3(1));
            Near(new Vector3(0, 0, -1), R.GetColumn3(2));
        }

        [Fact]
        public void TestrbodySpinsItsBodyAboutItsOwnAxis()
        {
            TFScene.Engine();
            var go = TFScene.Sphere(Vector3.zero, 0.5f);
            go.GetComponent<TFRigidbody>().noGravity = true;
            go.transform.rotation = Quaternion.Euler(90, 0, 0);
            // Euler(90, 0, 0) turns the body's up to world +z. The spin ending along transform.up
            // shows the torque is taken in local axes. About 0.01/(0.1·π/6) ≈ 0.19 rad/s after one
            // second fits the checked range.
            go.AddComponent<testrbody>().torque = new Vector3(0, 0.01f, 0);
            Player.Run(1);
            Vector3 w = go.GetComponent<TFRigidbody>().velocities.current.angular;
            Assert.InRange(w.magnitude, 0.1f, 0.5f);
            Near(go.transform.up, w.normalized, 0.01f);
        }

        [Fact]
        public void TimeSettingsSetTheStepTheCapAndTheScale()
        {
            var engine = TFScene.Engine().GetComponent<TFEngine>();
            var ts = new GameObject("Time").AddComponent<TFTimeSettings>();
            ts.fixedDeltaTime = 0.01f;
            ts.maximumAllowedTimeStep = 0.05f;
            ts.timeScale = 2;
            ts.timeScaleScaler = 0.25f;
            Player.Run(1);
            Assert.Equal(0.01f, Time.fixedDeltaTime);
            Assert.Equal(0.05f, Time.maximumDeltaTime);
            // The time scale is 2 × 0.25 = 0.5. One second at that scale is 0.5 s, or about 50
            // steps of 0.01.
            Assert.Equal(0.5f, Time.timeScale);
            Assert.InRange(engine.EngineTime, 47, 53);
        }
    }
}
