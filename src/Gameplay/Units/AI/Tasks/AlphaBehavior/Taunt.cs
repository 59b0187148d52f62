/*
 * Plays a taunt for a whole group. On start it restarts the wait condition, halts movement,
 * switches every character's taunt animation on and plays the taunt sound at the group position.
 * Each tick then waits until the first character's animator has left both the taunt transition and
 * the taunt state. On end it switches the taunt off for all characters and resets the tick
 * counter.
 */
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Gameplay.Units.Virtual;

namespace Gameplay.Units.AI.Tasks.AlphaBehavior
{
    public class Taunt : BehaviourAction<Group>
    {
        [Inject] private CharactersConfig _charactersConfig;

        [UsedImplicitly] public WaitGTSCondition WaitCondition;
        
        /// <summary>
        /// Animator state hash for the state named "Taunt", computed once per task instance and
        /// compared in IsAnimationPlaying.
        /// </summary>
        private readonly int _animHash = Animator.StringToHash("Taunt");

        /// <summary>
        /// Ticks since start; reset only in OnEnd, so a task that never ends keeps counting.
        /// </summary>
        private int _frame = 0;

        public override void OnStart()
        {
            base.OnStart();
            WaitCondition.RestartTime();
            
            Behaviour.StopMoving();
            
            for (int i = 0; i < Behaviour.Characters.Count; i++)
            {
                Character character = Behaviour.Characters[i];
                character.AnimationController.Taunt(true);
            }

            FmodHelper.PlayOneShot(_charactersConfig.TauntSoundReference.Guid, Behaviour.Position);
        }

        public override TaskStatus OnUpdate()
        {
            _frame++;
            
            // With _frame counted from 1, ticks 1 to 4 always return Running, so the animator is
            // first read on the fifth tick after start.
            if (_frame < 5)
            {
                return TaskStatus.Running;
            }
            
            bool inTransition = false;
            bool inTauntAnimation = false;
            // Only the first character is checked. Controllers that are not
            // UnityAnimationCharacterController, or have no animator, end the taunt at once.
            if (Behaviour.Characters[0].AnimationController is UnityAnimationCharacterController unityAnimationCharacterController
                && unityAnimationCharacterController.Animator != null)
            {
                inTransition = unityAnimationCharacterController.Animator.GetAnimatorTransitionInfo(0)
                    .IsUserName("TauntTransition");
                
                inTauntAnimation = unityAnimationCharacterController.IsAnimationPlaying(_animHash);
            }
            
            // Succeeds once neither the named transition nor the taunt state is active on layer 0.
            if (!(inTransition || inTauntAnimation))
            {
                return TaskStatus.Success;
            }
            
            return TaskStatus.Running;
        }

        public override void OnEnd()
        {
            _frame = 0;
            for (int i = 0; i < Behaviour.Characters.Count; i++)
            {
                Character character = Behaviour.Characters[i];
                character.AnimationController.Taunt(false);
            }
        }
    }
}
