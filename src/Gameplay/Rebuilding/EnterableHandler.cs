/*
 * Keeps a live list of the characters inside one structure by listening on a Zenject SignalBus for
 * enter and exit signals declared with the structure as their identifier. StartCounting must run
 * before OnDestroy, because it stores the bus that OnDestroy unsubscribes from. Until
 * StartCounting runs, the list stays empty.
 */
using System.Collections.Generic;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.Signals;
using Gameplay.Units.Virtual;
using Zenject;

namespace Gameplay.Rebuilding
{
    public class EnterableHandler
    {
        private readonly Structure _structure;
        private SignalBus _signalBus;
        public List<ICharacter> CharactersInside { get; }

        public EnterableHandler(Structure structure)
        {
            _structure = structure;
            CharactersInside = new List<ICharacter>();
        }

        /// <summary>
        /// Declares both signal types under the structure's id, then subscribes by that same id, so
        /// only signals fired for this structure reach the handlers.
        /// </summary>
        public void StartCounting(SignalBus signalBus)
        {
            _signalBus = signalBus;
            _signalBus.DeclareSignal<EnteredEnterableSignal>(_structure as IEnterable);
            _signalBus.DeclareSignal<ExitedEnterableSignal>(_structure as IEnterable);

            _signalBus.SubscribeId<EnteredEnterableSignal>(_structure as IEnterable, OnCharacterEntered);
            _signalBus.SubscribeId<ExitedEnterableSignal>(_structure as IEnterable, OnCharacterExited);
        }

        public void OnDestroy()
        {
            _signalBus.UnsubscribeId<EnteredEnterableSignal>(_structure, OnCharacterEntered);
            _signalBus.UnsubscribeId<ExitedEnterableSignal>(_structure, OnCharacterExited);
        }

        private void OnCharacterEntered(EnteredEnterableSignal signal)
        {
            // Also compares the signal's Enterable with this structure before touching the list,
            // on top of the id filter on the subscription.
            if (_structure != signal.Enterable)
                return;

            AddCharacterToInside(signal.Character);
        }

        private void OnCharacterExited(ExitedEnterableSignal signal)
        {
            if (_structure != signal.Enterable)
                return;

            RemoveCharacterFromInside(signal.Character);
        }

        /// <summary>
        /// There is no duplicate check, so a character reported as entering twice is listed twice.
        /// </summary>
        private void AddCharacterToInside(ICharacter character) =>
            CharactersInside.Add(character);

        /// <summary>
        /// List.Remove drops only the first matching entry and does nothing when the character is
        /// absent.
        /// </summary>
        private void RemoveCharacterFromInside(ICharacter character) =>
            CharactersInside.Remove(character);
    }
}
