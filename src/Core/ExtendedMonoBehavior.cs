/*
 * Base MonoBehaviour that raises OnDestroyed and calls OnDestroyExplicitly only when destruction
 * happens during gameplay. Destruction during a scene switch or an application quit skips both. It
 * also gives subclasses empty dynamic trigger hooks to override.
 */
using System;
using UnityEngine;
using Utilities.Physic;
using ZenjectExtensions.Installers;

namespace Core
{
    public abstract class ExtendedMonoBehavior : MonoBehaviour, IDynamicTriggerListener
    {
        public event Action<GameObject> OnDestroyed;

        /// <summary>
        /// A subclass that overrides this without calling the base drops both the event and the
        /// OnDestroyExplicitly call.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (CanDestroyInGameplay()){
                OnDestroyed?.Invoke(gameObject);
                OnDestroyExplicitly();
            }
        }

        public static bool CanDestroyInGameplay()
        {
            return !ScenesManager.IsSceneSwitching && !ApplicationUtility.IsQuitting;
        }
        
        protected virtual void OnDestroyExplicitly()
        {
        }

        /// <summary>
        /// Exact inverse of CanDestroyInGameplay.
        /// </summary>
        protected bool IsSceneQuittingOrSwitching()
        {
            return ScenesManager.IsSceneSwitching || ApplicationUtility.IsQuitting;
        }

        public virtual void OnDynamicTriggerEnter(Collider other)
        {
        }

        public virtual void OnDynamicTriggerExit(Collider other)
        {
        }
    }
}
