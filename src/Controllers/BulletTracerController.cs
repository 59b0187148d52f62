/*
 * Shows a shot as a pooled tracer that takes a bow or fire trail by weapon type, moves to the
 * target and returns to the pool after bulletTracerLifetime.
 */
using System.Collections;
using Gameplay.Guns;
using UnityEngine;
using Zenject;

namespace Controllers
{
    public class BulletTracerController : MonoBehaviour
    {
        [SerializeField] private float bulletTracerLifetime = 0.2f;

        private BulletTracer.Pool _bulletTracerPool;

        [Inject]
        private void Construct(BulletTracer.Pool bulletTracerPool)
        {
            _bulletTracerPool = bulletTracerPool;
        }

        public void ShowTrace(Vector3 startPoint, Vector3 finishPoint, bool isDefaultWeapon)
        {
            var bulletTracer = _bulletTracerPool.Spawn();
            if (isDefaultWeapon) bulletTracer.SetBowTrail();
            else bulletTracer.SetFireTrail();

            // The end point is raised 2.5 units. The same lifetime drives the move and the despawn
            // delay, so the tracer is returned just as it arrives.
            bulletTracer.MoveFromTo(startPoint, finishPoint + Vector3.up * 2.5f, bulletTracerLifetime);
            StartCoroutine(HideTrace(bulletTracer));
        }

        private IEnumerator HideTrace(BulletTracer bulletTracer)
        {
            yield return new WaitForSeconds(bulletTracerLifetime);
            _bulletTracerPool.Despawn(bulletTracer);
        }
    }
}
