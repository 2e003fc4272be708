// Stand-in for LeanTween: LTDescr (one tween: target, values, ease, delay, loops, callbacks; setters chain).
using System;
using UnityEngine;

public class LTDescr
{
    /// <summary>
    /// Only these kinds of tween exist here; LeanTween also tweens alpha, colour, Z position and
    /// rotation about an axis.
    /// </summary>
    internal enum Kind { Move, MoveLocal, MoveLocalX, MoveLocalY, Scale, ScaleX, ScaleY, Rotate, Value }

    internal GameObject target;
    internal Kind kind;
    internal Vector3 from;
    internal Vector3 to;
    internal float time;
    internal float delay;
    internal float passed;
    internal bool started;
    internal bool removed;
    internal float createdAt;
    internal int direction = 1;
    internal Action<float> onUpdate;
    internal Action<float, object> onUpdateWithParam;
    private LeanTweenType _ease = LeanTweenType.linear;
    private AnimationCurve _curve;
    private bool _pingPong;
    private int _loopCount;
    private Action _onComplete;
    private Action<object> _onCompleteWithParam;
    private object _onCompleteParam;
    private object _onUpdateParam;

    public LTDescr setEase(LeanTweenType ease)
    {
        _ease = ease;
        _curve = null;
        return this;
    }

    public LTDescr setEase(AnimationCurve curve)
    {
        _curve = curve;
        return this;
    }

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    /// <summary>Goes to and back forever, or for setLoopCount legs.</summary>
    public LTDescr setLoopPingPong()
    {
        _pingPong = true;
        return this;
    }

    public LTDescr setLoopCount(int count)
    {
        _loopCount = count;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        _onComplete = onComplete;
        return this;
    }

    public LTDescr setOnComplete(Action<object> onComplete)
    {
        _onCompleteWithParam = onComplete;
        return this;
    }

    public LTDescr setOnCompleteParam(object param)
    {
        _onCompleteParam = param;
        return this;
    }

    public LTDescr setOnUpdateParam(object param)
    {
        _onUpdateParam = param;
        return this;
    }

    /// <summary>Advances one frame; true when the tween has ended.</summary>
    internal bool Tick(float dt)
    {
        if (!started)
        {
            delay -= dt;
            if (delay > 0.00001f)
            {
                return false;
            }
            started = true;
            Begin();
        }
        passed += dt;
        float ratio = time <= 0f ? 1f : Math.Min(passed / time, 1f);
        if (ratio >= 0.99999f)
        {
            ratio = 1f;
        }
        Apply(direction > 0 ? ratio : 1f - ratio);
        if (ratio < 1f)
        {
            return false;
        }
        if (_pingPong || _loopCount > 1)
        {
            if (_loopCount > 0 && --_loopCount == 0)
            {
                return true;
            }
            passed = 0f;
            if (_pingPong)
            {
                direction = -direction;
            }
            return false;
        }
        return true;
    }

    internal void Complete()
    {
        if (_onComplete != null)
        {
            _onComplete();
        }
        if (_onCompleteWithParam != null)
        {
            _onCompleteWithParam(_onCompleteParam);
        }
    }

    /// <summary>Reads the start value when the delay is over.</summary>
    private void Begin()
    {
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Move: from = t.position; break;
            case Kind.MoveLocal: from = t.localPosition; break;
            case Kind.MoveLocalX: from = new Vector3(t.localPosition.x, 0f, 0f); break;
            case Kind.MoveLocalY: from = new Vector3(t.localPosition.y, 0f, 0f); break;
            case Kind.Scale: from = t.localScale; break;
            case Kind.ScaleX: from = new Vector3(t.localScale.x, 0f, 0f); break;
            case Kind.ScaleY: from = new Vector3(t.localScale.y, 0f, 0f); break;
            case Kind.Rotate:
                Vector3 e = t.localEulerAngles;
                from = new Vector3(to.x + Wrap(e.x - to.x), to.y + Wrap(e.y - to.y), to.z + Wrap(e.z - to.z));
                break;
        }
    }

    private void Apply(float ratio)
    {
        float k = Ease(ratio);
        Vector3 v = k == 1f ? to : (k == 0f ? from : from + (to - from) * k);
        Transform t = target.transform;
        switch (kind)
        {
            case Kind.Move: t.position = v; break;
            case Kind.MoveLocal: t.localPosition = v; break;
            case Kind.MoveLocalX: t.localPosition = new Vector3(v.x, t.localPosition.y, t.localPosition.z); break;
            case Kind.MoveLocalY: t.localPosition = new Vector3(t.localPosition.x, v.x, t.localPosition.z); break;
            case Kind.Scale: t.localScale = v; break;
            case Kind.ScaleX: t.localScale = new Vector3(v.x, t.localScale.y, t.localScale.z); break;
            case Kind.ScaleY: t.localScale = new Vector3(t.localScale.x, v.x, t.localScale.z); break;
            case Kind.Rotate: t.localEulerAngles = v; break;
            case Kind.Value:
                if (onUpdate != null)
                {
                    onUpdate(v.x);
                }
                if (onUpdateWithParam != null)
                {
                    onUpdateWithParam(v.x, _onUpdateParam);
                }
                break;
        }
    }

    private float Ease(float t)
    {
        if (_curve != null && _curve.length > 0)
        {
            return _curve.Evaluate(t);
        }
        // Only easeInOutCirc and easeInOutExpo are shaped here, and every other LeanTweenType runs
        // linear, unlike LeanTween, which gives each type its own curve.
        switch (_ease)
        {
            case LeanTweenType.easeInOutCirc:
                return t < 0.5f
                    ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
                    : (MathF.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
            case LeanTweenType.easeInOutExpo:
                if (t <= 0f || t >= 1f)
                {
                    return t <= 0f ? 0f : 1f;
                }
                return t < 0.5f ? MathF.Pow(2f, 20f * t - 10f) / 2f : (2f - MathF.Pow(2f, 10f - 20f * t)) / 2f;
            default:
                return t;
        }
    }

    private static float Wrap(float angle)
    {
        angle %= 360f;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle < -180f)
        {
            angle += 360f;
        }
        return angle;
    }
}
