// Stand-in for the LeanTween plug-in: a small tween engine advanced by EngineHost's frame loop with Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType { linear, easeOutQuad, easeOutExpo, easeOutBounce }

public static class LeanTween
{
    internal static readonly List<LTDescr> tweens = new List<LTDescr>();
    static int lastId;

    /// <summary>Goes 0 -> 1 -> -1 -> 0 over 0..1, so a tween eased with it ends where it starts.</summary>
    public static AnimationCurve shake = new AnimationCurve(
        new Keyframe(0f, 0f), new Keyframe(0.25f, 1f), new Keyframe(0.75f, -1f), new Keyframe(1f, 0f));

    static LeanTween()
    {
        EngineHost.OnFrame += Update;
        EngineHost.OnReset += () => { tweens.Clear(); lastId = 0; };
    }

    static void Update()
    {
        float dt = Time.deltaTime;
        foreach (LTDescr t in tweens.ToArray())
        {
            if (!t.running) continue;
            // A tween that throws is reported, and the other tweens still step in the same frame;
            // in LeanTween an exception from a callback leaves its update.
            try { t.Step(dt); }
            catch (Exception e) { EngineHost.Report(e); }
        }
    }

    // apply sets the tweened thing from the eased ratio and returns the value that setOnUpdate receives.
    static LTDescr Add(GameObject gameObject, float time, Action begin, Func<float, float> apply)
    {
        // Ids here come from a plain counter that starts at 1 and restarts on reset; LeanTween's
        // ids pack the tween's slot index together with a counter.
        var t = new LTDescr(++lastId, gameObject, time, begin, apply);
        tweens.Add(t);
        return t;
    }

    public static LTDescr value(float from, float to, float time) => ValueTween(null, from, to, time);

    public static LTDescr value(GameObject gameObject, Action<float> callOnUpdate, float from, float to, float time) =>
        ValueTween(gameObject, from, to, time).setOnUpdate(callOnUpdate);

    static LTDescr ValueTween(GameObject gameObject, float from, float to, float time)
    {
        return Add(gameObject, time, null, ratio => ratio == 1f ? to : from + (to - from) * ratio);
    }

    public static LTDescr scale(GameObject gameObject, Vector3 to, float time)
    {
        Transform tr = gameObject.transform;
        Vector3 from = default;
        return Add(gameObject, time, () => from = tr.localScale,
            ratio => { tr.localScale = ratio == 1f ? to : Vector3.LerpUnclamped(from, to, ratio); return ratio; });
    }

    public static LTDescr moveY(GameObject gameObject, float to, float time)
    {
        Transform tr = gameObject.transform;
        float from = 0f;
        return Add(gameObject, time, () => from = tr.position.y, ratio =>
        {
            Vector3 p = tr.position;
            tr.position = new Vector3(p.x, ratio == 1f ? to : from + (to - from) * ratio, p.z);
            return ratio;
        });
    }

    /// <summary>
    /// Turns the object add degrees about axis (in its local space). Each update turns it by the change in angle,
    /// so several rotations of one object add up, and a whole turn brings it back to where it began.
    /// </summary>
    public static LTDescr rotateAround(GameObject gameObject, Vector3 axis, float add, float time)
    {
        Transform tr = gameObject.transform;
        Quaternion start = Quaternion.identity;
        float applied = 0f;
        return Add(gameObject, time, () => start = tr.localRotation, ratio =>
        {
            float angle = add * ratio;
            Quaternion q = Quaternion.Normalize(tr.localRotation * Quaternion.AngleAxis((angle - applied) % 360f, axis));
            applied = angle;
            // q and -q are the same rotation; keep the sign of the start so a whole turn compares equal to it.
            if (Quaternion.Dot(q, start) < 0f) q = new Quaternion(-q.x, -q.y, -q.z, -q.w);
            tr.localRotation = q;
            return ratio;
        });
    }

    public static LTDescr delayedCall(float delay, Action callback) => Add(null, delay, null, null).setOnComplete(callback);

    /// <summary>Drops every tween of the object, without completion callbacks.</summary>
    public static void cancel(GameObject gameObject)
    {
        if (ReferenceEquals(gameObject, null)) return;
        foreach (LTDescr t in tweens.ToArray())
            if (ReferenceEquals(t.gameObject, gameObject)) t.Remove();
    }

    public static void cancel(int id)
    {
        LTDescr t = tweens.Find(d => d.id == id);
        t?.Remove();
    }

    /// <summary>True while a tween of the object runs or waits on its delay.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        // A null object gives false here, while LeanTween's isTweening called with no object
        // reports whether any tween at all is active.
        if (gameObject == null) return false;
        return tweens.Exists(t => ReferenceEquals(t.gameObject, gameObject));
    }
}

public class LTDescr
{
    public int id { get; }
    internal readonly GameObject gameObject;
    internal bool running = true;
    readonly bool hasObject;
    readonly float time;
    readonly Action begin;
    readonly Func<float, float> apply;
    float delay, passed;
    bool started;
    int loops = 1; // plays left; 0 or less means forever
    LeanTweenType ease = LeanTweenType.linear;
    AnimationCurve curve;
    Action<float> onUpdate;
    Action onComplete;

    internal LTDescr(int id, GameObject gameObject, float time, Action begin, Func<float, float> apply)
    {
        this.id = id;
        this.gameObject = gameObject;
        hasObject = !ReferenceEquals(gameObject, null);
        this.time = time;
        this.begin = begin;
        this.apply = apply;
    }

    public LTDescr setEase(LeanTweenType easeType) { ease = easeType; curve = null; return this; }
    public LTDescr setEase(AnimationCurve easeCurve) { curve = easeCurve; return this; }
    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }
    public LTDescr setLoopClamp() { if (loops == 1) loops = 0; return this; }
    /// <summary>
    /// Here a repeat of 0 loops forever, as any value of 0 or less does; in LeanTween only a
    /// negative repeat loops forever and 0 plays once.
    /// </summary>
    public LTDescr setRepeat(int repeat) { loops = repeat; return this; }

    internal void Remove()
    {
        running = false;
        LeanTween.tweens.Remove(this);
    }

    internal void Step(float dt)
    {
        if (hasObject && gameObject == null) { Remove(); return; }
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return;
            started = true;
            passed = -delay;
            begin?.Invoke();
        }
        else passed += dt;

        float ratio = Ease(time <= 0f ? 1f : Math.Min(passed / time, 1f));
        float value = apply == null ? ratio : apply(ratio);
        onUpdate?.Invoke(value);
        if (!running || passed < time) return;

        if (loops != 1)
        {
            if (loops > 1) loops--;
            passed = time > 0f && passed - time < time ? passed - time : 0f;
            return;
        }
        Remove();
        onComplete?.Invoke();
    }

    float Ease(float t)
    {
        if (curve != null) return curve.Evaluate(t);
        if (t >= 1f) return 1f;
        switch (ease)
        {
            case LeanTweenType.easeOutQuad: return t * (2f - t);
            case LeanTweenType.easeOutExpo: return 1f - (float)Math.Pow(2, -10 * t);
            case LeanTweenType.easeOutBounce:
                if (t < 1f / 2.75f) return 7.5625f * t * t;
                if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}
