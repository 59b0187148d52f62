/*
 * Keeps the set of enterables that currently hold characters, fed by enter and exit signals from
 * the SignalBus, and raises events when an enterable joins or leaves that set.
 */
using System;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using Zenject;

namespace Gameplay.Core.EnterableSystem
{
	[UsedImplicitly]
	public class EnterableController
	{
		public event Action<IEnterable> OnEnterableAdded;
		public event Action<IEnterable> OnEnterableRemoved;

		public EnterableController(SignalBus signalBus)
		{
			signalBus.Subscribe<EnteredEnterableSignal>(CharacterEnterEnterable);
			signalBus.Subscribe<ExitedEnterableSignal>(CharacterExitedEnterable);
		}

		public System.Collections.Generic.IEnumerable<IEnterable> Enterables => _enterables;
		private readonly System.Collections.Generic.HashSet<IEnterable> _enterables = new();

		private void CharacterEnterEnterable(EnteredEnterableSignal enterableSignal)
		{
			// Raised only the first time; later entries into an enterable already in the set raise
			// nothing.
			if (_enterables.Add(enterableSignal.Enterable)) OnEnterableAdded?.Invoke(enterableSignal.Enterable);
		}

		private void CharacterExitedEnterable(ExitedEnterableSignal exitedSignal)
		{
			var charactersInside = exitedSignal.Enterable.CharactersInside;
			// Treats the exiting character as the last one whether or not CharactersInside still
			// lists it; OnEnterableRemoved is raised even if the set did not hold the enterable.
			if (charactersInside.Count == 0 ||
			    charactersInside.Count == 1 && charactersInside[0] == exitedSignal.Character)
			{
				_enterables.Remove(exitedSignal.Enterable);
				OnEnterableRemoved?.Invoke(exitedSignal.Enterable);
			}
		}
	}
}
