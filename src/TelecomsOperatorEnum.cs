/// <summary>
/// Mobile operator read from the IMSI: YD China Mobile, LT China Unicom, DX China Telecom.
/// </summary>
public enum TelecomsOperatorEnum
{
    None,
    YD,
    LT,
    DX
}
