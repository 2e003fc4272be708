// Stand-in for LeanTween: LeanTweenType (ease kinds; notUsed eases linearly).
public enum LeanTweenType
{
    notUsed,
    linear,
    easeInOutCirc,
    easeInOutExpo
}
