/*
 * Finds a building for a character to shelter in. A living result is reused for 10 gameplay
 * seconds. After that, nearby buildings are sorted by distance and the closest living one is
 * chosen, with the character's house as the fallback.
 */
using UnityEngine;
using Gameplay.Buildings;
using Controllers.Time;

namespace Gameplay.Units.Characters
{
    public class ShelterFinder
    {
        private readonly Character _character;

        private float _lastTimeAskedForShelter;
        private Building _lastShelter;

        public ShelterFinder(Character character)
        {
            _character = character;
        }

        public Building GetShelter()
        {
            // The Unity bool check also treats a destroyed building as missing.
            if (TimeFromLastShelterRequest() < 10f && _lastShelter && !_lastShelter.Health.IsDead())
                return _lastShelter;

            // The timestamp is updated only when a new search runs, so the 10 second window counts
            // from the last search.
            _lastTimeAskedForShelter = TimeController.GameplayTime;

            _character.CollisionDetector.SortBuildingsByDistance(_character.Position);
            var count = _character.CollisionDetector.Buildings.Count;
            for (var i = 0; i < count; i++)
            {
                Building building = _character.CollisionDetector.Buildings[i];
                if (building.Health.IsDead())
                    continue;

                _lastShelter = building;
                return _lastShelter;
            }

            _lastShelter = _character.HouseData.House;
            return _lastShelter;
        }

        private float TimeFromLastShelterRequest()
        {
            return TimeController.GameplayTime - _lastTimeAskedForShelter;
        }
    }
}
