/*
 * Inspector-editable description of an order, which OrderDraftResolver.Resolve turns into a live
 * Order; the action id fields use dropdowns filled with GameConsoleCommandHandler's action ids.
 */
using System;
using System.Collections.Generic;
using SpawnSystem;
using Sirenix.OdinInspector;

namespace Gameplay.Units.Orders
{
    using Commands;
    using ObjectsSearching;

    [Serializable]
    public struct OrderDraft
    {
        public OrderType Type;
        public bool PriorityOverTargetSelector;

        [ValueDropdown("GetActionsIds")]
        public string CompleteActionId;
        [ValueDropdown("GetActionsIds")]
        public string FailedActionId;
        [ValueDropdown("GetActionsIds")]
        public string CanceledActionId;
        [ValueDropdown("GetActionsIds")]
        public string ObsoleteActionId;

        /// <summary>
        /// Shown for every type except Move and MoveToZone; the resolver reads only the first
        /// entry, for Attack, MoveToBuilding, TakeVehicle and Follow.
        /// </summary>
        [ShowIf("NotMoveOrder")]
        public ObjectsSearchSpecification[] ArgumentsSpecification;
        [HideIf("NotMoveOrder")]
        public SpawnSettings SpecificPosition;
        
        private bool NotMoveOrder => Type != OrderType.Move && Type != OrderType.MoveToZone;
        private static IEnumerable<string> GetActionsIds()
        {
            foreach (var item in GameConsoleCommandHandler.GetActionsIds())
            {
                yield return item;
            }
        }
    }
}
