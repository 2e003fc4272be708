// Stand-in for ShareSDK: cn.sharesdk.unity3d (no share service: the share menu prints what it was given and answers its result handler; open and the callback object log a line).
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace cn.sharesdk.unity3d
{
    public enum PlatformType
    {
        SinaWeibo,
        WeChat,
        WeChatMoments,
        WeChatFavorites
    }

    public enum MenuArrowDirection
    {
        Up
    }

    public enum ResponseState
    {
        Success,
        Fail,
        Cancel
    }

    public delegate void ShareResultEvent(ResponseState state, PlatformType type, Hashtable shareInfo, Hashtable error, bool end);

    public class ShareSDK
    {
        private static List<PlatformType> _configured;

        public static void open(string appKey)
        {
            Debug.Log("ShareSDK.open(" + appKey + ")");
        }

        public static void setCallbackObjectName(string objectName)
        {
            Debug.Log("ShareSDK.setCallbackObjectName(" + objectName + ")");
        }

        public static void setPlatformConfig(PlatformType type, Hashtable configInfo)
        {
            _configured = _configured ?? new List<PlatformType>();
            if (!_configured.Contains(type))
            {
                _configured.Add(type);
            }
        }

        /// <summary>
        /// No menu is shown and no one picks: prints the content and answers the handler at once, shared
        /// on the first platform offered (types, else those configured), or failed when there is none.
        /// </summary>
        public static void showShareMenu(PlatformType[] types, Hashtable content, int x, int y, MenuArrowDirection direction, ShareResultEvent resultHandler)
        {
            List<string> entries = new List<string>();
            foreach (DictionaryEntry e in content)
            {
                entries.Add(e.Key + "=" + e.Value);
            }
            entries.Sort(System.StringComparer.Ordinal);
            Debug.Log("ShareSDK.showShareMenu(" + string.Join(", ", entries) + ")");
            List<PlatformType> offered = new List<PlatformType>(types ?? (IEnumerable<PlatformType>)_configured ?? new PlatformType[0]);
            if (offered.Count == 0)
            {
                Hashtable error = new Hashtable();
                error["error_code"] = -1;
                error["error_msg"] = "no platform configured";
                resultHandler(ResponseState.Fail, default(PlatformType), null, error, true);
                return;
            }
            resultHandler(ResponseState.Success, offered[0], content, null, true);
        }
    }
}
