/*
 * Serves localized strings by category through static getters that format them with string.Format.
 * A lazily created singleton loads key=value text assets from Resources through TextAssetReader.
 * Construction always initializes ZH_CN, and only the popup-window dictionary is filled from a
 * file. The exception and item dictionaries stay empty, so their lookups return an empty string.
 */
using System;
using System.Collections.Generic;

public class WordsManager
{
    public enum LanguageCountryEnum
    {
        ZH_CN,
        EN_US
    }

    public enum LanguageEnum
    {
        POPUPWIN,
        EXCEPTION,
        ITEM
    }

    private Dictionary<string, string> _popupwinDic = null;

    private Dictionary<string, string> _exceptionDic = null;

    private Dictionary<string, string> _itemDic = null;

    private static WordsManager _instance = null;

    private WordsManager()
    {
        // The language is fixed at construction, and no public member of this class switches it.
        Init(WordsManager.LanguageCountryEnum.ZH_CN);
    }

    private static WordsManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new WordsManager();
        }
        return _instance;
    }

    private void Init(WordsManager.LanguageCountryEnum code)
    {
        _popupwinDic = new Dictionary<string, string>();
        _exceptionDic = new Dictionary<string, string>();
        _itemDic = new Dictionary<string, string>();

        // Init creates all three dictionaries first, so categories that SwitchLocal does not load
        // are empty, not null.
        SwitchLocal(code);
    }

    private void SwitchLocal(WordsManager.LanguageCountryEnum code)
    {
        switch(code)
        {
            case WordsManager.LanguageCountryEnum.ZH_CN:
                _popupwinDic = ReadFile("Local/zh_CN/popupwin");
                break;
            // EN_US falls through to here and loads nothing, leaving all three dictionaries empty.
            default:
                break;
        }
    }

    private Dictionary<string, string> ReadFile(string path)
    {
        // The path is relative to a Resources folder and has no extension. The "as" cast gives
        // null if the asset is not a TextAsset.
        UnityEngine.TextAsset t = UnityEngine.Resources.Load(path) as UnityEngine.TextAsset;
        TextAssetReader reader = new TextAssetReader(t);
        return reader.Read();
    }

    private Dictionary<string, string> GetDicByType(WordsManager.LanguageEnum type)
    {
        if (type == WordsManager.LanguageEnum.EXCEPTION)
        {
            return _exceptionDic;
        }
        else if (type == WordsManager.LanguageEnum.POPUPWIN)
        {
            return _popupwinDic;
        }
        else if (type == WordsManager.LanguageEnum.ITEM)
        {
            return _itemDic;
        }
        // Null is reached only for values outside the three enum members, and GetString then
        // throws.
        return null;
    }

    private string GetString(string key, WordsManager.LanguageEnum type)
    {
        Dictionary<string, string> temp = GetDicByType(type);
        if (temp == null)
        {
            throw new Exception("locale language manager can not find file!!!");
        }

        // This is a linear scan with culture-sensitive string.CompareTo instead of the
        // dictionary's own key lookup, and it returns the first key that compares equal.
        foreach (KeyValuePair<string,string> kv in temp)
        {
            if (kv.Key.CompareTo(key) == 0)
            {
                return kv.Value;
            }
        }
        return null;
    }

    private string GetString(string key, WordsManager.LanguageEnum type, params object[] args)
    {
        string value = GetString(key, type);
        // A missing key becomes an empty string. Otherwise the value is formatted; for example,
        // "Got {0} coins" with argument 5 gives "Got 5 coins".
        if (value == null)
            return string.Empty;
        return string.Format(value, args);
    }

    /// <summary>
    /// These are the public entry points. The first call builds the singleton and loads the ZH_CN
    /// files.
    /// </summary>
    public static string GetGameItem(string key, params object[] args)
    {
        return GetInstance().GetString(key, WordsManager.LanguageEnum.ITEM, args);
    }

    public static string GetPopupwin(string key, params object[] args)
    {
        return GetInstance().GetString(key, WordsManager.LanguageEnum.POPUPWIN, args);
    }

    public static string GetException(string key, params object[] args)
    {
        return GetInstance().GetString(key, WordsManager.LanguageEnum.EXCEPTION, args);
    }
}
