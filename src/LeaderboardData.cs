/// <summary>
/// Plain holder for one leaderboard row; fields are filled from outside and carry no checks of
/// their own.
/// </summary>
public class LeaderboardData
{
public string openid; //玩家openid
public string nickname; //玩家昵称
public int score; //玩家分数
public int rank; //玩家排名
public string texture; //玩家头像url
}
