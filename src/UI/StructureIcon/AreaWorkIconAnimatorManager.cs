/*
 * Area-work version of the icon manager: it queues or withdraws one preallocated animation command
 * for each of the night, no-path and no-workers notifications through the base
 * IconAnimatorManager. WithdrawPreviousNotification has to get the new type before
 * ShowNotification records it as the previous one.
 */
using Gameplay.GameResources;
using Gameplay.Notifications;
using UI.StructureIcon.Commands;

namespace UI.StructureIcon
{
    public sealed class AreaWorkIconAnimatorManager : IconAnimatorManager
    {
        /// <summary>
        /// Kept as single instances so the base queue's Contains check catches repeated
        /// notifications.
        /// </summary>
        private AreaWorkIconNoWorkersAnimationCommand _areaWorkIconNoWorkersAnimationCommand;
        private AreaWorkIconNightAnimationCommand _areaWorkIconNightAnimationCommand;

        public AreaWorkIconAnimatorManager(AreaWorkAnimatorController iconAnimatorController, Core.CoroutineRunner coroutineRunner) :
            base(iconAnimatorController, coroutineRunner)
        {
            _areaWorkIconNoWorkersAnimationCommand = new AreaWorkIconNoWorkersAnimationCommand(iconAnimatorController);
            _areaWorkIconNightAnimationCommand = new AreaWorkIconNightAnimationCommand(iconAnimatorController);
        }

        /// <summary>
        /// Any other notification type queues nothing, yet it still replaces the previous type
        /// below.
        /// </summary>
        public override void ShowNotification(NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            switch (notificationType)
            {
                case NotificationType.Night:
                    OnNight();
                    break;
                case NotificationType.NoPath:
                    TryAddAnimationCommand(NoPathIconAnimationCommand);
                    break;
                case NotificationType.NoWorkers:
                    OnNoWorkers();
                    break;
            }

            // Recorded for every type, handled or not, and read by the next
            // WithdrawPreviousNotification.
            _previousNotificationType = notificationType;
        }

        public override void WithdrawPreviousNotification(NotificationType newType)
        {
            // An unchanged type leaves its command queued, so repeating a notification does not
            // drop it from the queue.
            if (newType == _previousNotificationType)
            {
                return;
            }

            // Removes only the queued command for the old type; one that is already playing runs
            // until it finishes.
            switch (_previousNotificationType)
            {
                case NotificationType.Night:
                    WithdrawNight();
                    break;
                case NotificationType.NoPath:
                    TryToWithdrawAnimationCommand(NoPathIconAnimationCommand);
                    break;
                case NotificationType.NoWorkers:
                    WithdrawNoWorkers();
                    break;
            }
        }

        private void OnNight()
        {
            TryAddAnimationCommand(_areaWorkIconNightAnimationCommand);
        }

        private void OnNoWorkers()
        {
            TryAddAnimationCommand(_areaWorkIconNoWorkersAnimationCommand);
        }

        private void WithdrawNight()
        {
            TryToWithdrawAnimationCommand(_areaWorkIconNightAnimationCommand);
        }

        private void WithdrawNoWorkers()
        {
            TryToWithdrawAnimationCommand(_areaWorkIconNoWorkersAnimationCommand);
        }
    }
}
