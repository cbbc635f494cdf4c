// Stand-in for the Unity engine: Object, the base of everything the engine owns (null when destroyed, Instantiate, Destroy, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        static int nextId;
        int id = ++nextId;
        string objName = "";
        internal bool destroyed;
        static readonly List<(Object obj, float time)> pending = new List<(Object, float)>();
        static readonly MethodInfo cloneMethod = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

        public string name {
            get { return this is Component c && c.gameObject is not null ? c.gameObject.objName : objName; }
            set { if (this is Component c && c.gameObject is not null) c.gameObject.objName = value; else objName = value; }
        }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => id;
        public override string ToString() => IsNull(this) ? "null" : name + " (" + GetType().FullName + ")";

        // A destroyed object compares equal to null, as in Unity.
        static bool IsNull(Object o) => o is null || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => (o == null || o is Object) && this == o as Object;
        public override int GetHashCode() => id;

        public static void Destroy(Object obj) => Destroy(obj, 0);
        // Destruction happens at the end of the frame (or t seconds of scaled time later).
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) pending.Add((obj, Time.time + t)); }
        /// <summary>
        /// A Transform is skipped silently, where Unity logs an error. A ScriptableObject or other
        /// non-scene object is only marked destroyed, without the OnDisable and OnDestroy that
        /// Unity sends it.
        /// </summary>
        public static void DestroyImmediate(Object obj) {
            if (IsNull(obj)) return;
            if (obj is GameObject go) GameObject.Kill(new List<GameObject> { go });
            else if (obj is Component c) { if (!(c is Transform)) c.gameObject.KillComponent(c); }
            else obj.destroyed = true;
        }
        internal static void DestroyDue() {
            foreach (var p in pending.ToArray()) if (p.time <= Time.time) { pending.Remove(p); DestroyImmediate(p.obj); }
        }
        internal static void ClearPending() => pending.Clear();

        /// <summary>
        /// The flag is set on any object here, a child included. Unity keeps only root objects this
        /// way and logs a warning for others.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go is not null) go.dontDestroy = true;
        }

        // Active objects only; components whether enabled or not.
        public static Object[] FindObjectsOfType(Type type) {
            var found = new List<Object>();
            foreach (GameObject go in GameObject.all.ToArray()) {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                foreach (Component c in go.components) if (type.IsInstanceOfType(c)) found.Add(c);
            }
            return found.ToArray();
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        public static Object FindObjectOfType(Type type) { Object[] all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object Instantiate(Object original) => Instantiate<Object>(original);
        // Clones the whole GameObject hierarchy; references into it are remapped to the clones.
        public static T Instantiate<T>(T original) where T : Object {
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src is null) {
                Object o = (Object)((Object)original).MemberwiseClone();
                o.id = ++nextId;
                o.objName = original.name + "(Clone)";
                return (T)o;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var clones = new List<Component>();
            GameObject copy = CloneTree(src, null, map, clones);
            copy.name = src.name + "(Clone)";
            copy.transform.localPosition = src.transform.position;
            copy.transform.localRotation = src.transform.rotation;
            foreach (Component c in clones) RemapFields(c, map);
            if (copy.activeInHierarchy) GameObject.Activate(copy);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<object, object> map, List<Component> clones) {
            var g = new GameObject(src.name) { tag = src.tag, layer = src.layer, hideFlags = src.hideFlags };
            g.activeSelfValue = src.activeSelf;
            Transform t = g.transform, st = src.transform;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent is not null) t.Link(parent);
            map[src] = g; map[st] = t;
            foreach (Component c in src.components) {
                if (c is Transform) continue;
                // MemberwiseClone copies every field, including private unserialized ones. Remap
                // then leaves a Dictionary or other non-List collection shared with the original.
                // Unity's Instantiate copies only serialized fields.
                var n = (Component)c.MemberwiseClone();
                n.id = ++nextId;
                n.gameObject = g;
                if (n is MonoBehaviour m) { m.awoken = m.started = false; MonoBehaviour.live.Add(m); }
                g.components.Add(n); map[c] = n; clones.Add(n);
            }
            foreach (Transform ch in st.children) CloneTree(ch.gameObject, t, map, clones);
            return g;
        }

        static void RemapFields(object obj, Dictionary<object, object> map) {
            for (Type t = obj.GetType(); t != null; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
                    object v = f.GetValue(obj), n = Remap(v, map);
                    if (!ReferenceEquals(v, n)) f.SetValue(obj, n);
                }
        }

        // Objects of the hierarchy map to their clones; arrays, lists and [Serializable] script classes are copied.
        static object Remap(object v, Dictionary<object, object> map) {
            if (v == null || v is string || v is Delegate || v.GetType().IsValueType) return v;
            if (map.TryGetValue(v, out object n)) return n;
            if (v is Object) return v;
            Type t = v.GetType();
            if (v is Array a) {
                Array c = (Array)a.Clone();
                map[v] = c;
                if (a.Rank == 1 && !t.GetElementType().IsValueType) for (int i = 0; i < c.Length; i++) c.SetValue(Remap(c.GetValue(i), map), i);
                return c;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
                var c = (IList)Activator.CreateInstance(t, v);
                map[v] = c;
                if (!t.GetGenericArguments()[0].IsValueType) for (int i = 0; i < c.Count; i++) c[i] = Remap(c[i], map);
                return c;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System")) {
                object c = cloneMethod.Invoke(v, null);
                // The map keeps one clone per original instance, so fields that share a
                // [Serializable] object still share its clone. Unity's serializer, outside
                // SerializeReference, gives each field its own copy.
                map[v] = c;
                RemapFields(c, map);
                return c;
            }
            return v;
        }
    }
}
