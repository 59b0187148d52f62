/*
 * Routes gameplay notifications, both C# events and SignalBus signals, to the event drafts whose
 * triggers match them, and starts those drafts. Assign subscribes every handler and Unassign
 * removes the same set, so the two are meant to be called as a pair. Each handler asks
 * GetEventsWithTriggerType for drafts holding a trigger of its type and filters the triggers by
 * its own data, such as group id, marker id, resource, forecast window, hp values or a random
 * chance. It then passes the survivors to RunEventByTrigger, which checks the trigger's and the
 * draft's conditions, may spawn a marker on the related object, and starts the draft. A second,
 * small class keeps serialized group info keyed by string id.
 */
using EventsSystem.Triggers;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding.Towers;
using Gameplay.Research;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Virtual;
using Gameplay.Vehicles;
using UnityEngine;
using Zenject;
using System;
using Controllers;
using Controllers.CharacterLogic;
using Controllers.Weather;
using Expedition;
using Gameplay.Core.EnterableSystem;
using JetBrains.Annotations;
using UI;
using Utilities.Extensions;
using Object = UnityEngine.Object;

namespace EventsSystem
{
    /// <summary>
    /// Holds no event state of its own apart from two scratch collections reused between calls; the
    /// injected controllers must be in place before Assign runs.
    /// </summary>
    public class EventTriggerManager
    {
        [Inject] private EventsSystemController _eventsSystemController;
        [Inject] private MarkersController _markersController;
        [Inject] private SignalBus _signalBus;
        [Inject] private AdaptController _adaptController;
        [Inject] private WeatherController _weatherController;
        [Inject] private CitizensController _citizensController;    

        /// <summary>
        /// Scratch list shared by every search; GetEventsWithTriggerType clears and refills it on
        /// each call.
        /// </summary>
        private readonly System.Collections.Generic.List<EventDraft> _eventsWithTriggerResult = new();

        /// <summary>
        /// Calling Assign twice without Unassign in between adds each C# event handler twice, so
        /// every such notification would be handled twice.
        /// </summary>
        public void Assign()
        {
            _eventsSystemController.StockroomsController.Container.OnResourcesUpdated += CheckLeftSpaceInStorage;
            ResearchController.OnResearchCompletedId += OnResearchCompletedId;
            Group.OnVehicleSpotted += OnVehicleSpotted;
            Group.OnPlayerGroupArrivedToMarkerId += PlayerGroupArrivedToMarkerId;
            _signalBus.Subscribe<GroupBecameViableSignal>(GroupBecameVisible);
            _signalBus.Subscribe<CharacterInsideUpdatedSignal>(CharacterInsideUpdate);
            // RunTriggerBySignal accepts the base EventTriggerSignal, so the trigger type to look
            // for is read from the attack signal itself.
            _signalBus.Subscribe<GroupAttackedSignal>(RunTriggerBySignal);

            Building.OnSquadEnterAbandonedBuilding += OnScavengeStartedTrigger;
            Building.OnScavengeProgressUpdate += OnScavengeProgressUpdate;
            Building.OnResourceFoundInBuilding += OnResourceFoundInBuilding;

            _signalBus.Subscribe<GroupDiedSignal>(OnGroupDied);
            Group.OnGroupExitEnterable += OnGroupExitEnterable;

            PartialAdaptCursor.OnStartFullAdaptBigBuildingByOneClick += HandleStartFullAdaptBigBuilding;
            _signalBus.Subscribe<ImmigrantsGroupConvertedSignal>(OnImmigrantsGroupConverted);

            // Gradual and immediate weather changes both go to the same handler.
            _weatherController.OnWeatherChanged += OnWeatherChanged;
            _weatherController.OnWeatherChangedImmediately += OnWeatherChanged;

            Group.OnGroupHpChanged += OnGroupHpChanged;

            Antenna.OnCreateAntenna += OnAntennaCreated;

            _citizensController.OnCitizenAdded += OnCitizenAdded;
            _signalBus.Subscribe<CharacterHpSubtractedSignal>(OnCharacterHpSubtracted);
            
            ExpeditionTilerTile.OnExpeditionTileScavengeUpdate += OnExpeditionTileScavengeUpdate;
        }

        /// <summary>
        /// TryUnsubscribe tolerates signals that were never subscribed, and removing an absent C#
        /// handler with -= does nothing, so Unassign can run even if Assign did not.
        /// </summary>
        public void Unassign()
        {
            _eventsSystemController.StockroomsController.Container.OnResourcesUpdated -= CheckLeftSpaceInStorage;
            ResearchController.OnResearchCompletedId -= OnResearchCompletedId;
            Group.OnVehicleSpotted -= OnVehicleSpotted;
            Group.OnPlayerGroupArrivedToMarkerId -= PlayerGroupArrivedToMarkerId;
            _signalBus.TryUnsubscribe<GroupBecameViableSignal>(GroupBecameVisible);
            _signalBus.TryUnsubscribe<CharacterInsideUpdatedSignal>(CharacterInsideUpdate);
            _signalBus.TryUnsubscribe<GroupAttackedSignal>(RunTriggerBySignal);

            Building.OnSquadEnterAbandonedBuilding -= OnScavengeStartedTrigger;
            Building.OnScavengeProgressUpdate -= OnScavengeProgressUpdate;
            Building.OnResourceFoundInBuilding -= OnResourceFoundInBuilding;

            _signalBus.TryUnsubscribe<GroupDiedSignal>(OnGroupDied);
            Group.OnGroupExitEnterable -= OnGroupExitEnterable;

            PartialAdaptCursor.OnStartFullAdaptBigBuildingByOneClick -= HandleStartFullAdaptBigBuilding;
            _signalBus.TryUnsubscribe<ImmigrantsGroupConvertedSignal>(OnImmigrantsGroupConverted);

            _weatherController.OnWeatherChanged -= OnWeatherChanged;
            _weatherController.OnWeatherChangedImmediately -= OnWeatherChanged;

            Group.OnGroupHpChanged -= OnGroupHpChanged;

            Antenna.OnCreateAntenna -= OnAntennaCreated;
            
            _citizensController.OnCitizenAdded -= OnCitizenAdded;
            _signalBus.TryUnsubscribe<CharacterHpSubtractedSignal>(OnCharacterHpSubtracted);
            
            ExpeditionTilerTile.OnExpeditionTileScavengeUpdate -= OnExpeditionTileScavengeUpdate;
        }

        /// <summary>
        /// Silent deaths fire nothing. An infected group's death can first fire
        /// AllHordesKilledInEnterable for the building it last visited. After that, every
        /// non-silent death is checked against the GroupIsDead triggers.
        /// </summary>
        private void OnGroupDied(GroupDiedSignal signal)
        {
            Group group = signal.Group;

            if (signal.SilentDeath)
            {
                return;
            }

            Building lastVisitedBuilding = group.LastVisitedBuilding;
            // IsGroupTypeRemovedFromEnterable returns false for a null building, so a group with
            // no last visited building skips this block.
            if (group.Fraction == Fraction.Infected && IsGroupTypeRemovedFromEnterable(lastVisitedBuilding, group.Fraction))
            {
                // Starts true, so a building whose group list is empty also counts as holding only
                // player groups.
                bool onlyPlayerGroupsInside = true;
                foreach (IGroup visitorsGroup in lastVisitedBuilding.GroupsInside)
                {
                    if (visitorsGroup.Fraction != Fraction.Player)
                    {
                        onlyPlayerGroupsInside = false;
                        break;
                    }
                }

                var triggerType = TriggerType.AllHordesKilledInEnterable;

                if (onlyPlayerGroupsInside)
                {
                    foreach (var eventDraft in GetEventsWithTriggerType(triggerType))
                    {
                        // Find returns only the first trigger of the type, so a draft with several
                        // such triggers runs just one of them here.
                        TriggerEvent triggerEvent = eventDraft.triggers.Find(x => x.triggerType == triggerType);
                        RunEventByTrigger(eventDraft, triggerEvent, lastVisitedBuilding);
                    }
                }
            }

            var triggerGroupDied = TriggerType.GroupIsDead;
            System.Collections.Generic.List<EventDraft> events = GetEventsWithTriggerType(triggerGroupDied);
            foreach (EventDraft eventDraft in events)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    // An empty groupId matches any dying group; otherwise the group must carry
                    // that id. The death signal is passed on as the invoker, so success conditions
                    // can inspect it.
                    if (triggerEvent.triggerType == triggerGroupDied &&
                        (string.IsNullOrEmpty(triggerEvent.groupId) ||
                        group.HasId(triggerEvent.groupId)))
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, group, signal);

                    }
                }
            }
        }

        /// <summary>
        /// Fires SquadLeftEnterableWithInfected when a living, non-empty player group leaves a
        /// place where living infected characters remain.
        /// </summary>
        private void OnGroupExitEnterable(Group group, IEnterable enterable)
        {
            if (group.IsEmpty() || group.AllCharactersAreDead())
            {
                return;
            }
            
            if (enterable.IsNull())
            {
                return;
            }

            if (group.Fraction == Fraction.Player)
            {
                if (!IsGroupTypeRemovedFromEnterable(enterable, Fraction.Infected))
                {
                    // The cast yields null when the enterable is not a Building, and
                    // HandleMarkerSpawn then reaches its default branch if the trigger asks for a
                    // marker.
                    CheckEventTrigger(TriggerType.SquadLeftEnterableWithInfected, enterable as Building);
                }
            }
        }

        /// <summary>
        /// Returns true when no living character inside belongs to the given fraction, so an empty
        /// enterable counts as cleared. Characters without a group are ignored. A null enterable
        /// returns false, so callers treat it as not cleared.
        /// </summary>
        private bool IsGroupTypeRemovedFromEnterable(IEnterable enterable, Fraction fraction)
        {
            if (enterable.IsNull())
            {
                return false;
            }

            foreach (ICharacter character in enterable.CharactersInside)
            {
                if (character.IGroup != null && character.IGroup.Fraction == fraction && !character.IsDead())
                {
                    return false;
                }
            }

            return true;
        }
        
        /// <summary>
        /// Walks the pool from the last index to the first, so results come out in reverse pool
        /// order. A draft is added once per trigger of the type, so a draft with two such triggers
        /// appears twice, and drafts with null trigger lists are skipped. The returned list is the
        /// shared scratch list, so the next call clears it; a caller must finish with it, or copy
        /// it, before searching again.
        /// </summary>
        public System.Collections.Generic.List<EventDraft> GetEventsWithTriggerType(TriggerType triggerType)
        {
            if (_eventsWithTriggerResult.Count > 0)
            {
                _eventsWithTriggerResult.Clear();
            }
            
            for (var i = _eventsSystemController.EventsPoolCount - 1; i > -1; --i)
            {
                EventDraft eventFromPool = _eventsSystemController.EventFromPool(i);

                if (eventFromPool.triggers != null)
                {
                    foreach (TriggerEvent trigger in eventFromPool.triggers)
                    {
                        if (trigger.triggerType == triggerType)
                        {
                            _eventsWithTriggerResult.Add(eventFromPool);
                        }
                    }
                }
            }

            return _eventsWithTriggerResult;
        }

        public void PrintTriggerLog(string log, TriggerType triggerType)
        {
            EventsSystemController.PrintLogInEditorOrDevBuild(log, IsHeavy(triggerType));
        }

        /// <summary>
        /// SquadIsInDistance is the only trigger type flagged as heavy for the log call.
        /// </summary>
        private bool IsHeavy(TriggerType triggerType)
        {
            if (triggerType == TriggerType.SquadIsInDistance)
            {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Two gates must both pass. The first is the trigger's own SuccessCondition, checked
        /// against the invoker, which is null when a handler passes none. The second is the
        /// draft-level ConditionMet. Only then is the marker placed, before StartEventDraft runs,
        /// so it already exists when the draft starts.
        /// </summary>
        public void RunEventByTrigger(EventDraft eventWithTriggerType, TriggerEvent triggerEvent, object objRelatedToMarker, object triggerInvoker = null)
        {
            if (triggerEvent.SuccessCondition != null)
            {
                if (!_eventsSystemController.EventMethodInvoker.CheckCondition(triggerEvent.SuccessCondition, triggerInvoker))
                {
                    return;
                }
            }

            if (_eventsSystemController.ConditionMet(eventWithTriggerType))
            {
                HandleMarkerSpawn(objRelatedToMarker, triggerEvent);
                _eventsSystemController.StartEventDraft(eventWithTriggerType);
            }
        }

        private void HandleMarkerSpawn(object obj, TriggerEvent triggerSettings)
        {
            // Covers a missing trigger, which the Find calls elsewhere can return.
            if (!triggerSettings)
            {
                return;
            }

            if (!triggerSettings.AddMarker)
            {
                return;
            }

            // When the trigger asks for it, any existing marker with the same id is hidden first.
            DestroyPreviousMarkerWithSameId(triggerSettings);

            // The marker's position, owner and place type depend on the related object's runtime
            // type. A group uses its clickable part and is tagged as Squad for the player fraction
            // and as Horde for any other. An expedition tile has no owner object. Null or any
            // other type falls to the default branch, which only logs the marker id.
            switch (obj)
            {
                case Building building:
                    _markersController.SpawnMarker(building.RoofCenterPosition, triggerSettings.markerId,
                            triggerSettings.markerHidden,
                            building, SpawnSystem.SpawnSettings.PlaceTypeToSpawn.AbandonedBuilding);
                    break;
                case Vehicle vehicle:
                    _markersController.SpawnMarker(vehicle.Position, triggerSettings.markerId,
                            triggerSettings.markerHidden,
                            vehicle, SpawnSystem.SpawnSettings.PlaceTypeToSpawn.AbandonedVehicle);
                    break;
                case Group group:
                    _markersController.SpawnMarker(group.Position, triggerSettings.markerId,
                            triggerSettings.markerHidden,
                            group.Clickable,
                            group.Fraction == Fraction.Player ? SpawnSystem.SpawnSettings.PlaceTypeToSpawn.Squad :
                            SpawnSystem.SpawnSettings.PlaceTypeToSpawn.Horde);
                    break;
                case ExpeditionTilerTile expeditionTile:
                    _markersController.SpawnMarker(expeditionTile.Pivot, triggerSettings.markerId,
                        triggerSettings.markerHidden, null, SpawnSystem.SpawnSettings.PlaceTypeToSpawn.ExpeditionTile);
                    break;
                

                default:
                    Debug.LogError(triggerSettings.markerId);
                    break;
            }
        }
        
        private void OnVehicleSpotted(Vehicle obj)
        {
            CheckEventTrigger(TriggerType.VehicleSpotted, obj);
        }

        private void OnResearchCompletedId(ResearchID completedResearch)
        {
            // The research id is not used, so any completed research fires every ResearchCompleted
            // trigger.
            CheckEventTrigger(TriggerType.ResearchCompleted, null);
        }

        /// <summary>
        /// Runs every trigger of the given type on every listed draft with no extra filtering, and
        /// uses the same related object as the marker target for all of them.
        /// </summary>
        private void CheckEventTrigger(TriggerType triggerType, object objRelatedToMarker)
        {
            foreach (var eventDraft in GetEventsWithTriggerType(triggerType))
            {
                foreach (TriggerEvent trigger in eventDraft.triggers)
                {
                    if (trigger.triggerType == triggerType)
                    {
                        RunEventByTrigger(eventDraft, trigger, objRelatedToMarker);
                    }
                }
            }
        }

        /// <summary>
        /// When a squad enters an abandoned building, only the ScavengeStarted triggers without a
        /// positive progress threshold stay eligible; thresholded ones are left to
        /// OnScavengeProgressUpdate. The loop walks backwards so that RemoveAt does not shift
        /// entries it has yet to visit. It edits the shared scratch list in place.
        /// </summary>
        private void OnScavengeStartedTrigger(Building building)
        {
            var triggerType = TriggerType.ScavengeStarted;
            var eventWithTriggerList = GetEventsWithTriggerType(triggerType);

            var eventsWithTriggerListCount = eventWithTriggerList.Count;
            for (var i = eventsWithTriggerListCount - 1; i >= 0; --i)
            {
                TriggerEvent trigger =
                    eventWithTriggerList[i].triggers.Find(x => x.triggerType == triggerType);

                if (trigger && trigger.progressToInvoke > 0f)
                {
                    eventWithTriggerList.RemoveAt(i);
                }
            }

            TryRunEventsWithTriggerChance(triggerType, building, eventWithTriggerList);
        }

        /// <summary>
        /// Runs on each scavenge progress update of a building and keeps the ScavengeStarted
        /// triggers whose threshold is positive and already reached. For example, at progress 0.5 a
        /// threshold of 0.3 stays, while 0.7 and 0 are dropped. The 0.3 trigger stays eligible on
        /// every later update while progress remains at or above it.
        /// </summary>
        private void OnScavengeProgressUpdate(Building building)
        {
            float progress = building.ScavengeWork.GetProgress();

            // Nothing is eligible before any work has been done.
            if (progress <= 0f)
            {
                return;
            }

            var triggerType = TriggerType.ScavengeStarted;
            var eventWithTriggerList = GetEventsWithTriggerType(triggerType);

            int eventsWihTriggerListCount = eventWithTriggerList.Count;
            for (int i = eventsWihTriggerListCount - 1; i >= 0; --i)
            {
                TriggerEvent trigger =
                    eventWithTriggerList[i].triggers.Find(x => x.triggerType == triggerType);

                if (trigger)
                {
                    if (trigger.progressToInvoke == 0 || trigger.progressToInvoke > progress)
                    {
                        eventWithTriggerList.RemoveAt(i);
                    }
                }
            }

            TryRunEventsWithTriggerChance(triggerType, building, eventWithTriggerList);
        }

        /// <summary>
        /// Starts at most one event per call. The steps run in order: drop marked buildings, roll
        /// one shared chance, drop triggers whose chance is below the roll, apply POI-group
        /// filters, then pick a random survivor. It removes entries from the caller's list, which
        /// is usually the shared scratch list.
        /// </summary>
        public void TryRunEventsWithTriggerChance(TriggerType triggerType, object objectRelated,
            System.Collections.Generic.List<EventDraft> eventsList)
        {
            if (eventsList.Count == 0)
            {
                return;
            }

            // The cast is null for anything that is not a Building, so other objects skip the
            // marker and POI filters.
            if (objectRelated as Building)
            {
                Building building = objectRelated as Building;

                int listCount = eventsList.Count;
                for (int i = listCount - 1; i >= 0; --i)
                {
                    TriggerEvent trigger =
                        eventsList[i].triggers.Find(x => x.triggerType == triggerType);

                    // Drops triggers that refuse a building already carrying any marker.
                    if (_markersController.IsBuildingHasMarker(building) &&
                        trigger && trigger.notMarkedByDifferentMarker)
                    {
                        eventsList.RemoveAt(i);
                    }
                }
            }

            // One roll serves all triggers. With a roll of 0.4, a chanceToStart of 0.3 is dropped
            // and 0.5 stays. A chance of 1 is never dropped, because the float range tops out at 1
            // inclusive.
            var chanceValue = UnityEngine.Random.Range(0f, 1f);

            int eventsListCount = eventsList.Count;
            for (int i = eventsListCount - 1; i >= 0; --i)
            {
                TriggerEvent trigger =
                    eventsList[i].triggers.Find(x => x.triggerType == triggerType);

                if (trigger.chanceToStart < chanceValue)
                {
                    eventsList.RemoveAt(i);
                }
                else if (objectRelated as Building)
                {
                    var building = objectRelated as Building;

                    // An empty specificPoiGroup means no filter. The value "NO", in any letter
                    // case, requires a building without any POI group. Any other value requires
                    // the building to contain that group.
                    if (!string.IsNullOrEmpty(trigger.specificPoiGroup))
                    {
                        if (trigger.specificPoiGroup.Equals("NO", StringComparison.OrdinalIgnoreCase))
                        {
                            if (building.HasAnyPoiGroup())
                            {
                                eventsList.RemoveAt(i);
                            }
                        }
                        else if (!building.ContainsPoiGroup(trigger.specificPoiGroup))
                        {
                            eventsList.RemoveAt(i);
                        }
                    }
                }
            }

            if (eventsList.Count == 0)
            {
                return;
            }

            // The integer overload excludes the upper bound, so the index lies between 0 and Count
            // minus 1.
            var randomIndex = UnityEngine.Random.Range(0, eventsList.Count);

            //Получить ивент из оставшихся рандомом
            EventDraft eventWithTrigger = eventsList[randomIndex];
            TriggerEvent trig = eventWithTrigger.triggers.Find(x => x.triggerType == triggerType);

            RunEventByTrigger(eventWithTrigger, trig, objectRelated);
        }
        
        /// <summary>
        /// Hides, rather than destroys, the existing marker with the trigger's marker id, and only
        /// when the trigger sets that flag.
        /// </summary>
        private void DestroyPreviousMarkerWithSameId(TriggerEvent triggerSettings)
        {
            if (triggerSettings.destroyPreviousMarkerWithSameId)
            {
                EventMarker marker = _markersController.GetMarkerById(triggerSettings.markerId);

                if (marker)
                {
                    marker.Hide();
                }
            }
        }

        /// <summary>
        /// Inside the listed drafts, each trigger is matched on marker id alone, not on trigger
        /// type, and no marker object is passed.
        /// </summary>
        public void PlayerGroupArrivedToMarkerId(string markerId)
        {
            System.Collections.Generic.List<EventDraft> eventsWithTrigger =
                GetEventsWithTriggerType(TriggerType.SquadArrivedToMarker);
            foreach (EventDraft eventDraft in eventsWithTrigger)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.markerId == markerId)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, null);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every stockroom resource update, and space left is re-read for each trigger.
        /// With 40 units left, a trigger whose minSpace is 50 fires, and it keeps firing on later
        /// updates while space stays below 50.
        /// </summary>
        private void CheckLeftSpaceInStorage()
        {
            System.Collections.Generic.List<EventDraft> eventsWithTrigger =
                GetEventsWithTriggerType(TriggerType.RunningOutStorageSpace);
            foreach (EventDraft eventDraft in eventsWithTrigger)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (_eventsSystemController.StockroomsController.GetSpaceLeft() < triggerEvent.minSpace)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, null);
                    }
                }
            }
        }

        /// <summary>
        /// Only infected groups that become visible count as spotted hordes.
        /// </summary>
        private void GroupBecameVisible(GroupBecameViableSignal signal)
        {
            if (signal.Group.Fraction == Fraction.Infected)
            {
                SpottedHorde(signal.Group);
            }
        }

        private void SpottedHorde(IGroup group)
        {
            System.Collections.Generic.List<EventDraft> eventsWithTrigger =
                GetEventsWithTriggerType(TriggerType.HordeSpotted);
            foreach (EventDraft eventDraft in eventsWithTrigger)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    // Compares the trigger's hordeType to the asset name of the group's draft.
                    if (triggerEvent.hordeType == group.Draft.name)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, group);
                    }
                }
            }
        }

        /// <summary>
        /// Fires triggers whose resource id equals the found crate's resource, and places any
        /// marker on the building.
        /// </summary>
        private void OnResourceFoundInBuilding(Building building, ResourceCrate resourceCrate)
        {
            System.Collections.Generic.List<EventDraft> eventsWithTrigger =
                GetEventsWithTriggerType(TriggerType.ResourceFound);
            foreach (EventDraft eventDraft in eventsWithTrigger)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.resourceIdToFind == resourceCrate.ResourceID)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, building);
                    }
                }
            }
        }

        /// <summary>
        /// Reused between calls and passed by ref, so the cost method fills it and may replace it.
        /// </summary>
        private System.Collections.Generic.Dictionary<ResourceID, int> _buildCostResult = new();

        /// <summary>
        /// Computes the building's cost under the current adapt draft at a multiplier of 1. A
        /// trigger with no resource id fires unconditionally. Otherwise the resource must appear in
        /// the cost and its amount must pass the numerical condition; for example, a condition of
        /// more than 100 wood fires when the cost is 150 wood. A resource absent from the cost
        /// never fires.
        /// </summary>
        private void HandleStartFullAdaptBigBuilding(Building building)
        {
            _buildCostResult.Clear();
            building.GetBuildingCostForDraft(_adaptController.CurrentDraft, ref _buildCostResult, 1f);

            TriggerType triggerType = TriggerType.FullAdaptBigBuilding;
            System.Collections.Generic.List<EventDraft> events = GetEventsWithTriggerType(triggerType);
            foreach (EventDraft eventDraft in events)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.triggerType == triggerType)
                    {
                        var successConditionMet = false;
                        if (triggerEvent.resourceIdToFind != ResourceID.None)
                        {
                            foreach (var keyValuePair in _buildCostResult)
                            {
                                if (keyValuePair.Key == triggerEvent.resourceIdToFind)
                                {
                                    successConditionMet = EventDraft.CheckNumericValue(
                                        triggerEvent.numericalCondition.numericValue,
                                        triggerEvent.numericalCondition.mathSign,
                                        keyValuePair.Value);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            successConditionMet = true;
                        }

                        if (successConditionMet)
                        {
                            RunEventByTrigger(eventDraft, triggerEvent, building);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Both the trigger type and the marker target come from the signal, and the signal itself
        /// is the invoker handed to each success condition.
        /// </summary>
        private void RunTriggerBySignal(EventTriggerSignal signal)
        {
            System.Collections.Generic.List<EventDraft> events = GetEventsWithTriggerType(signal.TriggerType);
            foreach (EventDraft eventDraft in events)
            {
                // Only the event's triggers of the signal's type run, each gated by its own
                // success condition against the signal.
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.triggerType == signal.TriggerType)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, signal.ObjectRelatedToMarker, signal);
                    }
                }
            }
        }

        /// <summary>
        /// The enterable from the signal becomes the marker target, and the signal is the invoker
        /// for success conditions.
        /// </summary>
        private void CharacterInsideUpdate(CharacterInsideUpdatedSignal signal)
        {
            System.Collections.Generic.List<EventDraft> events =
                GetEventsWithTriggerType(TriggerType.CharactersInsideUpdated);
            foreach (EventDraft eventDraft in events)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.triggerType == TriggerType.CharactersInsideUpdated)
                    {
                        RunEventByTrigger(eventDraft, triggerEvent, signal.Enterable, signal);
                    }
                }
            }
        }

        private void OnImmigrantsGroupConverted(ImmigrantsGroupConvertedSignal obj)
        {
            // The trigger type is carried by the signal, and no marker target is given.
            CheckEventTrigger(obj.TriggerType, null);
        }

        /// <summary>
        /// A zero weatherRange tests only the new weather state. Otherwise the range is read as a
        /// forecast window relative to the current state, from index current plus x up to, but not
        /// including, current plus y. Each trigger fires at most once per change, on the first
        /// state in the window that it accepts.
        /// </summary>
        private void OnWeatherChanged(WeatherState currentWeatherState)
        {
            TriggerType triggerType = TriggerType.WeatherChanged;
            System.Collections.Generic.List<EventDraft> weatherChangedEvents = GetEventsWithTriggerType(triggerType);
            foreach (EventDraft eventDraft in weatherChangedEvents)
            {
                foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                {
                    if (triggerEvent.triggerType == triggerType)
                    {
                        if (triggerEvent.weatherTriggerDetails.weatherRange == Vector2Int.zero)
                        {
                            if (triggerEvent.weatherTriggerDetails.CanInvoke(currentWeatherState))
                            {
                                RunEventByTrigger(eventDraft, triggerEvent, null);
                            }
                        }
                        else
                        {
                            // FindIndex gives -1 when the state is not in the forecast. With a
                            // range of (1,3) the window then covers indices 0 and 1 instead of
                            // current+1 and current+2; for example, current index 2 gives indices
                            // 3 and 4.
                            int currentStateIndex = _weatherController.Forecast.FindIndex(x => x.Equals(currentWeatherState));
                            var from = triggerEvent.weatherTriggerDetails.weatherRange.x;
                            var to = triggerEvent.weatherTriggerDetails.weatherRange.y;
                            
                            _weatherList.Clear();

                            // Windows with a negative start or a non-positive end are ignored, so
                            // such triggers never fire.
                            if (from >= 0 && to > 0)
                            {
                                int startIndexForFutureEvent = currentStateIndex + from;
                                int endIndexToCheckFutureEvent = currentStateIndex + to;

                                for (int i = startIndexForFutureEvent; i < endIndexToCheckFutureEvent; i++)
                                {
                                    
                                    // Window slots that fall outside the forecast are skipped, so
                                    // a window near the end of the forecast just holds fewer
                                    // states.
                                    if (i >= 0 && i < _weatherController.Forecast.Count)
                                    {
                                        _weatherList.Add(_weatherController.Forecast[i]);    
                                    }
                                }

                                foreach (var weather in _weatherList)
                                {
                                    if (triggerEvent.weatherTriggerDetails.CanInvoke(weather))
                                    {
                                        RunEventByTrigger(eventDraft, triggerEvent, null);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scratch list of forecast states for the window being checked; it is cleared for each
        /// trigger.
        /// </summary>
        private readonly System.Collections.Generic.List<WeatherState> _weatherList = new();

        /// <summary>
        /// Groups that are missing or have no characters fire nothing. A player group also fires
        /// PlayerGroupHpChanged without any id check. Every group, player groups included, then
        /// tries GroupHpChanged, which needs a matching id.
        /// </summary>
        private void OnGroupHpChanged(Group group)
        {
            if (!group || group.Characters is not { Count: > 0 })
            {
                return;
            }
            
            if (group.Fraction == Fraction.Player)
            {
                TryRunTriggerGroupHpChanged(group, TriggerType.PlayerGroupHpChanged, false);
            }
            
            TryRunTriggerGroupHpChanged(group, TriggerType.GroupHpChanged, true);
        }

        /// <summary>
        /// The average hp is computed once and compared against each trigger's numerical condition.
        /// Every trigger on the listed drafts is checked, whatever its type. With checkGroupId set,
        /// an empty groupId never matches, unlike GroupIsDead, where an empty id matches any group.
        /// </summary>
        private void TryRunTriggerGroupHpChanged(Group group, TriggerType triggerType, bool checkGroupId)
        {
            System.Collections.Generic.List<EventDraft> eventsWithTrigger = GetEventsWithTriggerType(triggerType);

            if (eventsWithTrigger.Count == 0)
            {
                return;
            }

            var averageHp = group.GetAverageHp();

            for (int eventDraftIndex = 0; eventDraftIndex < eventsWithTrigger.Count; eventDraftIndex++)
            {
                EventDraft eventDraft = eventsWithTrigger[eventDraftIndex];

                for (int triggerIndex = 0; triggerIndex < eventDraft.triggers.Count; triggerIndex++)
                {
                    TriggerEvent triggerEvent = eventDraft.triggers[triggerIndex];

                    var groupId = triggerEvent.groupId;

                    if (!checkGroupId || (!string.IsNullOrEmpty(groupId) && group.HasId(groupId)))
                    {
                        if (EventDraft.CheckNumericValue(triggerEvent.numericalCondition.numericValue,
                                triggerEvent.numericalCondition.mathSign, averageHp))
                        {
                            RunEventByTrigger(eventDraft, triggerEvent, group);
                        }
                    }
                }
            }
        }

        private void OnAntennaCreated(Tower obj)
        {
            CheckEventTrigger(TriggerType.OnAntennaCreated, obj);
        }

        /// <summary>
        /// Only a child whose age is -1 fires ChildBorn; other new citizens fire nothing.
        /// </summary>
        private void OnCitizenAdded(Character newCitizen)
        {
            if (newCitizen.IsChild)
            {
                if (newCitizen.CharacterInfo.Age == -1)
                {
                    CheckEventTrigger(TriggerType.ChildBorn, null);
                }
            }
        }

        /// <summary>
        /// Characters outside a group fire nothing. Each trigger must then pass four checks in
        /// order: a fraction match, a subtraction reason match, an optional hp-state condition and
        /// an optional condition on the subtracted amount. The character becomes the marker target,
        /// and the signal is the invoker.
        /// </summary>
        private void OnCharacterHpSubtracted(CharacterHpSubtractedSignal signal)
        {
            if (!signal.Character.IsInGroup)
            {
                return;
            }

            Fraction characterGroupFraction = signal.Character.Group.Fraction;

            System.Collections.Generic.List<EventDraft> eventsWithTrigger =
                GetEventsWithTriggerType(TriggerType.CharacterHpLoss);
            foreach (EventDraft eventDraft in eventsWithTrigger)
            {
                foreach (TriggerEvent trigger in eventDraft.triggers)
                {
                    CharacterHpLossTriggerDetails details = trigger.characterHpLossTriggerDetails;

                    if (details.groupFraction != characterGroupFraction)
                    {
                        continue;
                    }

                    if (details.subtractionReason != signal.HpSubtractData.subtractionReason)
                    {
                        continue;
                    }

                    // The two numeric checks only apply when their flags are set, so with both
                    // flags off any loss with the right fraction and reason fires.
                    if (details.checkHpState)
                    {
                        if (!EventDraft.CheckNumericValue(details.hpStateCondition.numericValue,
                                details.hpStateCondition.mathSign, signal.HpSubtractData.hpState))
                        {
                            continue;
                        }
                    }

                    if (details.checkValue)
                    {
                        if (!EventDraft.CheckNumericValue(details.changeValueCondition.numericValue,
                                details.changeValueCondition.mathSign, signal.HpSubtractData.value))
                        {
                            continue;
                        }
                    }

                    RunEventByTrigger(eventDraft, trigger, signal.Character, signal);
                }
            }
        }

        /// <summary>
        /// Only markers assigned to this tile's coordinates take part. Every object the markers
        /// controller holds is read as an EventMarker. For each such marker, triggers carrying its
        /// marker id fire once the tile's scavenge progress reaches their threshold.
        /// </summary>
        private void OnExpeditionTileScavengeUpdate(ExpeditionTilerTile expeditionTile)
        {
            foreach (EventMarker marker in (System.Collections.Generic.IEnumerable<ISearchableObject>)_markersController.Objects)
            {
                if (!marker.AssignedExpeditionTileCoords.Equals(expeditionTile.Coords))
                {
                    continue;
                }
                    

                // The search runs again for each matching marker, because the result is the shared
                // scratch list.
                System.Collections.Generic.List<EventDraft> eventsWithTrigger = GetEventsWithTriggerType(TriggerType.ScavengingSpecificExpeditionTile);

                foreach (EventDraft eventDraft in eventsWithTrigger)
                {
                    foreach (TriggerEvent triggerEvent in eventDraft.triggers)
                    {
                        if (!marker.HasId(triggerEvent.markerId))
                        {
                            continue;
                        }
                        
                        // The check is at-or-above, so a threshold of 0 fires on every update, and
                        // any reached threshold fires again on each later update.
                        if (expeditionTile.ScavengeWork.GetProgress() >= triggerEvent.progressToInvoke)
                        {
                            RunEventByTrigger(eventDraft, triggerEvent, expeditionTile);
                        }
                    }
                }
            }
            
        }
    }

    /// <summary>
    /// Maps string ids to serialized group info. The indexer throws for an unknown key, and the
    /// read-only view exposes the same dictionary, not a copy.
    /// </summary>
    [UsedImplicitly]
    public class EventsGroupsInfoContainer
    {
        private System.Collections.Generic.Dictionary<string, GroupSerializedInfo> _groupSerializedInfos = new();

        public GroupSerializedInfo this[string key] => _groupSerializedInfos[key];

        public System.Collections.Generic.IReadOnlyDictionary<string, GroupSerializedInfo> GroupSerializedInfos => 
            _groupSerializedInfos;

        /// <summary>
        /// A null or empty id is logged and ignored. A duplicate id makes Dictionary.Add throw, so
        /// each id can be added once.
        /// </summary>
        public void Add(string id, GroupSerializedInfo groupSerializedInfo)
        {
            if (string.IsNullOrEmpty(id))
            {
                Debug.LogError("Invalid id, while adding group data");
                return;
            }

            _groupSerializedInfos.Add(id, groupSerializedInfo);
        }
    }
}
