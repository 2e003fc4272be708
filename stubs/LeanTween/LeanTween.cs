// Stand-in for LeanTween: static tween calls; a hidden object ticks the tweens each frame (Time.deltaTime).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween made during a frame starts in the next frame's tick. Each tick sets the eased value on
/// the target (or calls the value callback); the last sets the end value, then the tween is
/// removed and its complete callback called. Tweens of a destroyed target are dropped silently.
/// </summary>
public class LeanTween : MonoBehaviour
{
    private static LeanTween _runner;
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();

    public static LTDescr move(GameObject go, Vector3 to, float time)
    {
        return Add(go, LTDescr.Kind.Move, to, time);
    }

    public static LTDescr moveLocal(GameObject go, Vector3 to, float time)
    {
        return Add(go, LTDescr.Kind.MoveLocal, to, time);
    }

    public static LTDescr moveLocalX(GameObject go, float to, float time)
    {
        return Add(go, LTDescr.Kind.MoveLocalX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr moveLocalY(GameObject go, float to, float time)
    {
        return Add(go, LTDescr.Kind.MoveLocalY, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr scale(GameObject go, Vector3 to, float time)
    {
        return Add(go, LTDescr.Kind.Scale, to, time);
    }

    public static LTDescr scaleX(GameObject go, float to, float time)
    {
        return Add(go, LTDescr.Kind.ScaleX, new Vector3(to, 0f, 0f), time);
    }

    public static LTDescr scaleY(GameObject go, float to, float time)
    {
        return Add(go, LTDescr.Kind.ScaleY, new Vector3(to, 0f, 0f), time);
    }

    /// <summary>Turns the local Euler angles to the given ones, the short way round.</summary>
    public static LTDescr rotate(GameObject go, Vector3 to, float time)
    {
        return Add(go, LTDescr.Kind.Rotate, to, time);
    }

    public static LTDescr value(GameObject go, Action<float> callback, float from, float to, float time)
    {
        LTDescr d = Add(go, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time);
        d.from = new Vector3(from, 0f, 0f);
        d.onUpdate = callback;
        return d;
    }

    /// <summary>The callback also gets the object given to setOnUpdateParam.</summary>
    public static LTDescr value(GameObject go, Action<float, object> callback, float from, float to, float time)
    {
        LTDescr d = Add(go, LTDescr.Kind.Value, new Vector3(to, 0f, 0f), time);
        d.from = new Vector3(from, 0f, 0f);
        d.onUpdateWithParam = callback;
        return d;
    }

    /// <summary>Stops every tween of the object without calling its callbacks.</summary>
    public static void cancel(GameObject go)
    {
        foreach (LTDescr d in _tweens)
        {
            if (ReferenceEquals(d.target, go))
            {
                d.removed = true;
            }
        }
        _tweens.RemoveAll(d => d.removed);
    }

    public static bool isTweening(GameObject go)
    {
        foreach (LTDescr d in _tweens)
        {
            if (!d.removed && ReferenceEquals(d.target, go))
            {
                return true;
            }
        }
        return false;
    }

    private static LTDescr Add(GameObject go, LTDescr.Kind kind, Vector3 to, float time)
    {
        if (_runner == null)
        {
            GameObject host = new GameObject("LeanTween");
            DontDestroyOnLoad(host);
            _runner = host.AddComponent<LeanTween>();
        }
        LTDescr d = new LTDescr();
        d.target = go;
        d.kind = kind;
        d.to = to;
        d.time = time;
        d.createdAt = Time.time;
        _tweens.Add(d);
        return d;
    }

    private void Update()
    {
        if (_runner != this)
        {
            return;
        }
        float now = Time.time;
        float dt = Time.deltaTime;
        foreach (LTDescr d in _tweens.ToArray())
        {
            if (d.removed || d.createdAt == now)
            {
                continue;
            }
            if (d.target == null)
            {
                d.removed = true;
                continue;
            }
            try
            {
                if (d.Tick(dt))
                {
                    d.removed = true;
                    _tweens.Remove(d);
                    d.Complete();
                }
            }
            catch (Exception e)
            {
                d.removed = true;
                Debug.LogError(e.ToString());
            }
        }
        _tweens.RemoveAll(d => d.removed);
    }
}
