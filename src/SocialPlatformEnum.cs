/// <summary>
/// Social platform in use, saved by name in PlayerPrefs.
/// </summary>
public enum SocialPlatformEnum
{
    None,
    Facebook,
    ShareSdk
}
