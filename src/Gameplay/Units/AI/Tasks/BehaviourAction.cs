/*
 * Base for action tasks that work on one component of type T taken from a shared variable. The
 * cast happens on the first read of Behaviour and the result is then cached.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.AI.Tasks
{
    public class BehaviourAction<T> : Action where T : Behaviour
    {
        [PublicAPI]
        public SharedBehaviour SharedBehaviour;
        
        private T _behaviour;

        private bool _initialized;

        protected T Behaviour
        {
            get
            {
                InitializeBehavior();
                return _behaviour;
            }
        }

        private void InitializeBehavior()
        {
            // After the first read, later changes to SharedBehaviour are not picked up.
            if(_initialized) return;

            _behaviour = (T) SharedBehaviour.Value;
            _initialized = true;
        }
    }
}
