// Stand-in for Easy Save 2: ES2 (values saved per file and tag, "<file>?tag=<tag>", in JSON files under the data folder).
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UniShare.Json;
using UnityEngine;

/// <summary>
/// One file holds every tag saved to it: a JSON object tag -> {"encrypted", "key", "value"}; a path without a tag
/// replaces the whole file with the single entry "". Values are kept readable; "key" is a hash of the password, and
/// a load whose encryption flag or password differs from the save throws, as a failed decryption would.
/// A relative path is under Application.persistentDataPath.
/// </summary>
public static class ES2
{
    public static void Save<T>(T value, string path, ES2Settings settings)
    {
        Put(path, settings, value);
    }

    public static void Save<T>(List<T> value, string path, ES2Settings settings)
    {
        Put(path, settings, value);
    }

    public static void Save<TKey, TValue>(Dictionary<TKey, TValue> value, string path, ES2Settings settings)
    {
        Put(path, settings, value);
    }

    /// <summary>Throws when the file or the tag is missing (callers check Exists first).</summary>
    public static T Load<T>(string path, ES2Settings settings)
    {
        return (T)Get(path, settings, typeof(T));
    }

    public static List<T> LoadList<T>(string path, ES2Settings settings)
    {
        return (List<T>)Get(path, settings, typeof(List<T>));
    }

    public static Dictionary<TKey, TValue> LoadDictionary<TKey, TValue>(string path, ES2Settings settings)
    {
        return (Dictionary<TKey, TValue>)Get(path, settings, typeof(Dictionary<TKey, TValue>));
    }

    /// <summary>With a tag: the tag is in the file; without: the file exists.</summary>
    public static bool Exists(string path)
    {
        if (string.IsNullOrEmpty(path))
        {
            return false;
        }
        string file;
        string tag;
        Split(path, out file, out tag);
        if (tag == null)
        {
            return File.Exists(file);
        }
        return ReadFile(file).ContainsKey(tag);
    }

    public static bool Exists(string path, ES2Settings settings)
    {
        return Exists(path);
    }

    /// <summary>
    /// Deletes the saves in the default folder, Application.persistentDataPath: every folder under it (the game's
    /// saves are all in folders). Files lying directly in it are the engine stand-in's (prefs, device id) and stay.
    /// </summary>
    public static void DeleteDefaultFolder()
    {
        string folder = Application.persistentDataPath;
        if (Directory.Exists(folder))
        {
            foreach (string sub in Directory.GetDirectories(folder))
            {
                Directory.Delete(sub, true);
            }
        }
    }

    private static void Split(string path, out string file, out string tag)
    {
        if (string.IsNullOrEmpty(path))
        {
            throw new ArgumentException("ES2: empty path");
        }
        int query = path.IndexOf("?tag=", StringComparison.Ordinal);
        string filePart = query < 0 ? path : path.Substring(0, query);
        tag = query < 0 ? null : path.Substring(query + 5);
        file = Path.IsPathRooted(filePart) ? filePart : Path.Combine(Application.persistentDataPath, filePart);
    }

    private static Dictionary<string, JsonElement> ReadFile(string file)
    {
        Dictionary<string, JsonElement> entries = new Dictionary<string, JsonElement>();
        if (!File.Exists(file))
        {
            return entries;
        }
        string text = File.ReadAllText(file, Encoding.UTF8);
        if (text.Trim().Length == 0)
        {
            return entries;
        }
        using (JsonDocument doc = JsonDocument.Parse(text))
        {
            foreach (JsonProperty p in doc.RootElement.EnumerateObject())
            {
                entries[p.Name] = p.Value.Clone();
            }
        }
        return entries;
    }

    private static string KeyOf(ES2Settings settings)
    {
        if (settings == null || !settings.encrypt)
        {
            return null;
        }
        byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(settings.encryptionPassword ?? string.Empty));
        return Convert.ToHexString(hash, 0, 8);
    }

    private static void Put(string path, ES2Settings settings, object value)
    {
        string file;
        string tag;
        Split(path, out file, out tag);
        Dictionary<string, JsonElement> entries = tag == null ? new Dictionary<string, JsonElement>() : ReadFile(file);
        string key = KeyOf(settings);
        using (MemoryStream entry = new MemoryStream())
        {
            using (Utf8JsonWriter w = new Utf8JsonWriter(entry))
            {
                w.WriteStartObject();
                w.WriteBoolean("encrypted", key != null);
                w.WriteString("key", key);
                w.WritePropertyName("value");
                w.WriteRawValue(JsonWriter.Serialize(value));
                w.WriteEndObject();
            }
            using (JsonDocument doc = JsonDocument.Parse(entry.ToArray()))
            {
                entries[tag ?? string.Empty] = doc.RootElement.Clone();
            }
        }
        string folder = Path.GetDirectoryName(file);
        if (!string.IsNullOrEmpty(folder))
        {
            Directory.CreateDirectory(folder);
        }
        using (FileStream stream = File.Create(file))
        using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
        {
            w.WriteStartObject();
            foreach (KeyValuePair<string, JsonElement> e in entries)
            {
                w.WritePropertyName(e.Key);
                e.Value.WriteTo(w);
            }
            w.WriteEndObject();
        }
    }

    private static object Get(string path, ES2Settings settings, Type type)
    {
        string file;
        string tag;
        Split(path, out file, out tag);
        if (!File.Exists(file))
        {
            throw new FileNotFoundException("ES2: no file to load from", file);
        }
        JsonElement entry;
        if (!ReadFile(file).TryGetValue(tag ?? string.Empty, out entry))
        {
            throw new InvalidOperationException("ES2: tag '" + tag + "' does not exist in " + file);
        }
        JsonElement stored = entry.GetProperty("key");
        string savedKey = stored.ValueKind == JsonValueKind.String ? stored.GetString() : null;
        if (savedKey != KeyOf(settings))
        {
            throw new CryptographicException("ES2: encryption setting or password differs from the one used to save " + path);
        }
        return JsonValues.ToType(entry.GetProperty("value"), type);
    }
}
