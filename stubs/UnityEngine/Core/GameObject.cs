// Stand-in for the Unity engine: GameObject (components, activation, tags, lookups).
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public sealed class GameObject : Object {
        internal static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<(GameObject go, Type type)> adding = new List<(GameObject, Type)>();
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelfValue = true, dontDestroy;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) {
            this.name = name;
            all.Add(this);
            transform = (Transform)Attach((Component)Activator.CreateInstance(typeof(Transform), true));
        }
        public GameObject(string name, params Type[] components) : this(name) { foreach (Type t in components) AddComponent(t); }

        public Transform transform { get; }
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag here. Unity throws when a tag not defined in its tag
        /// list is set.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here. Unity logs an error for a layer outside 0 to 31.
        /// </summary>
        public int layer { get; set; }
        public bool CompareTag(string tag) => this.tag == tag;
        public bool activeSelf => activeSelfValue;
        public bool activeInHierarchy => activeSelfValue && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) {
            if (activeSelfValue == value) return;
            bool was = activeInHierarchy;
            activeSelfValue = value;
            if (was != activeInHierarchy) { if (value) Activate(this); else Deactivate(this); }
        }

        // Runs f on go and its descendants that are active themselves.
        static void ForActive(GameObject go, Action<GameObject> f) {
            f(go);
            foreach (Transform c in go.transform.children.ToArray()) if (c.gameObject.activeSelf) ForActive(c.gameObject, f);
        }
        internal static void Activate(GameObject go) => ForActive(go, g => { foreach (MonoBehaviour m in g.Scripts()) m.Wake(); });
        internal static void Deactivate(GameObject go) => ForActive(go, g => {
            foreach (MonoBehaviour m in g.Scripts()) {
                if (m.awoken && m.enabled) Messages.Send(m, "OnDisable");
                MonoBehaviour.StopRoutines(m);
            }
        });

        internal MonoBehaviour[] Scripts() => components.FindAll(c => c is MonoBehaviour).ConvertAll(c => (MonoBehaviour)c).ToArray();

        // Internal helper (stand-in only): sends a message to every MonoBehaviour on this object.
        internal void SendToScripts(string message, object arg, bool includeDisabled) {
            foreach (MonoBehaviour m in Scripts())
                if (!m.destroyed && (includeDisabled || m.enabled && activeInHierarchy)) Messages.Send(m, message, arg);
        }

        Component Attach(Component c) {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour m) MonoBehaviour.live.Add(m);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        // Adds what [RequireComponent] names first (abstract types excepted); Awake and OnEnable run at once on an active object.
        public Component AddComponent(Type componentType) {
            adding.Add((this, componentType));
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                    if (req != null && !req.IsAbstract && GetComponent(req) is null && !adding.Contains((this, req))) AddComponent(req);
            adding.Remove((this, componentType));
            Component c = Attach((Component)Activator.CreateInstance(componentType, true));
            if (c is MonoBehaviour m && activeInHierarchy) m.Wake();
            return c;
        }

        public Component GetComponent(Type type) => components.Find(c => type.IsInstanceOfType(c));
        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component[] GetComponents(Type type) => components.FindAll(c => type.IsInstanceOfType(c)).ToArray();
        public T[] GetComponents<T>() => Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c);
        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) { T[] found = GetComponentsInChildren<T>(includeInactive); return found.Length > 0 ? found[0] : default; }
        // Depth first, this object included.
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (Transform c in go.transform.children) Collect(c.gameObject, includeInactive, found);
        }

        static GameObject[] Active(Predicate<GameObject> match) => all.FindAll(g => !g.destroyed && g.activeInHierarchy && match(g)).ToArray();
        /// <summary>
        /// Only an exact name match is tried. Unity's Find also reads a name containing '/' as a
        /// path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) { GameObject[] f = Active(g => g.name == name); return f.Length > 0 ? f[0] : null; }
        /// <summary>
        /// A tag that was never defined just gives no objects here, where Unity throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => Active(g => g.tag == tag);
        public static GameObject FindGameObjectWithTag(string tag) { GameObject[] f = FindGameObjectsWithTag(tag); return f.Length > 0 ? f[0] : null; }

        // Destroys these objects with their children: OnDisable on all, then OnDestroy on all, then they read as null.
        internal static void Kill(List<GameObject> roots) {
            var gos = new List<GameObject>();
            foreach (GameObject r in roots) ForAll(r, gos.Add);
            foreach (GameObject g in gos)
                if (g.activeInHierarchy) foreach (MonoBehaviour m in g.Scripts()) if (m.awoken && m.enabled) Messages.Send(m, "OnDisable");
            foreach (GameObject g in gos) foreach (MonoBehaviour m in g.Scripts()) if (m.awoken) Messages.Send(m, "OnDestroy");
            foreach (GameObject r in roots) {
                Transform p = r.transform.parent;
                if (p is not null && !p.destroyed) { p.children.Remove(r.transform); p.gameObject.SendToScripts("OnTransformChildrenChanged", null, false); }
            }
            foreach (GameObject g in gos) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            all.RemoveAll(g => g.destroyed);
            MonoBehaviour.live.RemoveAll(m => m.destroyed);
        }
        static void ForAll(GameObject go, Action<GameObject> f) { f(go); foreach (Transform c in go.transform.children) ForAll(c.gameObject, f); }

        internal void KillComponent(Component c) {
            if (c is MonoBehaviour m) {
                if (m.awoken && m.enabled && activeInHierarchy) Messages.Send(m, "OnDisable");
                if (m.awoken) Messages.Send(m, "OnDestroy");
                MonoBehaviour.live.Remove(m);
            }
            components.Remove(c);
            c.destroyed = true;
        }
    }
}
