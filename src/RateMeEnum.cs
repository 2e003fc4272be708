/// <summary>
/// Rating prompt named by the "rate" key of the game config.
/// </summary>
public enum RateMeEnum
{
    None,
    AppStore,
    GooglePlay,
    Universal
}
