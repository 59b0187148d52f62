/*
 * Links a character to the building used as its house and keeps both sides matched. Setting House
 * goes through AssignHouse, which takes the character out of the old building, registers it with
 * the new one and writes the building id into CharacterInfo (0 for none). The character's
 * destroyed event clears the house, and Dispose removes that subscription. The references are left
 * out of JSON serialization.
 */
using System;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Gameplay.Units.Player
{
    public class HouseData : IDisposable
    {
        [JsonIgnore, NotNull] private readonly Character _character;

        [CanBeNull]
        [JsonIgnore]
        private Building _house;
        
        [CanBeNull]
        [JsonIgnore]
        public Building House
        {
            get => _house;
            set => AssignHouse(value);
        }

        public HouseData([NotNull] Character character)
        {
            _character = character;
            
            _character.OnCharacterDestroyed += OnCharacterDestroyed;
        }

        public void Dispose()
        {
            _character.OnCharacterDestroyed -= OnCharacterDestroyed;
        }

        private void OnCharacterDestroyed(Character obj)
        {
            AssignHouse(null);
        }

        /// <summary>
        /// Returns at once when the building is the same one, so the building isn't asked to remove
        /// and re-add the character.
        /// </summary>
        private void AssignHouse(Building building)
        {
            if (_house == building)
            {
                return;
            }

            if (_house != null)
            {
                _house.RemoveCharacterFromHouse(_character);
            }

            _house = building;

            if (_house != null)
            {
                _house.AssignBuildingAsHouse(_character);
                SetHouseId(_house.RawBuilding.Data.Id);
            }
            else
            {
                SetHouseId(0);
            }
        }

        /// <summary>
        /// True only when the character is inside a building and that building is its assigned
        /// house.
        /// </summary>
        public bool IsInsideHouse()
        {
            return _character.IsInsideBuilding() && (Building)_character.Enterable == _house;
        }
        
        public void SetHouseId(long id)
        {
            _character.CharacterInfo.HouseId = id;
        }
    }
}
