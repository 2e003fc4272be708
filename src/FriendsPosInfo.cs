/// <summary>
/// A friend's place on the map from the friendlevel answer: lastLevel is the level after the
/// friend's last passed one, starCount the friend's star total, both as text.
/// </summary>
public class FriendsPosInfo
{
    public string friendId;
    public string starCount;
    public string lastLevel;
}
