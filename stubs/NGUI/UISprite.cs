// Stand-in for NGUI: UISprite (the atlas sprite name shown and its fill amount).
using UnityEngine;

public class UISprite : UIWidget
{
    public string spriteName;
    float _fillAmount = 1f;

    public float fillAmount
    {
        get { return _fillAmount; }
        set { _fillAmount = Mathf.Clamp01(value); }
    }
}
