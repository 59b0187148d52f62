/*
 * Default enter and exit rules for an enterable: a call is ignored when the character is already
 * inside (for Enter) or not inside (for Exit), otherwise the character moves immediately.
 */
using System.Linq;
using Gameplay.Units.Virtual;

namespace Gameplay.Core.EnterableSystem.EnterExitStrategies
{
	public class EnterExitStrategy
	{
		private readonly IEnterable _enterable;

		public EnterExitStrategy(IEnterable enterable)
		{
			_enterable = enterable;
		}

		public virtual void Enter(ICharacter character)
		{
			if (_enterable.CharactersInside.Contains(character)) return;

			character.EnteredEnterableImmediately(_enterable);
		}

		public virtual void Exit(ICharacter character)
		{
			if (!_enterable.CharactersInside.Contains(character)) return;

			character.ExitEnterableImmediately();
		}
	}
}
