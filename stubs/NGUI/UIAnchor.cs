// Stand-in for NGUI: UIAnchor (camera and pixel offset of an anchored object).
using UnityEngine;

public class UIAnchor : MonoBehaviour
{
    public Camera uiCamera;
    public Vector2 pixelOffset;
}
