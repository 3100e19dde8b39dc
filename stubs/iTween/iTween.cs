// Stand-in for iTween (a Unity tweening library): each tween is an iTween component on its object, advanced by the
// frame driver, which sends onupdate / oncomplete by name; the camera fade is a plain object whose material alpha tweens.
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Imitates iTween: each call adds an iTween component that the frame driver advances, sending
/// callbacks by name; the camera fade is only an object whose material alpha tweens.
/// </summary>
public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInCubic, easeOutCubic, easeOutQuart }
    public enum LoopType { pingPong }

    /// <summary>The object CameraFadeAdd creates; the alpha of its material is the fade. Nothing is drawn.</summary>
    public static GameObject cameraFade;

    /// <summary>Whether the tween advances. Deactivating its object clears it; the callers set it again.</summary>
    public bool isRunning;

    // The "To" kinds come first: a new one replaces a running one of its kind on the same axes.
    enum Kind { MoveTo, RotateTo, ScaleTo, ValueTo, FadeTo, MoveBy, RotateBy, Shake, Punch }

    Kind kind;
    Hashtable args;
    float delay, duration, elapsed, lastReal, value;
    bool begun, pingPong, local, realTime;
    Vector3 from, to, mask, applied;
    Vector3[] path;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        // An odd last argument is dropped silently here; iTween logs an error for an odd count.
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, Kind.MoveTo, args); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
    public static void RotateTo(GameObject target, Hashtable args) { Launch(target, Kind.RotateTo, args); }
    /// <summary>Amounts are in whole turns.</summary>
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, Kind.RotateBy, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, Kind.Shake, args); }
    public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, Kind.Punch, args); }
    public static void PunchPosition(GameObject target, Vector3 amount, float time) { PunchPosition(target, Hash("amount", amount, "time", time)); }
    /// <summary>Tweens the alpha of the object's renderer material, if it has one.</summary>
    public static void FadeTo(GameObject target, Hashtable args) { Launch(target, Kind.FadeTo, args); }
    public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }

    /// <summary>Sets the alpha at once, then fades back to the alpha the object had.</summary>
    public static void FadeFrom(GameObject target, float alpha, float time)
    {
        Material m = MaterialOf(target);
        float old = m != null ? m.color.a : 1f;
        SetAlpha(m, alpha);
        FadeTo(target, old, time);
    }

    public static GameObject CameraFadeAdd() { return CameraFadeAdd(null, 0); }
    /// <summary>A plain object with a clear black material; an existing one is kept.</summary>
    public static GameObject CameraFadeAdd(Texture2D texture, int depth)
    {
        if (cameraFade) return cameraFade;
        cameraFade = new GameObject("iTween Camera Fade");
        cameraFade.AddComponent<Renderer>().material = new Material(null) { color = Color.clear, mainTexture = texture };
        return cameraFade;
    }

    /// <summary>"amount" is the alpha the fade goes to.</summary>
    public static void CameraFadeTo(Hashtable args) { if (cameraFade) FadeTo(cameraFade, args); }
    public static void CameraFadeFrom(float amount, float time) { if (cameraFade) FadeFrom(cameraFade, amount, time); }
    public static void CameraFadeDestroy()
    {
        if (cameraFade) Destroy(cameraFade);
        cameraFade = null;
    }

    /// <summary>
    /// Draws nothing here, unlike iTween, which draws the path with gizmo lines.
    /// </summary>
    public static void DrawPath(Vector3[] path) { }

    /// <summary>The point at that fraction (clamped to 0..1) of the polyline's length.</summary>
    public static Vector3 PointOnPath(Vector3[] path, float percent)
    {
        // Points are joined by straight segments here, while iTween follows a smooth curve through
        // them, so the point at a given percent can differ.
        float left = Mathf.Clamp01(percent) * PathLength(path);
        for (int i = 1; i < path.Length; i++)
        {
            float segment = Vector3.Distance(path[i - 1], path[i]);
            if (segment > 0f && left <= segment) return path[i - 1] + (path[i] - path[i - 1]) * (left / segment);
            left -= segment;
        }
        return path[path.Length - 1];
    }

    public static void PutOnPath(Transform target, Vector3[] path, float percent) { target.position = PointOnPath(path, percent); }

    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tween in target.GetComponents<iTween>()) DestroyImmediate(tween);
    }

    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        if (target == null) return;
        iTween tween = target.AddComponent<iTween>();
        tween.kind = kind;
        tween.args = args;
        tween.delay = tween.Number("delay", 0f);
        tween.pingPong = args["looptype"] is LoopType;
        tween.local = args["islocal"] is bool isLocal && isLocal;
        tween.realTime = args["ignoretimescale"] is bool ignore && ignore;
        tween.isRunning = true;
    }

    void OnEnable() { lastReal = Time.realtimeSinceStartup; }
    void OnDisable() { isRunning = false; }

    void Update()
    {
        if (!isRunning) return;
        elapsed += realTime ? Time.realtimeSinceStartup - lastReal : Time.deltaTime;
        lastReal = Time.realtimeSinceStartup;
        if (elapsed < delay) return;
        if (!begun) Begin();
        float phase = duration > 0f ? (elapsed - delay) / duration : 1f;
        Apply(pingPong ? Mathf.PingPong(phase, 1f) : Mathf.Min(phase, 1f));
        Send("onupdate", "onupdatetarget", kind == Kind.ValueTo ? (object)value : null);
        if (pingPong || phase < 1f) return;
        DestroyImmediate(this);
        Send("oncomplete", "oncompletetarget", args["oncompleteparams"]);
    }

    /// <summary>Reads the start values when the delay is over; "speed" (units or degrees a second) overrides "time".</summary>
    void Begin()
    {
        begun = true;
        mask = Vector3.one;
        switch (kind)
        {
            case Kind.MoveTo:
                from = Position;
                if (args["path"] is Vector3[] points)
                {
                    bool toPath = !(args["movetopath"] is bool b) || b;
                    path = toPath && points[0] != from ? new[] { from }.Concat(points).ToArray() : points;
                }
                else to = Target("position", from);
                break;
            case Kind.RotateTo:
                from = Euler;
                to = Target("rotation", from);
                to = from + new Vector3(Turn(from.x, to.x), Turn(from.y, to.y), Turn(from.z, to.z));
                break;
            case Kind.ScaleTo:
                from = transform.localScale;
                to = Target("scale", from);
                break;
            case Kind.ValueTo:
                from.x = Number("from", 0f);
                to.x = Number("to", 0f);
                break;
            case Kind.FadeTo:
                Material m = MaterialOf(gameObject);
                from.x = m != null ? m.color.a : 1f;
                to.x = Number(args.ContainsKey("alpha") ? "alpha" : "amount", 0f);
                break;
            case Kind.RotateBy:
                to = Amount() * 360f;
                break;
            default:
                to = Amount();
                break;
        }
        float speed = Number("speed", 0f);
        float distance = path != null ? PathLength(path) : kind >= Kind.MoveBy ? to.magnitude : (to - from).magnitude;
        duration = speed > 0f ? distance / speed : Number("time", 1f);
        if (kind >= Kind.MoveBy) return;
        foreach (iTween other in GetComponents<iTween>())
            if (other != this && other.begun && other.kind == kind && Vector3.Dot(other.mask, mask) > 0f) DestroyImmediate(other);
    }

    void Apply(float p)
    {
        float e = Ease(p);
        switch (kind)
        {
            case Kind.MoveTo: Position = path != null ? PointOnPath(path, e) : Mix(Position, from + (to - from) * e); break;
            case Kind.RotateTo: Euler = Mix(Euler, from + (to - from) * e); break;
            case Kind.ScaleTo: transform.localScale = Mix(transform.localScale, from + (to - from) * e); break;
            case Kind.ValueTo: value = from.x + (to.x - from.x) * e; break;
            case Kind.FadeTo: SetAlpha(MaterialOf(gameObject), from.x + (to.x - from.x) * e); break;
            case Kind.MoveBy: Position += Step(to * e); break;
            case Kind.RotateBy: Euler += Step(to * e); break;
            case Kind.Shake:
                Vector3 jolt = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1f, 1f));
                Position += Step(Vector3.Scale(to, jolt) * (1f - p));
                break;
            case Kind.Punch: Position += Step(to * (Mathf.Sin(p * Mathf.PI * 4f) * (1f - p))); break;
        }
    }

    /// <summary>Without an easetype, iTween's default easeOutExpo.</summary>
    float Ease(float p)
    {
        if (!(args["easetype"] is EaseType ease)) return p >= 1f ? 1f : 1f - (float)System.Math.Pow(2, -10 * p);
        switch (ease)
        {
            case EaseType.easeInCubic: return p * p * p;
            case EaseType.easeOutCubic: return 1f - (float)System.Math.Pow(1f - p, 3);
            case EaseType.easeOutQuart: return 1f - (float)System.Math.Pow(1f - p, 4);
            default: return p;
        }
    }

    void Send(string methodKey, string targetKey, object argument)
    {
        GameObject target = args[targetKey] as GameObject ?? gameObject;
        if (args[methodKey] is string method && target) target.SendMessage(method, argument, SendMessageOptions.DontRequireReceiver);
    }

    Vector3 Position
    {
        get { return local ? transform.localPosition : transform.position; }
        set { if (local) transform.localPosition = value; else transform.position = value; }
    }

    Vector3 Euler
    {
        get { return (local ? transform.localRotation : transform.rotation).eulerAngles; }
        set { if (local) transform.localRotation = Quaternion.Euler(value); else transform.rotation = Quaternion.Euler(value); }
    }

    /// <summary>The vector under key, else the current one with the axes given as "x", "y", "z" (only those tween).</summary>
    Vector3 Target(string key, Vector3 current)
    {
        if (args[key] is Vector3 whole) return whole;
        mask = new Vector3(args.ContainsKey("x") ? 1 : 0, args.ContainsKey("y") ? 1 : 0, args.ContainsKey("z") ? 1 : 0);
        return new Vector3(Number("x", current.x), Number("y", current.y), Number("z", current.z));
    }

    Vector3 Amount()
    {
        return args["amount"] is Vector3 amount ? amount : new Vector3(Number("x", 0f), Number("y", 0f), Number("z", 0f));
    }

    Vector3 Mix(Vector3 current, Vector3 tweened)
    {
        return new Vector3(mask.x > 0f ? tweened.x : current.x, mask.y > 0f ? tweened.y : current.y, mask.z > 0f ? tweened.z : current.z);
    }

    /// <summary>For the offset kinds: the change since the last frame, so they add to other tweens and end where they started.</summary>
    Vector3 Step(Vector3 offset)
    {
        Vector3 change = offset - applied;
        applied = offset;
        return change;
    }

    float Number(string key, float fallback) { return args.ContainsKey(key) ? System.Convert.ToSingle(args[key]) : fallback; }

    static float Turn(float from, float to)
    {
        float d = Mathf.Repeat(to - from, 360f);
        return d > 180f ? d - 360f : d;
    }

    static float PathLength(Vector3[] path)
    {
        float length = 0f;
        for (int i = 1; i < path.Length; i++) length += Vector3.Distance(path[i - 1], path[i]);
        return length;
    }

    static Material MaterialOf(GameObject go)
    {
        Renderer r = go != null ? go.renderer : null;
        return r != null ? r.material : null;
    }

    static void SetAlpha(Material m, float alpha)
    {
        if (m == null) return;
        Color c = m.color;
        c.a = alpha;
        m.color = c;
    }
}
