/// <summary>
/// Font colours; the name is part of the NGUI font resource path ("UIFont/EN" + colour + "Font").
/// </summary>
public enum FontColorEnum
{
    Blue
}
