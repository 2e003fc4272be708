// Stand-in for the Unity engine: Resources.Load (text, prefab descriptions, blank art placeholders).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    /// <summary>
    /// Files under EngineDriver.ResourcesRoot: "path.prefab" (a JSON prefab description) gives a GameObject asset
    /// (built once, outside any scene, no messages until instantiated); "path.txt", ".json", ".bytes" or "path"
    /// gives a TextAsset. A missing text or prefab gives null with a warning; art types (Texture2D, AudioClip, Font,
    /// Material, ...) always give a blank placeholder.
    /// </summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
        internal static void ClearCache() { _cache.Clear(); }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance ?? typeof(Object);
            string key = path + "|" + type.FullName;
            Object found;
            if (_cache.TryGetValue(key, out found) && found) return found;
            found = Find(path, type);
            if (found) _cache[key] = found;
            return found;
        }

        private static Object Find(string path, Type type)
        {
            string file = Path.Combine(EngineDriver.ResourcesRoot, path);
            bool anyType = type == typeof(Object);
            bool wantsObject = anyType || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
            if (wantsObject && File.Exists(file + ".prefab"))
            {
                GameObject asset = LoadPrefab(path, file + ".prefab");
                if (asset == null || !typeof(Component).IsAssignableFrom(type)) return asset;
                return asset.GetComponent(type);
            }
            if (anyType || type == typeof(TextAsset))
                foreach (string ext in new[] { ".txt", ".json", ".bytes", "" })
                    if (File.Exists(file + ext))
                        return new TextAsset { _name = Path.GetFileName(path), _bytes = File.ReadAllBytes(file + ext) };
            if (!wantsObject && type != typeof(TextAsset) && typeof(Object).IsAssignableFrom(type) && !type.IsAbstract)
            {
                Object blank = (Object)Activator.CreateInstance(type, true);
                blank._name = Path.GetFileName(path);
                return blank;
            }
            Debug.LogWarning("Resources.Load: nothing at '" + path + "' (" + type.Name + ")");
            return null;
        }

        private static GameObject LoadPrefab(string path, string file)
        {
            string key = path + "|prefab";
            Object cached;
            if (_cache.TryGetValue(key, out cached) && cached) return (GameObject)cached;
            GameObject asset = PrefabBuilder.Build(File.ReadAllText(file), true);
            if (asset != null) _cache[key] = asset;
            return asset;
        }

        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { _done = true }; }
    }
}
