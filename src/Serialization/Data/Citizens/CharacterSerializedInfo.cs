/*
 * Snapshot of one character for saving: its position, a clone of its character info and, for the
 * concrete Character type, its items and any carried resource. The parameterless constructor lets
 * the JSON reader create an empty instance; the private character reference is not written.
 */
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player;
using Gameplay.Units.Virtual;
using Newtonsoft.Json;
using UnityEngine;
using static Gameplay.GameResources.Resource;

namespace Serialization.Data.Citizens
{
    public class CharacterSerializedInfo
    {
        private readonly ICharacter _character;

        [JsonProperty]
        public Controllers.CharacterLogic.CharacterInfo CharacterInfo { get; private set; }

        [JsonProperty]
        public Vector3 Position { get; private set; }

        [JsonProperty]
        public Resource.SerializedData ResourceInHand { get; private set; }

        public CharacterSerializedInfo()
        {
        }

        public CharacterSerializedInfo(ICharacter character)
        {
            _character = character;
            Position = _character.Position;
            Save();
        }

        private void Save()
        {
            CharacterInfo = _character.CharacterInfo.Clone();

            // Other ICharacter implementations keep only the cloned info and the position.
            if (_character is Character character)
            {
                CharacterInfo.ItemsInfo = character.ItemsContainer.GetInfo();
                SerializeResourceInHandModule(character.ResourceInHandModule);
            }
        }

        private void SerializeResourceInHandModule(ResourceInHandModule resourceInHandModule)
        {
            // ResourceInHand stays null when nothing is carried.
            if (!resourceInHandModule.HaveResource())
                return;

            ResourceInHand = resourceInHandModule.Resource.Serialize();
        }
    }
}
