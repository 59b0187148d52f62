/*
 * Construction state for placeable structures. Exit runs the shared construction exit, which
 * already drops resources and unsubscribes on Empty, and then destroys the GameObject when the
 * next state is Empty.
 */
using Gameplay.Buildings;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class PlaceableStructureConstructingState : ConstructingState
    {
        private readonly Structure _structure;

        public PlaceableStructureConstructingState(Structure structure, SignalBus signalBus,
            Controllers.StockroomsController stockroomsController, Audio.AudioManager audioManager) : base(
            structure, signalBus, stockroomsController, audioManager)
        {
            _structure = structure;
        }

        public override void Exit(StructureStateType nextState)
        {
            base.Exit(nextState);
            if (nextState == StructureStateType.Empty)
                Object.Destroy(_structure.gameObject);
        }
    }
}
