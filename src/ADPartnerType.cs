/// <summary>
/// Ad partner names as AdvertisementManager compares them; the partner fields are
/// AdvertisementEnum, so None is that enum's None.
/// </summary>
public static class ADPartnerType
{
    public const AdvertisementEnum None = AdvertisementEnum.None;
}
