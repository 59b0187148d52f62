/*
 * Groups a building's billboards into one shared stack pinned above the building. The stack is
 * taken from the pool only when the first billboard is added, and the building's structure icon
 * joins it at that moment. Removing a billboard with deleteStack detaches the icon, unpins the
 * stack and drops the reference, so the next Add spawns a fresh stack.
 */
using Gameplay.Core.Icons;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.States;
using Gameplay.Vehicles;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Gameplay.Buildings
{
    public class BuildingBillboardsHandler
    {
        private readonly BillboardsPoolManager _billboardsPoolManager;
        private readonly Building _building;
        private BillboardsStack _billboardsStack;
        
        public BuildingBillboardsHandler(BillboardsPoolManager billboardsPoolManager, Building building)
        {
            _billboardsPoolManager = billboardsPoolManager;
            _building = building;
        }
        
        public void Add(Billboard billboard)
        {
            // An unset stack tests false here, so the first Add spawns and pins a stack and
            // attaches the structure icon to it; later Adds reuse that stack.
            if (!_billboardsStack)
            {
                _billboardsStack = _billboardsPoolManager.SpawnStack();
                _billboardsStack.Static = true;
                // The stack is anchored at the building's position, raised to the height stored in
                // the raw building's data.
                _billboardsStack.StaticPosition = _building.Position.SetY(_building.RawBuilding.Data.Height);
                AddStructureIcon();
            }

            billboard.SetStack(_billboardsStack);
        }
        
        /// <summary>
        /// Only the caller knows whether this was the last billboard, so it passes deleteStack.
        /// Passing true needs a stack from an earlier Add, because the stack is used without a null
        /// check. With false, the stack and the structure icon stay as they are.
        /// </summary>
        public void Remove(Billboard billboard, bool deleteStack)
        {
            billboard.SetStack(null);
            if (deleteStack)
            {
                RemoveStructureIcon();
                _billboardsStack.Static = false;
                _billboardsStack = null;
            }
        }

        public void RemoveStructureIcon()
        {
            if (_building.StructureIcon != null)
            {
                _building.StructureIcon.Billboard.SetStack(null);
            }
        }

        public void AddStructureIcon()
        {
            // The stack is also checked, so calling this before any Add does nothing.
            if (_building.StructureIcon != null && _billboardsStack != null)
            {
                _building.StructureIcon.Billboard.SetStack(_billboardsStack);
            }
        }
    }
}
