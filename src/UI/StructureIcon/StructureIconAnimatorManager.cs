/*
 * Maps building notifications (night, no workers, no resources, no stockroom space, no path) onto
 * one preallocated animation command each, and queues or withdraws them through the base
 * IconAnimatorManager. WithdrawPreviousNotification has to be called with the new type before
 * ShowNotification, since ShowNotification overwrites the recorded previous type. Because each
 * command is a single instance, a notification that is already in the queue is not queued again.
 */
using Gameplay.GameResources;
using Gameplay.Notifications;
using UI.StructureIcon.Commands;

namespace UI.StructureIcon
{
    public sealed class StructureIconAnimatorManager : IconAnimatorManager
    {
        /// <summary>
        /// One command per notification type, created once so the base queue's Contains check can
        /// recognize repeats.
        /// </summary>
        private StructureIconNoResourcesAnimationCommand _noResourcesAnimationCommand;
        private StructureIconNoWorkersAnimationCommand _noWorkersAnimationCommand;
        private StructureIconNightAnimationCommand _nightAnimationCommand;
        private StructureIconNoRoomInStockroomAnimationCommand _noRoomInStockroomAnimationCommand;

        public StructureIconAnimatorManager(StructureIconAnimatorController structureIconAnimator, Core.CoroutineRunner coroutineRunner) :
            base(structureIconAnimator, coroutineRunner)
        {
            _noResourcesAnimationCommand = new StructureIconNoResourcesAnimationCommand(structureIconAnimator);
            _noWorkersAnimationCommand = new StructureIconNoWorkersAnimationCommand(structureIconAnimator);
            _nightAnimationCommand = new StructureIconNightAnimationCommand(structureIconAnimator);
            _noRoomInStockroomAnimationCommand = new StructureIconNoRoomInStockroomAnimationCommand(structureIconAnimator);
        }

        /// <summary>
        /// Types with no case are ignored here, but they still become the previous type.
        /// </summary>
        public override void ShowNotification(NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            switch (notificationType)
            {
                case NotificationType.Night:
                    OnNight();
                    break;
                case NotificationType.NoWorkers:
                    OnNoWorkers();
                    break;
                case NotificationType.NoResources:
                    OnNoResources(resourceID);
                    break;
                case NotificationType.NoStockroomSpace:
                    OnNoRoomInStockroom();
                    break;
                case NotificationType.NoPath:
                    TryAddAnimationCommand(NoPathIconAnimationCommand);
                    break;
            }

            // If ShowNotification ran first, a following WithdrawPreviousNotification with the
            // same type would return early and leave the old command queued.
            _previousNotificationType = notificationType;
        }

        public override void WithdrawPreviousNotification(NotificationType newType)
        {
            // For the same type as before, keep its command queued rather than dropping it and
            // adding it again.
            if (newType == _previousNotificationType)
            {
                return;
            }

            // Only the previous type's command is withdrawn; if it is currently playing, it still
            // runs until Finished.
            switch (_previousNotificationType)
            {
                case NotificationType.Night:
                    WithdrawNight();
                    break;
                case NotificationType.NoWorkers:
                    WithdrawNoWorkers();
                    break;
                case NotificationType.NoResources:
                    WithdrawNoResources();
                    break;
                case NotificationType.NoStockroomSpace:
                    WithdrawNoRoomInStockroom();
                    break;
                case NotificationType.NoPath:
                    TryToWithdrawAnimationCommand(NoPathIconAnimationCommand);
                    break;
            }
        }

        private void OnNoResources(ResourceID resourceKey)
        {
            // SetResource runs before the duplicate check in TryAddAnimationCommand, so a repeated
            // NoResources with another ResourceID updates the one queued command instead of adding
            // a second one.
            _noResourcesAnimationCommand.SetResource(resourceKey);
            TryAddAnimationCommand(_noResourcesAnimationCommand);
        }

        private void WithdrawNoResources()
        {
            TryToWithdrawAnimationCommand(_noResourcesAnimationCommand);
        }

        private void OnNoWorkers()
        {
            TryAddAnimationCommand(_noWorkersAnimationCommand);
        }

        private void WithdrawNoWorkers()
        {
            TryToWithdrawAnimationCommand(_noWorkersAnimationCommand);
        }

        private void OnNight()
        {
            TryAddAnimationCommand(_nightAnimationCommand);
        }

        private void WithdrawNight()
        {
            TryToWithdrawAnimationCommand(_nightAnimationCommand);
        }

        private void OnNoRoomInStockroom()
        {
            TryAddAnimationCommand(_noRoomInStockroomAnimationCommand);
        }

        private void WithdrawNoRoomInStockroom()
        {
            TryToWithdrawAnimationCommand(_noRoomInStockroomAnimationCommand);
        }
    }
}
