// Stands in for the iTween plug-in: a component that moves/scales/rotates/shakes a transform or runs a value over frames, then calls back by SendMessage.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInOutSine, easeOutElastic, easeOutSine, easeInOutQuad, easeInQuint, easeOutExpo, easeInOutExpo, easeInOutBack }

    public enum LoopType { none, loop, pingPong }

    enum Kind { MoveTo, MoveFrom, MoveBy, ScaleTo, ScaleFrom, RotateBy, ValueTo, ShakePosition }

    static readonly System.Random sRandom = new System.Random();

    Kind mKind;
    Hashtable mArgs;
    float mDelay;
    float mTime;
    float mSpeed;
    float mElapsed;
    bool mStarted;
    bool mForward = true;
    bool mDone;
    bool mIsLocal;
    EaseType mEase;
    LoopType mLoop;
    Vector3 mFrom;
    Vector3 mTo;
    float mFromValue;
    float mToValue;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable(args.Length / 2);
        // An odd trailing argument is dropped here; iTween logs an error and returns null when the
        // count is odd.
        for (int i = 0; i + 1 < args.Length; i += 2)
            table[args[i]] = args[i + 1];
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveTo); }
    public static void MoveFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveFrom); }
    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleTo); }
    public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, Kind.ScaleFrom); }
    public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.RotateBy); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.ValueTo); }
    public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, Kind.ShakePosition); }

    // Stops and removes every tween on the object, without callbacks.
    public static void Stop(GameObject target)
    {
        if (target == null) return;
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.mDone = true;
            Destroy(tween);
        }
    }

    static void Launch(GameObject target, Hashtable args, Kind kind)
    {
        if (target == null) throw new ArgumentNullException("target");
        Hashtable lower = new Hashtable();
        foreach (DictionaryEntry e in args)
            lower[e.Key.ToString().ToLowerInvariant()] = e.Value;

        // Each launch adds a further component, so tweens of one kind stack on an object; iTween's
        // conflict check removes the older one.
        iTween tween = target.AddComponent<iTween>();
        tween.mKind = kind;
        tween.mArgs = lower;
        tween.mTime = lower.ContainsKey("time") ? ToFloat(lower["time"]) : 1f;
        tween.mSpeed = lower.ContainsKey("speed") ? ToFloat(lower["speed"]) : 0f;
        tween.mDelay = lower.ContainsKey("delay") ? ToFloat(lower["delay"]) : 0f;
        tween.mIsLocal = lower.ContainsKey("islocal") && Convert.ToBoolean(lower["islocal"]);
        // Only the nine listed ease names parse; any other iTween ease name falls back to the
        // default here (easeOutExpo, or linear for shakes) rather than being applied.
        tween.mEase = ParseEnum(lower["easetype"], kind == Kind.ShakePosition ? EaseType.linear : EaseType.easeOutExpo);
        tween.mLoop = ParseEnum(lower["looptype"], LoopType.none);

        // "From" tweens jump to the given value now and run back to where the object was.
        if (kind == Kind.MoveFrom)
        {
            Vector3 now = tween.GetPosition();
            Vector3 given = tween.VectorArg("position", now);
            tween.SetPosition(given);
            tween.mFrom = given;
            tween.mTo = now;
        }
        else if (kind == Kind.ScaleFrom)
        {
            Vector3 now = target.transform.localScale;
            Vector3 given = tween.VectorArg("scale", now);
            target.transform.localScale = given;
            tween.mFrom = given;
            tween.mTo = now;
        }
    }

    static float ToFloat(object value)
    {
        return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
    }

    static T ParseEnum<T>(object value, T fallback) where T : struct
    {
        if (value is T) return (T)value;
        T parsed;
        if (value != null && Enum.TryParse(value.ToString(), true, out parsed)) return parsed;
        return fallback;
    }

    // A vector argument: the whole "key" (a Vector3 or a Transform's value), then "x"/"y"/"z" over it.
    Vector3 VectorArg(string key, Vector3 start)
    {
        Vector3 v = start;
        object whole = mArgs[key];
        if (whole is Vector3) v = (Vector3)whole;
        else if (whole is Transform)
        {
            Transform t = (Transform)whole;
            v = key == "scale" ? t.localScale : (mIsLocal ? t.localPosition : t.position);
        }
        if (mArgs.ContainsKey("x")) v.x = ToFloat(mArgs["x"]);
        if (mArgs.ContainsKey("y")) v.y = ToFloat(mArgs["y"]);
        if (mArgs.ContainsKey("z")) v.z = ToFloat(mArgs["z"]);
        return v;
    }

    Vector3 GetPosition()
    {
        return mIsLocal ? transform.localPosition : transform.position;
    }

    void SetPosition(Vector3 v)
    {
        if (mIsLocal) transform.localPosition = v;
        else transform.position = v;
    }

    void Begin()
    {
        mStarted = true;
        switch (mKind)
        {
            case Kind.MoveTo:
                mFrom = GetPosition();
                mTo = VectorArg("position", mFrom);
                break;
            case Kind.MoveBy:
                mFrom = GetPosition();
                mTo = Add(mFrom, VectorArg("amount", new Vector3(0f, 0f, 0f)));
                break;
            case Kind.ScaleTo:
                mFrom = transform.localScale;
                mTo = VectorArg("scale", mFrom);
                break;
            case Kind.RotateBy:
                mFrom = transform.localEulerAngles;
                Vector3 turns = VectorArg("amount", new Vector3(0f, 0f, 0f));
                mTo = Add(mFrom, new Vector3(turns.x * 360f, turns.y * 360f, turns.z * 360f));
                break;
            case Kind.ValueTo:
                // Only numbers are read for from and to, and a missing one is 0; iTween's ValueTo
                // also runs Vector2, Vector3, Color and Rect values.
                mFromValue = mArgs.ContainsKey("from") ? ToFloat(mArgs["from"]) : 0f;
                mToValue = mArgs.ContainsKey("to") ? ToFloat(mArgs["to"]) : 0f;
                break;
            case Kind.ShakePosition:
                mFrom = GetPosition();
                mTo = VectorArg("amount", new Vector3(0f, 0f, 0f));
                break;
        }
        if (mSpeed > 0f && mKind != Kind.ShakePosition)
        {
            float distance = mKind == Kind.ValueTo ? Math.Abs(mToValue - mFromValue) : Distance(mFrom, mTo);
            mTime = distance / mSpeed;
        }
    }

    void Update()
    {
        if (mDone) return;
        // Always the scaled frame time: ignoretimescale, like other unread keys such as space,
        // path or onstart, has no effect here.
        float dt = Time.deltaTime;
        if (!mStarted)
        {
            mDelay -= dt;
            if (mDelay > 0f) return;
            dt = -mDelay;
            Begin();
        }
        mElapsed += dt;
        float percent = mTime <= 0f ? 1f : Math.Min(mElapsed / mTime, 1f);
        Apply(percent);
        if (percent < 1f) return;

        if (mLoop == LoopType.none)
        {
            mDone = true;
            Destroy(this);
        }
        else
        {
            mElapsed = 0f;
            if (mLoop == LoopType.pingPong) mForward = !mForward;
        }
        CallBack("oncomplete", mArgs["oncompleteparams"]);
    }

    void Apply(float percent)
    {
        float p = mForward ? percent : 1f - percent;
        float e = Ease(mEase, p);
        switch (mKind)
        {
            case Kind.MoveTo:
            case Kind.MoveFrom:
            case Kind.MoveBy:
                SetPosition(Lerp(mFrom, mTo, e));
                break;
            case Kind.ScaleTo:
            case Kind.ScaleFrom:
                transform.localScale = Lerp(mFrom, mTo, e);
                break;
            case Kind.RotateBy:
                transform.localEulerAngles = Lerp(mFrom, mTo, e);
                break;
            case Kind.ValueTo:
                CallBack("onupdate", mFromValue + (mToValue - mFromValue) * e);
                return;
            case Kind.ShakePosition:
                if (percent >= 1f) SetPosition(mFrom);
                else
                {
                    float left = 1f - percent;
                    SetPosition(Add(mFrom, new Vector3(Jitter(mTo.x) * left, Jitter(mTo.y) * left, Jitter(mTo.z) * left)));
                }
                break;
        }
        if (mArgs.ContainsKey("onupdate")) CallBack("onupdate", mArgs["onupdateparams"]);
    }

    void CallBack(string key, object value)
    {
        string method = mArgs[key] as string;
        if (string.IsNullOrEmpty(method)) return;
        GameObject target = mArgs[key + "target"] as GameObject;
        if (target == null) target = gameObject;
        target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
    }

    static float Jitter(float amount)
    {
        return (float)(sRandom.NextDouble() * 2.0 - 1.0) * amount;
    }

    static Vector3 Add(Vector3 a, Vector3 b)
    {
        return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
        return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    static float Distance(Vector3 a, Vector3 b)
    {
        float dx = b.x - a.x, dy = b.y - a.y, dz = b.z - a.z;
        return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
    }

    static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeInOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * t) - 1.0));
            case EaseType.easeOutSine: return (float)Math.Sin(t * Math.PI / 2.0);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInQuint: return t * t * t * t * t;
            case EaseType.easeOutExpo: return t >= 1f ? 1f : (float)(1.0 - Math.Pow(2.0, -10.0 * t));
            case EaseType.easeInOutExpo:
                if (t <= 0f || t >= 1f) return t;
                return t < 0.5f ? (float)(Math.Pow(2.0, 20.0 * t - 10.0) / 2.0) : (float)((2.0 - Math.Pow(2.0, -20.0 * t + 10.0)) / 2.0);
            case EaseType.easeOutElastic:
                if (t <= 0f || t >= 1f) return t;
                return (float)(Math.Pow(2.0, -10.0 * t) * Math.Sin((t * 10.0 - 0.75) * (2.0 * Math.PI / 3.0)) + 1.0);
            case EaseType.easeInOutBack:
                const double c = 1.70158 * 1.525;
                double x = t;
                return x < 0.5
                    ? (float)(Math.Pow(2.0 * x, 2.0) * ((c + 1.0) * 2.0 * x - c) / 2.0)
                    : (float)((Math.Pow(2.0 * x - 2.0, 2.0) * ((c + 1.0) * (x * 2.0 - 2.0) + c) + 2.0) / 2.0);
        }
        return t;
    }
}
