/*
 * Picks a shelter for one group while the weather controller says it is time for infected to hide,
 * and releases it once that time ends. During hiding time, a group without a lair searches for the
 * nearest building or expedition tile that passes CanBeLair. It retries at most once per refresh
 * interval of gameplay time. The Lair property keeps each lair's MarkedAsLairCount matched to the
 * number of groups holding it, and CanBeLair reads that count to respect each building's horde
 * limit. SetGroup has to run before a search, since Find reads the group.
 */
using Controllers.Weather;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Rebuilding.StateMachine.States;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Time = Controllers.Time;

namespace Gameplay.Units.Enemy
{
    public class LairFinder : MonoBehaviour
    {
        [Inject]
        private WeatherController _weatherController;
        
        [SerializeField]
        private float _refreshTime = 1;
        private float _currentRefreshTime = 1;
        private Group _group;
        private float _timeOffsetToEnterLair;
        private float _timeOffsetToExitLair;
        private ILair _lair;

        /// <summary>
        /// Cleared whenever hiding time ends while a lair is held; while an entry is in the set,
        /// CanBeLair rejects it.
        /// </summary>
        public readonly System.Collections.Generic.HashSet<IEnterable> InvalidLairs =
            new System.Collections.Generic.HashSet<IEnterable>();

        public ILair Lair
        {
            get => _lair;
            // Moving from lair A to lair B lowers A's count and raises B's, while setting null
            // only lowers the old lair's count.
            private set
            {
                if (_lair != null)
                {
                    _lair.MarkedAsLairCount--;
                }
                
                if(_lair == value) return;
                
                if(value != null) value.MarkedAsLairCount++;

                _lair = value;
            }
        }

        public void SetGroup(Group group)
        {
            if (_group != null)
            {
                _group.OnEmpty -= OnGroupDied;
            }
            
            _group = group;
            _group.OnEmpty += OnGroupDied;
            // Random offsets, bounded by the draft's values, shift when this group starts and
            // stops hiding compared with other groups using the same draft.
            _timeOffsetToEnterLair = Random.Range(0, _group.Draft.timeLairHourRandomStart);
            _timeOffsetToExitLair = Random.Range(0, _group.Draft.timeLairHourRandomEnd);
        }
        
        private void OnGroupDied(Gameplay.Units.Interfaces.IGroup group)
        {
            if(_lair != null) _lair.MarkedAsLairCount--;
        }

        public void Update()
        {
            // A lair that stops qualifying (ruined, full or marked invalid) is dropped first, so a
            // later search can replace it.
            if (!CanBeLair(_lair)) { Lair = null; }
            
            bool hasLair = _lair != null;

            if (TimeToHide())
            {
                if (hasLair) { return; }
                
                // The timer only runs down while no lair is held. With _refreshTime at 1, a search
                // happens after a little over one second of gameplay time, and Find then resets
                // the timer.
                _currentRefreshTime -= Time.TimeController.GameplayDeltaTime;
                TryFindLair();
                
                return;
            }
            
            if (!hasLair) { return; }
            InvalidLairs.Clear();
            Lair = null;
            // Zeroing the timer means that in the next hiding time, the first frame in which any
            // gameplay time passes pushes it below zero and a search runs at once.
            _currentRefreshTime = 0;
        }
        
        public bool TimeToHide()
        {
            return _weatherController.InfectedTimeToHide(_timeOffsetToEnterLair, _timeOffsetToExitLair);
        }

        private void TryFindLair()
        {
            if (_currentRefreshTime >= 0) { return; }
            Find();
        }

        public void Find()
        {
            // Outside the map's raw bounds, no search is made and the current lair is kept, but
            // the timer still resets.
            if (MapEssentials.Map.RawBound.Contains(_group.transform.position.ToVector2XZ()))
            {
                Lair = _group.CollisionDetector.Buildings.GetClosest(_group.transform.position, CanBeLair);
            }

            _currentRefreshTime = _refreshTime;
        }

        private bool CanBeLair(IEnterable enterable)
        {
            if (enterable == null) { return false; }
            
            // Example of the capacity rule: with MaxHordesInBuilding at 2 and two marks, the
            // building stays valid as this group's current lair but is refused as a new one; with
            // one mark, it passes either way.
            if (enterable is Building building)
            {
                if (building.StateMachine.CurrentState is BuildingRuinedState) { return false; }

                // The current lair stays valid while the hordes marked on it, this one included, do
                // not exceed what the building allows; a new lair needs a free place.
                return _group.CanGoToBuilding(building) && !InvalidLairs.Contains(enterable)
                    && (building == (Building)Lair
                        ? building.MarkedAsLairCount <= building.MaxHordesInBuilding
                        : building.MarkedAsLairCount < building.MaxHordesInBuilding);
            }
            
            // Expedition tiles ignore the horde count and InvalidLairs and depend only on
            // CanGoToTile.
            if(enterable is Expedition.ExpeditionTilerTile tile)
            {
                return tile.CanGoToTile(); 
            }

            return false;
        }
    }
}
