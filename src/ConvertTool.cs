/*
 * Flattens string dictionaries and lists into delimited text and splits such text back, using
 * "key:value" pairs joined by ';' and ids joined by ','.
 */
using System;
using System.Collections.Generic;

public class ConvertTool
{
    /** 将dictionary 转换成string t: 不进行转换,key要求防止注入字符*/
    public static string ConvertDicToStringNoT(Dictionary<string, string> _dic)
    {
        string st = string.Empty;
        if (_dic.Count <= 0)
        {
            return st;
        }

        // Removes "t" from the caller's own dictionary, so that entry is gone after the call.
        if (_dic.ContainsKey("t"))
        {
            _dic.Remove("t");
        }

        foreach (KeyValuePair<string, string> pair in _dic)
        {
            st += pair.Key + ":";
            st += pair.Value + ";";
        }

        if (st.Length > 0)
        {
            // Drops the trailing ';', e.g. {a:1, b:2} builds "a:1;b:2;" and returns "a:1;b:2"; if
            // "t" was the only entry the string stays empty.
            st = st.Substring(0, st.Length - 1);
        }
        return st;
    }

    /** 将string 转换成 dictionary */
    public static Dictionary<string, string> ConvertStringToDic(string _str)
    {
        Dictionary<string, string> _dic = new Dictionary<string, string>();

        if (_str == string.Empty)
        {
            return _dic;
        }

        // Each ';' segment must hold a key and value split by ':'; a duplicate key makes Add
        // throw.
        string[] _str1 = _str.Split(new char[] { ';' });
        for (int i = 0; i < _str1.Length; i++)
        {
            string[] _str2 = _str1[i].Split(new char[] { ':' });
            _dic.Add(_str2[0], _str2[1]);
        }

        return _dic;
    }

    /** 将list转换为id拼接的字符串 */
    public static string GetListStringToString(List<string> _list)
    {
        string _str = string.Empty;
        if (_list != null && _list.Count > 0)
        {
            foreach (string _id in _list)
            {
                _str += _id + ",";
            }
            if (_str.Length > 0)
            {
                // ["3","7"] becomes "3,7," and then "3,7"; a null or empty list gives an empty
                // string.
                _str = _str.Substring(0, _str.Length - 1);
            }
        }
        return _str;
    }

}
