// Stand-in for LeanTween: LTBezierPath (cubic Bezier segments of 4 points each: start, control, control, end).
using System;
using UnityEngine;

public class LTBezierPath
{
    private readonly Vector3[] _points;

    public LTBezierPath(Vector3[] points)
    {
        _points = points ?? new Vector3[0];
    }

    /// <summary>Point at ratio 0..1 of the whole path; each segment takes an equal share.</summary>
    public Vector3 point(float ratio)
    {
        int segments = _points.Length / 4;
        if (segments == 0)
        {
            return _points.Length > 0 ? _points[0] : Vector3.zero;
        }
        float t = Math.Clamp(ratio, 0f, 1f) * segments;
        int i = Math.Min((int)t, segments - 1);
        t -= i;
        float u = 1f - t;
        return _points[i * 4] * (u * u * u) + _points[i * 4 + 1] * (3f * u * u * t)
            + _points[i * 4 + 2] * (3f * u * t * t) + _points[i * 4 + 3] * (t * t * t);
    }
}
