/*
 * Presses the headquarter's new-squad button through its UI until the button turns
 * non-interactable. It then checks that the squad total equals the controller's maximum and that
 * the tooltip switched from the button's action to the limit message. Private panel members are
 * read by name through Play.Get.
 */
using System;
using System.Collections.Generic;
using Controllers;
using GameInput;
using Gameplay.Units;
using UI.InfoPanels;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadLimitTests
    {
        [Fact]
        public void NewSquadButtonIsRefusedAtTheSquadLimit() => Play.Run(FormPastTheLimit);

        private static IEnumerable<Func<bool>> FormPastTheLimit()
        {
            yield return Play.Started;
            var squads = Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();
            // A single left-button event serves every press.
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The HQ is clicked and its new-squad button pressed, over and over; the new squad's panel replaces the HQ's.
            Button button = null;
            object panel = null;
            string tooltip = null;
            // Twelve passes is only an upper bound; the break on a disabled button ends the loop,
            // so the limit must be reached within twelve passes for the count to match.
            for (int i = 0; i < 12; i++)
            {
                // Releasing the primary button on the HQ each pass brings its panel back after a
                // press has put the new squad's panel in its place.
                BuildingsController.MainHeadquarter.OnReleasedPrimary(CursorsManager.CurrentCursor);
                panel = Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "createSquadPanel");
                button = (Button)Play.Get(panel, "newSquadButton");
                if (!button.interactable)
                {
                    break;
                }
                // The tooltip is read before the press, while the button is still enabled, so the
                // last value kept is the one shown when it is usable.
                tooltip = TooltipId(panel);
                button.OnPointerClick(click);
            }
            Assert.Equal(squads.MaxSquadToCreateCount, SquadsController.AllSquadCount);
            // The button's tooltip tells why it is off, in place of what it does.
            Assert.Equal("Create_Squad_Btn", tooltip);
            Assert.Equal("Create_Squad_Max_Squads", TooltipId(panel));
        }

        /// <summary>
        /// Reads _uiElementID from the panel's private _tooltipTriggerUI.
        /// </summary>
        private static string TooltipId(object panel) => (string)Play.Get(Play.Get(panel, "_tooltipTriggerUI"), "_uiElementID");
    }
}
