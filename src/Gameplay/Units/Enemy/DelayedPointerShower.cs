/*
 * Delays showing or hiding a pointer icon by 0.1 seconds. The delay runs on a shared, injected
 * coroutine runner instead of on this component. Each show or hide request cancels any delayed
 * request still pending, so only the latest one takes effect, and an immediate hide skips the
 * delay entirely. Both requests do nothing while the scene is quitting or switching.
 */
using System.Collections;
using Core;
using Gameplay.Units.Icons;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Enemy
{
    public class DelayedPointerShower : ExtendedMonoBehavior
    {
        [SerializeField]
        private Pointer _pointer;

        private Coroutine _coroutine;
        private CoroutineRunner _coroutineRunner;

        [Inject]
        private void Inject(CoroutineRunner coroutineRunner)
        {
            _coroutineRunner = coroutineRunner;
        }
        
        public void HidePointer(bool shouldHideImmediately = false)
        {
            if (IsSceneQuittingOrSwitching()) 
            { 
                return; 
            }
            
            // Cancelling first stops an earlier delayed Show from firing after this hide.
            if (_coroutine != null) { _coroutineRunner.StopCoroutine(_coroutine); }
            
            if (shouldHideImmediately)
            {
                _pointer.HideImmediately();
                return;
            }
            
            _coroutine = _coroutineRunner.StartCoroutine(InvokeWithDelay(_pointer.Hide));
        }
        
        public void ShowPointer()
        {
            if (IsSceneQuittingOrSwitching())
            {
                return;
            }

            if (_coroutine != null) 
            { 
                _coroutineRunner.StopCoroutine(_coroutine); 
            }
            
            _coroutine = _coroutineRunner.StartCoroutine(InvokeWithDelay(_pointer.Show));
        }

        public void Stop()
        {
            if (_coroutine != null) 
            { 
                _coroutineRunner.StopCoroutine(_coroutine); 
            }
        }
        
        private IEnumerator InvokeWithDelay(System.Action action)
        {
            yield return _reloadWait;
            action?.Invoke();
        }
        
        /// <summary>
        /// One WaitForSeconds is created per component and reused by every delayed call.
        /// </summary>
        private WaitForSeconds _reloadWait = new WaitForSeconds(0.1f);
    }
}
