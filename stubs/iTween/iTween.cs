// Small replacement for the iTween plugin: path moves only (MoveTo, Stop, Hash, iTweenPath).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Moves its object along a path over scaled game time, then destroys itself.</summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutSine }

    Vector3[] path;
    float[] cumulative; // arc length from the first node to each node
    float duration;
    float elapsed;
    EaseType ease;
    bool orientToPath;
    string onUpdate, onComplete;
    GameObject callbackTarget;
    bool done;

    /// <summary>Key/value pairs to a Hashtable.</summary>
    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
            throw new ArgumentException("iTween.Hash needs key/value pairs.");
        var table = new Hashtable(args.Length / 2);
        for (int i = 0; i < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Starts moving target along args["path"] (keys: path, time, easetype, orienttopath,
    /// onupdate, oncomplete, oncompletetarget; any other key is ignored).</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        if (target == null || args == null) return;
        var a = new Dictionary<string, object>();
        foreach (DictionaryEntry e in args)
            a[e.Key.ToString().ToLowerInvariant()] = e.Value;

        var nodes = Get(a, "path") as Vector3[];
        if (nodes == null || nodes.Length == 0) return;

        var tween = target.AddComponent<iTween>();
        tween.path = (Vector3[])nodes.Clone();
        tween.cumulative = new float[nodes.Length];
        for (int i = 1; i < nodes.Length; i++)
            tween.cumulative[i] = tween.cumulative[i - 1] + Vector3.Distance(nodes[i - 1], nodes[i]);

        object time = Get(a, "time");
        tween.duration = time == null ? 1f : Convert.ToSingle(time);
        object ease = Get(a, "easetype");
        if (ease is EaseType et) tween.ease = et;
        else if (ease != null) tween.ease = (EaseType)Enum.Parse(typeof(EaseType), ease.ToString(), true);
        object orient = Get(a, "orienttopath");
        tween.orientToPath = orient != null && Convert.ToBoolean(orient);
        tween.onUpdate = Get(a, "onupdate") as string;
        tween.onComplete = Get(a, "oncomplete") as string;
        tween.callbackTarget = Get(a, "oncompletetarget") as GameObject ?? target;
    }

    /// <summary>Destroys every iTween on target.</summary>
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (var tween in target.GetComponents<iTween>())
        {
            tween.done = true;
            Destroy(tween);
        }
    }

    static object Get(Dictionary<string, object> a, string key) =>
        a.TryGetValue(key, out var v) ? v : null;

    void Update()
    {
        if (done) return;
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        float eased = ease == EaseType.easeOutSine ? Mathf.Sin(t * Mathf.PI / 2f) : t;
        Place(eased * cumulative[cumulative.Length - 1]);

        if (onUpdate != null && callbackTarget != null) callbackTarget.SendMessage(onUpdate);
        if (t < 1f) return;

        // Finished: call back, then remove this component (at the end of the frame).
        done = true;
        if (onComplete != null && callbackTarget != null) callbackTarget.SendMessage(onComplete);
        Destroy(this);
    }

    // Puts the object at the given arc length along the path, facing along its segment if asked.
    void Place(float distance)
    {
        int i = 1;
        while (i < path.Length - 1 && cumulative[i] < distance) i++;
        if (path.Length == 1)
        {
            transform.position = path[0];
            return;
        }
        float length = cumulative[i] - cumulative[i - 1];
        float f = length > 0f ? Mathf.Clamp01((distance - cumulative[i - 1]) / length) : 1f;
        transform.position = Vector3.Lerp(path[i - 1], path[i], f);

        if (orientToPath)
        {
            Vector3 direction = path[i] - path[i - 1];
            if (direction.sqrMagnitude > 0f) transform.rotation = Quaternion.LookRotation(direction);
        }
    }
}

/// <summary>A named list of world positions that iTween.MoveTo can follow.</summary>
public class iTweenPath : MonoBehaviour
{
    public string pathName = "";
    public List<Vector3> nodes = new List<Vector3>();

    // Live paths; looked up by their name at the time of the request.
    static readonly List<iTweenPath> paths = new List<iTweenPath>();

    void Awake() => Register();
    void OnEnable() => Register();
    void OnDestroy() => paths.Remove(this);

    void Register()
    {
        if (!paths.Contains(this)) paths.Add(this);
    }

    /// <summary>The nodes of the live path of that name (case-insensitive), or null.</summary>
    public static Vector3[] GetPath(string requestedName)
    {
        foreach (var p in paths)
            if (p != null && string.Equals(p.pathName, requestedName, StringComparison.OrdinalIgnoreCase))
                return p.nodes.ToArray();
        return null;
    }
}
