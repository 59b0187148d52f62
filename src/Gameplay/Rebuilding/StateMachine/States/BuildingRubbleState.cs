/*
 * Final state of a building. Entry removes occupants, POIs and decorations, marks the destroy
 * reason as disassembled, removes the building from map data and destroys its GameObject; exit has
 * nothing to undo.
 */
using Gameplay.Buildings;
using Gameplay.Rebuilding.Towers;
using MapEssentials.Extensions;
using UnityEngine;
using Utilities;
using Zenject;

namespace Gameplay.Rebuilding.StateMachine.States
{
    public class BuildingRubbleState : StructureState
    {
        private readonly SignalBus _signalBus;
        private readonly Building _building;
        public override StructureStateType StateType => StructureStateType.Rubble;

        public BuildingRubbleState(Building building, SignalBus signalBus)
        {
            _building = building;
            _signalBus = signalBus;
        }

        public override void Enter(StructureStateType previousState = StructureStateType.None)
        {
            _building.RemoveAllCharactersFromInside();
            _building.DestroyPois();
            _building.DestroyDecorations();
            // The reason is set before map removal and destruction, so anything that reads it
            // during those steps sees Disassembled.
            _building.DestroyReason = DestroyReason.Disassembled;
            _building.RawBuilding.RemoveFromMapData(_signalBus);
            Object.Destroy(_building.gameObject);
        }

        public override void Exit(StructureStateType nextState)
        {
        }
    }
}
