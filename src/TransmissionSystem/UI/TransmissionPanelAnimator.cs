/*
 * Slides and fades the transmission panel between its start position and a target y, running one
 * DOTween sequence at a time. Show moves up to finishYValue while fading in. Hide snaps to the
 * shown pose, then moves back down while fading out. PanelState and raycast blocking switch on
 * only when a show finishes, and switch off in Awake and when a hide finishes.
 */
using DG.Tweening;
using UnityEngine;

namespace TransmissionSystem.UI
{
    public class TransmissionPanelAnimator : MonoBehaviour
    {
        [SerializeField] private RectTransform panelRectTransform;
        [SerializeField] private CanvasGroup canvasGroup;

        [SerializeField] private float finishYValue;
        [SerializeField] private float fadeInTime;
        [SerializeField] private float fadeOutTime;

        private Vector3 _startPosition;
        private Vector3 _finishPosition;

        private Sequence _activeSequence;

        public bool PanelState { get; private set; }

        private void Awake()
        {
            DisableAlpha();
            SetPanelState(false);
        }

        private void Start()
        {
            // Recorded in Start, after Awake has run; the finish pose keeps x and z and takes
            // finishYValue as y.
            _startPosition = panelRectTransform.localPosition;
            _finishPosition = _startPosition;
            _finishPosition.y = finishYValue;
        }

        public void Show()
        {
            panelRectTransform.localPosition = _startPosition;
            DisableAlpha();
            // While a sequence is running the call returns after the snap. A Hide during Show
            // stops the running sequence and animates the panel out.
            if (InitSequence())
                return;

            _activeSequence
                .Append(panelRectTransform.DOLocalMoveY(finishYValue, fadeInTime))
                .Join(canvasGroup.DOFade(1, fadeInTime).SetEase(Ease.InQuad))
                .AppendCallback(() =>
                {
                    // Raised only at the end, so the panel does not block raycasts while it slides
                    // in.
                    SetPanelState(true);
                });
        }

        private void DisableAlpha()
        {
            canvasGroup.alpha = 0;
        }

        private bool InitSequence()
        {
            // A finished sequence that DOTween has killed is no longer active, so the next call
            // builds a fresh one.
            if (_activeSequence != null && _activeSequence.IsActive())
                return true;

            _activeSequence = DOTween.Sequence();
            return false;
        }

        public void Hide()
        {
            // Killing first means the early return below never triggers here, so Hide always
            // animates, even when the panel is already hidden.
            if (_activeSequence != null && _activeSequence.IsActive())
                _activeSequence.Kill();
            panelRectTransform.localPosition = _finishPosition;
            canvasGroup.alpha = 1;
            if (InitSequence())
                return;

            _activeSequence
                .Append(panelRectTransform.DOLocalMoveY(_startPosition.y, fadeOutTime))
                .Join(canvasGroup.DOFade(0, fadeOutTime).OnComplete(DisableAlpha))
                .AppendCallback(() =>
                {
                    SetPanelState(false);
                });
        }

        private void SetPanelState(bool state)
        {
            PanelState = state;
            // Ties raycast blocking to PanelState, so a hidden or still-appearing panel does not
            // catch clicks.
            canvasGroup.blocksRaycasts = state;
        }
    }
}
