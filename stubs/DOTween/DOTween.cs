// Stand-in for DOTween: the namespace DG.Tweening, named in using lines only.
namespace DG.Tweening
{
}
