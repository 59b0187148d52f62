/*
 * A Vehicle with a turret renderer that stays hidden until the vehicle is discovered or shown, and
 * is recolored with the vehicle's property block. The turret follows the owning group's target
 * through its TargetHandler's OnTargetChanged. Update re-aims the turret with a DOTween look-at no
 * more often than once per TurrentMoveTime.
 */
using DG.Tweening;
using DG.Tweening.Core;
using Gameplay.Units;
using Gameplay.Units.Interfaces;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Vehicles
{
    public class ArmoredTransport : Vehicle
    {
        [SerializeField] private Renderer _turret;
        
        /// <summary>
        /// Used both as the minimum gap between aims and as the tween duration, so each turn
        /// finishes just as the next one may start.
        /// </summary>
        private const float TurrentMoveTime = 1;
        
        private ITargetable _turretTarget;
        /// <summary>
        /// Seconds since the last aim, reset to 0 each time a tween starts.
        /// </summary>
        private float _elapsedTime;

        private void Awake()
        {
            // The turret starts hidden; DiscoverVehicle and Show turn it on, and Hide turns it
            // off.
            _turret.gameObject.SetActive(false);
            _elapsedTime = 0;
        }
        
        public override void DiscoverVehicle()
        {
            base.DiscoverVehicle();
            _turret.gameObject.SetActive(true);
        }

        public override void Show()
        {
            base.Show();
            _turret.gameObject.SetActive(true);
        }

        public override void Hide()
        {
            base.Hide();
            _turret.gameObject.SetActive(false);

        }

        public override void UpdateColor()
        {
            base.UpdateColor();
            if (_turret != null)
            {
                _turret.SetPropertyBlock(_materialPropertyBlock);
            }
        }

        public override void AssignOwner(Group group)
        {
            // Owner is read before base.AssignOwner runs, so the previous group's handler is
            // unsubscribed before the new one is subscribed, and only one group's target changes
            // reach UpdateTarget. Clearing the owner also turns the turret back to face forward.
            if (group != null)
            {
                if (Owner != null)
                {
                    Owner.TargetHandler.OnTargetChanged -= UpdateTarget;
                }
                group.TargetHandler.OnTargetChanged += UpdateTarget;
                
            }
            else if (Owner != null)
            {
                Owner.TargetHandler.OnTargetChanged -= UpdateTarget;
                ResetTurretTarget();
            }
            
            base.AssignOwner(group);
        }

        public override void Update()
        {
            base.Update();
            _elapsedTime += Time.deltaTime;
            
            // With no target the timer keeps growing, so the first frame that has a target aims at
            // once. After that, a changed target waits until more than 1 second has passed since
            // the last aim.
            if (_turretTarget != null && _elapsedTime > TurrentMoveTime)
            {
                // The look point uses the turret's own height, so the turret turns only around the
                // vertical axis.
                _turret.transform
                    .DOLookAt(
                        new Vector3(_turretTarget.Position.x, _turret.transform.position.y, _turretTarget.Position.z),
                        TurrentMoveTime).SetEase(Ease.InOutSine);
                
                _elapsedTime = 0;
            }
        }

        protected override void ChangeColor2()
        {
            base.ChangeColor2();
            if (_turret != null)
            {
                _turret.SetPropertyBlock(_materialPropertyBlock);
            }
        }

        private void UpdateTarget(IGroup group)
        {
            // The target is only stored here; the turning happens in Update.
            if (group.TargetHandler.HasTarget())
            {
                _turretTarget = group.TargetHandler.Target;
            }
            else
            {
                ResetTurretTarget();
            }
        }

        private void ResetTurretTarget()
        {
            _turretTarget = null;
            // A point one unit ahead of the vehicle; aiming at it returns the turret to face
            // forward.
            var forwardPosition = transform.position + transform.TransformDirection(Vector3.forward);
            
            _turret.transform
                .DOLookAt(
                    new Vector3(forwardPosition.x, _turret.transform.position.y, forwardPosition.z),
                    TurrentMoveTime).SetEase(Ease.InOutSine);
        }
    }
}
