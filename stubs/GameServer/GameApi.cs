// Stand-in for the game's servers: the /index.php/api/* endpoints of ConnectionManager and ConnectionCenter.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

/// <summary>
/// Answers each endpoint in the shape its callback in src/ parses, from the request and the
/// player records. Not thread-safe by itself: the caller serialises calls.
/// </summary>
public class GameApi
{
    private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0);

    private readonly List<PlayerRecord> _players = new List<PlayerRecord>();
    private readonly List<FriendRequest> _requests = new List<FriendRequest>();
    private readonly string _configFile;
    private int _nextUserId = 1;
    private int _nextRequestId = 1;

    public GameApi(string configFile)
    {
        _configFile = configFile;
    }

    /// <summary>Returns status and body for endpoint name (the part after /index.php/api/).</summary>
    public KeyValuePair<int, string> Handle(string endpoint, Dictionary<string, string> q)
    {
        switch (endpoint)
        {
            case "login": return Ok(Login(q));
            case "config": return Ok(Config(q));
            case "checkRequest": return Ok(CheckRequest(q));
            case "appRequest": return Ok(AppRequest(q));
            case "deleteRequest": return Ok(DeleteRequest(q));
            case "replace": return Ok(Replace(q));
            case "deleteuser": return Ok(DeleteUser(q));
            case "forder": return Ok(Forder(q));
            case "friendlevel": return Ok(FriendLevel(q));
        }
        if (Array.IndexOf(PlayerEndpoints, endpoint) < 0)
        {
            return new KeyValuePair<int, string>(404, Status(0));
        }
        PlayerRecord rec = Find(Arg(q, "uuid"), Arg(q, "openid"));
        if (rec == null)
        {
            return Ok(Status(0));
        }
        rec.Updated = RequestTime(q);
        switch (endpoint)
        {
            case "level": return Ok(Level(rec, q));
            case "dayreward": return Ok(DayReward(rec, q));
            case "pay": return Ok(Record(rec.Payments, q, "shop_id"));
            case "buy": return Ok(Record(rec.Buys, q, "tool_id", "tool_num"));
            case "levelpackage": return Ok(LevelPackage(rec, q));
            case "addcoins": return Ok(SetInt(q, "coin", v => rec.Money += v));
            case "energy":
                // One URL for both {energy} and {energy_time}.
                return Ok(q.ContainsKey("energy") ? SetInt(q, "energy", v => rec.Energy = v) : SetInt(q, "energy_time", v => rec.EnergyTime = v));
            case "energysize": return Ok(SetInt(q, "energysize", v => rec.EnergySize = v));
            case "areakey": return Ok(SetInt(q, "areakey", v => rec.AreaKey = v));
            case "area_lock": return Ok(SetString(q, "area_lock", v => rec.AreaLock = v));
            case "tools": return Ok(SetString(q, "tools", v => rec.Tools = v));
            case "rmads": return Ok(SetString(q, "rmads", v => rec.RmAds = v));
            default: return Ok(SetString(q, "firstpay", v => rec.FirstPay = v));
        }
    }

    private static readonly string[] PlayerEndpoints = { "level", "dayreward", "pay", "buy", "levelpackage", "addcoins", "energy", "energysize", "areakey", "area_lock", "tools", "rmads", "set_firstpay" };

    // login {uuid, openid, nickname, pid, area}: creates the player on first sight, else returns it.
    private string Login(Dictionary<string, string> q)
    {
        string uuid = Arg(q, "uuid");
        string openid = Arg(q, "openid");
        if (uuid.Length == 0 && openid.Length == 0)
        {
            uuid = Arg(q, "player_id");
        }
        if (uuid.Length == 0 && openid.Length == 0)
        {
            return Status(0);
        }
        bool isNew = false;
        bool binding = false;
        PlayerRecord rec;
        if (openid.Length > 0)
        {
            rec = _players.Find(p => p.Openid == openid);
            if (rec == null)
            {
                isNew = true;
                PlayerRecord guest = uuid.Length > 0 ? _players.Find(p => p.Uuid == uuid && p.Openid.Length == 0) : null;
                if (guest != null)
                {
                    guest.Openid = openid;
                    rec = guest;
                    binding = true;
                }
                else
                {
                    rec = Create(uuid, openid, q);
                }
            }
            else
            {
                binding = rec.Uuid == uuid;
            }
        }
        else
        {
            rec = Find(uuid, openid);
            if (rec == null)
            {
                isNew = true;
                rec = Create(uuid, openid, q);
            }
        }
        if (rec.Openid == openid)
        {
            // A uuid-only login that lands on a Facebook-bound record does not rename it.
            if (q.ContainsKey("nickname")) rec.Nickname = q["nickname"];
            if (q.ContainsKey("pid")) rec.Pid = q["pid"];
            if (q.ContainsKey("area")) rec.Area = q["area"];
        }
        rec.Updated = RequestTime(q);

        JsonObject d = new JsonObject();
        d["user_id"] = rec.UserId;
        d["nickname"] = rec.Nickname;
        d["pid"] = rec.Pid;
        d["uuid"] = rec.Uuid;
        d["openid"] = rec.Openid;
        d["area"] = rec.Area;
        d["score"] = rec.ScoreSum();
        d["money"] = rec.Money;
        d["energy"] = rec.Energy;
        d["energy_time"] = rec.EnergyTime;
        d["energysize"] = rec.EnergySize;
        d["area_lock"] = rec.AreaLock;
        d["areakey"] = rec.AreaKey;
        d["created"] = rec.Created.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        d["updated"] = rec.Updated.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        d["tools"] = rec.Tools;
        if (rec.LevelPackages.Count > 0)
        {
            d["levelpackage"] = string.Join(",", rec.LevelPackages);
        }
        d["packs"] = PlayerRecord.LevelPacks;
        d["new_user"] = isNew ? "1" : "0";
        d["bindingmatch"] = binding ? "1" : "0";
        d["firstpay"] = rec.FirstPay;
        d["rmads"] = rec.RmAds;
        JsonArray levels = new JsonArray();
        foreach (KeyValuePair<int, LevelResult> l in rec.Levels)
        {
            levels.Add(new JsonObject { ["level"] = l.Key, ["star"] = l.Value.Star, ["score"] = l.Value.Score });
        }
        d["levels"] = levels;
        d["reward"] = Calendar(rec, RequestTime(q));
        return Data(d);
    }

    // {today_n, reward_n, pack:{dN:{login,status,pack:{itemId:count}}}}: login = claimed on that day, status = reward N claimed.
    private static JsonObject Calendar(PlayerRecord rec, DateTime now)
    {
        int todayN = rec.TodayN(now);
        JsonObject pack = new JsonObject();
        for (int k = 1; k <= PlayerRecord.CalendarDays; k++)
        {
            KeyValuePair<string, int> gift = PlayerRecord.DayPack(k);
            pack["d" + k] = new JsonObject
            {
                ["login"] = rec.ClaimedOn(rec.CycleStart.AddDays(k - 1)) ? 1 : 0,
                ["status"] = k < rec.RewardN ? 1 : 0,
                ["pack"] = new JsonObject { [gift.Key] = gift.Value },
            };
        }
        return new JsonObject { ["today_n"] = todayN, ["reward_n"] = rec.RewardN, ["pack"] = pack };
    }

    // dayreward: claims reward reward_n once per day, answers {"data":{itemId:count}}.
    private static string DayReward(PlayerRecord rec, Dictionary<string, string> q)
    {
        DateTime now = RequestTime(q);
        rec.TodayN(now);
        if (rec.ClaimedOn(now) || rec.RewardN > PlayerRecord.CalendarDays)
        {
            return Status(0);
        }
        KeyValuePair<string, int> gift = PlayerRecord.DayPack(rec.RewardN);
        rec.Claims.Add(now.Date);
        return Data(new JsonObject { [gift.Key] = gift.Value });
    }

    // level {level, star, score}: keeps the best score (and star) per level.
    private static string Level(PlayerRecord rec, Dictionary<string, string> q)
    {
        int level, star, score;
        if (!int.TryParse(Arg(q, "level"), out level) || level <= 0 || !int.TryParse(Arg(q, "score"), out score))
        {
            return Status(0);
        }
        int.TryParse(Arg(q, "star"), out star);
        LevelResult r;
        if (!rec.Levels.TryGetValue(level, out r))
        {
            r = new LevelResult();
            rec.Levels[level] = r;
        }
        r.Score = Math.Max(r.Score, score);
        r.Star = Math.Max(r.Star, star);
        return Status(1);
    }

    // levelpackage {level}: marks the level's gift as claimed (sent back in login "levelpackage").
    private static string LevelPackage(PlayerRecord rec, Dictionary<string, string> q)
    {
        int level;
        if (!int.TryParse(Arg(q, "level"), out level))
        {
            return Status(0);
        }
        string id = level.ToString(CultureInfo.InvariantCulture);
        if (!rec.LevelPackages.Contains(id))
        {
            rec.LevelPackages.Add(id);
        }
        return Status(1);
    }

    // forder {level, f_openids}: the requester and the friends ranked by best score; list = top 3, self = the requester.
    private string Forder(Dictionary<string, string> q)
    {
        PlayerRecord self = Find(Arg(q, "uuid"), Arg(q, "openid"));
        int level;
        if (self == null || !int.TryParse(Arg(q, "level"), out level))
        {
            return Status(0);
        }
        List<PlayerRecord> rows = new List<PlayerRecord> { self };
        foreach (PlayerRecord f in Friends(Arg(q, "f_openids")))
        {
            if (f != self && f.Levels.ContainsKey(level))
            {
                rows.Add(f);
            }
        }
        Func<PlayerRecord, int> best = p => p.Levels.ContainsKey(level) ? p.Levels[level].Score : 0;
        rows.Sort((a, b) => best(b).CompareTo(best(a)));
        JsonArray list = new JsonArray();
        JsonObject selfRow = null;
        for (int i = 0; i < rows.Count; i++)
        {
            JsonObject row = new JsonObject { ["openid"] = rows[i].Openid, ["nickname"] = rows[i].Nickname, ["score"] = best(rows[i]), ["rank"] = i + 1 };
            if (rows[i] == self)
            {
                selfRow = (JsonObject)row.DeepClone();
            }
            if (i < 3)
            {
                list.Add(row);
            }
        }
        return Data(new JsonObject { ["list"] = list, ["self"] = selfRow });
    }

    // friendlevel {f_openids}: [{openid, star, level}] with the friend's highest played level.
    private string FriendLevel(Dictionary<string, string> q)
    {
        JsonArray arr = new JsonArray();
        foreach (PlayerRecord f in Friends(Arg(q, "f_openids")))
        {
            int level = 0;
            int star = 0;
            foreach (KeyValuePair<int, LevelResult> l in f.Levels)
            {
                if (l.Value.Score > 0)
                {
                    level = l.Key;
                    star = l.Value.Star;
                }
            }
            arr.Add(new JsonObject { ["openid"] = f.Openid, ["star"] = star, ["level"] = level });
        }
        return Data(arr);
    }

    // replace {uuid, openid, new_uuid, new_openid}: the record moves to the new ids, replacing what was there.
    private string Replace(Dictionary<string, string> q)
    {
        PlayerRecord src = Find(Arg(q, "uuid"), Arg(q, "openid"));
        if (src == null)
        {
            return Status(0);
        }
        string newUuid = Arg(q, "new_uuid");
        string newOpenid = Arg(q, "new_openid");
        _players.RemoveAll(p => p != src && (newOpenid.Length > 0 ? p.Openid == newOpenid : (p.Uuid == newUuid && p.Openid.Length == 0)));
        src.Uuid = newUuid;
        src.Openid = newOpenid;
        src.Updated = RequestTime(q);
        return Status(1);
    }

    // deleteuser {uuid, openid}: deletes exactly that account.
    private string DeleteUser(Dictionary<string, string> q)
    {
        string uuid = Arg(q, "uuid");
        string openid = Arg(q, "openid");
        int n = _players.RemoveAll(p => openid.Length > 0 ? p.Openid == openid : (p.Uuid == uuid && p.Openid.Length == 0));
        return Status(n > 0 ? 1 : 0);
    }

    // config {pid}: {"status":1,"data":{..}} from the config file's entry for pid; empty body (the game then
    // uses its local config, GameConfigManager.SetGameConfigByRemoteData) when there is none.
    private string Config(Dictionary<string, string> q)
    {
        if (string.IsNullOrEmpty(_configFile) || !File.Exists(_configFile))
        {
            return string.Empty;
        }
        JsonObject all = JsonNode.Parse(File.ReadAllText(_configFile)) as JsonObject;
        JsonNode entry;
        if (all == null || !all.TryGetPropertyValue(Arg(q, "pid"), out entry) || !(entry is JsonObject))
        {
            return string.Empty;
        }
        return new JsonObject { ["status"] = 1, ["data"] = entry.DeepClone() }.ToJsonString(JsonOptions);
    }

    // checkRequest {player_id}: {"data":[{id, player_id (sender), data}]} addressed to player_id.
    private string CheckRequest(Dictionary<string, string> q)
    {
        string me = Arg(q, "player_id");
        JsonArray arr = new JsonArray();
        foreach (FriendRequest r in _requests)
        {
            if (r.To == me)
            {
                arr.Add(new JsonObject { ["id"] = r.Id, ["player_id"] = r.From, ["m_type"] = r.Type, ["data"] = r.Data });
            }
        }
        return Data(arr);
    }

    // appRequest {player_id, m_type, friendsIds "a,b", data}: one stored message per friend. The game
    // treats a body containing '0' as failure, so the answers are {"status":1} / {"status":0}.
    private string AppRequest(Dictionary<string, string> q)
    {
        int n = 0;
        foreach (string to in Arg(q, "friendsIds").Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            _requests.Add(new FriendRequest { Id = (_nextRequestId++).ToString(CultureInfo.InvariantCulture), From = Arg(q, "player_id"), To = to, Type = Arg(q, "m_type"), Data = Arg(q, "data") });
            n++;
        }
        return Status(n > 0 ? 1 : 0);
    }

    // deleteRequest {m_ids "1,2"}: success only when something was deleted.
    private string DeleteRequest(Dictionary<string, string> q)
    {
        List<string> ids = new List<string>(Arg(q, "m_ids").Split(',', StringSplitOptions.RemoveEmptyEntries));
        int n = _requests.RemoveAll(r => ids.Contains(r.Id));
        return Status(n > 0 ? 1 : 0);
    }

    private PlayerRecord Create(string uuid, string openid, Dictionary<string, string> q)
    {
        DateTime now = RequestTime(q);
        int t;
        PlayerRecord rec = new PlayerRecord
        {
            UserId = (_nextUserId++).ToString(CultureInfo.InvariantCulture),
            Uuid = uuid,
            Openid = openid,
            Created = now,
            Updated = now,
            CycleStart = now.Date,
            EnergyTime = int.TryParse(Arg(q, "t"), out t) ? t : (int)(now - Epoch).TotalSeconds,
        };
        _players.Add(rec);
        return rec;
    }

    /// <summary>The account of (uuid, openid): by openid when given, else the guest record of uuid, else a record bound to uuid.</summary>
    private PlayerRecord Find(string uuid, string openid)
    {
        if (openid.Length > 0)
        {
            return _players.Find(p => p.Openid == openid);
        }
        if (uuid.Length == 0)
        {
            return null;
        }
        return _players.Find(p => p.Uuid == uuid && p.Openid.Length == 0) ?? _players.Find(p => p.Uuid == uuid);
    }

    private List<PlayerRecord> Friends(string ids)
    {
        List<PlayerRecord> list = new List<PlayerRecord>();
        foreach (string id in ids.Split(',', StringSplitOptions.RemoveEmptyEntries))
        {
            PlayerRecord f = _players.Find(p => p.Openid == id);
            if (f != null && !list.Contains(f))
            {
                list.Add(f);
            }
        }
        return list;
    }

    /// <summary>The game's clock: t is seconds since 1970 of its local time (DateUtil.GetTimeStamp).</summary>
    private static DateTime RequestTime(Dictionary<string, string> q)
    {
        long t;
        return long.TryParse(Arg(q, "t"), out t) ? Epoch.AddSeconds(t) : DateTime.Now;
    }

    private static string Record(List<string> log, Dictionary<string, string> q, params string[] keys)
    {
        List<string> parts = new List<string>();
        foreach (string k in keys)
        {
            if (!q.ContainsKey(k))
            {
                return Status(0);
            }
            parts.Add(k + "=" + q[k]);
        }
        parts.Add("t=" + Arg(q, "t"));
        log.Add(string.Join(";", parts));
        return Status(1);
    }

    private static string SetInt(Dictionary<string, string> q, string key, Action<int> set)
    {
        int v;
        if (!int.TryParse(Arg(q, key), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out v))
        {
            return Status(0);
        }
        set(v);
        return Status(1);
    }

    private static string SetString(Dictionary<string, string> q, string key, Action<string> set)
    {
        if (!q.ContainsKey(key))
        {
            return Status(0);
        }
        set(q[key]);
        return Status(1);
    }

    private static string Arg(Dictionary<string, string> q, string key)
    {
        string v;
        return q.TryGetValue(key, out v) && v != null ? v : string.Empty;
    }

    private static string Data(JsonNode data)
    {
        return new JsonObject { ["data"] = data }.ToJsonString(JsonOptions);
    }

    private static string Status(int status)
    {
        return "{\"status\":" + status + "}";
    }

    private static KeyValuePair<int, string> Ok(string body)
    {
        return new KeyValuePair<int, string>(200, body);
    }
}
