// The host: does Unity's part. Reads commands from stdin, one a line, builds each scene in code when
// it loads (Scenes.*.cs), plays frames through the engine stand-in and prints what the scripts log.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

static partial class Host
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    // The stand-in's Debug also writes to the console: that copy is dropped and the log is printed
    // from Application.logMessageReceived.
    static TextWriter Out;

    static void Main()
    {
        Out = Console.Out;
        Console.SetOut(TextWriter.Null);
        Application.logMessageReceived += (text, stack, type) =>
            Out.WriteLine(type == LogType.Log ? text : type + ": " + text + (type == LogType.Exception ? " " + stack.Split('\n')[0].Trim() : ""));
        SceneManager.sceneLoaded += (scene, mode) => Build(scene.name);
        bool echo = Console.IsInputRedirected;
        Out.WriteLine("scenes: " + string.Join(", ", SceneManager.buildScenes) + "; type a command (quit to end)");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            if (echo) Out.WriteLine("> " + line);
            if (line == "quit") break;
            try { Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)); }
            catch (Exception e)
            {
                // A script failing is logged and play goes on, as in Unity.
                if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Out.WriteLine("exception: " + e.GetType().Name + ": " + e.Message);
            }
        }
        Application.Quit();
    }

    static void Command(string[] a)
    {
        string c = a[0];
        if (c == "scene" && a.Length == 2)
        {
            if (Array.IndexOf(SceneManager.buildScenes, a[1]) < 0) { Out.WriteLine("no scene " + a[1]); return; }
            // The load happens at the end of a frame; the scene is first seen after its own first frame.
            SceneManager.LoadScene(a[1]);
            Player.Frame();
            Player.Frame();
        }
        else if (c == "run" && a.Length == 2) Player.Run(Num(a[1]));
        else if (c == "click" && a.Length == 2)
        {
            Button b = Touch<Button>(a[1]);
            if (b != null && !b.interactable) Out.WriteLine("refused: " + a[1] + " is not interactable");
            else if (b != null) b.onClick.Invoke();
        }
        else if (c == "slide" && a.Length == 3)
        {
            Slider s = Touch<Slider>(a[1]);
            if (s != null) s.value = Num(a[2]);
        }
        else if (c == "move" && a.Length == 5)
        {
            GameObject go = Find(a[1]);
            if (go == null) Out.WriteLine("no object " + a[1]);
            else go.transform.position = new Vector3(Num(a[2]), Num(a[3]), Num(a[4]));
        }
        else if (c == "key" && (a.Length == 2 || a.Length == 3 && a[2] == "up")) Key(a[1], a.Length == 2);
        else if (c == "axis" && a.Length == 3) Input.SetAxis(a[1], Num(a[2]));
        else if (c == "mouse" && (a.Length == 3 || a.Length == 4))
        {
            Input.SetMousePosition(new Vector3(Num(a[1]), Num(a[2]), 0));
            Input.SetMouseScrollDelta(new Vector2(0, a.Length == 4 ? Num(a[3]) : 0));
        }
        else if (c == "focus" && a.Length == 2 && (a[1] == "on" || a[1] == "off")) Player.SetFocus(a[1] == "on");
        else if ((c == "call" || c == "set") && a.Length >= 3) Member(c == "set", a);
        else if (c == "show" && a.Length == 1) Show();
        else if (c == "show" && a.Length == 2) ShowObject(a[1]);
        else if (c == "prefs" && a.Length == 1) Prefs();
        else Out.WriteLine("unknown command: " + string.Join(" ", a) + " (scene, click, slide, move, key, axis, mouse, focus, run, call, set, show, prefs, quit)");
    }

    static float Num(string s) => float.Parse(s, Inv);

    // Mouse0..Mouse2 are the mouse buttons; any other name is a virtual button (A, Start), and a key
    // too when it names a KeyCode (UpArrow, LeftControl).
    static void Key(string name, bool held)
    {
        if (name.Length == 6 && name.StartsWith("Mouse") && name[5] >= '0' && name[5] <= '2') { Input.SetMouseButton(name[5] - '0', held); return; }
        if (Enum.TryParse(name, out KeyCode k) && !int.TryParse(name, out _)) Input.SetKey(k, held);
        Input.SetButton(name, held);
    }

    // The UI component of a visible object; a hidden one can't be touched.
    static T Touch<T>(string name) where T : Component
    {
        GameObject go = Find(name);
        T c = go == null ? null : go.GetComponent<T>();
        if (go == null) Out.WriteLine("no object " + name);
        else if (c == null) Out.WriteLine(name + " has no " + typeof(T).Name);
        else if (!go.activeInHierarchy) Out.WriteLine("refused: " + name + " is hidden");
        else return c;
        return null;
    }

    // The active object of that name, else a hidden one the scene holds.
    static GameObject Find(string name)
    {
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
            if (t.name == name && t.gameObject.activeInHierarchy) return t.gameObject;
        foreach (var (go, _) in built)
            if (go != null && go.name == name) return go;
        return null;
    }

    // `call NAME METHOD [ARGS]` runs a script's public method, as an animation event or the editor would;
    // `set NAME FIELD VALUE` sets a script's public field, as the Inspector would.
    static void Member(bool set, string[] a)
    {
        GameObject go = Find(a[1]);
        if (go == null) { Out.WriteLine("no object " + a[1]); return; }
        foreach (MonoBehaviour m in go.GetComponents<MonoBehaviour>())
        {
            Type t = m.GetType();
            if (set && a.Length == 4 && t.GetField(a[2]) is FieldInfo f)
            {
                f.SetValue(m, Parse(f.FieldType, a[3]));
                Out.WriteLine(a[1] + "." + a[2] + " = " + Fmt(f.GetValue(m), 0));
                return;
            }
            if (set) continue;
            foreach (MethodInfo mi in t.GetMethods())
            {
                ParameterInfo[] ps = mi.GetParameters();
                int n = Array.TrueForAll(ps, p => p.ParameterType == typeof(Vector3)) ? ps.Length * 3 : ps.Length;
                if (mi.Name != a[2] || mi.IsGenericMethod || n != a.Length - 3) continue;
                var args = new object[ps.Length];
                for (int i = 0, k = 3; i < ps.Length; i++)
                    args[i] = ps[i].ParameterType == typeof(Vector3) ? new Vector3(Num(a[k++]), Num(a[k++]), Num(a[k++])) : Parse(ps[i].ParameterType, a[k++]);
                object r = mi.Invoke(m, args);
                if (mi.ReturnType != typeof(void)) Out.WriteLine(a[2] + " = " + Fmt(r, 0));
                return;
            }
        }
        Out.WriteLine(a[1] + " has no script with " + (set ? "field " : "method ") + a[2] + " taking " + (a.Length - 3) + " value(s)");
    }

    static object Parse(Type t, string s) =>
        t.IsEnum ? Enum.Parse(t, s) : t == typeof(string) ? s : Convert.ChangeType(s, t, Inv);

    // ---- building: every object of a scene is made inactive, given its components and fields, and
    // activated when the whole scene stands, so Awake sees the fields set, as on a scene load.
    static readonly List<(GameObject go, bool on)> built = new List<(GameObject, bool)>();
    // What the editor does once the scene stands (e.g. CapsuleHelper.UpdateSize).
    static readonly List<Action> later = new List<Action>();

    static void Build(string scene)
    {
        built.RemoveAll(b => b.go == null);
        int first = built.Count;
        if (scene == "MainMenu") MainMenu();
        else if (scene == "vehicleselection") VehicleSelection();
        else if (scene == "Gameplay") Gameplay();
        else if (scene == "Physics") Physics();
        // Children take their own active flag first, then the roots are switched on in build order,
        // so every object the scene holds active is active before any Awake runs.
        foreach (bool roots in new[] { false, true })
            for (int i = first; i < built.Count; i++) if (built[i].on && (built[i].go.transform.parent == null) == roots) built[i].go.SetActive(true);
        foreach (Action a in later) a();
        later.Clear();
        Out.WriteLine("scene " + scene + " loaded");
    }

    static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

    static GameObject Obj(string name, GameObject parent = null, Vector3 pos = default, bool on = true)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        built.Add((go, on));
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = pos;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Text Txt(string name, GameObject parent, string text, bool on = true)
    {
        Text t = Add<Text>(Obj(name, parent, default, on));
        t.text = text;
        return t;
    }

    static Slider Sld(string name, GameObject parent, float value, bool on = true)
    {
        Slider s = Add<Slider>(Obj(name, parent, default, on));
        s.value = value;
        return s;
    }

    // A button named after the method its onClick calls.
    static Button Btn(string name, GameObject parent, UnityAction call, bool on = true)
    {
        Button b = Add<Button>(Obj(name, parent, default, on));
        b.onClick.AddListener(call);
        return b;
    }

    // A trigger (or solid) box at pos.
    static BoxCollider Box(GameObject go, Vector3 size, bool trigger)
    {
        BoxCollider c = Add<BoxCollider>(go);
        c.size = size;
        c.isTrigger = trigger;
        return c;
    }

    // Sets the field of that name, as the Inspector does (private [SerializeField] ones too).
    static void Field(object target, string name, object value) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
}
