/// <summary>
/// Axis of the last swap; a stripe made by a swap follows it.
/// </summary>
public enum MoveDirectionEnum
{
    Horizontal,
    Vertical
}
