// Stand-in for 2D Toolkit: tk2dSpriteFromTexture (a sprite made from a texture).
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
    public Texture texture;

    public void UpdateMe()
    {
    }
}
