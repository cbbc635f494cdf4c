// Printing: `show` (the active objects and what OnGUI drew), `show NAME` (one object and its
// scripts' public fields), `prefs`.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TF;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
    /// <summary>
    /// Prints a header line, then walks each active root transform depth first and prints one line
    /// per object, with children indented two more spaces per level, followed by the strings OnGUI
    /// recorded in GUI.Drawn.
    /// </summary>
    static void Show()
    {
        Out.WriteLine("scene " + SceneManager.GetActiveScene().name + ", time " + Fmt(Time.time, 0) + ", timeScale " +
            Fmt(Time.timeScale, 0) + ", fixedDeltaTime " + Fmt(Time.fixedDeltaTime, 0) + ", maximumDeltaTime " + Fmt(Time.maximumDeltaTime, 0) +
            ", frame " + Time.frameCount + ", lines drawn " + Debug.DrawLineCount);
        // The nested Line function increments this counter through the closure; objects carrying a
        // TFContact are counted here instead of being printed.
        int contacts = 0;
        void Line(Transform t, string indent)
        {
            GameObject go = t.gameObject;
            // Both this return and the HideInHierarchy one come before the recursion, so the
            // children of such an object are skipped as well.
            if (go.GetComponent<TFContact>() != null) { contacts++; return; }
            if ((go.hideFlags & HideFlags.HideInHierarchy) != 0) return;
            string s = indent + go.name + " " + Fmt(t.position, 0);
            // Unity's overloaded != treats a destroyed or missing component as null even though
            // the reference is set, so the extra check is needed after the type pattern.
            if (go.GetComponent<Text>() is Text text && text != null) s += " text \"" + text.text + "\"";
            if (go.GetComponent<Slider>() is Slider sl && sl != null) s += " slider " + Fmt(sl.value, 0);
            if (go.GetComponent<Button>() is Button b && b != null) s += b.interactable ? " button" : " button (not interactable)";
            // An object is marked asleep only when autoEnabled is false on its TFRigidbody.
            if (go.GetComponent<TFRigidbody>() is TFRigidbody rb && rb != null && !rb.autoEnabled) s += " asleep";
            Out.WriteLine(s);
            for (int i = 0; i < t.childCount; i++)
                if (t.GetChild(i).gameObject.activeInHierarchy) Line(t.GetChild(i), indent + "  ");
        }
        // Starting only from objects without a parent means each subtree is printed once, from its
        // root.
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.parent == null && t.gameObject.activeInHierarchy) Line(t, "  ");
        if (contacts > 0) Out.WriteLine("  (" + contacts + " TF contacts)");
        Out.WriteLine("OnGUI drew " + GUI.Drawn.Count + (GUI.Drawn.Count > 0 ? ":" : ""));
        foreach (string d in GUI.Drawn) Out.WriteLine("  " + d);
    }

    /// <summary>
    /// Looks the object up with Find, prints a one-line transform summary, then one line per
    /// component except the Transform.
    /// </summary>
    static void ShowObject(string name)
    {
        GameObject go = Find(name);
        if (go == null) { Out.WriteLine("no object " + name); return; }
        Transform t = go.transform;
        Out.WriteLine(go.name + (go.activeInHierarchy ? " (shown)" : " (hidden)") + " at " + Fmt(t.position, 0) + ", rotation " +
            Fmt(t.eulerAngles, 0) + ", scale " + Fmt(t.localScale, 0) + ", parent " + (t.parent == null ? "none" : t.parent.name) +
            ", tag " + go.tag + ", layer " + go.layer + ", children " + t.childCount);
        foreach (Component c in go.GetComponents<Component>())
        {
            if (c is Transform) continue;
            var parts = new List<string>();
            if (c is Behaviour be && !be.enabled) parts.Add("disabled");
            // The first matching case wins, so order matters. SkinnedMeshRenderer must come before
            // Renderer. MonoBehaviour must come last so that Text, Slider and Button keep their
            // own lines and are not dumped by reflection.
            switch (c)
            {
                case Text x: parts.Add("text \"" + x.text + "\""); break;
                case Slider x: parts.Add("value " + Fmt(x.value, 0) + ", interactable " + x.interactable); break;
                case Button x: parts.Add("interactable " + x.interactable); break;
                case BoxCollider x: parts.Add("size " + Fmt(x.size, 0) + ", trigger " + x.isTrigger); break;
                case SphereCollider x: parts.Add("radius " + Fmt(x.radius, 0) + ", trigger " + x.isTrigger); break;
                case CapsuleCollider x: parts.Add("radius " + Fmt(x.radius, 0) + ", height " + Fmt(x.height, 0)); break;
                case Rigidbody x: parts.Add("kinematic " + x.isKinematic + ", velocity " + Fmt(x.velocity, 0) + ", sleeping " + x.IsSleeping()); break;
                case MeshFilter x: parts.Add("mesh " + (x.sharedMesh == null ? "none" : x.sharedMesh.name + " " + x.sharedMesh.vertexCount + " vertices")); break;
                // sharedMaterial?.color is a nullable Color; when the material is missing it boxes
                // to null and prints "null".
                case SkinnedMeshRenderer x: parts.Add("blend shapes " + Fmt(x.GetBlendShapeWeight(0), 0) + ", " + Fmt(x.GetBlendShapeWeight(1), 0) + ", colour " + Fmt(x.sharedMaterial?.color, 0)); break;
                case Renderer x: parts.Add("enabled " + x.enabled + (x.sharedMaterial == null ? "" : ", colour " + Fmt(x.sharedMaterial.color, 0))); break;
                case AudioSource x: parts.Add("clip " + Fmt(x.clip, 1) + ", playing " + x.isPlaying); break;
                case Animator x: parts.Add("cutterOn " + x.GetBool("cutterOn")); break;
                case MonoBehaviour m: Members(m, parts); break;
            }
            Out.WriteLine("  " + c.GetType().Name + (parts.Count > 0 ? ": " + string.Join("; ", parts) : ""));
        }
    }

    // A script's public fields and properties, and what its parameterless Get methods return.
    static void Members(MonoBehaviour m, List<string> parts)
    {
        Type t = m.GetType();
        // A member counts as the project's own when its declaring type, or the type itself, lives
        // in GameplayController's assembly. This keeps Unity's base-class members out of the dump.
        bool Own(MemberInfo x) => (x as Type ?? x.DeclaringType).Assembly == typeof(GameplayController).Assembly;
        // What the Inspector shows: public fields and [SerializeField] ones.
        for (Type d = t; Own(d); d = d.BaseType)
            foreach (FieldInfo f in d.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                    parts.Add(f.Name + " = " + Try(() => f.GetValue(m)));
        // Only readable, non-indexed properties are listed, because reading an indexed one would
        // need arguments.
        foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
            if (Own(p) && p.GetIndexParameters().Length == 0 && p.CanRead) parts.Add(p.Name + " = " + Try(() => p.GetValue(m)));
        // These Get methods are actually invoked, so any side effects they have happen each time
        // an object is shown.
        foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            if (Own(mi) && mi.Name.StartsWith("Get") && mi.GetParameters().Length == 0 && mi.ReturnType != typeof(void) && !mi.IsGenericMethod)
                parts.Add(mi.Name + "() = " + Try(() => mi.Invoke(m, null)));
    }

    /// <summary>
    /// Reflection wraps a member's exception in TargetInvocationException, so the inner exception
    /// is unwrapped. A throwing getter therefore shows as, for example, "(NullReferenceException)".
    /// </summary>
    static string Try(Func<object> get)
    {
        try { return Fmt(get(), 0); }
        catch (Exception e) { return "(" + (e.InnerException ?? e).GetType().Name + ")"; }
    }

    static void Prefs()
    {
        if (PlayerPrefs.All.Count == 0) Out.WriteLine("no prefs");
        // Sorting keys ordinally gives the same order whatever the current culture.
        foreach (var kv in PlayerPrefs.All.OrderBy(kv => kv.Key, StringComparer.Ordinal)) Out.WriteLine(kv.Key + " = " + Fmt(kv.Value, 0));
    }

    /// <summary>
    /// depth limits nesting. ScriptableObjects are expanded only at depth 0, serializable objects
    /// only below 2, and list items are formatted at depth+2. So a serializable item inside a
    /// top-level list prints just its type name.
    /// </summary>
    static string Fmt(object v, int depth)
    {
        switch (v)
        {
            case null: return "null";
            // This case uses Unity's overloaded ==, so a referenced but destroyed object is caught
            // here before the other Object cases read its name.
            case Object o when o == null: return "null (destroyed)";
            // Its fields are formatted at depth 1, so a serializable field inside it expands one
            // more level (1 < 2) and no further.
            case ScriptableObject o when depth == 0: return o.name + " " + Fields(o, 1);
            case Component o: return o.name + " (" + o.GetType().Name + ")";
            case Object o: return o.name != "" ? o.name : o.GetType().Name;
            case string s: return "\"" + s + "\"";
            // Mapping -0 to 0 avoids printing "-0". The format keeps at most four decimals, so
            // 1.23456 becomes "1.2346" and 2 becomes "2".
            case float f: return (f == 0 ? 0 : f).ToString("0.####", Inv);
            case Vector3 p: return "(" + Fmt(p.x, 0) + ", " + Fmt(p.y, 0) + ", " + Fmt(p.z, 0) + ")";
            case Vector2 p: return "(" + Fmt(p.x, 0) + ", " + Fmt(p.y, 0) + ")";
            case Quaternion q: return "euler " + Fmt(q.eulerAngles, 0);
            case Color c: return "(" + Fmt(c.r, 0) + ", " + Fmt(c.g, 0) + ", " + Fmt(c.b, 0) + ", " + Fmt(c.a, 0) + ")";
            // Only the diagonal m00, m11 and m22 is shown.
            case Matrix4x4 x: return "diag(" + Fmt(x.m00, 0) + ", " + Fmt(x.m11, 0) + ", " + Fmt(x.m22, 0) + ")";
            case IDictionary d: return d.Count + " entries";
            case IList l:
                var items = new List<string>();
                // At most six items are printed, followed by a count. For ten items, six are shown
                // and then "... (10)".
                foreach (object e in l) { if (items.Count == 6) { items.Add("... (" + l.Count + ")"); break; } items.Add(Fmt(e, depth + 2)); }
                return "[" + string.Join(", ", items) + "]";
        }
        Type t = v.GetType();
        // Covers the remaining primitives such as int, bool and double, plus enums; floats were
        // already handled above.
        if (t.IsPrimitive || t.IsEnum) return Convert.ToString(v, Inv);
        // A non-Unity type marked [Serializable] is expanded into its public fields while depth <
        // 2; otherwise only its type name is printed.
        if (depth < 2 && t.IsDefined(typeof(SerializableAttribute), false)) return Fields(v, depth + 1);
        return t.Name;
    }

    /// <summary>
    /// Public instance fields only, delegates left out, each value formatted at the depth the
    /// caller passes.
    /// </summary>
    static string Fields(object o, int depth) =>
        "{" + string.Join(", ", o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public)
            .Where(f => !typeof(Delegate).IsAssignableFrom(f.FieldType)).Select(f => f.Name + " = " + Fmt(f.GetValue(o), depth))) + "}";
}
