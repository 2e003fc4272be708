// Stand-in for 2D Toolkit: tk2dFontData (a bitmap font asset; no glyphs are held).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
}
