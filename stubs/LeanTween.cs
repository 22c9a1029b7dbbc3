// Stand-in for the LeanTween tweening library (global namespace): real tweens of position,
// rotation, alpha, size and plain values, advanced each frame by a behaviour that LeanTween makes
// for itself on an object outside every scene. Own code; the eases are written from their
// mathematical definitions.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tweens live as LTDescr records in a static list that a hidden Runner behaviour advances each
/// Update by Time.deltaTime; each tween reads its start value on its first advance after the delay,
/// applies the eased ratio, and with setLoopClamp restarts from that start value. Only these eleven
/// ease types exist, far fewer than LeanTween offers.
/// </summary>
public enum LeanTweenType
{
    notUsed,
    linear,
    easeOutQuad,
    easeInQuad,
    easeInOutQuad,
    easeInCubic,
    easeOutCubic,
    easeInOutCubic,
    easeOutCirc,
    easeOutBack,
    easeInOutBack
}

public class LTDescr
{
    internal GameObject target;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool loop;
    internal bool isValue;
    internal float from;
    internal float to;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action begin;
    internal Action<float> apply;
    internal Action onStart;
    internal Action<float> onUpdate;
    internal Action onComplete;

    public LTDescr setDelay(float delay) { this.delay = delay; return this; }
    public LTDescr setEase(LeanTweenType ease) { this.ease = ease; return this; }
    public LTDescr setEaseLinear() { return setEase(LeanTweenType.linear); }
    public LTDescr setEaseOutCubic() { return setEase(LeanTweenType.easeOutCubic); }
    public LTDescr setEaseInCubic() { return setEase(LeanTweenType.easeInCubic); }
    public LTDescr setEaseInOutCubic() { return setEase(LeanTweenType.easeInOutCubic); }
    public LTDescr setEaseOutBack() { return setEase(LeanTweenType.easeOutBack); }
    public LTDescr setEaseInOutBack() { return setEase(LeanTweenType.easeInOutBack); }
    public LTDescr setEaseOutCirc() { return setEase(LeanTweenType.easeOutCirc); }
    public LTDescr setLoopClamp() { loop = true; return this; }
    public LTDescr setOnStart(Action onStart) { this.onStart = onStart; return this; }
    public LTDescr setOnUpdate(Action<float> onUpdate) { this.onUpdate = onUpdate; return this; }
    public LTDescr setOnComplete(Action onComplete) { this.onComplete = onComplete; return this; }

    // Advances by one frame; true when the tween is over.
    internal bool Advance(float dt)
    {
        passed += dt;
        if (passed < delay)
            return false;
        if (!started)
        {
            started = true;
            if (begin != null)
                begin();
            if (onStart != null)
                onStart();
        }
        float t = time <= 0 ? 1f : Math.Min((passed - delay) / time, 1f);
        float ratio = Ease(ease, t);
        if (apply != null)
            apply(ratio);
        if (onUpdate != null)
            onUpdate(isValue ? from + (to - from) * ratio : ratio);
        if (t < 1f)
            return false;
        if (!loop)
            return true;
        passed = delay;
        if (apply != null)
            apply(0f);
        return false;
    }

    internal static float Ease(LeanTweenType type, float t)
    {
        const float c1 = 1.70158f, c2 = c1 * 1.525f, c3 = c1 + 1f;
        switch (type)
        {
            case LeanTweenType.easeInQuad: return t * t;
            case LeanTweenType.easeOutQuad: return 1 - (1 - t) * (1 - t);
            case LeanTweenType.easeInOutQuad: return t < 0.5f ? 2 * t * t : 1 - (float)Math.Pow(-2 * t + 2, 2) / 2;
            case LeanTweenType.easeInCubic: return t * t * t;
            case LeanTweenType.easeOutCubic: return 1 - (float)Math.Pow(1 - t, 3);
            case LeanTweenType.easeInOutCubic: return t < 0.5f ? 4 * t * t * t : 1 - (float)Math.Pow(-2 * t + 2, 3) / 2;
            case LeanTweenType.easeOutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case LeanTweenType.easeOutBack: return 1 + c3 * (float)Math.Pow(t - 1, 3) + c1 * (t - 1) * (t - 1);
            case LeanTweenType.easeInOutBack:
                return t < 0.5f
                    ? (float)(Math.Pow(2 * t, 2) * ((c2 + 1) * 2 * t - c2)) / 2
                    : (float)(Math.Pow(2 * t - 2, 2) * ((c2 + 1) * (t * 2 - 2) + c2) + 2) / 2;
            default: return t;
        }
    }
}

public static class LeanTween
{
    private class Runner : MonoBehaviour
    {
        void Update()
        {
            foreach (LTDescr tween in tweens.ToArray())
            {
                if (!tweens.Contains(tween))
                    continue;
                if (!ReferenceEquals(tween.target, null) && tween.target == null)
                {
                    tweens.Remove(tween);
                    continue;
                }
                if (tween.Advance(Time.deltaTime))
                {
                    tweens.Remove(tween);
                    if (tween.onComplete != null)
                        tween.onComplete();
                }
            }
        }
    }

    private static List<LTDescr> tweens = new List<LTDescr>();
    private static Runner runner;

    internal static void Reset()
    {
        tweens.Clear();
        runner = null;
    }

    private static LTDescr Add(GameObject target, float time, Action begin, Action<float> apply)
    {
        if (runner == null)
        {
            Engine.SceneData outer = Engine.building;
            Engine.building = Engine.hidden;
            runner = new GameObject("~LeanTween").AddComponent<Runner>();
            Engine.building = outer;
        }
        LTDescr tween = new LTDescr { target = target, time = time, begin = begin, apply = apply };
        tweens.Add(tween);
        return tween;
    }

    private static LTDescr Vector(GameObject go, float time, Func<Vector3> get, Action<Vector3> set, Vector3 to)
    {
        Vector3 from = Vector3.zero;
        return Add(go, time, () => from = get(), r => set(Vector3.LerpUnclamped(from, to, r)));
    }

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        return Vector(go, time, () => go.transform.position, v => go.transform.position = v, to);
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        return Vector(go, time, () => go.transform.localPosition, v => go.transform.localPosition = v, to);
    }

    private static LTDescr Axis(GameObject go, float time, bool local, int axis, float to)
    {
        float from = 0;
        Func<Vector3> get = () => local ? go.transform.localPosition : go.transform.position;
        return Add(go, time, () => from = axis == 0 ? get().x : axis == 1 ? get().y : get().z, r =>
        {
            Vector3 p = get();
            float v = from + (to - from) * r;
            p = new Vector3(axis == 0 ? v : p.x, axis == 1 ? v : p.y, axis == 2 ? v : p.z);
            if (local)
                go.transform.localPosition = p;
            else
                go.transform.position = p;
        });
    }

    public static LTDescr moveX(GameObject go, float to, float time) { return Axis(go, time, false, 0, to); }
    public static LTDescr moveY(GameObject go, float to, float time) { return Axis(go, time, false, 1, to); }
    public static LTDescr moveLocalX(GameObject go, float to, float time) { return Axis(go, time, true, 0, to); }
    public static LTDescr moveLocalY(GameObject go, float to, float time) { return Axis(go, time, true, 1, to); }
    public static LTDescr moveLocalZ(GameObject go, float to, float time) { return Axis(go, time, true, 2, to); }

    // Turns by degrees about an axis through the object's position, applied a step at a time.
    private static LTDescr Turn(GameObject go, Vector3 axis, float degrees, float time, bool local)
    {
        float applied = 0;
        return Add(go, time, () => applied = 0, r =>
        {
            float step = degrees * r - applied;
            applied += step;
            if (local)
                go.transform.Rotate(axis, step);
            else
                go.transform.RotateAround(go.transform.position, axis, step);
        });
    }

    public static LTDescr rotateAround(GameObject go, Vector3 axis, float degrees, float time) { return Turn(go, axis, degrees, time, false); }
    public static LTDescr rotateAroundLocal(GameObject go, Vector3 axis, float degrees, float time) { return Turn(go, axis, degrees, time, true); }

    // The alpha of the materials of the object's renderers and its children's.
    public static LTDescr alpha(GameObject go, float to, float time)
    {
        Renderer[] renderers = new Renderer[0];
        float[] from = new float[0];
        return Add(go, time, () =>
        {
            renderers = go.GetComponentsInChildren<Renderer>(true);
            from = Array.ConvertAll(renderers, r => r.material.color.a);
        }, r =>
        {
            for (int i = 0; i < renderers.Length; i++)
            {
                Color c = renderers[i].material.color;
                renderers[i].material.color = new Color(c.r, c.g, c.b, from[i] + (to - from[i]) * r);
            }
        });
    }

    public static LTDescr size(RectTransform rect, Vector2 to, float time)
    {
        Vector2 from = Vector2.zero;
        return Add(rect.gameObject, time, () => from = rect.sizeDelta, r => rect.sizeDelta = from + (to - from) * r);
    }

    public static LTDescr value(float from, float to, float time)
    {
        LTDescr tween = Add(null, time, null, null);
        tween.isValue = true;
        tween.from = from;
        tween.to = to;
        return tween;
    }

    public static LTDescr value(GameObject go, float from, float to, float time)
    {
        LTDescr tween = value(from, to, time);
        tween.target = go;
        return tween;
    }

    public static void cancel(GameObject go)
    {
        tweens.RemoveAll(t => ReferenceEquals(t.target, go));
    }
}
