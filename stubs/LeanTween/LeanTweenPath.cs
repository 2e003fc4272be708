// Stand-in for LeanTween: LeanTweenPath (the path's points, set in the inspector).
using UnityEngine;

public class LeanTweenPath : MonoBehaviour
{
    public Vector3[] vec3 = new Vector3[0];
}
