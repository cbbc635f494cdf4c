// Stand-in for the Unity engine: Physics (not PhysX: collider bounds overlap and a ray test against them), Collision, RaycastHit.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine {
    public static class Physics {
        // An unordered pair of colliders touching in the last step; the value says whether it is a trigger pair.
        struct Pair : System.IEquatable<Pair> {
            public Collider a, b;
            public bool Equals(Pair p) => ReferenceEquals(a, p.a) && ReferenceEquals(b, p.b) || ReferenceEquals(a, p.b) && ReferenceEquals(b, p.a);
            public override bool Equals(object o) => o is Pair p && Equals(p);
            public override int GetHashCode() => RuntimeHelpers.GetHashCode(a) ^ RuntimeHelpers.GetHashCode(b);
        }
        static Dictionary<Pair, bool> touching = new Dictionary<Pair, bool>();

        static List<Collider> Live() {
            var list = new List<Collider>();
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
            return list;
        }

        static bool Overlap(Bounds a, Bounds b) {
            Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
            return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
        }

        // To the collider's object and, as Unity does, to its rigidbody's object when that is another one; disabled scripts too.
        static void Send(Collider self, string message, object arg) {
            if (self == null) return;
            GameObject go = self.gameObject;
            go.SendToScripts(message, arg, true);
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != go) rb.gameObject.SendToScripts(message, arg, true);
        }

        // One physics step (called by the player loop after FixedUpdate): moves the non-kinematic Rigidbodies by their
        // velocity (no gravity), then sends the trigger and collision messages of the collider pairs whose bounds overlap.
        public static void Simulate(float step) {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
                if (!rb.isKinematic && rb.gameObject.activeInHierarchy) rb.Move(step);
            List<Collider> cs = Live();
            var bounds = new Bounds[cs.Count];
            var bodies = new Rigidbody[cs.Count];
            for (int i = 0; i < cs.Count; i++) { bounds[i] = cs[i].bounds; bodies[i] = cs[i].attachedRigidbody; }
            var now = new Dictionary<Pair, bool>();
            for (int i = 0; i < cs.Count; i++)
                for (int j = i + 1; j < cs.Count; j++) {
                    Collider a = cs[i], b = cs[j];
                    if (a.gameObject == b.gameObject || bodies[i] != null && bodies[i] == bodies[j] || !Overlap(bounds[i], bounds[j])) continue;
                    var p = new Pair { a = a, b = b };
                    bool trigger = a.isTrigger || b.isTrigger, was = touching.ContainsKey(p);
                    now[p] = trigger;
                    if (trigger) {
                        string m = was ? "OnTriggerStay" : "OnTriggerEnter";
                        Send(a, m, b); Send(b, m, a);
                    } else if (!was) {
                        Send(a, "OnCollisionEnter", new Collision(b)); Send(b, "OnCollisionEnter", new Collision(a));
                    }
                }
            // Pairs that stopped touching, or whose collider was destroyed or disabled.
            foreach (var kv in touching)
                if (kv.Value && !now.ContainsKey(kv.Key)) { Send(kv.Key.a, "OnTriggerExit", kv.Key.b); Send(kv.Key.b, "OnTriggerExit", kv.Key.a); }
            touching = now;
        }

        // Hits on the world bounds of the enabled colliders (triggers included) that the ray enters within maxDistance.
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) {
            var hits = new List<RaycastHit>();
            Vector3 o = ray.origin, d = ray.direction.normalized;
            foreach (var c in Live()) {
                Bounds b = c.bounds;
                Vector3 min = b.min, max = b.max;
                float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
                for (int i = 0; i < 3; i++) {
                    if (Mathf.Abs(d[i]) < 1e-8f) {
                        if (o[i] < min[i] || o[i] > max[i]) tin = float.PositiveInfinity;
                        continue;
                    }
                    float t0 = (min[i] - o[i]) / d[i], t1 = (max[i] - o[i]) / d[i];
                    tin = Mathf.Max(tin, Mathf.Min(t0, t1));
                    tout = Mathf.Min(tout, Mathf.Max(t0, t1));
                }
                if (tin <= tout && tin >= 0 && tin <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, point = o + d * tin, distance = tin });
            }
            return hits.ToArray();
        }
    }

    public class Collision {
        internal Collision(Collider other) { collider = other; }
        public Collider collider { get; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public struct RaycastHit {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
    }
}
