/*
 * Makes a structure's trigger collider hurt and slow characters once the structure is completed.
 * The component is disabled in Awake and re-enabled only when a state change reports Completed,
 * and any other state disables it again. While a character stays in the trigger, hostile ones lose
 * HP and the structure takes damage, both scaled by gameplay delta time. Any character is slowed
 * when slowDownObjects is set.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Rebuilding.Walls
{
    [RequiredComponent(typeof(Collider))]
    public class Blockade : MonoBehaviour
    {
        [SerializeField] private Structure Structure;
        public bool damageObjects;
        public float damage;
        public float damageToStructure;

        public bool slowDownObjects;
        [Range(0, 1f)]
        public float slowDownModifer;

        private void Awake()
        {
            enabled = false;
            Structure.StateMachine.OnStateChanged += OnStructureStateChanged;
        }

        private void OnDestroy()
        {
            Structure.StateMachine.OnStateChanged -= OnStructureStateChanged;
        }

        private void OnStructureStateChanged(Structure structure)
        {
            enabled = structure.StateMachine.CurrentState.StateType == StructureStateType.Completed;
        }

        private void OnTriggerStay(Collider other)
        {
            // Unity still sends trigger messages to disabled components, so the flag is checked
            // here.
            if (!enabled)
                return;

            Character character = other.GetComponent<Character>();
            if (character == null)
                return;

            // Hostility is judged from the player fraction's side. Characters with no group take
            // no damage.
            if (damageObjects && character.Group != null && character.Group.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
            {
                // Both rates are per second of gameplay time. For example, damage 10 over a 0.02
                // step removes 0.2 HP.
                character.Health.SubtractHp(damage * TimeController.GameplayDeltaTime, SubtractionHpReason.Blockade);
                Structure.Health.SubtractHp(damageToStructure * TimeController.GameplayDeltaTime, SubtractionHpReason.Blockade);
            }

            if (slowDownObjects)
            {
                // The modifier is applied on every stay callback, whether or not the character is
                // hostile.
                character.Movement.SetSpeedModifer(slowDownModifer);
            }
        }

        private void OnValidate()
        {
        }
    }
}
