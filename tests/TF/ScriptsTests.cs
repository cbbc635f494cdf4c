/*
 * Tests of the demo scripts and overlays, run against a simulated player: each test builds a small
 * scene of game objects, sets input through the Input setters, advances time with Player.Frame or
 * Player.Run, and then checks transforms, materials, the log or the lines recorded in GUI.Drawn.
 * Helpers build the shared pieces: a tagged main camera, a PhysicsHand with its colliders, and a
 * mouse camera settled at a known mouse position. Order matters throughout, because input must be
 * set before the frame that is meant to read it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TF;
using UnityEngine;
using Xunit;

namespace Tests.TF
{
    // The demo scripts of the Physics scene and the overlays.
    public class ScriptsTests
    {
        /// <summary>
        /// Every test starts from Player's reset state rather than from whatever an earlier test
        /// left behind; tests needing the physics engine add it themselves.
        /// </summary>
        public ScriptsTests() { Player.Reset(); }

        static GameObject MainCamera()
        {
            var go = new GameObject("Camera");
            // Unity's Camera.main looks up this tag, so scripts that ask for the main camera find
            // this object.
            go.tag = "MainCamera";
            // The camera sits ten units back at height 1, so boxes at (0, 1, z) lie straight ahead
            // under the screen centre, where the drag starts.
            go.transform.position = new Vector3(0, 1, -10);
            go.AddComponent<Camera>();
            return go;
        }

        static PhysicsHand NewPhysicsHand()
        {
            var go = new GameObject("PhysicsHand");
            go.AddComponent<SphereCollider>().radius = 0.01f;
            go.AddComponent<LineRenderer>();
            // A length of 100 reaches well past the far box, about 15 units away, so range alone
            // never decides which box is picked.
            go.AddComponent<TFRayCollider>().length = 100;
            var hand = go.AddComponent<PhysicsHand>();
            hand.force = 2;
            return hand;
        }

        // Clicks at the screen centre, then drags 100 pixels to the right for a second.
        static void ClickAndDrag()
        {
            // The mouse is moved and a frame is run before the button goes down, so the press
            // lands at the centre; the 100-pixel move is then held for a full second of frames.
            Input.SetMousePosition(new Vector3(512, 384, 0));
            Player.Frame();
            Input.SetMouseButton(0, true);
            Player.Frame();
            Input.SetMousePosition(new Vector3(612, 384, 0));
            Player.Run(1);
        }

        /// <summary>
        /// A new red material per call, so tests can tell a body's awake colour from a
        /// sleepingColor.
        /// </summary>
        static Material Red() => new Material(Shader.Find("Standard")) { color = Color.red };

        [Fact]
        public void PhysicsHandDragsTheNearestBodyUnderTheMouse()
        {
            TFScene.Engine();
            MainCamera();
            NewPhysicsHand().showHelp = true;
            var near = TFScene.Box(new Vector3(0, 1, 0), Vector3.one);
            var far = TFScene.Box(new Vector3(0, 1, 5), Vector3.one);
            near.GetComponent<TFRigidbody>().noGravity = true;
            far.GetComponent<TFRigidbody>().noGravity = true;
            ClickAndDrag();
            Assert.InRange(near.transform.position.x, 0.3f, 3);
            // The far box, behind the near one on the same line, must not move at all, to three
            // decimals.
            Assert.Equal(0, far.transform.position.x, 3);
            // The help box is drawn 25 high at y 743, along the bottom of the 1024×768 screen,
            // because showHelp was set above.
            Assert.Contains(GUI.Drawn, l => l.StartsWith("Box (0, 743, 1024, 25) PhysicsHand: Left click"));
        }

        // A Unity Rigidbody
        [Fact]
        public void PhysicsHandDragsAUnityRigidbody()
        {
            TFScene.Engine();
            MainCamera();
            NewPhysicsHand();
            var cube = new GameObject("Cube");
            cube.transform.position = new Vector3(0, 1, 0);
            cube.AddComponent<BoxCollider>();
            cube.AddComponent<Rigidbody>();
            ClickAndDrag();
            Assert.InRange(cube.transform.position.x, 0.3f, 3);
        }

        // Hand, and TFGUI's texts
        [Fact]
        public void HandGrabsWhatItTouchesAndListsItOnTFGUI()
        {
            var handObject = new GameObject("Hand");
            handObject.AddComponent<BoxCollider>().isTrigger = true;
            var hand = handObject.AddComponent<Hand>();
            hand.grabbed = new GameObject("Grabbed").transform;
            var cube = new GameObject("Cube");
            cube.AddComponent<BoxCollider>();
            // Running 0.05 s lets the trigger contact register, so the touched cube's name is
            // listed on TFGUI.
            Player.Run(0.05f);
            Assert.Contains("Label (20, 200, 1000, 100) Cube", GUI.Drawn);
            Input.SetButton("A", true);
            Player.Frame();
            Assert.Same(hand.grabbed, cube.transform.parent);
            // Releasing A for one frame makes the next press a new press, and that second press
            // unparents the cube.
            Input.SetButton("A", false);
            Player.Frame();
            Input.SetButton("A", true);
            Player.Frame();
            Assert.Null(cube.transform.parent);
        }

        // TFGUI event texts last their duration
        [Fact]
        public void TFGUIShowsATextForItsDuration()
        {
            Singleton<TFGUI>.Instance.AddTextE("contact!", Color.red, 0.5f);
            Player.Frame();
            Assert.Contains("Label (20, 200, 1000, 100) contact!", GUI.Drawn);
            // One frame plus 0.4 s is still inside the 0.5 s duration; the further 0.2 s passes
            // it, so the text is gone.
            Player.Run(0.4f);
            Assert.Contains("Label (20, 200, 1000, 100) contact!", GUI.Drawn);
            Player.Run(0.2f);
            Assert.DoesNotContain(GUI.Drawn, l => l.EndsWith("contact!"));
        }

        [Fact]
        public void CameraControlMovesWithThePadKeepsItsPoseAndTogglesTheEngine()
        {
            var engine = TFScene.Engine().GetComponent<TFEngine>();
            var pose = ScriptableObject.CreateInstance<CameraSavePosRot>();
            pose.position = new Vector3(0, 2, 0);
            var cam = new GameObject("Camera").AddComponent<CameraControl>();
            cam.cameraSavePosRot = pose;
            // Holding L_X at 1 for a second moves the camera between 1 and 1.5 units along x,
            // while y stays at the pose's 2.
            Input.SetAxis("L_X", 1);
            Player.Run(1);
            Assert.InRange(pose.position.x, 1, 1.5f);
            // The camera's position equals the asset's, so the pose is written back as the camera
            // moves.
            Assert.Equal(pose.position, cam.transform.position);
            Assert.Equal(2, pose.position.y, 4);
            // Pressing Start disables the engine component.
            Input.SetButton("Start", true);
            Player.Frame();
            Assert.False(engine.enabled);
        }

        static MouseCameraControl MouseCamera(MouseCameraControl.ControlType style)
        {
            var cam = new GameObject("Camera").AddComponent<MouseCameraControl>();
            cam.controlType = style;
            // One frame at (100, 100) sets the starting point, so the first mouse delta is
            // measured from there.
            Input.SetMousePosition(new Vector3(100, 100, 0));
            Player.Frame();
            return cam;
        }

        /// <summary>
        /// Each move is followed by exactly one frame, so each move yields one delta.
        /// </summary>
        static void MouseTo(float x, float y)
        {
            Input.SetMousePosition(new Vector3(x, y, 0));
            Player.Frame();
        }

        // The editor style — right button turns, middle pans, the wheel zooms
        [Fact]
        public void MouseCameraInEditorStyleTurnsPansAndZooms()
        {
            var cam = MouseCamera(MouseCameraControl.ControlType.UnityEditorStyle);
            Input.SetMouseButton(1, true);
            MouseTo(110, 100);
            // 10 pixels to the right with the right button give 2.5 degrees of yaw, 0.25 degrees
            // per pixel.
            Assert.Equal(2.5f, cam.transform.eulerAngles.y, 3);
            Input.SetMouseButton(1, false);
            Input.SetMouseButton(2, true);
            MouseTo(110, 120);
            Input.SetMouseButton(2, false);
            Input.SetMouseScrollDelta(new Vector2(0, 2));
            Player.Frame();
            float yaw = 2.5f * Mathf.Deg2Rad;
            // Traced end position: panning 20 pixels up moved the camera 0.5 down, and 2 wheel
            // steps moved it one unit along its yawed forward (sin 2.5°, 0, cos 2.5°).
            Assert.True((new Vector3(Mathf.Sin(yaw), -0.5f, Mathf.Cos(yaw)) - cam.transform.position).magnitude < 1e-3f);
        }

        // The ODE style turns the other way; the arrow keys move it
        [Fact]
        public void MouseCameraInOdeStyleTurnsTheOtherWayAndArrowsMoveIt()
        {
            var cam = MouseCamera(MouseCameraControl.ControlType.OpenDynamicsEngineStyle);
            Input.SetMouseButton(0, true);
            MouseTo(110, 100);
            // The same 10 pixels with the left button give 357.5, that is -2.5 degrees.
            Assert.Equal(357.5f, cam.transform.eulerAngles.y, 3);
            Input.SetMouseButton(0, false);
            Input.SetKey(KeyCode.UpArrow, true);
            Player.Run(1);
            // One second of UpArrow carries the camera about 10 units along its forward, within
            // 0.2.
            Assert.True((cam.transform.forward * 10 - cam.transform.position).magnitude < 0.2f);
        }

        // The mouse is ignored for two frames after the focus comes back
        [Fact]
        public void MouseCameraWaitsTwoFramesAfterFocusReturns()
        {
            var cam = MouseCamera(MouseCameraControl.ControlType.UnityEditorStyle);
            // Losing and then regaining focus starts the two-frame wait.
            Player.SetFocus(false);
            Player.SetFocus(true);
            Input.SetMouseButton(1, true);
            MouseTo(110, 100);
            MouseTo(120, 100);
            // The moves to 110 and 120 fall in the two ignored frames, so the yaw is still 0.
            Assert.Equal(0, cam.transform.eulerAngles.y, 3);
            MouseTo(130, 100);
            // The third move, from 120 to 130, counts as 10 pixels, so the delta is measured from
            // the last ignored position, not from 100.
            Assert.Equal(2.5f, cam.transform.eulerAngles.y, 3);
        }

        // The banner once in the log, the logo texture drawn by LogoGUI
        [Fact]
        public void EngineLogsTheBannerOnceAndDrawsTheLogo()
        {
            var log = new List<string>();
            Application.LogCallback keep = (condition, stack, type) => log.Add(condition);
            Application.logMessageReceived += keep;
            try
            {
                TFScene.Engine();
                TFScene.Ground();
                TFScene.Box(new Vector3(0, 2, 0), Vector3.one);
                Player.Run(0.5f);
            }
            finally { Application.logMessageReceived -= keep; }
            // Over half a second of frames the banner must appear exactly once.
            Assert.Single(log, l => l.Contains("Faux Physics engine for the Unity3D game editor"));
            // The logo is 50 high with its width scaled by 1024/645, about 79.4; its corner (924,
            // 668) is 100 pixels in from the right and bottom edges.
            float width = 50f * 1024 / 645;
            // Invariant formatting prints the float width with a dot whatever the culture.
            Assert.Contains(GUI.Drawn, l => l.StartsWith(FormattableString.Invariant($"DrawTexture (924, 668, {width}, 50)")));
        }

        // TFProfiler shows the last second's timings of the engine's blocks
        [Fact]
        public void ProfilerShowsTheEngineTimings()
        {
            TFScene.Engine();
            TFScene.Ground();
            TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one);
            // 1.5 s gives the profiler a full last second of timings to show.
            Player.Run(1.5f);
            Assert.Contains("Label (20, 20, 1000, 100) Calling Managed Code", GUI.Drawn);
            foreach (string block in new[] { "FixedUpdateA", "Solve", "Collide" })
                Assert.Contains(GUI.Drawn, l => System.Text.RegularExpressions.Regex.IsMatch(l, @"\) " + block + @": \d+\.\d{3}ms \d+\.\d{2}% \((49|50|51)\)$"));
        }

        [Fact]
        public void FileLoggerAppendsTheLogToAFile()
        {
            TFScene.Engine();
            // A fresh GUID marks this test's lines, so its file can be picked out among any other
            // log*.txt files in the data folder.
            string mark = Guid.NewGuid().ToString();
            var logger = new GameObject("Logger").AddComponent<FileLogger>();
            try
            {
                Debug.Log("first " + mark);
                Debug.LogWarning("second " + mark);
            }
            finally { logger.enabled = false; }
            string file = Directory.GetFiles(Application.dataPath, "log*.txt").Single(f => File.ReadAllText(f).Contains(mark));
            string text = File.ReadAllText(file);
            File.Delete(file);
            // Each entry is written as "Type: message; " plus CRLF, and the warning must come
            // after the log line.
            int first = text.IndexOf("Log: first " + mark + "; \r\n"), second = text.IndexOf("Warning: second " + mark + "; \r\n");
            Assert.True(first >= 0 && second > first, text);
        }

        [Fact]
        public void DrawPhysicsDrawsContactsDirectionsAndPositions()
        {
            var engine = TFScene.Engine().GetComponent<TFEngine>();
            TFScene.Ground();
            TFScene.Box(new Vector3(0, 0.5f, 0), Vector3.one);
            new GameObject("Direction").AddComponent<TFDrawDirection>();
            new GameObject("Position").AddComponent<TFDrawPosition>();
            Player.Run(0.5f);
            // With drawPhysics off, nothing is drawn.
            Assert.Equal(0, Debug.DrawLineCount);
            engine.drawPhysics = true;
            Player.Frame();
            int contacts = engine.collisions.Sum(c => c.contactGeoms.Count);
            Assert.True(contacts > 0);
            // The line count must be 4 plus 5 per contact geom; 4 contacts, for example, give 24
            // lines.
            Assert.Equal(1 + 3 + 5 * contacts, Debug.DrawLineCount);
        }

        [Fact]
        public void ShowPhysxSleepingGreysASleepingRigidbody()
        {
            var go = new GameObject("Cube");
            go.AddComponent<BoxCollider>();
            var renderer = go.AddComponent<MeshRenderer>();
            renderer.sharedMaterial = Red();
            var body = go.AddComponent<Rigidbody>();
            var show = go.AddComponent<ShowPhysxSleeping>();
            // On its first frame the new Rigidbody reads as asleep, so it shows sleepingColor.
            Player.Frame();
            Assert.Equal(show.sleepingColor, renderer.material.color);
            // The force wakes the body, and its colour goes back to the material's red.
            body.AddForceAtPosition(new Vector3(100, 0, 0), go.transform.position);
            Player.Frame();
            Assert.Equal(Color.red, renderer.material.color);
        }

        [Fact]
        public void CapsuleHelperSizesItsSkinAndGreysItWhenAsleep()
        {
            var go = new GameObject("Capsule");
            var cap = go.AddComponent<CapsuleCollider>();
            cap.radius = 0.25f;
            cap.height = 2;
            go.AddComponent<Rigidbody>();
            var skin = new GameObject("Skin").AddComponent<SkinnedMeshRenderer>();
            skin.transform.parent = go.transform;
            skin.sharedMaterial = Red();
            var helper = go.AddComponent<CapsuleHelper>();
            // UpdateSize is called directly, so the sizes can be checked before any frame runs.
            helper.UpdateSize();
            // A radius of 0.25 gives the skin a scale of 0.5 on every axis.
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), skin.transform.localScale);
            // For this capsule, 2 high with radius 0.25, both blend shape weights come to 1.5.
            Assert.Equal(1.5f, skin.GetBlendShapeWeight(0), 4);
            Assert.Equal(1.5f, skin.GetBlendShapeWeight(1), 4);
            Player.Frame();
            Assert.Equal(helper.sleepingColor, skin.material.color);
        }
    }
}
