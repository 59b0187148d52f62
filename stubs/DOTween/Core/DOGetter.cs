// Stand-in for DOTween's DOGetter: reads the value a generic tween starts from.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
