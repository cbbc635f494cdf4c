// Stand-in for the Unity engine: Component, Behaviour, MonoBehaviour (messages, Invoke, coroutines), ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
    public class Component : Object {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component {
        bool on = true;
        public bool enabled {
            get => on;
            set { if (on == value) return; on = value; if (this is MonoBehaviour m) m.EnabledChanged(); }
        }
        public bool isActiveAndEnabled => on && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour {
        internal static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> toStart = new List<MonoBehaviour>();
        static readonly List<(MonoBehaviour owner, string method, double time)> invokes = new List<(MonoBehaviour, string, double)>();
        static readonly List<Routine> routines = new List<Routine>();
        internal bool awoken, started;

        class Routine {
            public MonoBehaviour owner; public IEnumerator it; public int frame; public double until; public bool endOfFrame;
        }

        // Awake (once) and OnEnable, when the object is or becomes active.
        internal void Wake() {
            if (destroyed) return;
            if (!awoken) { awoken = true; toStart.Add(this); Messages.Send(this, "Awake"); }
            if (enabled && !destroyed && gameObject.activeInHierarchy) Messages.Send(this, "OnEnable");
        }
        internal void EnabledChanged() {
            if (destroyed || !awoken || !gameObject.activeInHierarchy) return;
            Messages.Send(this, enabled ? "OnEnable" : "OnDisable");
        }

        internal static void StartPending() {
            foreach (MonoBehaviour m in toStart.ToArray()) {
                if (m.destroyed) toStart.Remove(m);
                else if (m.enabled && m.gameObject.activeInHierarchy) { toStart.Remove(m); m.started = true; Messages.Send(m, "Start"); }
            }
        }

        // Sends to enabled scripts of active objects (started ones only, unless startedOnly is false).
        internal static void Broadcast(string message, object arg = null, bool startedOnly = true) {
            foreach (MonoBehaviour m in live.ToArray())
                if (Messages.Find(m.GetType(), message) != null && !m.destroyed && (m.started || !startedOnly && m.awoken) && m.enabled && m.gameObject.activeInHierarchy)
                    Messages.Send(m, message, arg);
        }

        public void Invoke(string methodName, float time) => invokes.Add((this, methodName, Time.time + time));

        public Coroutine StartCoroutine(IEnumerator routine) {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var r = new Routine { owner = this, it = routine };
            routines.Add(r);
            Step(r);
            // The returned Coroutine has no link to the routine, so yielding it from another
            // coroutine waits one frame only. Unity waits until this routine ends.
            return new Coroutine();
        }

        public static void print(object message) => Debug.Log(message);

        static void Step(Routine r) {
            bool more;
            try { more = r.it.MoveNext(); } catch (Exception e) { Debug.Exception(e); more = false; }
            if (!more) { routines.Remove(r); return; }
            object y = r.it.Current;
            r.frame = Time.frameCount;
            // Any other yielded value only resumes on the next frame after Update, including a
            // nested IEnumerator or a Coroutine. Unity runs a yielded IEnumerator as a nested
            // coroutine and waits for it to finish.
            r.until = y is WaitForSeconds w ? Time.time + w.seconds : 0;
            r.endOfFrame = y is WaitForEndOfFrame;
        }

        // Invoke timers and coroutines (null and WaitForSeconds), after Update; scaled time.
        internal static void RunTimers() {
            foreach (var i in invokes.ToArray()) {
                if (i.owner.destroyed) { invokes.Remove(i); continue; }
                if (i.time > Time.time) continue;
                invokes.Remove(i);
                MethodInfo m = Messages.Find(i.owner.GetType(), i.method);
                if (m == null || m.GetParameters().Length > 0) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Messages.Call(m, i.owner, null);
            }
            foreach (Routine r in routines.ToArray())
                if (r.owner.destroyed) routines.Remove(r);
                else if (!r.endOfFrame && r.frame < Time.frameCount && r.until <= Time.time) Step(r);
        }
        internal static void RunEndOfFrame() {
            foreach (Routine r in routines.ToArray()) if (r.endOfFrame && !r.owner.destroyed) Step(r);
        }
        internal static void StopRoutines(MonoBehaviour m) => routines.RemoveAll(r => r.owner == m);
        internal static void ClearAll() { toStart.Clear(); invokes.Clear(); routines.Clear(); live.Clear(); }
    }

    public class YieldInstruction { }
    public sealed class Coroutine : YieldInstruction { internal Coroutine() { } }
    public sealed class WaitForSeconds : YieldInstruction {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public class ScriptableObject : Object {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        public static ScriptableObject CreateInstance(Type type) {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Messages.Send(so, "Awake");
            Messages.Send(so, "OnEnable");
            return so;
        }
    }

    // Messages by name through reflection: private and base-class methods included, found once per type.
    internal static class Messages {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name) {
            if (cache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; m == null && t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (MethodInfo x in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (x.Name == name && x.GetParameters().Length <= 1) { m = x; break; }
            return cache[(type, name)] = m;
        }
        internal static void Send(object target, string name, object arg = null) {
            MethodInfo m = Find(target.GetType(), name);
            if (m != null) Call(m, target, m.GetParameters().Length == 0 ? null : new[] { arg });
        }
        // An exception in a script is logged and the frame goes on, as in Unity.
        internal static void Call(MethodInfo m, object target, object[] args) {
            try { m.Invoke(target, args); } catch (TargetInvocationException e) { Debug.Exception(e.InnerException); }
        }
    }
}
