// Stand-in for 2D Toolkit: tk2dCameraAnchor (anchor point and pixel offset on the camera).
using UnityEngine;

public class tk2dCameraAnchor : MonoBehaviour
{
    public tk2dBaseSprite.Anchor AnchorPoint = tk2dBaseSprite.Anchor.UpperLeft;
    public Vector2 AnchorOffsetPixels;
}
