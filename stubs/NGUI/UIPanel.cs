// Stand-in for NGUI: UIPanel (depth and alpha of a group of widgets).
using UnityEngine;

public class UIPanel : UIRect
{
    public int depth;
    float _alpha = 1f;

    public override float alpha
    {
        get { return _alpha; }
        set { _alpha = Mathf.Clamp01(value); }
    }
}
