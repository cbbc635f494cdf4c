using TF;
using UnityEngine;
using Xunit;

namespace Tests.TF
{
    // The joints and their rules, as a scene joins them: TFEngine, TF boxes as bodies, joint objects at their anchors.
    public class JointTests
    {
        public JointTests() { Player.Reset(); TFScene.Engine(); }

        static TFRigidbody Body(Vector3 pos, bool gravity = true)
        {
            var body = TFScene.Box(pos, new Vector3(0.2f, 0.2f, 0.2f)).GetComponent<TFRigidbody>();
            body.noGravity = !gravity;
            return body;
        }

        static T Joint<T>(Vector3 anchor, TFRigidbody body0, TFRigidbody body1 = null) where T : TFJoint
        {
            var joint = new GameObject(typeof(T).Name).AddComponent<T>();
            joint.transform.position = anchor;
            joint.body0 = body0;
            joint.body1 = body1;
            return joint;
        }

        [Fact] // A ball pendulum swings at its length, AddTorque turns a hinge, AddForce moves a slider
        public void JointsMoveTheirBodies()
        {
            var bob = Body(new Vector3(1, 0, 0));
            Joint<TFBall>(Vector3.zero, bob);
            var wheel = Body(new Vector3(0, 0, 5), false);
            var hinge = Joint<TFHinge>(wheel.transform.position, wheel);
            var cart = Body(new Vector3(5, 0, 0), false);
            var slider = Joint<TFSlider>(cart.transform.position + Vector3.up, cart); // anchored off its body
            slider.axis = Axis.X;
            Player.Run(0.1f);
            hinge.AddTorque(0.005f); // about 2 rad/s on this 8 g box
            slider.AddForce(0.08f); // 0.2 units/s
            Player.Run(0.5f);
            Assert.InRange(bob.transform.position.magnitude, 0.97f, 1.03f);
            Assert.True(bob.transform.position.y < -0.5f);
            Assert.True(hinge.GetAngleRate() > 1 && hinge.GetAngle() > 30);
            Assert.InRange(slider.GetPosition(), 0.05f, 0.15f);
            Assert.InRange(cart.transform.position.y, -0.01f, 0.01f); // still on its slide line
        }

        [Fact]
        public void FeedbackGivesTheForceTheJointPutsOnItsBody()
        {
            var bob = Body(new Vector3(0, -1, 0));
            var ball = Joint<TFBall>(Vector3.zero, bob);
            ball.feedback = new TFJoint.JointFeedback();
            Player.Run(0.5f);
            float weight = bob.mass.mass * -TFEngine.Instance.Gravity.y;
            Assert.True((ball.feedback.f1 - new Vector3(0, weight, 0)).magnitude < weight * 0.01f, ball.feedback.f1.ToString());
        }

        [Fact]
        public void HingeStaysWithinItsStopsAndItsMotorTurnsAtItsSpeed()
        {
            var bob = Body(new Vector3(1, 0, 0));
            var stopped = Joint<TFHinge>(Vector3.zero, bob);
            stopped.axis = Axis.Z;
            stopped.limot.lostop = -30;
            stopped.limot.histop = 30;
            var wheel = Body(new Vector3(0, 0, 5), false);
            var powered = Joint<TFHinge>(wheel.transform.position, wheel);
            powered.limot.vel = 2;
            powered.limot.fmax = 10;
            float low = 0;
            for (int i = 0; i < 120; i++) { Player.Frame(); low = Mathf.Min(low, stopped.GetAngle()); }
            Assert.InRange(low, -35f, -29f); // falls onto the low stop, past it by a step at most
            Assert.InRange(stopped.GetAngle(), -32.5f, -29f); // rests on it
            Assert.InRange(powered.GetAngleRate(), 1.95f, 2.05f);
            var arm = Body(new Vector3(0, 0, -5), false);
            var pressed = Joint<TFHinge>(arm.transform.position, arm);
            pressed.limot.vel = 2;
            pressed.limot.fmax = 10;
            pressed.limot.histop = 45;
            Player.Run(1);
            for (int i = 0; i < 5; i++, Player.Frame()) // its motor drives it into its stop, where it rests
            {
                Assert.InRange(pressed.GetAngle(), 44.9f, 45.5f);
                Assert.InRange(pressed.GetAngleRate(), -0.05f, 0.05f);
            }
        }

        [Fact]
        public void SliderStopsAtItsStops()
        {
            var cart = Body(Vector3.zero);
            var slider = Joint<TFSlider>(Vector3.zero, cart);
            slider.limot.lostop = -0.5f;
            slider.limot.histop = 0.5f;
            Player.Run(2);
            Assert.InRange(slider.GetPosition(), -0.52f, -0.48f); // fell onto the low stop
            slider.limot.vel = 1;
            slider.limot.fmax = 50;
            cart.AutoEnable(); // it fell asleep on the stop
            Player.Run(2);
            Assert.InRange(slider.GetPosition(), 0.46f, 0.54f); // driven up onto the high stop
        }

        [Fact]
        public void UniversalKeepsItsLimits()
        {
            var bob = Body(new Vector3(1, 0, 0));
            var universal = Joint<TFUniversal>(Vector3.zero, bob);
            foreach (var limot in new[] { universal.limot0, universal.limot1, universal.limot2 })
            {
                limot.lostop = -25;
                limot.histop = 25;
            }
            var free = Body(new Vector3(0, 0, 5), false);
            var motor = Joint<TFUniversal>(free.transform.position, free);
            motor.ball = false; // its motor row is its only row
            motor.limot0.vel = 2;
            motor.limot0.fmax = 10;
            System.Func<float> swing = () => Mathf.Atan2(-bob.transform.position.y, bob.transform.position.x) * Mathf.Rad2Deg;
            float most = 0;
            for (int i = 0; i < 120; i++) { Player.Frame(); most = Mathf.Max(most, swing()); }
            Assert.InRange(most, 24f, 32f); // past the stop by about the step that hit it
            Assert.InRange(swing(), 24f, 27.5f);
            Assert.InRange(bob.transform.position.magnitude, 0.97f, 1.03f);
            Assert.InRange(Vector3.Dot(free.velocities.current.angular, free.transform.up), 1.95f, 2.05f);
        }

        [Fact] // each axis is measured on what the larger angles before it left of the relative rotation
        public void UniversalSplitsATurnAmongItsNonPerpendicularAxes()
        {
            var body = Body(Vector3.zero, false);
            var universal = Joint<TFUniversal>(Vector3.zero, body);
            var limots = new[] { universal.limot0, universal.limot1, universal.limot2 };
            foreach (var limot in limots) limot.lostop = limot.histop = 0; // so each angle shows as its limit_err
            Player.Run(0.1f);
            body.transform.rotation = Quaternion.Euler(20, 0, 30); // axis 0, the body's up, leans 60 degrees off axis 1, world x
            var info = new TFJoint.Info1();
            universal.getInfo1(ref info);
            float[] expected = { 4.534f, 19.539f, -29.692f };
            for (int i = 0; i < 3; i++) Assert.Equal(expected[i], limots[i].limit_err, 2);
        }

        [Fact]
        public void FixedJointHoldsItsPose()
        {
            var arm = Body(new Vector3(1, 0, 0));
            Joint<TFBall>(Vector3.zero, arm);
            var tip = Body(new Vector3(1.5f, 0, 0));
            tip.transform.rotation = Quaternion.Euler(0, 30, 0);
            Joint<TFFixed>(tip.transform.position, tip, arm);
            Vector3 forward = arm.transform.InverseTransformDirection(tip.transform.forward);
            Player.Run(0.1f);
            Quaternion q = tip.transform.rotation * Quaternion.Euler(0, 5, 0); // turned 5 degrees off its pose, written with w < 0
            tip.transform.rotation = new Quaternion(-q.x, -q.y, -q.z, -q.w);
            Player.Run(0.5f);
            Assert.True(arm.transform.position.y < -0.5f); // the pair swung down
            Assert.True((arm.transform.InverseTransformPoint(tip.transform.position) - new Vector3(0.5f, 0, 0)).magnitude < 0.02f);
            Assert.True((arm.transform.InverseTransformDirection(tip.transform.forward) - forward).magnitude < 0.02f);
        }

        [Fact]
        public void Hinge3HoldsItsSuspensionRow()
        {
            var chassis = Body(new Vector3(0, 1, 0), false);
            chassis.GetComponent<TFMassBehaviour>().value = 1000;
            var wheel = Body(new Vector3(1, 0.5f, 0));
            var hinge3 = Joint<TFHinge3>(wheel.transform.position, chassis, wheel);
            hinge3.susp_erp = 0.2f;
            hinge3.susp_cfm = 1e-4f;
            hinge3.susp_preload = 0.1f;
            Player.Run(1);
            // the wheel rides preload below its anchor along the chassis' up, under its own weight
            Vector3 offset = chassis.transform.InverseTransformPoint(wheel.transform.position);
            Assert.True((offset - new Vector3(1, -0.6f, 0)).magnitude < 0.02f);
        }
    }
}
