/*
 * Fades the panel's CanvasGroup in or out over 0.35 s with a DOTween tween, first snapping alpha
 * to the opposite end so each fade covers the full range.
 */
using DG.Tweening;
using UnityEngine;

namespace UI
{
    public class SquadPanelAnimator : MonoBehaviour
    {
        [SerializeField] private CanvasGroup mainCanvasGroup;

        public void MakeShowAnim()
        {
            mainCanvasGroup.alpha = 0;
            mainCanvasGroup.DOFade(1, 0.35f);
        }

        public void MakeHideAnim()
        {
            mainCanvasGroup.alpha = 1;
            mainCanvasGroup.DOFade(0, 0.35f);
        }
    }
}
