using UnityEngine;

/// <summary>
/// Vector3Helper's setters as extension methods (v.ModifyX(x)); they return the changed copy.
/// </summary>
public static class Vector3Extensions
{
    public static Vector3 ModifyX(this Vector3 v, float x)
    {
        return Vector3Helper.ModifyX(v, x);
    }

    public static Vector3 ModifyY(this Vector3 v, float y)
    {
        return Vector3Helper.ModifyY(v, y);
    }
}
