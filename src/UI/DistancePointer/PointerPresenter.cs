/*
 * Pooled arrow view for one PointerAim; it fades its canvas group in or out over half a second
 * whenever the aim reports a change. SetPointerAim moves the subscription from any previous aim to
 * the new one, applies the aim's current State and shows the mission icon only for mission
 * markers. The Zenject pool calls OnSpawned and OnDespawned. Despawning drops the subscription, so
 * a reused presenter does not react to its old aim.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace UI.DistancePointer
{
    public class PointerPresenter : MonoBehaviour, IPoolable
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private GameObject missionPointer;

        public RectTransform RectTransform => rectTransform;
        private const float ShowHideTime = 0.5f;
        private string Id;
        private PointerAim _pointerAim;

        public void SetPointerAim(PointerAim pointerAim)
        {
            // The canvas calls this every frame, so the same aim returns early instead of
            // resubscribing and restarting the fade.
            if (_pointerAim == pointerAim)
                return;

            if (_pointerAim != null)
                _pointerAim.OnStateChanged -= SetStatus;
            _pointerAim = pointerAim;
            _pointerAim.OnStateChanged += SetStatus;
            SetStatus(pointerAim.State);
            missionPointer.SetActive(_pointerAim.DistancePointerType == DistancePointerType.MissionMarker);
        }
        
        private void SetStatus(bool shouldShow)
        {
            if (shouldShow)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }
        
        private void Show()
        {
            canvasGroup.DOFade(1, ShowHideTime);
        }
        
        private void Hide()
        {
            canvasGroup.DOFade(0, ShowHideTime);
        }

        public void OnSpawned()
        {
            missionPointer.gameObject.SetActive(false);
        }

        public void OnDespawned()
        {
            if (_pointerAim != null)
                _pointerAim.OnStateChanged -= SetStatus;
            _pointerAim = null;
        }

        public void SetId(string id)
        {
            Id = id;
        }

        public class Pool : MonoPoolableMemoryPool<PointerPresenter>
        {
        }
    }
}
