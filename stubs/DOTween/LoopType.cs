// Stand-in for DOTween's LoopType: Restart replays each loop from the start, Yoyo plays every other loop backwards.
namespace DG.Tweening
{
    public enum LoopType
    {
        Restart,
        Yoyo
    }
}
