/*
 * Finds searchable objects that satisfy a search specification and reports them to a result list,
 * a callback, or both. Find clears its buffers and picks the object pool for the SearchType. It
 * then either ranks matches by squared distance to an anchor found by a nested search, or selects
 * the first match, a random match or all matches. Every candidate passes through MatchConditions,
 * which checks interactable drafts, then reflection conditions, then the enum filters. The match
 * and distance buffers are instance fields reused by every search, so their contents last only
 * until the next Find.
 */
using System;
using System.Collections.Generic;
using EventsSystem;
using EventsSystem.EventMethods;
using EventsSystem.EventMethods.Attributes;
using Gameplay.Buildings;
using Gameplay.ObjectsSearching.Conditions;
using Gameplay.Units.Enemy;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.ObjectsSearching
{
    [UsedImplicitly]
    public sealed class ObjectsFinder
    {
        /// <summary>
        /// These pools serve search types that have no dedicated branch in GetObjects, keyed by
        /// each container's SearchType.
        /// </summary>
        private readonly Dictionary<SearchType, IObjectsContainer> _containers = new();
        private readonly List<ISearchableObject> _matchingObjects = new();
        private readonly List<ISearchableObject> _objectsByDistanceResult = new();
        private readonly List<ISearchableObject> _objectInsideMarker = new();
        /// <summary>
        /// This argument array is reused for every cached condition call: slot 0 takes the
        /// parameter list and slot 1 takes the bool that the method writes its verdict into.
        /// </summary>
        private readonly object[] _paramBuffer = new object[2];
        private readonly EventMethod.WrappedBool _wrappedBool = new EventMethod.WrappedBool();

        
        
        /// <summary>
        /// Holds the container object types, plus ISearchableObject itself as the general case.
        /// </summary>
        public readonly HashSet<Type> SearchableTypes = new HashSet<Type>();
        [Inject] private MarkersController _markersController;
        [Inject] private Units.SquadsController _squadsController;
        [Inject] private GroupsController _groupsController;
        [Inject] private Controllers.BuildingsController _buildingsController;
        

        public ObjectsFinder(IObjectsContainer[] containers)
        {
            
            foreach (var container in containers)
            {
                // Dictionary.Add throws if two containers share a SearchType, so each SearchType
                // may have only one container.
                _containers.Add(container.SearchType, container);
                SearchableTypes.Add(container.ContainerObjectType);
            }
            SearchableTypes.Add(typeof(ISearchableObject));
        }

        public Units.Group GetGroupById(string id)
        {
            // Groups are checked before squads, so if both hold the id the group wins. The method
            // returns null when neither holds it.
            foreach (var group in _groupsController.Groups)
            {
                if (group.HasId(id)) 
                    return group;
            }
            
            foreach (var squad in _squadsController.Squads)
            {
                if (squad.HasId(id))
                    return squad;
            }
            
            return null;
        }
        
        public void Find(
            ObjectsSearchSpecification objectsSearchSpecification,
            List<ISearchableObject> result)
        {
            // Forwards the distance settings of the full specification; result is cleared and then
            // filled in place.
            Find(objectsSearchSpecification.SearchSpecification, objectsSearchSpecification.DistanceCompereOption, objectsSearchSpecification.ObjectsToCompereDistance, result);
        }

        public void Find(
            BaseObjectSearchSpecification searchSpecification,
            List<ISearchableObject> result)
        {
            // A plain specification has no anchor, so the Closest option is never applied and
            // selection falls to SelectOption.
            Find(searchSpecification, DistanceCompereOption.Closest, null, result);
        }

        private void Find(BaseObjectSearchSpecification searchSpecification, DistanceCompereOption distanceCompereOption,
            BaseObjectSearchSpecification[] objectsToCompereByDistance, List<ISearchableObject> result)
        {
            Find(searchSpecification, distanceCompereOption, objectsToCompereByDistance, null, result);
        }
        
        public void Find(
            ObjectsSearchSpecification objectsSearchSpecification,
            [CanBeNull] Action<ISearchableObject> onFoundAction)
        {
            Find(objectsSearchSpecification.SearchSpecification, objectsSearchSpecification.DistanceCompereOption, objectsSearchSpecification.ObjectsToCompereDistance, onFoundAction, null);
        }

        public void Find(
            BaseObjectSearchSpecification searchSpecification,
            [CanBeNull] Action<ISearchableObject> onFoundAction)
        {
            Find(searchSpecification, DistanceCompereOption.Closest, null, onFoundAction, null);
        }

        private void Find(BaseObjectSearchSpecification searchSpecification, DistanceCompereOption distanceCompereOption,
            BaseObjectSearchSpecification[] objectsToCompereDistance, [CanBeNull] Action<ISearchableObject> onFoundAction,
            List<ISearchableObject> result)
        {
            // result is cleared first, so it holds only this search's matches. The buffers below
            // are cleared because every call shares them.
            result?.Clear();
            _matchingObjects.Clear();
            _objectsByDistanceResult.Clear();
            // The pooled list receives the search types that are gathered on demand. The finally
            // block returns it to the pool, even on an early return or an exception.
            var searchableObjects = ListPool<ISearchableObject>.Instance.Spawn();
            try
            {
                // objects may be the pooled buffer itself, so it is valid only inside this try
                // block.
                var objects = GetObjects(searchSpecification.SearchType, searchableObjects);

                if (!objectsToCompereDistance.IsNullOrEmpty())
                {
                    // Only the first anchor specification is used. A nested Find resolves it with
                    // its own SelectOption into the distance buffer.
                    Find(objectsToCompereDistance[0], _objectsByDistanceResult);

                    // If no anchor is found, the search reports nothing, either to result or to
                    // the callback.
                    if (_objectsByDistanceResult.Count == 0)
                        return;

                    // Only the first anchor match is measured from. For example, an anchor
                    // specification with SelectOption.All still uses only its first hit.
                    ISearchableObject compereTo = _objectsByDistanceResult[0];

                    // An option other than Closest or Farthest reports nothing.
                    switch (distanceCompereOption)
                    {
                        case DistanceCompereOption.Closest:
                            FindClosest(objects, compereTo, searchSpecification, onFoundAction, result);
                            break;
                        case DistanceCompereOption.Farthest:
                            FindFarthest(objects, compereTo, searchSpecification, onFoundAction, result);
                            break;
                    }
                }
                else
                {
                    FindBySelectOption(objects, searchSpecification, onFoundAction, result);
                }
            }
            finally
            {
                ListPool<ISearchableObject>.Instance.Despawn(searchableObjects);
            }
        }

        private IReadOnlyList<ISearchableObject> GetObjects(SearchType searchType, List<ISearchableObject> buffer)
        {
            // Squad-range searches are computed into the pooled buffer, while the other kinds
            // return a controller's live list directly.
            switch (searchType)
            {
                case SearchType.BuildingInSquadRange:
                    _squadsController.GetBuildingsInSquadsRange(buffer);
                    return buffer;
                case SearchType.AdaptedBuilding:
                    return _buildingsController.AdaptedBuildings;
                case SearchType.EventMarker:
                    return _markersController.Objects;
                case SearchType.Squad:
                    return _squadsController.Squads;
                case SearchType.DetectableObjectsInSquadRange:
                    _squadsController.GetDetectableObjectsInSquadsRange(buffer);
                    return buffer;
                default:
                    // A SearchType with no branch and no registered container yields null.
                    if (!_containers.TryGetValue(searchType, out var container))
                        return null;

                    return container.Objects;
            }
        }


        private void FindClosest(IReadOnlyCollection<ISearchableObject> objects, ISearchableObject to,
            BaseObjectSearchSpecification searchSpecification, [CanBeNull] Action<ISearchableObject> onFoundAction,
            List<ISearchableObject> result)
        {
            ISearchableObject foundObject = null;
            // Squared distances are compared because their ordering matches the ordering of true
            // distances, and this avoids a square root.
            var minDistance = float.MaxValue;

            foreach (var searchableObject in objects)
            {
                if (!MatchConditions(searchableObject, searchSpecification))
                    continue;

                var distance = (searchableObject.Position - to.Position).sqrMagnitude;
                // Strict less-than keeps the earliest of equally close matches. For example, if
                // two objects are both at squared distance 9, the one listed first wins.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    foundObject = searchableObject;
                }
            }

            // Nothing is reported when no object matched.
            if (!foundObject.IsNull())
            {
                result?.Add(foundObject);
                onFoundAction?.Invoke(foundObject);
            }
        }

        private void FindFarthest(IReadOnlyCollection<ISearchableObject> objects, ISearchableObject to,
            BaseObjectSearchSpecification searchSpecification, [CanBeNull] Action<ISearchableObject> onFoundAction,
            List<ISearchableObject> result)
        {
            ISearchableObject foundObject = null;
            // Squared distances are never negative, so the first matching object always replaces
            // this starting value.
            var maxDistance = float.MinValue;

            foreach (var searchableObject in objects)
            {
                if (!MatchConditions(searchableObject, searchSpecification))
                    continue;

                var distance = (searchableObject.Position - to.Position).sqrMagnitude;
                // Ties here also keep the earlier object.
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    foundObject = searchableObject;
                }
            }

            if (!foundObject.IsNull())
            {
                result?.Add(foundObject);
                onFoundAction?.Invoke(foundObject);
            }
        }

        /// <summary>
        /// SelectOption.First reports only the first match and stops the loop.
        /// </summary>
        private void FindBySelectOption(IReadOnlyList<ISearchableObject> objects, BaseObjectSearchSpecification searchSpecification, [CanBeNull] Action<ISearchableObject> onFoundAction, List<ISearchableObject> result)
        {
            for (var i = 0; i < objects.Count; i++)
            {
                var searchableObject = objects[i];
                if (!MatchConditions(searchableObject, searchSpecification))
                    continue;
                
                // The option is read for each matching object, but First returns at once, so with
                // First only one object is ever reported.
                switch (searchSpecification.SelectOption)
                {
                    case SelectOption.First:
                        result?.Add(searchableObject);
                        onFoundAction?.Invoke(searchableObject);
                        return;
                    case SelectOption.Random:
                        // Random collects every match and picks one after the loop, so every
                        // candidate can be chosen.
                        _matchingObjects.Add(searchableObject);
                        break;
                    case SelectOption.All:
                        result?.Add(searchableObject);
                        onFoundAction?.Invoke(searchableObject);
                        break;
                    default:
                        // An unknown option throws only once an object matches; if nothing
                        // matches, the loop ends quietly.
                        throw new ArgumentOutOfRangeException();
                }
            }

            // If nothing matched, Random reports nothing.
            if (searchSpecification.SelectOption == SelectOption.Random && _matchingObjects.Count > 0)
            {
                var searchableObject = _matchingObjects.GetReadOnlyRandom();
                result?.Add(searchableObject);
                onFoundAction?.Invoke(searchableObject);
            }
        }

        private bool MatchConditions(ISearchableObject obj, BaseObjectSearchSpecification searchSpecification)
        {
            // Buildings with a non-interactable draft are excluded before any condition is
            // evaluated. A building whose Draft is null passes this check.
            if (obj is Building { Draft: { IsInteractable: false } })
                return false;
            
            var conditions = searchSpecification.SearchConditions;
            
            // Reflection conditions run first, and they must all pass even when the enum filter
            // list is empty.
            if (!TestReflectionConditions(searchSpecification.Conditions, obj))
                return false;
            
            if (conditions.IsNullOrEmpty())
                return true;

            // All listed filters are combined with AND, and the first one that fails returns
            // false.
            foreach (var condition in conditions)
            {
                switch (condition)
                {
                    case SearchConditions.SpecificId:
                        if (!obj.HasId(searchSpecification.ID))
                            return false;
                        break;
                    case SearchConditions.SpecificType:
                        // Type is compared with ordinal string equality, so the match is exact and
                        // case-sensitive.
                        if (obj.Type != searchSpecification.Type)
                            return false;
                        break;
                    case SearchConditions.SpecificFraction:
                        if (!Conditions.SearchConditions.IsFraction(obj, searchSpecification.Fraction))
                            return false;
                        break;
                    case SearchConditions.IsAbandon:
                        if (!Conditions.SearchConditions.IsAbandon(obj))
                            return false;
                        break;
                    case SearchConditions.IsAdapted:
                        if (!Conditions.SearchConditions.IsAdapted(obj))
                            return false;
                        break;
                    case SearchConditions.SpecificMarker:
                        // The marker is looked up again for every candidate, and an unknown
                        // MarkerID rejects every object.
                        var marker = _markersController.GetMarkerById(searchSpecification.MarkerID);
                        
                        if (marker == null)
                            return false;
                        
                        var containsObject = false;
                        // The marker's contents go into a shared buffer, and each entry is
                        // compared with obj by reference.
                        marker.GetSearchableObjects(_objectInsideMarker);
                        foreach (var searchableObject in _objectInsideMarker)
                        {
                            if (searchableObject == obj)
                            {
                                containsObject = true;
                                break;
                            }
                        }
                        
                        if (!containsObject)
                            return false;
                        break;
                    case SearchConditions.SpecificState:
                        if (!Conditions.SearchConditions.IsInState(obj, searchSpecification.StateType))
                            return false;
                        break;
                    case SearchConditions.ContainsPoiGroup:
                        if (!Conditions.SearchConditions.HasPoiGroup(obj, searchSpecification.PoiGroup))
                            return false;
                        break;
                    case SearchConditions.ScavengeNotStarted:
                        // Only buildings with no scavenge work assigned pass, and every other kind
                        // of object fails.
                        if (!(obj is Building building))
                            return false;
                        
                        if (building.ScavengeWork != null)
                            return false;
                        break;
                    default:
                        // A filter value without a case throws, which aborts the whole search.
                        throw new ArgumentOutOfRangeException();
                }
            }

            return true;
        }
        
        private bool TestReflectionConditions(EventMethodData[] conditions, ISearchableObject obj)
        {
            if (conditions.IsNullOrEmpty())
            {
                return true;
            }

            for (var i = 0; i < conditions.Length; i++)
            {
                var condition = conditions[i];
                // Conditions are resolved against the runtime type of obj through the shared
                // cache, so the same name can map to different methods on different types.
                var cache = EventMethodsCacheContainer.GetCache(obj.GetType());
                        
                // A name found in the optimized cache is invoked through the cached method. Any
                // other name falls back to plain reflection in TestReflectionCondition.
                if (cache.OptimizedMethodInfo.TryGetValue(condition.Name, out var methodInfo))
                {
                    // The cached parameter objects are overwritten with this condition's values,
                    // matched by parameter name, before each call.
                    var parameters = cache.ParametersMap[condition.Name];
                    for (var j = 0; j < parameters.Length; j++)
                    {
                        parameters[j].Value = condition.GetParameter(parameters[j].Info.Name);
                    }

                    _paramBuffer[0] = parameters;
                    _paramBuffer[1] = _wrappedBool;
                    
                    // The cached method receives the parameter list and the wrapped bool. It
                    // reports its result by setting the bool's Value, which is read right after
                    // the call.
                    methodInfo.Invoke(obj, _paramBuffer);

                    if (!_wrappedBool.Value)
                        return false;
                }
                else if (!TestReflectionCondition(obj, condition))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool TestReflectionCondition(ISearchableObject obj, EventMethodData condition)
        {
            // GetMethod looks up a public method by name, and it throws if the name is overloaded
            // ambiguously.
            var methodInfo = obj.GetType().GetMethod(condition.Name);
            if (methodInfo == null)
            {
                // A missing method is logged but treated as passing, so such a condition filters
                // nothing out.
                UnityEngine.Debug.LogError($"Couldn't find method with name {condition.Name} in type {obj.GetType()}");
                return true;
            }
            if (methodInfo.ReturnType != typeof(bool))
            {
                // A method that does not return bool is also treated as passing, and it is never
                // invoked.
                return true;
            }
                        
            var parameters = methodInfo.GetParameters();
            var convertedConditionParams = new object[parameters.Length];
                        
            for (int idx = 0; idx < parameters.Length; idx++)
            {
                // Each argument is fetched by the parameter's name and converted to the
                // parameter's declared type.
                convertedConditionParams[idx] = condition.GetParameter(parameters[idx].Name).Convert(parameters[idx].ParameterType); 
            }
                        
            // The method's bool return value is the verdict for this condition.
            var conditionValue = (bool)methodInfo.Invoke(obj, convertedConditionParams);
            return conditionValue;
        }
    }
}
