/*
 * A scene component that acts as a target whose type, opponent count, attacking flag and
 * current-target flag all come from inspector fields. It always reports itself as targetable, uses
 * its transform as its position, and at Awake creates its opponents container and turns its
 * required box collider into a trigger.
 */
using Core;
using Gameplay.Core;
using Gameplay.Units.Interfaces;
using UnityEngine;

namespace Gameplay.Units.Enemy.TargetAppetite.Debug
{
    [RequireComponent(typeof(BoxCollider))]
    public class FakeTarget : ExtendedMonoBehavior, ITargetable, IPositionUser
    {
        [SerializeField] private TargetType _targetType;
        [SerializeField] private int _opponentNumber;
        [SerializeField] private bool _isAttackingGroup;
        [SerializeField] private bool _isCurrentTarget;

        public TargetableComponent OpponentsContainer { get; private set; }
        public Vector3 Position => transform.position;
        public int OpponentNumber => _opponentNumber;
        public TargetType TargetType => _targetType;
        public bool IsCurrentTarget => _isCurrentTarget;

        public bool IsAttacking() => _isAttackingGroup;

        public bool CanBeTargeted(IGroup group) => true;

        private void Awake()
        {
            OpponentsContainer = new TargetableComponent();
            GetComponent<BoxCollider>().isTrigger = true;   
        }
    }
}
