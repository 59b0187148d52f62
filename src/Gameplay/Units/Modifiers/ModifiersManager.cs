/*
 * Keeps a character's active modifiers in a list, activating each one when it is first added and
 * deactivating it when it is removed. Duplicate adds are ignored, and removing a modifier that is
 * not present does nothing, so Activate and Deactivate stay paired.
 */
using System.Collections.Generic;
using Gameplay.Units.Characters;

namespace Gameplay.Units.Modifiers
{
	public class ModifiersManager
	{
		private readonly Character _character;
		private readonly List<CharacterModifier> _modifiers = new List<CharacterModifier>();

		public ModifiersManager(Character character) => _character = character;

		public void Add(CharacterModifier characterModifier)
		{
			if (_modifiers.Contains(characterModifier))
				return;
			
			_modifiers.Add(characterModifier);
			characterModifier.Activate(_character);
		}

		public void Remove(CharacterModifier characterModifier)
		{
			var contains = _modifiers.Remove(characterModifier);
			if (contains)
				characterModifier.Deactivate(_character);
		}
	}
}
