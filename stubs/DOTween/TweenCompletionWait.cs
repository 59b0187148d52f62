// Stand-in for DOTween's completion yield: keeps a coroutine waiting while its tween is alive and unfinished.
using UnityEngine;

namespace DG.Tweening
{
    internal sealed class TweenCompletionWait : CustomYieldInstruction
    {
        private readonly Tween _tween;

        public TweenCompletionWait(Tween tween)
        {
            _tween = tween;
        }

        public override bool keepWaiting => _tween != null && _tween.active && !_tween.isComplete;
    }
}
