// Stand-in for 2D Toolkit: tk2dCamera (forced/target resolution and zoom).
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
    public Vector2 forceResolution;
    public bool forceResolutionInEditor;
    public float ZoomFactor = 1f;

    public Vector2 TargetResolution
    {
        get
        {
            if (forceResolutionInEditor && forceResolution.x > 0f && forceResolution.y > 0f) return forceResolution;
            return new Vector2(Screen.width, Screen.height);
        }
    }
}
