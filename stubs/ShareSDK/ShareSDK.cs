// Stand-in for ShareSDK: cn.sharesdk.unity3d (no share service: calls report nothing back; open and the callback object log a line).
using System.Collections;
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
        }

        /// <summary>No menu is shown and no one picks a platform, so the result callback is never called.</summary>
        public static void showShareMenu(PlatformType[] types, Hashtable content, int x, int y, MenuArrowDirection direction, ShareResultEvent resultHandler)
        {
        }
    }
}
