// Stand-in for NGUI: UIRect (alpha and the four edge anchors with their pixel offsets).
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    // A value, so Instantiate copies it as Unity's serialiser does.
    public struct AnchorPoint
    {
        public int absolute;
    }

    public AnchorPoint leftAnchor;
    public AnchorPoint rightAnchor;
    public AnchorPoint bottomAnchor;
    public AnchorPoint topAnchor;

    public abstract float alpha { get; set; }
}
