// Stand-in for 2D Toolkit: tk2dTextMesh (the text shown, its colour and font).
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    public tk2dFontData font;
}
