/// <summary>
/// User record of the game server's login answer ("data" object), filled field by field by
/// ConnectionManager.PlayerInfoFromServer.
/// </summary>
public class UserData
{
    public string user_id;
    public string nickname;
    public string pid;
    public string uuid;
    public string openid;
    public string area;
    public int score;
    public int money;
    public int energy;
    /// <summary>
    /// Time stamp in seconds of the last energy refill.
    /// </summary>
    public int energy_time;
    public int energySize;
    /// <summary>
    /// Area locks as "01_1,02_0,...", 1 meaning open.
    /// </summary>
    public string area_lock;
    public int areakey;
    public string created;
    public string updated;
    /// <summary>
    /// Backpack as "id_count,id_count".
    /// </summary>
    public string tools;
    public string packs;
    public bool new_user;
    public bool bindingmatch;
    public bool firstpay;
}
