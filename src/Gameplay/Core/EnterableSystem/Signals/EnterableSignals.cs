/*
 * Payloads sent through the SignalBus when a character enters or exits an enterable;
 * EnterableController reads them to keep its set of occupied enterables.
 */
using Gameplay.Units.Virtual;

namespace Gameplay.Core.EnterableSystem.Signals
{
	public readonly struct EnteredEnterableSignal
	{
		public readonly IEnterable Enterable;
		public readonly ICharacter Character;
		
		public EnteredEnterableSignal(IEnterable enterable, ICharacter character)
		{
			Enterable = enterable;
			Character = character;
		}
	}
	
	public readonly struct ExitedEnterableSignal
	{
		public readonly IEnterable Enterable;
		public readonly ICharacter Character;
		
		public ExitedEnterableSignal(IEnterable enterable, ICharacter character)
		{
			Enterable = enterable;
			Character = character;
		}
	}
}
