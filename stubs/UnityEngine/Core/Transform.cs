// Stand-in for the Unity engine: Transform (hierarchy, local and world pose; the rotation is stored normalised).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Transform : Component {
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;
        Transform p;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = Normalise(value); }
        public Vector3 localScale { get => ls; set => ls = value; }
        public Vector3 localEulerAngles { get => lr.eulerAngles; set => localRotation = Quaternion.Euler(value); }
        public Vector3 position { get => TransformPointFromParent(lp); set => lp = p is null ? value : p.InverseTransformPoint(value); }
        public Quaternion rotation {
            get => p is null ? lr : p.rotation * lr;
            set => lr = Normalise(p is null ? value : Quaternion.Inverse(p.rotation) * value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale => p is null ? ls : Vector3.Scale(p.lossyScale, ls);

        public Vector3 right { get => rotation * Vector3.right; set => rotation = FromTo(Vector3.right, value); }
        public Vector3 up { get => rotation * Vector3.up; set => rotation = FromTo(Vector3.up, value); }
        // As Quaternion.LookRotation(value) with Vector3.up: yaw and pitch, no roll.
        public Vector3 forward {
            get => rotation * Vector3.forward;
            set {
                Vector3 f = value.normalized;
                if (f.sqrMagnitude > 0) rotation = Quaternion.Euler(-MathF.Asin(Math.Clamp(f.y, -1f, 1f)) * Mathf.Rad2Deg, MathF.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
            }
        }

        public Vector3 TransformPoint(Vector3 point) => TransformPointFromParent(lp + lr * Vector3.Scale(ls, point));
        Vector3 TransformPointFromParent(Vector3 v) => p is null ? v : p.TransformPoint(v);
        public Vector3 InverseTransformPoint(Vector3 point) {
            if (p is not null) point = p.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(lr) * (point - lp), ls);
        }
        public Vector3 TransformVector(Vector3 vector) {
            Vector3 v = lr * Vector3.Scale(ls, vector);
            return p is null ? v : p.TransformVector(v);
        }
        public Vector3 InverseTransformVector(Vector3 vector) {
            if (p is not null) vector = p.InverseTransformVector(vector);
            return Divide(Quaternion.Inverse(lr) * vector, ls);
        }
        public Vector3 TransformDirection(Vector3 direction) => rotation * direction;
        public Vector3 InverseTransformDirection(Vector3 direction) => Quaternion.Inverse(rotation) * direction;
        public Matrix4x4 localToWorldMatrix => p is null ? Matrix4x4.TRS(lp, lr, ls) : p.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Transform parent { get => p; set => SetParent(value, true); }
        public void SetParent(Transform parent) => SetParent(parent, true);
        public void SetParent(Transform parent, bool worldPositionStays) {
            if (ReferenceEquals(parent, p)) return;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            bool wasActive = gameObject.activeInHierarchy;
            Transform old = p;
            old?.children.Remove(this);
            p = null;
            if (parent is not null) Link(parent);
            if (worldPositionStays) { position = wp; rotation = wr; localScale = p is null ? ws : Divide(ws, p.lossyScale); }
            if (wasActive != gameObject.activeInHierarchy) { if (wasActive) GameObject.Deactivate(gameObject); else GameObject.Activate(gameObject); }
            ParentChanged(this);
            old?.gameObject.SendToScripts("OnTransformChildrenChanged", null, false);
            p?.gameObject.SendToScripts("OnTransformChildrenChanged", null, false);
        }
        internal void Link(Transform parent) { p = parent; parent.children.Add(this); }
        static void ParentChanged(Transform t) {
            t.gameObject.SendToScripts("OnTransformParentChanged", null, false);
            foreach (Transform c in t.children.ToArray()) ParentChanged(c);
        }

        public int childCount => children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) => children[index];
        public void DetachChildren() { foreach (Transform c in children.ToArray()) c.parent = null; }

        static Quaternion Normalise(Quaternion q) {
            float m = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return m < 1e-6f ? Quaternion.identity : new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }
        // As Quaternion.FromToRotation.
        static Quaternion FromTo(Vector3 from, Vector3 to) {
            Vector3 axis = Vector3.Cross(from, to);
            float angle = MathF.Atan2(axis.magnitude, Vector3.Dot(from, to)) * Mathf.Rad2Deg;
            if (axis.sqrMagnitude < 1e-12f) axis = Vector3.Cross(from, Math.Abs(from.x) < 0.9f ? Vector3.right : Vector3.up);
            return Quaternion.AngleAxis(angle, axis);
        }
        static Vector3 Divide(Vector3 a, Vector3 b) => new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
    }
}
