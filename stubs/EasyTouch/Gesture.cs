// Stand-in for EasyTouch: Gesture (what a touch event tells its handlers; the host fills it in).
using UnityEngine;

public class Gesture
{
    /// <summary>The object under the touch (see EasyTouch.PickObjectAt), or null.</summary>
    public GameObject pickObject;
    /// <summary>Screen position of the touch.</summary>
    public Vector2 position;
    /// <summary>Movement since the previous event of this drag or swipe.</summary>
    public Vector2 deltaPosition;
    public EasyTouch.SwipeType swipe = EasyTouch.SwipeType.None;
    /// <summary>Seconds since the touch began.</summary>
    public float actionTime;
}
