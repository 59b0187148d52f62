/*
 * Checks every area work that has an icon every three seconds and puts a notification on its icon.
 * A work with no workers gets NoWorkers; otherwise, a work where not all workers have a path gets
 * NoPath. The polling runs in a coroutine started in the constructor, with no stop anywhere in
 * this class.
 */
using System.Collections;
using Controllers.Time;
using Gameplay.GameResources;
using Gameplay.Rebuilding.Notifications;
using Gameplay.Units.Characters;
using Gameplay.Units.Workers.WorkSystem;
using UnityEngine;
using Core;

namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    public class AreaWorkNotificator
    {
        private readonly AreaWorkController _areaWorkController;
        private readonly TimeController _timeController;

        private const float TimeTickValue = 3f;
        private float _currTime;

        public AreaWorkNotificator(AreaWorkController areaWorkController, TimeController timeController, CoroutineRunner coroutineRunner)
        {
            _areaWorkController = areaWorkController;
            _timeController = timeController;

            coroutineRunner.StartCoroutine(Timer());
        }

        private IEnumerator Timer()
        {
            while (true)
            {
                // Checks before waiting, so the first pass runs as soon as the coroutine starts.
                CheckStructuresConditions();
                // WaitForSeconds uses scaled time, so a paused or slowed game stretches the
                // interval.
                yield return new WaitForSeconds(TimeTickValue);
            }
        }

        private void CheckStructuresConditions()
        {
            foreach (var areaWorkPair in _areaWorkController.AreaWorkIcons)
            {
                CheckConditionsForAreaWorks(areaWorkPair.Key, areaWorkPair.Value);
            }
        }

        private void CheckConditionsForAreaWorks(AreaWork areaWork, AreaWorkIcon areaWorkIcon)
        {
            if (ShouldShowNoWorkers(areaWork))
            {
                ShowNotification(areaWorkIcon, NotificationType.NoWorkers);
                // Returning here means a work with no workers never also gets a NoPath notice.
                return;
            }

            if (!areaWork.AllWorkersHavePath())
            {
                ShowNotification(areaWorkIcon, NotificationType.NoPath);
            }
        }

        private bool ShouldShowNightNotification(AreaWork areaWork) => _timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Night;
        private bool ShouldShowNoWorkers(AreaWork areaWork) => areaWork.Workers.Count == 0;
        private void ShowNotification(AreaWorkIcon areaWorkIcon, NotificationType notificationType)
        {
            // On each tick while the condition holds, withdraws the previous notification of this
            // type before showing it again.
            areaWorkIcon.AreaWorkIconAnimatorManager.WithdrawPreviousNotification(notificationType);
            // These notifications name no resource, hence ResourceID.None.
            areaWorkIcon.AreaWorkIconAnimatorManager.ShowNotification(notificationType, ResourceID.None);
        }
    }
}
