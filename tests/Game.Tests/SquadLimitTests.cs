using System;
using System.Collections.Generic;
using Controllers;
using GameInput;
using Gameplay.Units;
using Gameplay.Units.Player.Workers;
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
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            // The HQ is clicked and its new-squad button pressed, over and over; the new squad's panel replaces the HQ's.
            Button button = null;
            for (int i = 0; i < 12; i++)
            {
                BuildingsController.MainHeadquarter.OnReleasedPrimary(CursorsManager.CurrentCursor);
                button = (Button)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "createSquadPanel"), "newSquadButton");
                if (!button.interactable)
                {
                    break;
                }
                button.OnPointerClick(click);
            }
            Assert.Equal(squads.MaxSquadToCreateCount, SquadsController.AllSquadCount);
            int workers = WorkersController.WorkersCount;
            Assert.True(workers > 0);
            button.OnPointerClick(click);
            Assert.Equal(squads.MaxSquadToCreateCount, SquadsController.AllSquadCount);
            Assert.Equal(workers, WorkersController.WorkersCount);
        }
    }
}
