// Stand-in for the Facebook app on the device and its sign-in service (not rebuilt): a session kept in the data
// folder, the user and the friends from settings, invites, requests and posts answered as sent, blank pictures.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// LogIn answers the session's user, else the user the setting GAME_FACEBOOK_USER names, else one derived from
/// this device, and keeps it in facebook-session.txt in the data folder until LogOut. The friends who play the
/// game are the ids in the setting GAME_FACEBOOK_FRIENDS (comma-separated), none by default. A user's name is
/// its id.
/// </summary>
public static class FacebookSignIn
{
    private static string SessionFile { get { return Path.Combine(Application.persistentDataPath, "facebook-session.txt"); } }

    /// <summary>The user of the session kept on this device, else null.</summary>
    public static string SessionUser
    {
        get { return File.Exists(SessionFile) ? File.ReadAllText(SessionFile).Trim() : null; }
    }

    public static string LogIn()
    {
        string user = SessionUser;
        if (string.IsNullOrEmpty(user))
        {
            user = Environment.GetEnvironmentVariable("GAME_FACEBOOK_USER");
            if (string.IsNullOrEmpty(user))
            {
                user = "fb" + SystemInfo.deviceUniqueIdentifier.Substring(0, 12);
            }
            File.WriteAllText(SessionFile, user);
        }
        Debug.Log("Facebook: logged in as " + user);
        return user;
    }

    public static void LogOut()
    {
        File.Delete(SessionFile);
        Debug.Log("Facebook: logged out");
    }

    public static List<string> Friends()
    {
        List<string> ids = new List<string>();
        foreach (string id in (Environment.GetEnvironmentVariable("GAME_FACEBOOK_FRIENDS") ?? string.Empty).Split(','))
        {
            if (id.Trim().Length > 0) ids.Add(id.Trim());
        }
        return ids;
    }

    /// <summary>The address of a user's picture: a blank placeholder (any such address gives the engine's blank texture).</summary>
    public static string PictureAddress(string id)
    {
        return "http://graph.facebook.example/" + id + "/picture";
    }

    /// <summary>An invite, app request or post: logged and answered as sent.</summary>
    public static bool Send(string kind, string to, string text)
    {
        Debug.Log("Facebook: " + kind + " sent to " + to + ": " + text);
        return true;
    }
}
