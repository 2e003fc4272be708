// Stand-in for the Unity engine: rendering, audio and asset holders (Renderer, Material, Camera, Texture2D, TextAsset, WWW, ...).
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Texture : Object { }
    public class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { }
        /// <summary>A blank texture encodes to no bytes.</summary>
        public byte[] EncodeToPNG() { return new byte[0]; }
    }
    public class Sprite : Object { }
    public class Font : Object { }
    public class AudioClip : Object { }
    public class AnimationClip : Object { }
    public class Shader : Object
    {
        public static void WarmupAllShaders() { }
    }
    public class Material : Object
    {
        public int renderQueue { get; set; }
        public void SetFloat(string propertyName, float value) { }
    }

    public class TextAsset : Object
    {
        internal byte[] _bytes = new byte[0];
        public string text { get { return Encoding.UTF8.GetString(_bytes); } }
        public byte[] bytes { get { return _bytes; } }
    }

    /// <summary>Holds enabled and a blank material; nothing is drawn.</summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material _material;
        public Material material { get { return _material ?? (_material = new Material()); } set { _material = value; } }
        public Material sharedMaterial { get { return material; } set { _material = value; } }
    }
    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }

    /// <summary>Nothing is emitted.</summary>
    public class ParticleSystem : Component
    {
        public float startLifetime { get; set; }
        public void Play() { }
        public void Stop() { }
    }

    public class AudioSource : Behaviour { }

    /// <summary>Screen and world are mapped one to one: ScreenToWorldPoint and WorldToScreenPoint return the point
    /// unchanged, ScreenPointToRay starts at (x, y, camera z) and looks along +z.</summary>
    public class Camera : Behaviour
    {
        public float depth;
        /// <summary>The first enabled camera tagged MainCamera on an active object, else the first such camera.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Component c in EngineDriver._components.ToArray())
                {
                    Camera cam = c as Camera;
                    if (cam == null || cam._destroyed || !cam.enabled || !cam.gameObject.activeInHierarchy) continue;
                    if (cam.gameObject.tag == "MainCamera") return cam;
                    if (first == null) first = cam;
                }
                return first;
            }
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(new Vector3(position.x, position.y, transform.position.z), new Vector3(0, 0, 1)); }
    }

    /// <summary>No network: a file:// (or plain path) address is read from disk, anything else fails with an error.
    /// Done at once.</summary>
    public class WWW : IDisposable
    {
        private readonly byte[] _bytes;
        public WWW(string url)
        {
            string path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (!url.Contains("://") || url.StartsWith("file://"))
            {
                if (File.Exists(path)) _bytes = File.ReadAllBytes(path);
                else error = "Couldn't open file " + path;
            }
            else error = "No network access in the engine stand-in: " + url;
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public string error { get; private set; }
        public byte[] bytes { get { return _bytes ?? new byte[0]; } }
        public Texture2D texture { get { return new Texture2D(); } }
        public void Dispose() { }
    }

    /// <summary>No bundles are built for this stand-in: a file opens, but holds no assets.</summary>
    public class AssetBundle : Object
    {
        public static AssetBundle CreateFromFile(string path) { return File.Exists(path) ? new AssetBundle() : null; }
        public Object LoadAsset(string name) { return null; }
        public void Unload(bool unloadAllLoadedObjects) { }
    }
}
