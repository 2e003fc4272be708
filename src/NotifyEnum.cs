/// <summary>
/// Local notification service named by the "notify" key of the game config.
/// </summary>
public enum NotifyEnum
{
    None,
    IOSNotify,
    AndroisNotify
}
