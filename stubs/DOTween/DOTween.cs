// Stand-in for DOTween: the namespace DG.Tweening, named in using lines only.
namespace DG.Tweening
{
    /// <summary>Keeps the namespace in the compiled stubs (an empty namespace is not emitted).</summary>
    internal static class NamespaceAnchor { }
}
