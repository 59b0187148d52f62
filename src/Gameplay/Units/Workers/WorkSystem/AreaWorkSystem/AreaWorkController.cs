/*
 * Keeps the live list of area works and runs each one's lifecycle. CreateAreaWork resolves the
 * type, builds the work through the factory and spawns its map icon from the pool. It then wires
 * the done and deleted events and registers the work with notifications and the matching resource
 * audio player. When a work finishes or is deleted, RemoveAreaWork reverses all of that and adds
 * the work's starting profit to GatheredResources. The same list, in creation order, backs the
 * next and previous cycling that the info panel uses to step between area work icons.
 */
using System;
using System.Collections.Generic;
using Audio;
using Controllers;
using Core;
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using Gameplay.Units.Workers.WorkSystem.Works;
using GameInput;
using JetBrains.Annotations;
using ScriptableObjectScripts.Radio;
using UI.InfoPanels;
using UI.InfoPanels.WorksPanels;
using UI.MapIcons;
using UI.StructureIcon;
using UI.ToolTipUIType;
using UI.Tooltips;
using UnityEngine;

namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    [UsedImplicitly]
    public class AreaWorkController : IHasLoopingList
    {
        private readonly AreaWork.Factory _areaWorkFactory;
        private readonly AreaWorkIcon.Pool _iconsPool;
        /// <summary>
        /// Live works in creation order; GetNextElement and GetPreviousElement cycle through the
        /// icons in exactly this order.
        /// </summary>
        private List<AreaWork> _areaWorks;

        /// <summary>
        /// Catch-all type looked up under ResourceID.None; it marks a work that is not tied to a
        /// single resource.
        /// </summary>
        private readonly AreaWorkType _gatherAllType;
        /// <summary>
        /// Running total of the StartingProfit values of every area work removed so far, whether
        /// finished or deleted; nothing here ever lowers it.
        /// </summary>
        public float GatheredResources = 0f;

        public AreaWorkTypesContainer AreaWorkTypesContainer { get; private set; }
        
        private readonly WorkersRadio _workersRadio;
        private readonly AudioManager _audioManager;
        private readonly Notificator _notificator;
        

        public AreaWorkController(AreaWork.Factory areaWorkFactory, AreaWorkIcon.Pool iconsPool,
            AreaWorkTypesContainer areaWorkTypesContainer, 
            Notificator notificator, WorkersRadio workersRadio, AudioManager audioManager, CoroutineRunner coroutineRunner)
        {
            _areaWorkFactory = areaWorkFactory;
            _iconsPool = iconsPool;
            _areaWorks = new List<AreaWork>();
            AreaWorkTypesContainer = areaWorkTypesContainer;
            
            _workersRadio = workersRadio;
            _audioManager = audioManager;

            _gatherAllType = AreaWorkTypesContainer.GetType(ResourceID.None);
            _notificator = notificator;
        }

        public AreaWork CreateAreaWork(AreaWorkType areaWorkType, List<Work> works, int maxAutoAssignWorkers)
        {
            // A request made with the catch-all type is narrowed to a single-resource type when
            // every work drops the same resource; see GetType.
            areaWorkType = areaWorkType == _gatherAllType ? GetType(works) : areaWorkType;
            var createdAreaWork = _areaWorkFactory.Create();
            // The icon is spawned before Initialize because the work receives it there; spawning
            // also hooks the icon to the work's position and progress events.
            var icon = _iconsPool.Spawn(areaWorkType, createdAreaWork, this);
            createdAreaWork.Initialize(works, maxAutoAssignWorkers, icon);
            createdAreaWork.AddAreaWorkType(areaWorkType);
            // Both events end in RemoveAreaWork, which unsubscribes both handlers, so a work is
            // taken out of the list once.
            createdAreaWork.OnDone += OnAreaWorkDone;
            createdAreaWork.OnDeleted += RemoveAreaWork;

            _areaWorks.Add(createdAreaWork);
            _notificator.AddSource(createdAreaWork);

            // Only wood, metal and bricks have an audio player; other types get no sound hooks,
            // and RemoveAreaWork repeats the same three-way check.
            if (areaWorkType.ResourceID == ResourceID.res_wood)
            {
                _audioManager.WoodAreaWorkPlayer.OnAreaWorkCreated(createdAreaWork);
            }

            else if (areaWorkType.ResourceID == ResourceID.res_metal)
            {
                _audioManager.MetalAreaWorkPlayer.OnAreaWorkCreated(createdAreaWork);
            }

            else if (areaWorkType.ResourceID == ResourceID.res_bricks)
            {
                _audioManager.BricksAreaWorkPlayer.OnAreaWorkCreated(createdAreaWork);
            }

            // Pooled icons start inactive because their constructor disables them, so the icon
            // appears only after the work is fully wired.
            icon.gameObject.SetActive(true);
            
            return createdAreaWork;
        }

        /// <summary>
        /// Steps forward through the icons' clickables with wrap-around: with three works and the
        /// current one at index 2, the result is index 0. A clickable not in the list comes back
        /// unchanged, and anything that is not a ClickableMonoBehaviour yields null.
        /// </summary>
        public IClickable GetNextElement(IClickable currentElement)
        {
            var currentClickableMonoBehaviour = currentElement as ClickableMonoBehaviour;

            if (currentClickableMonoBehaviour != null)
            {
                var clickableObjects = new List<ClickableMonoBehaviour>();

                foreach (var areaWork in _areaWorks)
                {
                    clickableObjects.Add(areaWork.AreaWorkIcon.clickableMonoBehaviour);
                }

                var indexOfCurrent = clickableObjects.IndexOf(currentClickableMonoBehaviour);

                if (indexOfCurrent < 0)
                {
                    return currentClickableMonoBehaviour;
                }

                if (indexOfCurrent == clickableObjects.Count - 1)
                {
                    return clickableObjects[0];
                }
                
                return clickableObjects[indexOfCurrent + 1];
            }

            return null;
        }

        /// <summary>
        /// Mirror of GetNextElement: index 0 wraps to the last icon, any other index moves back by
        /// one.
        /// </summary>
        public IClickable GetPreviousElement(IClickable currentElement)
        {
            var currentClickableMonoBehaviour = currentElement as ClickableMonoBehaviour;

            if (currentClickableMonoBehaviour != null)
            {
                var clickableObjects = new List<ClickableMonoBehaviour>();

                foreach (var areaWork in _areaWorks)
                {
                    clickableObjects.Add(areaWork.AreaWorkIcon.clickableMonoBehaviour);
                }

                var indexOfCurrent = clickableObjects.IndexOf(currentClickableMonoBehaviour);

                if (indexOfCurrent < 0)
                {
                    return currentClickableMonoBehaviour;
                }

                if (indexOfCurrent == 0)
                {
                    return clickableObjects[clickableObjects.Count - 1];
                }

                return clickableObjects[indexOfCurrent - 1];
            }

            return null;
        }

        private void OnAreaWorkDone(WorkBase workBase)
        {
            // Only finished works trigger the radio line; deletions go straight to RemoveAreaWork.
            _workersRadio.SayAreaWorkDone();
            RemoveAreaWork(workBase);
        }

        private void RemoveAreaWork(WorkBase workBase)
        {
            // Anything that is not an AreaWork is ignored.
            if (workBase is not AreaWork work)
            {
                return;
            }

            work.OnDone -= OnAreaWorkDone;
            work.OnDeleted -= RemoveAreaWork;

            // Profit of every resource is summed into one number, so a work worth 5 wood and 3
            // metal adds 8.
            foreach (var profit in work.StartingProfit.Values)
            {
                GatheredResources += profit;
            }

            // Despawning the icon also closes its info panel if that panel still shows this work.
            _iconsPool.Despawn(work.AreaWorkIcon);

            if (work.AreaWorkType.ResourceID == ResourceID.res_wood)
            {
                _audioManager.WoodAreaWorkPlayer.OnAreaWorkRemoved(work);
            }

            else if (work.AreaWorkType.ResourceID == ResourceID.res_metal)
            {
                _audioManager.MetalAreaWorkPlayer.OnAreaWorkRemoved(work);
            }

            else if (work.AreaWorkType.ResourceID == ResourceID.res_bricks)
            {
                _audioManager.BricksAreaWorkPlayer.OnAreaWorkRemoved(work);
            }

            _areaWorks.Remove(work);
            _notificator.RemoveSource(work);
        }

        /// <summary>
        /// Picks the single-resource type shared by all works, otherwise the catch-all. For
        /// example, [wood, wood] gives the wood type, while [wood, metal] or any non-gather work
        /// gives the catch-all. An empty list leaves resourceID at None and also yields the
        /// catch-all.
        /// </summary>
        private AreaWorkType GetType(List<Work> works)
        {
            var resourceID = ResourceID.None;
            foreach (var work in works)
            {
                if (work is not GatherResourcesWork gatherResourcesWork)
                {
                    return _gatherAllType;
                }
                    
                else
                {
                    if (resourceID == ResourceID.None)
                    {
                        resourceID = gatherResourcesWork.ResourceToDrop;
                    }
                        
                    else if (resourceID != gatherResourcesWork.ResourceToDrop)
                    {
                        return _gatherAllType;
                    }
                }   
            }

            return resourceID == ResourceID.None ? _gatherAllType : AreaWorkTypesContainer.GetType(resourceID);
        }
    }
}
