/*
 * Turns releases on a virtual group's map pointer into opening or closing that group's info panel.
 * It subscribes to both pointer button events in its constructor, so the pointer must already
 * exist, and which button counts as the squad button depends on the right-button move setting. A
 * squad click made while squads are selected leaves the panel alone; the group's own attack-order
 * handler covers that case.
 */
using Controllers;
using GameInput;
using GameInput.Interfaces;
using Gameplay.Units.Cursors;
using Gameplay.Units.Movements;
using UI.InfoPanels;

#nullable enable
namespace Gameplay.Units.Virtual
{
    public class VirtualGroupClickHandler
    {
        private readonly VirtualGroup _virtualGroup;

        public VirtualGroupClickHandler(VirtualGroup virtualGroup)
        {
            _virtualGroup = virtualGroup;
            _virtualGroup.Pointer.OnReleasedPrimaryAction += PointerOnOnReleasedPrimaryAction;
            _virtualGroup.Pointer.OnReleasedSecondaryAction += PointerOnReleasedSecondaryAction;
        }

        private void PointerOnOnReleasedPrimaryAction(ICursor cursor)
        {
            Clicked(cursor, !SquadMoverInput.IsMoveSquadByRMB);
        }

        private void PointerOnReleasedSecondaryAction(ICursor cursor)
        {
            Clicked(cursor, SquadMoverInput.IsMoveSquadByRMB);
        }

        private void Clicked<T>(T cursor, bool squadClick)
            where T : ICursor
        {
            // Blinks on every release, even when the panel does not change.
            _virtualGroup.Pointer.Animator.PlayBlink();
            
            bool changePanel = false;
            switch (cursor)
            {
                // With the default cursor, only a non-squad click toggles the panel. With a squad
                // cursor, it toggles on a non-squad click or when no squad is selected. Any other
                // cursor type never toggles it.
                case DefaultGameCursor:
                    changePanel = !squadClick;
                    break;
                case SquadCursor when !squadClick || SquadsController.SelectedSquadsCount <= 0:
                    changePanel = true;
                    break;
            }

            if (changePanel)
            {
                ChangePanelState();
            }
        }

        private void ChangePanelState()
        {
            // Acts as a toggle: if the displayed panel already shows this group it closes;
            // otherwise the virtual group panel opens and is filled for this group.
            if (InfoPanelController.Instance.CurrentDisplayedPanel is VirtualGroupInfoPanel panel
                && panel.VirtualGroup == _virtualGroup)
            {
                InfoPanelController.Instance
                    .CloseCurrentPanel(panel);
            }
            else
            {
                var virtualGroupInfo = (VirtualGroupInfoPanel)InfoPanelController.Instance
                    .ShowInfoPanelType(InfoPanelType.virtual_group);
                // The Unity object check skips PreparePanel when no panel came back from the cast.
                if (virtualGroupInfo)
                {
                    virtualGroupInfo.PreparePanel(_virtualGroup);
                }
            }
        }
    }
}
