/// <summary>
/// Game area kinds; default(AreaEnum) is None, which has value 0.
/// </summary>
public enum AreaEnum
{
    None,
    VillageArea,
    OceanArea,
    SwampArea,
    VolcanoArea,
    MountainArea
}
