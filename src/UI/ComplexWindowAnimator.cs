/*
 * Fades a fixed set of CanvasGroups together using DOTween. Each animation first snaps alpha to
 * the start value, then tweens over 0.25 seconds, so it plays from full hidden or full visible
 * whatever the current alpha is. Groups are only ever added, never removed.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace UI
{
    public class ComplexWindowAnimator : MonoBehaviour
    {
        private readonly List<CanvasGroup> _canvasGroups = new();

        public void AddCanvasGroup(CanvasGroup canvasGroup)
        {
            _canvasGroups.Add(canvasGroup);
        }
        
        public void MakeShowAnim()
        {
            for (int i = 0; i < _canvasGroups.Count; i++)
            {
                _canvasGroups[i].alpha = 0f;
                _canvasGroups[i].DOFade(1f, 0.25f);
            }
        }

        public void MakeHideAnim()
        {
            for (int i = 0; i < _canvasGroups.Count; i++)
            {
                _canvasGroups[i].alpha = 1f;
                _canvasGroups[i].DOFade(0f, 0.25f);
            }
        }
    }
}
