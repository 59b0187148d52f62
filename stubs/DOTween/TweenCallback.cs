// Stand-in for DOTween's TweenCallback: the delegate tweens call on their events.
namespace DG.Tweening
{
    public delegate void TweenCallback();
}
