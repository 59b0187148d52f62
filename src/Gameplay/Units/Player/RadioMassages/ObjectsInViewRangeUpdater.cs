/*
 * Keeps a list of objects of type T that lie in a square around a group's position and announces
 * each change. The constructor queries the finder once right away. After that, CustomUpdate counts
 * down gameplay time and, each time the interval runs out, queries again only if the group has
 * moved far enough since the last check. Listeners receive the previous list and the new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Core.EnterableSystem;
using Gameplay.ObjectFinder;
using Gameplay.Units.Characters;
using Gameplay.Units.IndividualAI.Controls;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Gameplay.Units.Interfaces;

namespace Gameplay.Units.Player.RadioMassages
{
    public class ObjectsInViewRangeUpdater<T> : Controllers.IUpdatable where T: class
    {
        public event Action<List<T>, List<T>> OnGroupsInViewRangeUpdated;
        
        public List<T> ObjectsInViewRange
        {
            get => _objectsInViewRange;
            private set => _objectsInViewRange = value;
        }
        
        private readonly IObjectFinder<T> _objectFinder;
        private readonly Group _group;
        private readonly float _interval;
        private Vector3 _lastPosition;
        private float _currentInterval;
        private Rect _viewRange;
        private List<T> _objectsInViewRange;

        public ObjectsInViewRangeUpdater(Group mainGroup, IObjectFinder<T> objectFinder, float refreshInterval)
        {
            _group = mainGroup;
            _interval = refreshInterval;
            _objectFinder = objectFinder;
            _currentInterval = _interval;
            Refresh();
        }

        public void CustomUpdate()
        {
            _currentInterval -= Controllers.Time.TimeController.GameplayDeltaTime;

            if (_currentInterval > 0)
                return;

            _currentInterval = _interval;

            // A squared distance under 10 means a move shorter than about 3.16 units. The timer
            // has already been reset, so a group standing still is checked again only after
            // another full interval.
            if ((_group.Position - _lastPosition).sqrMagnitude < 10)
                return;
            
            _lastPosition = _group.Position;
            Refresh();
        }

        private void Refresh()
        {
            _viewRange = _group.Position.ToVector2XZ().FromPosition(_group.GetViewRange() * 2f);
            var newGroups = _objectFinder.GetObjectsIn(_viewRange);
            
            // A null answer keeps the previous list and raises no event.
            if (newGroups == null)
                return;
            
            var result = newGroups is List<T> list ? list : newGroups.ToList();
            
            // ObjectsInViewRange still holds the old list while listeners run.
            OnGroupsInViewRangeUpdated?.Invoke(ObjectsInViewRange, result);
            ObjectsInViewRange = result;
        }
    }
}
