/// <summary>
/// A player as a social platform reports it: platform id, display name and picture address.
/// </summary>
public class SocialPlayerInfo
{
    public string id;
    public string nickName;
    public string profilePictureAddress;
}
