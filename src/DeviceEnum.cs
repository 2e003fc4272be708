/// <summary>
/// Device platform choices, numbered from None 0 through OS 4.
/// </summary>
public enum DeviceEnum
{
    None,
    IOS,
    Andorid,
    WindowsPhone,
    OS
}
