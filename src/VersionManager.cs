/*
 * Tracks asset-bundle versions for downloadable content. It compares a stored version string
 * against a given one and reads the locally saved bundle list from a JSON file under
 * persistentDataPath. It then queues the remote bundles that are new or whose version differs.
 * UpdateLocalBundleInfos writes the config version and the remote list back, so the next
 * comparison starts from them. The download helper goes through Unity's WWW cache, and GetBundle
 * loads a prefab from a bundle file on disk.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UniShare.Json;
using System;

public class VersionManager : ManagerBase
{
    public bool isDownloading;
    static VersionManager _instance;

    public event Action<float> downloadingEvent;

    string majorVersion;
    List<BundleData> localBundleInfos;
    List<BundleData> bundleInfos;
    public float bundleDownloadProgress;
    Queue<BundleData> bundleToBeUpdated;

    string basePath;
    
    public VersionManager()
    {
        localBundleInfos = new List<BundleData>();
        bundleInfos = new List<BundleData>();
        bundleToBeUpdated = new Queue<BundleData>();

        basePath = Application.persistentDataPath;
    }

    public static VersionManager GetInstance()
    {
        if (_instance == null)
        {
            _instance = new VersionManager();
        }
        return _instance;
    }

    public bool CheckVersion(string version)
    {
        // When no version has been saved, this falls back to majorVersion; if that is null or
        // empty the check fails.
        string savedVersion = PlayerPrefs.GetString("version", majorVersion);
        if (string.IsNullOrEmpty(savedVersion))
        {
            return false;
        }
        // Versions are compared as floats, so "1.2" and "1.20" match. float.Parse throws on text
        // that is not a number and uses the current culture's decimal separator.
        float majorVersionF = float.Parse(savedVersion);
        float versionF = float.Parse(version);
        if (versionF == majorVersionF)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void GetVersionBundleInfos()
    {
        isDownloading = true;
        bundleInfos.Clear();
        
    }

    public void GetLocalBundleInfos()
    {
        localBundleInfos.Clear();
        string bundleInfoPath = basePath + "/PlayerInfos/" + "BundleInfos.txt";
        string bundleInfoStr = SaveLoadManager.GetString(bundleInfoPath, true);
        if (!string.IsNullOrEmpty(bundleInfoStr))
        {
            // A file that deserialises to null leaves the local list empty, so every remote bundle
            // then counts as new.
            List<BundleData> savedBundleInfos = JsonReader.Deserialize< List<BundleData>>(bundleInfoStr);
            if (savedBundleInfos != null)
            {
                localBundleInfos.AddRange(savedBundleInfos);
            }
            Debug.Log("local bundle " + JsonWriter.Serialize(localBundleInfos));
        }
        // The queue is built from the current remote list, which must be filled before this runs.
        GetBundleToBeUpdated();
    }

    public void GetBundleToBeUpdated()
    {
        bundleToBeUpdated.Clear();
        foreach (var bundle in bundleInfos)
        {
            // The first pass queues remote bundles that the local list does not contain, as judged
            // by BundleData's equality.
            if (!localBundleInfos.Contains(bundle))
            {
                bundleToBeUpdated.Enqueue(bundle);
            }
        }
        // updated bundle
        foreach (var bundle in bundleInfos)
        {
            foreach (var localBundle in localBundleInfos)
            {
                // The second pass queues bundles with the same address but a different version. A
                // bundle caught by both passes, or matching several local entries, is queued more
                // than once.
                if (bundle.bundleAddress == localBundle.bundleAddress && bundle.version != localBundle.version)
                {
                    bundleToBeUpdated.Enqueue(bundle);
                }
            }
        }

        Debug.Log("updated bundle: " + JsonWriter.Serialize(bundleToBeUpdated));
    }

    public void UpdateLocalBundleInfos()
    {
        // The version saved here is what CheckVersion reads on the next run.
        PlayerPrefs.SetString("version", GetGameConfigManager().configData.version);
        string bundleInfoPath = basePath + "/PlayerInfos/" + "BundleInfos.txt";
        SaveLoadManager.SaveString(JsonWriter.Serialize(bundleInfos), bundleInfoPath, true);
    }

    public IEnumerator DownloadBundle(string bundleAddress, int version)
    {
        // Unity's cache is keyed on address and version, so a higher version number forces a fresh
        // download.
        WWW www = WWW.LoadFromCacheOrDownload(bundleAddress, version);

        while (!www.isDone)
        {
            // Progress from 0 to 1 is published each frame. The last value stored can be below 1,
            // because the loop stops as soon as isDone is true.
            bundleDownloadProgress = www.progress;
            yield return null;
        }
        byte[] byteData = www.bytes;
        www.Dispose();
    }

    /// <summary>
    /// 从沙盒中读取ab包
    /// </summary>
    /// <param name="path">ab包的相对路径</param>
    /// <param name="name">预设的名字</param>
    /// <returns>资源替身</returns>
    public GameObject GetBundle( string path, string name)
    {
        // No separator is added between the parts, so path must begin and end with '/'. For
        // example, "/Bundles/" with "Hero" gives persistentDataPath/Bundles/Hero.
        string address = this.basePath + path + name;
        AssetBundle ab = AssetBundle.CreateFromFile(address);//从本地加载Ab
        GameObject pre = ab.LoadAsset(name) as GameObject;
        // Unloading with false frees the bundle but keeps the loaded assets, so the returned
        // prefab stays usable.
        ab.Unload(false);
        return pre;
    }

    public void DownloadBundles(string bundleAddress, int bundleVersion, Action completeCallback)
    {
    }

}
