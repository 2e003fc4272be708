using System.Collections.Generic;

/// <summary>
/// Level gift packages from the login answer: giftDic maps a level number to its "itemId_count;..."
/// string, levelpackageIds lists the levels whose package was already taken.
/// </summary>
[System.Serializable]
public class LevelGiftData
{
    public Dictionary<string, object> giftDic = new Dictionary<string, object>();
    public List<string> levelpackageIds = new List<string>();
}
