// Stand-in for DOTween's Tweener: a tween that moves one value from its start to its end.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal Tweener()
        {
            easeType = Ease.OutQuad;
        }
    }
}
