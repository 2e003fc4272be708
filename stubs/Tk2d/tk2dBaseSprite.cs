// Stand-in for 2D Toolkit: tk2dBaseSprite (the sprite shown by name, its colour, scale and size).
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        LowerLeft, LowerCenter, LowerRight,
        MiddleLeft, MiddleCenter, MiddleRight,
        UpperLeft, UpperCenter, UpperRight,
    }

    // Inspector values: the sprite shown and its untrimmed size in world units (a 128-px sprite at 100 px per unit).
    public string spriteName;
    public Vector2 spriteSize = new Vector2(1.28f, 1.28f);

    public Color color = Color.white;
    public Vector3 scale = Vector3.one;

    public void SetSprite(string name)
    {
        spriteName = name;
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return new tk2dSpriteDefinition(spriteName, spriteSize);
    }
}
