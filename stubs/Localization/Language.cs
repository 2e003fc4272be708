// Stand-in for the M2H localization package: Language (strings from key=value lines in Resources "Languages/<code>").
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Each language's strings come from the text asset Languages/&lt;code&gt; (e.g. Resources/Languages/EN.txt), one
/// "key=value" line each (blank lines and lines starting with # are skipped, "\n" in a value is a line break).
/// A missing key gives the key itself. Arguments replace {0}, {1}, ... The start language is EN.
/// </summary>
public static class Language
{
    private static LanguageCode _current = LanguageCode.EN;
    private static Dictionary<string, string> _strings;

    public static LanguageCode CurrentLanguage()
    {
        return _current;
    }

    public static void SwitchLanguage(LanguageCode code)
    {
        _current = code;
        _strings = null;
    }

    public static string Get(string key)
    {
        if (_strings == null)
        {
            _strings = Read(_current);
        }
        string value;
        if (key != null && _strings.TryGetValue(key, out value))
        {
            return value;
        }
        return key;
    }

    public static string Get<T>(string key, T arg)
    {
        return Get(key, new object[] { arg });
    }

    public static string Get(string key, params object[] args)
    {
        string text = Get(key);
        if (text == null || args == null)
        {
            return text;
        }
        for (int i = 0; i < args.Length; i++)
        {
            text = text.Replace("{" + i + "}", Convert.ToString(args[i], CultureInfo.InvariantCulture));
        }
        return text;
    }

    private static Dictionary<string, string> Read(LanguageCode code)
    {
        Dictionary<string, string> strings = new Dictionary<string, string>();
        TextAsset asset = Resources.Load<TextAsset>("Languages/" + code);
        if (asset == null)
        {
            Debug.LogWarning("Language file Languages/" + code + " not found");
            return strings;
        }
        foreach (string raw in asset.text.Split('\n'))
        {
            string line = raw.TrimEnd('\r');
            int eq = line.IndexOf('=');
            if (eq <= 0 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
            {
                continue;
            }
            strings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Replace("\\n", "\n");
        }
        return strings;
    }
}
