// Stand-in for the game server's player store: one in-memory record per player.
using System;
using System.Collections.Generic;

/// <summary>
/// What the server keeps of one player: account ids, the values the game mirrors to the server,
/// best results per level, claimed level gifts, purchases and the 7-day reward calendar.
/// </summary>
public class PlayerRecord
{
    // The game's own starter values (ConnectionManager.InitPlayerInfo, ConfigContext's area 01 open).
    public const int StarterCoins = 88;
    public const int StarterEnergy = 5;
    public const int StarterEnergySize = 5;
    public const string StarterTools = "1_1,2_1,3_1,4_1,5_1,7_1,9_1,12_1";
    public const string StarterAreaLock = "01_1,02_0,03_0,04_0,05_0";
    public const int CalendarDays = 7;
    /// <summary>Level gift packages (login "packs", a JSON string): level → "itemId_count;itemId_count".</summary>
    public const string LevelPacks = "{\"1\":\"4_1;8_1\",\"3\":\"9_1\"}";

    public string UserId;
    public string Uuid = string.Empty;
    public string Openid = string.Empty;
    public string Nickname = string.Empty;
    public string Pid = string.Empty;
    public string Area = string.Empty;
    public int Money = StarterCoins;
    public int Energy = StarterEnergy;
    public int EnergyTime;
    public int EnergySize = StarterEnergySize;
    public int AreaKey;
    public string AreaLock = StarterAreaLock;
    public string Tools = StarterTools;
    public string FirstPay = "0";
    public string RmAds = "0";
    public DateTime Created;
    public DateTime Updated;
    public SortedDictionary<int, LevelResult> Levels = new SortedDictionary<int, LevelResult>();
    public List<string> LevelPackages = new List<string>();
    public List<string> Payments = new List<string>();
    public List<string> Buys = new List<string>();
    public DateTime CycleStart;
    public List<DateTime> Claims = new List<DateTime>();

    /// <summary>Day of the calendar for the given date (1 on the cycle's first day); a cycle past 7 days restarts today.</summary>
    public int TodayN(DateTime day)
    {
        int n = (int)(day.Date - CycleStart.Date).TotalDays + 1;
        if (n > CalendarDays || n < 1)
        {
            CycleStart = day.Date;
            Claims.Clear();
            n = 1;
        }
        return n;
    }

    /// <summary>Next reward to claim: rewards are claimed in order, one per day.</summary>
    public int RewardN
    {
        get { return Claims.Count + 1; }
    }

    public bool ClaimedOn(DateTime day)
    {
        return Claims.Contains(day.Date);
    }

    /// <summary>Gift of calendar day k: the k-th entry of the game's starter tools ("itemId_count").</summary>
    public static KeyValuePair<string, int> DayPack(int k)
    {
        string[] entry = StarterTools.Split(',')[k - 1].Split('_');
        return new KeyValuePair<string, int>(entry[0], int.Parse(entry[1]));
    }

    public int ScoreSum()
    {
        int sum = 0;
        foreach (LevelResult r in Levels.Values)
        {
            sum += r.Score;
        }
        return sum;
    }
}

/// <summary>Best result of one level.</summary>
public class LevelResult
{
    public int Star;
    public int Score;
}

/// <summary>A friend message (appRequest) waiting for its addressee.</summary>
public class FriendRequest
{
    public string Id;
    public string From;
    public string To;
    public string Type;
    public string Data;
}
