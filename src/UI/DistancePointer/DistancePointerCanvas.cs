/*
 * Draws one on-screen arrow per aim tracked by the DistancePointerController, every frame. Update
 * first grows or shrinks a list of pooled PointerPresenters so its length matches the aim count.
 * It then walks both lists by index, giving presenter i aim i, placing it toward the aim's
 * direction clamped to a rect, and turning it to face that way.
 */
using System.Collections.Generic;
using Controllers;
using UnityEngine;
using Zenject;

namespace UI.DistancePointer
{
    public class DistancePointerCanvas : MonoBehaviour
    {
        [SerializeField] private RectTransform positionRect;
        [SerializeField] private Transform pointersParent;

        private PointerPresenter.Pool _presenterPool;

        private DistancePointerController _distancePointerController;

        private readonly List<PointerPresenter> _spawnedPresenters = new();
        private const int PresenterPositionMultiplier = 1050;

        [Inject]
        public void Construct(PointerPresenter.Pool presenterPool, Controllers.DistancePointerController distancePointerController)
        {
            _presenterPool = presenterPool;
            _distancePointerController = distancePointerController;
        }

        private void Update()
        {
            UpdatePointersCount(_distancePointerController.PointerAims.Count);
            SetPointers();
        }

        private void SetPointers()
        {
            for (var i = 0; i < _distancePointerController.PointerAims.Count; i++)
            {
                var pointerAimDirection = _distancePointerController.CountAimDirection(_distancePointerController.PointerAims[i]);
                // This index is in range because UpdatePointersCount has just sized the list to
                // the same count.
                var presenter = _spawnedPresenters[i];
                presenter.SetPointerAim(_distancePointerController.PointerAims[i]);
                // The direction is scaled by 1050 and clamped to half the rect size. With
                // direction (0.6, 0.8) and a 1920×1080 rect, (630, 840) becomes (630, 540),
                // pinning the arrow to the top edge.
                presenter.RectTransform.localPosition = GetPositionOnRect(pointerAimDirection * PresenterPositionMultiplier);
                // Negating the signed angle from the direction to up rotates the presenter's up
                // axis onto the direction. For direction (1, 0) the angle is 90, so z becomes -90.
                presenter.RectTransform.eulerAngles = new Vector3(0, 0, -Vector2.SignedAngle(pointerAimDirection, Vector2.up));
                presenter.SetId(_distancePointerController.PointerAims[i].Id);
                presenter.gameObject.SetActive(_distancePointerController.PointerAims[i].gameObject.activeSelf);
            }
        }

        private void UpdatePointersCount(int howMany)
        {
            if (_spawnedPresenters.Count > howMany) 
            {
                // Extra presenters are despawned from the end, so the remaining indices stay
                // paired with the first aims.
                for (int i = _spawnedPresenters.Count - 1; i >= howMany; i--)
                {
                    _presenterPool.Despawn(_spawnedPresenters[i]);
                    _spawnedPresenters.RemoveAt(i);
                }
            }
            else if (_spawnedPresenters.Count < howMany)
            {
                int missingPresenterCount = _spawnedPresenters.Count;
                for (int i = 0; i < (howMany - missingPresenterCount); i++)
                {
                    var presenter = _presenterPool.Spawn();
                    presenter.RectTransform.SetParent(pointersParent);
                    presenter.RectTransform.position = Vector3.zero;
                    _spawnedPresenters.Add(presenter);
                }
            }
        }

        private Vector2 GetPositionOnRect(Vector2 position)
        {
            var rect = positionRect.rect;
            var halfWidth = rect.width / 2;
            var halfHeight = rect.height / 2;
            var xPosition = Mathf.Clamp(position.x, -halfWidth, halfWidth);
            var yPosition = Mathf.Clamp(position.y, -halfHeight, halfHeight);
            return new Vector2(xPosition, yPosition);
        }
    }
}
