/*
 * A value struct grouping a Transform, an AnimationCurve, a delay, a time and from/to values;
 * assignment copies it.
 */
using UnityEngine;

public struct CurveInfo
{
    public Transform tranObj;
    public AnimationCurve curveObj;
    public float delayObj;
    public float timeObj;
    public float fromValue;
    public float toValue;
}
