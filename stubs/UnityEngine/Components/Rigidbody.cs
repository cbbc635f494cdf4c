// Stand-in for the Unity engine: Rigidbody (velocities from applied forces; moved by Physics.Simulate, no gravity).
namespace UnityEngine {
    public class Rigidbody : Component {
        public float mass { get; set; } = 1;
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 centerOfMass { get; set; }
        public Vector3 inertiaTensor { get; set; } = Vector3.one;
        public Quaternion inertiaTensorRotation { get; set; } = Quaternion.identity;
        public Vector3 worldCenterOfMass => transform.TransformPoint(centerOfMass);

        // ForceMode.Force over one fixed step: linear by force/mass, angular by torque/inertia in the inertia frame.
        public void AddForceAtPosition(Vector3 force, Vector3 position) {
            if (isKinematic) return;
            float dt = Time.fixedDeltaTime;
            velocity += force / mass * dt;
            Quaternion q = transform.rotation * inertiaTensorRotation;
            Vector3 t = Quaternion.Inverse(q) * Vector3.Cross(position - worldCenterOfMass, force);
            angularVelocity += q * new Vector3(t.x / inertiaTensor.x, t.y / inertiaTensor.y, t.z / inertiaTensor.z) * dt;
        }

        public Vector3 GetRelativePointVelocity(Vector3 relativePoint) =>
            velocity + Vector3.Cross(angularVelocity, transform.TransformPoint(relativePoint) - worldCenterOfMass);

        // Asleep while the kinetic energy per mass stays under Unity's default sleep threshold (0.005).
        public bool IsSleeping() => 0.5f * (velocity.sqrMagnitude + angularVelocity.sqrMagnitude) < 0.005f;

        internal void Move(float step) {
            transform.position += velocity * step;
            float w = angularVelocity.magnitude;
            if (w > 0) transform.rotation = Quaternion.AngleAxis(w * step * Mathf.Rad2Deg, angularVelocity / w) * transform.rotation;
        }
    }
}
