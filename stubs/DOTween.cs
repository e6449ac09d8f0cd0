// Stand-in for the DOTween package that PropLogic imports (using DG.Tweening;).
// No registry serves it and nothing from it is called, so the namespace is all there is.
namespace DG.Tweening
{
}
