/*
 * Polls registered notification sources every three seconds and picks at most one warning for
 * each. Construct stores the workers radio and stockroom controller and starts the polling
 * coroutine at once. After that, sources can be added or removed at any time through AddSource and
 * RemoveSource. On each tick, CheckConditionsForSource tests the warnings in a fixed priority and
 * shows the first one that applies; a source with no warning gets the regular no-warnings state.
 * ShowNotification also announces a missing resource or a full stockroom on the workers radio
 * before it updates the source.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Controllers;
using Core;
using Gameplay.GameResources;
using Gameplay.Production;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;

namespace Gameplay.Notifications
{
    public class Notificator
    {
        /// <summary>
        /// Seconds between polls. Construct builds one WaitForSeconds from this value, and every
        /// tick reuses it.
        /// </summary>
        private const float TimeTickValue = 3;
        public event Action OnNotificationsUpdated;
        private readonly List<INotificationSource> _sources = new List<INotificationSource>();

        private WorkersRadio _workersRadio;
        private StockroomsController _stockroomsController;

        private WaitForSeconds TimeTickWaitSeconds;

        /// <summary>
        /// Injection entry point. The polling coroutine starts here, so no tick happens before
        /// injection.
        /// </summary>
        [Inject]
        public void Construct(WorkersRadio workersRadio, StockroomsController stockroomsController,
            CoroutineRunner coroutineRunner)
        {
            _workersRadio = workersRadio;
            _stockroomsController = stockroomsController;
            TimeTickWaitSeconds = new WaitForSeconds(TimeTickValue);

            coroutineRunner.StartCoroutine(Timer());
        }

        public void AddSource(INotificationSource source)
        {
            _sources.Add(source);
        }

        public void RemoveSource(INotificationSource source)
        {
            _sources.Remove(source);
        }

        /// <summary>
        /// Loops forever, handling every source once per tick and then waiting three seconds.
        /// OnNotificationsUpdated fires once for each source handled, not once per tick.
        /// </summary>
        private IEnumerator Timer()
        {
            while (true)
            {
                foreach (INotificationSource source in _sources)
                {
                    // CheckConditionsForSource already shows any warning it finds, so only the
                    // no-warnings case is shown here.
                    if (CheckConditionsForSource(source) == NotificationType.RegularNoWarnings)
                    {
                        ShowNotification(source, NotificationType.RegularNoWarnings);
                    }

                    OnNotificationsUpdated?.Invoke();
                }

                yield return TimeTickWaitSeconds;
            }
        }

        /// <summary>
        /// Returns the first warning that applies and shows it. With a current work, the order is
        /// no workers, missing resource, winter, then no path. Without one, the order is full
        /// stockroom, then no path. For example, a work that lacks both workers and a resource
        /// shows only NoWorkers that tick.
        /// </summary>
        private NotificationType CheckConditionsForSource(INotificationSource source)
        {
            if (source.CurrentWork != null)
            {
                if (ShouldShowNoWorkers(source))
                {
                    ShowNotification(source, NotificationType.NoWorkers);
                    return NotificationType.NoWorkers;
                }

                if (ShouldShowNoResources(source, out ResourceID needResource))
                {
                    ShowNotification(source, NotificationType.NoResources, needResource);
                    return NotificationType.NoResources;
                }

                if (ShouldShowWinter(source))
                {
                    ShowNotification(source, NotificationType.Winter);
                    return NotificationType.Winter;
                }
            }
            else if (ShouldShowSpaceInStockroom(source))
            {
                ShowNotification(source, NotificationType.NoStockroomSpace);
                return NotificationType.NoStockroomSpace;
            }

            if (ShouldShowNoPath(source))
            {
                ShowNotification(source, NotificationType.NoPath);
                return NotificationType.NoPath;
            }

            return NotificationType.RegularNoWarnings;
        }

        public bool ShouldShowNoWorkers(INotificationSource source)
        {
            if (source.CurrentWork == null)
            {
                return false;
            }

            return source.CurrentWork.GetNeedWorkers();
        }

        public bool ShouldShowWinter(INotificationSource source)
        {
            if (source.CurrentWork == null)
            {
                return false;
            }

            if (source.CurrentWork is ProductionWork productionWork)
            {
                // Winter applies only to production work whose temperature efficiency is below a
                // quarter: 0.2 warns and 0.25 does not.
                if (productionWork.GetCurrentTemperatureEfficiency() < 0.25f)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// True when any worker of the current work lacks a path. Otherwise, living citizens are
        /// scanned in order until one of the rules below decides.
        /// </summary>
        public bool ShouldShowNoPath(INotificationSource source)
        {
            if (source.CurrentWork != null && !source.CurrentWork.AllWorkersHavePath())
            {
                return true;
            }

            if (source.LivingCitizens == null)
            {
                return false;
            }

            for (int i = 0; i < source.LivingCitizens.Count; i++)
            {
                var citizen = source.LivingCitizens[i];

                // A null entry or a non-worker ends the whole scan with false, so citizens after
                // it are never checked.
                if (citizen == null)
                {
                    return false;
                }

                if (citizen.IsWorker == false)
                {
                    return false;
                }

                // Citizens that have work pass both tests and the scan moves on. A citizen without
                // work counts only when its movement exists and its path failed.
                if (!citizen.WorkModule.HasWork && citizen.Movement && citizen.Movement.PathFailed)
                {
                    return true;
                }

                if (!citizen.WorkModule.HasWork && !citizen.Movement)
                {
                    return false;
                }
            }

            return false;
        }

        public bool ShouldShowNoResources(INotificationSource source, out ResourceID needResource)
        {
            if (source.CurrentWork == null)
            {
                needResource = ResourceID.None;
                return false;
            }

            needResource = source.CurrentWork.GetNeedResource();
            return needResource != ResourceID.None;
        }

        public bool ShouldShowSpaceInStockroom(INotificationSource source)
        {
            // Uses the space left reported by the stockroom controller as a whole, not space in
            // this source; it warns once less than one unit remains.
            return source.IsStockroom() && _stockroomsController.GetSpaceLeft() < 1;
        }

        /// <summary>
        /// Radio messages go out only for a named resource or a full stockroom. The source itself
        /// is told about every type, including RegularNoWarnings.
        /// </summary>
        private void ShowNotification(INotificationSource source, NotificationType notificationType,
            ResourceID resourceID = ResourceID.None)
        {
            if (resourceID != ResourceID.None)
            {
                _workersRadio.SayResourceOut(resourceID, source.GetPosition());
            }

            if (notificationType == NotificationType.NoStockroomSpace)
            {
                _workersRadio.SayWarehouseFull(source.GetPosition());
            }

            source.ShowNotification(notificationType, resourceID);
        }
    }
}
