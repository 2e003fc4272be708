/// <summary>
/// Comparison results relative to the last land day; None is 0.
/// </summary>
public enum CompToLastLandDayEnum
{
    None,
    SameDay,
    NextDay,
    PassedDay,
    FutureDay
}
