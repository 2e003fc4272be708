/// <summary>
/// Named placement positions; None is value 0, so it is the default.
/// </summary>
public enum AdvLocationEnum
{
    None,
    Top,
    Down,
    Left,
    Right,
    Center
}
