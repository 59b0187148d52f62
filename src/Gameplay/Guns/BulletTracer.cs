/*
 * Pooled visual tracer that flies from a start point to an end point and shows one of two trail
 * renderers on the way. A caller picks the trail with SetBowTrail or SetFireTrail before calling
 * MoveFromTo, and the pool's spawn and despawn callbacks switch the object on and off and hide
 * both trails.
 */
using DG.Tweening;
using UnityEngine;
using Zenject;

namespace Gameplay.Guns
{
    public class BulletTracer : MonoBehaviour, IPoolable
    {
        [SerializeField] private TrailRenderer bowTrailRenderer;
        [SerializeField] private TrailRenderer fireTrailRenderer;
        
        private TrailRenderer _activeTrailRenderer;

        public void OnSpawned()
        {
            gameObject.SetActive(true);
        }

        public void OnDespawned()
        {
            // The chosen trail stays in _activeTrailRenderer after despawn, so the next reuse
            // keeps it unless a Set call picks another.
            gameObject.SetActive(false);
            bowTrailRenderer.gameObject.SetActive(false);
            fireTrailRenderer.gameObject.SetActive(false);
        }

        public void SetBowTrail()
        {
            _activeTrailRenderer = bowTrailRenderer;
        }
        
        public void SetFireTrail()
        {
            _activeTrailRenderer = fireTrailRenderer;
        }
        
        public void MoveFromTo(Vector3 startPosition, Vector3 finishPosition, float time)
        {
            // Nothing shows or moves until SetBowTrail or SetFireTrail has chosen a trail.
            if (_activeTrailRenderer == null)
            {
                return;
            }

            transform.position = startPosition;
            _activeTrailRenderer.gameObject.SetActive(true);
            transform.DOMove(finishPosition, 0.1f);
        }

        public class Pool : MonoPoolableMemoryPool<BulletTracer>
        {
        }
    }
}
