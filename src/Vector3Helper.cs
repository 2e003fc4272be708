/*
 * Static helpers return the given Vector3 with chosen components replaced; as Vector3 is a struct,
 * the caller's vector is unchanged.
 */
using UnityEngine;

public class Vector3Helper
{
    public static Vector3 ModifyX(Vector3 v, float x)
    {
        v.x = x;
        return v;
    }

    public static Vector3 ModifyY(Vector3 v, float y)
    {
        v.y = y;
        return v;
    }

    public static Vector3 ModifyZ(Vector3 v, float z)
    {
        v.z = z;
        return v;
    }

    public static Vector3 ModifyXY(Vector3 v, float x, float y)
    {
        v.x = x;
        v.y = y;
        return v;
    }

    /// <summary>
    /// Example: (0,0,5) and (3,4,-2) both flatten to z 0, giving a distance of 5.
    /// </summary>
    public static float DistanceInXYPlane(Vector3 a, Vector3 b)
    {
        a.z = 0f;
        b.z = 0f;
        return Vector3.Distance(a, b);
    }
}
