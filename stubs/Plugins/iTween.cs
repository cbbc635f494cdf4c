// Stand-in for the iTween plug-in (asset store): only Hash and MoveBy, a straight move on scaled time.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 by, done;
    float delay, time, elapsed;

    // Pairs of name and value into a table.
    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    // Moves target by x, y and z over time seconds, after delay seconds.
    public static void MoveBy(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.by = new Vector3(Get(args, "x"), Get(args, "y"), Get(args, "z"));
        tween.delay = Get(args, "delay");
        tween.time = Get(args, "time");
    }

    static float Get(Hashtable args, string name)
    {
        return args.ContainsKey(name) ? Convert.ToSingle(args[name]) : 0f;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        if (elapsed < delay) return;
        float part = time > 0 ? Mathf.Min(1f, (elapsed - delay) / time) : 1f;
        Vector3 now = by * part;
        transform.position += now - done;
        done = now;
        if (part >= 1f) Destroy(this);
    }
}
