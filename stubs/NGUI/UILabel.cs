// Stand-in for NGUI: UILabel (the text shown and its gradient colours).
using UnityEngine;

public class UILabel : UIWidget
{
    public string text = "";
    public Color gradientTop = Color.white;
    public Color gradientBottom = Color.white;
}
