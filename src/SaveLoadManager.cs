/*
 * Static helpers for reading and writing strings: text assets are read through Unity's Resources,
 * editor-only writes go to plain files, and persistent values go through ES2 with optional
 * encryption whose password is the device's unique identifier.
 */
using UnityEngine;
using System.IO;

public class SaveLoadManager {
    #region save resources string
    /// <summary>
    /// A missing asset, or one that is not a TextAsset, throws inside the try and yields an empty
    /// string.
    /// </summary>
    public static string GetResourcesString(string path)
    {
        string data = string.Empty;
        try
        {
            TextAsset textAsset = (TextAsset)Resources.Load(path);
            data = textAsset.text;
            return data;
        }
        catch (System.Exception)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Editor Only!
    /// </summary>
    /// <param name="data"></param>
    /// <param name="path"></param>
    public static void SaveResourcesString(string data, string path)
    {
        // Outside the macOS and Windows editors nothing is written, and an error is logged
        // instead.
        if (Application.platform == RuntimePlatform.OSXEditor || Application.platform == RuntimePlatform.WindowsEditor)
        {
            File.WriteAllText(path, data);
        }
        else
        {
            Debug.LogError("SaveLoadManager.SaveResourcesDataToPath can only be used in editor mode!");
        }
    }
    #endregion

    #region save load string
    /// <summary>
    /// Returns an empty string when nothing is stored at path. Both this method and SaveString
    /// build their settings the same way, so a value should be loaded with the encrypt flag it was
    /// saved with.
    /// </summary>
    public static string GetString(string path, bool encrypt)
    {
        string data = string.Empty;
        ES2Settings settings = new ES2Settings();
        if (encrypt)
        {
            settings.encrypt = true;
            settings.encryptionPassword = GetPassword();
        }
        else
        {
            settings.encrypt = false;
        }
        if (ES2.Exists(path))
        {
            data = ES2.Load<string>(path, settings);
        }
        return data;
    }

    public static void SaveString(string data, string path, bool encrypt)
    {
        Debug.Log("save to path: " + path);
        ES2Settings settings = new ES2Settings();
        if (encrypt)
        {
            settings.encrypt = true;
            settings.encryptionPassword = GetPassword();
        }
        else
        {
            settings.encrypt = false;
        }
        // Only PlayerPrefsException is caught and logged; any other exception reaches the caller.
        try
        {
            ES2.Save<string>(data, path, settings);
        }
        catch (PlayerPrefsException e)
        {
            Debug.LogWarning("can not save persistent data: " + e.Message);
        }
    }

    /// <summary>
    /// The device identifier is the password, so encrypted values are tied to the identifier the
    /// device reports.
    /// </summary>
    private static string GetPassword()
    {
        return SystemInfo.deviceUniqueIdentifier;
    }
    #endregion

    ///
    /// filePath format: "/abcde/test"
    ///
    public static bool Exists(string filePath)
    {
        string colFilePath = Application.persistentDataPath + filePath;
        return ES2.Exists(filePath);
    }
}
