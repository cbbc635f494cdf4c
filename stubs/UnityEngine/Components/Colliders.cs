// Stand-in for the Unity engine: Collider and the Box, Sphere, Capsule and Mesh colliders (shape data and world bounds).
namespace UnityEngine {
    public abstract class Collider : Component {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        // The Rigidbody on this object or the nearest parent.
        public Rigidbody attachedRigidbody {
            get {
                for (Transform t = transform; t != null; t = t.parent) {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        // World axis-aligned bounds.
        public Bounds bounds => WorldBounds();

        // The shape's local box, whose 8 corners are taken to world space.
        internal abstract void LocalBox(out Vector3 min, out Vector3 max);

        /// <summary>
        /// Bounds are computed even when the collider is disabled or its object is inactive; Unity
        /// gives an empty box in that case.
        /// </summary>
        internal virtual Bounds WorldBounds() {
            LocalBox(out Vector3 lo, out Vector3 hi);
            Matrix4x4 m = transform.localToWorldMatrix;
            Vector3 min = Vector3.one * float.PositiveInfinity, max = Vector3.one * float.NegativeInfinity;
            for (int i = 0; i < 8; i++) {
                Vector3 p = m.MultiplyPoint3x4(new Vector3((i & 1) == 0 ? lo.x : hi.x, (i & 2) == 0 ? lo.y : hi.y, (i & 4) == 0 ? lo.z : hi.z));
                min = Vector3.Min(min, p); max = Vector3.Max(max, p);
            }
            return new Bounds((min + max) * 0.5f, max - min);
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override void LocalBox(out Vector3 min, out Vector3 max) { min = center - size * 0.5f; max = center + size * 0.5f; }
    }

    public class SphereCollider : Collider {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override void LocalBox(out Vector3 min, out Vector3 max) { min = center - Vector3.one * radius; max = center + Vector3.one * radius; }
        // A sphere stays a sphere: its radius scales by the largest axis of the scale.
        internal override Bounds WorldBounds() {
            Vector3 s = transform.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z));
            return new Bounds(transform.TransformPoint(center), Vector3.one * (2 * r));
        }
    }

    public class CapsuleCollider : Collider {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2;
        public int direction { get; set; } = 1;
        internal override void LocalBox(out Vector3 min, out Vector3 max) {
            Vector3 e = Vector3.one * radius;
            e[direction] = Mathf.Max(radius, height * 0.5f);
            min = center - e; max = center + e;
        }
    }

    public class MeshCollider : Collider {
        public Mesh sharedMesh { get; set; }
        internal override void LocalBox(out Vector3 min, out Vector3 max) {
            Bounds b = sharedMesh != null ? sharedMesh.bounds : new Bounds();
            min = b.min; max = b.max;
        }
    }
}
