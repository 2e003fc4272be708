// Stand-in for NGUI: UITexture (the texture shown).
using UnityEngine;

public class UITexture : UIWidget
{
    public Texture mainTexture;
}
