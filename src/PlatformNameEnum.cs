/// <summary>
/// Publisher platform of the build; its number is the platform id sent to the server.
/// </summary>
public enum PlatformNameEnum
{
    IOS,
    ThreeSixty
}
