/// <summary>
/// Arrow target kinds; None at 0 is the default value.
/// </summary>
public enum ArrowPointTo
{
    None,
    PointToScore,
    PointToCollection,
    PointToPosition,
    PointToWitchCollection,
    PointToPrincessCollection,
    PointToUse,
    PointToItem
}
