/*
 * Drives repairs through a building's info panel in a played game. The building is damaged,
 * selected with the current cursor, the footer's Repair button is pressed, and time runs at fast
 * speed. One job waits for the HQ to reach full health. The other places a tower with the
 * PlacingTests helpers, starts its repair and then destroys it.
 */
using System;
using System.Collections.Generic;
using Controllers;
using GameInput;
using Gameplay.Buildings;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units;
using UI;
using UI.Clock;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class RepairTests
    {
        [Fact]
        public void WorkersRepairTheDamagedHqFromItsPanel() => Play.Run(RepairHq);

        private static IEnumerable<Func<bool>> RepairHq()
        {
            yield return Play.Started;
            Building hq = BuildingsController.MainHeadquarter;
            // Halving the current hp leaves the building damaged but above zero.
            hq.Health.SubtractHp(hq.Health.Hp / 2f, SubtractionHpReason.Enemy);
            hq.OnReleasedPrimary(CursorsManager.CurrentCursor);
            // The footer's button map is reached in two Play.Get hops; a missing Repair key would
            // throw KeyNotFoundException.
            var buttons = (Dictionary<ButtonType, UnityEngine.UI.Button>)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "footer"), "_buttons");

            buttons[ButtonType.Repair].onClick.Invoke();

            Assert.True(hq.IsRepairing);
            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            // Checked once a frame until the repair ends; if it never ends, Play.Run's frame cap
            // fails the job.
            yield return () => hq.IsDone;
            Assert.True(hq.Health.IsMax);
        }

        [Fact]
        public void ATowerLostDuringItsRepairGoesStraightToTheStateItsLossChose() => Play.Run(LoseTowerInRepair);

        private static IEnumerable<Func<bool>> LoseTowerInRepair()
        {
            yield return Play.Started;
            PlacingTests.Put(PlacingTests.Pick("defence", "bld_tower"), BuildingsController.MainHeadquarter.transform.position + new UnityEngine.Vector3(10f, 0f, 40f));
            // One frame passes between placing the tower and looking it up.
            yield return Play.Frames(1);
            Tower tower = PlacingTests.Placed<Tower>();
            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            // The tower is first built up at fast speed, so the repair starts from a finished
            // building.
            yield return () => tower.IsDone;
            tower.Health.SubtractHp(tower.Health.Hp / 2f, SubtractionHpReason.Enemy);
            tower.OnReleasedPrimary(CursorsManager.CurrentCursor);
            var buttons = (Dictionary<ButtonType, UnityEngine.UI.Button>)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "footer"), "_buttons");
            buttons[ButtonType.Repair].onClick.Invoke();
            Assert.True(tower.IsRepairing);

            // Lost before its repair ends, the tower goes to the state its loss chose, straight from the repair.
            tower.Health.SubtractHp(tower.Health.Hp, SubtractionHpReason.Enemy);
            Assert.Equal(StructureStateType.Empty, tower.StateMachine.CurrentState.StateType);
            Assert.Equal(StructureStateType.Repairing, tower.StateMachine.PreviousState.StateType);
        }
    }
}
