// Stand-in for 2D Toolkit: tk2dSpriteDefinition (name and bounds of one sprite of a collection).
using UnityEngine;

public class tk2dSpriteDefinition
{
    public string name;
    readonly Vector2 _size;

    public tk2dSpriteDefinition(string name, Vector2 size)
    {
        this.name = name;
        _size = size;
    }

    public Bounds GetUntrimmedBounds()
    {
        return new Bounds(Vector3.zero, new Vector3(_size.x, _size.y, 0f));
    }
}
