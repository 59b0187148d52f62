/*
 * Queues icon animation commands for one icon and plays them one at a time on a coroutine run by
 * the injected CoroutineRunner. Subclasses turn notification types into commands and call
 * TryAddAnimationCommand or TryToWithdrawAnimationCommand; the first call that queues something
 * while idle starts the coroutine. On each frame the coroutine starts the head of the queue if
 * nothing is playing, and when the playing command reports Finished it is dropped from the queue.
 * The coroutine stops itself once the queue is empty, and ClearAnimations resets everything at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Gameplay.GameResources;
using UI.StructureIcon.Commands;
using UnityEngine;

namespace UI.StructureIcon
{
    public abstract class IconAnimatorManager
    {
        protected IconAnimatorController _iconAnimator;
        readonly CoroutineRunner _coroutineRunner;
        private Coroutine _animationHandlingCoroutine;
        /// <summary>
        /// Plays in insertion order; each command instance appears at most once, because
        /// TryAddAnimationCommand skips ones already present.
        /// </summary>
        private readonly List<IconAnimationCommandBase> _animationCommandsToBePlayed = new();
        private IconAnimationCommandBase _currentAnimatingAnimationCommand;
        /// <summary>
        /// Shared by subclasses for NoPath, created here because it needs only the base controller.
        /// </summary>
        protected NoPathIconAnimationCommand NoPathIconAnimationCommand;
        protected Gameplay.Notifications.NotificationType _previousNotificationType;
        
        protected IconAnimatorManager(IconAnimatorController iconAnimatorController, CoroutineRunner coroutineRunner)
        {
            _iconAnimator = iconAnimatorController;
            _coroutineRunner = coroutineRunner;
            NoPathIconAnimationCommand = new NoPathIconAnimationCommand(iconAnimatorController);
        }

        public abstract void ShowNotification(Gameplay.Notifications.NotificationType notificationType, ResourceID resourceID = ResourceID.None);
        public abstract void WithdrawPreviousNotification(Gameplay.Notifications.NotificationType newType);
        
        protected void TryAddAnimationCommand(IconAnimationCommandBase animationCommand)
        {
            if (_animationCommandsToBePlayed.Contains(animationCommand))
            {
                return;
            }

            _animationCommandsToBePlayed.Add(animationCommand);

            // A null handle means no coroutine is running, so only the first enqueue after an idle
            // period starts one.
            if (_animationHandlingCoroutine == null)
            {
                _animationHandlingCoroutine = _coroutineRunner.StartCoroutine(Anim());
            }
        }

        protected void TryToWithdrawAnimationCommand(IconAnimationCommandBase animationCommand)
        {
            // Only removes the command from the queue; a command that is already playing stays
            // current until it reports Finished.
            if (_animationCommandsToBePlayed.Contains(animationCommand))
            {
                _animationCommandsToBePlayed.Remove(animationCommand);
            }
        }

        private IEnumerator Anim()
        {
            while (true)
            {
                if (_currentAnimatingAnimationCommand == null)
                {
                    if (_animationCommandsToBePlayed.Count == 0)
                    {
                        StopCoroutine();
                        yield break;
                    }

                    StartAnimationCommand();
                }

                // Example: with the queue [night, noWorkers], night plays; when it finishes it is
                // removed, and on the next frame noWorkers starts.
                if (_currentAnimatingAnimationCommand.Finished)
                {
                    StopAnimationCommand();

                    //if there wasn't any play to play, the end
                    if (_animationCommandsToBePlayed.Count == 0)
                    {
                        StopCoroutine();
                        yield break;
                    }
                }

                yield return null;
            }
        }

        private void StartAnimationCommand()
        {
            _currentAnimatingAnimationCommand = _animationCommandsToBePlayed[0];
            _currentAnimatingAnimationCommand.Play();
        }

        private void StopAnimationCommand()
        {
            TryToWithdrawAnimationCommand(_currentAnimatingAnimationCommand);
            _currentAnimatingAnimationCommand = null;
        }

        private void StopCoroutine()
        {
            if (_animationHandlingCoroutine == null)
            {
                return;
            }

            _coroutineRunner.StopCoroutine(_animationHandlingCoroutine);
            _animationHandlingCoroutine = null;
        }

        public void ClearAnimations()
        {
            StopCoroutine();
            _iconAnimator.Restart();
            _currentAnimatingAnimationCommand = null;
            _animationCommandsToBePlayed.Clear();
        }
    }
}
