/// <summary>
/// Advertising provider choices; None is value 0 and is the default.
/// </summary>
public enum AdvertisementEnum
{
    None,
    Chartboost,
    AdMob,
    TapJoy,
    Vungle,
    TapForTap,
    Inmobi,
    NativeX
}
