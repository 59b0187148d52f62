/*
 * Reads the outcome of a member drag from the UI hits: the dragged soldier and its index in its
 * group, plus, from the first squad member face hit, either another soldier to swap with or an
 * empty slot with its group and order index. All work happens in the constructor, so the
 * properties are ready once it returns.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Characters;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine.EventSystems;

namespace Controllers.Dragging
{
    public class MembersDragExtractor
    {
        public Character FirstMember { get; private set; }
        public Character SecondMember { get; private set; }
        public Group SecondGroup { get; private set; }

        public int FirstMemberStartIndex { get; private set; }
        public int SecondMemberStartIndex { get; private set; }

        public bool CanMakeSwap => CanSwapTwoCharacters || CanPlaceCharacterToGroup;
        public bool CanSwapTwoCharacters => FirstMember != null && SecondMember != null;
        public bool CanPlaceCharacterToGroup => FirstMember != null && SecondGroup != null;

        public MembersDragExtractor(Character firstMember, List<RaycastResult> hoveredUiObjects)
        {
            FirstMember = firstMember;
            // If the member has no index in a group, FirstMemberStartIndex stays 0.
            if (firstMember.GetIndexInGroup(out var index))
            {
                FirstMemberStartIndex = index;
            }
            ExtractSecondMember(hoveredUiObjects);
        }

        private void ExtractSecondMember(List<RaycastResult> hoveredUiObjects)
        {
            foreach (var hoveredObject in hoveredUiObjects)
            {
                // Only the first face in the hit list counts, since the loop returns after it
                // whether or not it holds a soldier.
                if (hoveredObject.gameObject.TryGetComponent(out SquadMemberFace panel))
                {
                    SecondMember = panel.SoldierPanel.Character;
                    if (SecondMember != null)
                    {
                        if (SecondMember.GetIndexInGroup(out var index))
                        {
                            SecondMemberStartIndex = index;
                        }
                    }
                    else
                    {
                        // An empty face has no soldier, so the slot's order index and group
                        // describe the placement target instead.
                        SecondMemberStartIndex = panel.SoldierPanel.OrderIndex;
                        SecondGroup = panel.SoldierPanel.Group;
                    }
                    return;
                }
            }
        }
    }
}
