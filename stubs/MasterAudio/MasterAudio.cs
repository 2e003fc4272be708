// Stand-in for Master Audio: the namespace DarkTonic.MasterAudio, named in using lines only.
namespace DarkTonic.MasterAudio
{
    /// <summary>Keeps the namespace in the compiled stubs (an empty namespace is not emitted).</summary>
    internal static class NamespaceAnchor { }
}
