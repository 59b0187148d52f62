using System;
using System.Collections.Generic;
using Controllers;
using GameInput;
using Gameplay.Buildings;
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
            hq.Health.SubtractHp(hq.Health.Hp / 2f, SubtractionHpReason.Enemy);
            hq.OnReleasedPrimary(CursorsManager.CurrentCursor);
            var buttons = (Dictionary<ButtonType, UnityEngine.UI.Button>)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "footer"), "_buttons");

            buttons[ButtonType.Repair].onClick.Invoke();

            Assert.True(hq.IsRepairing);
            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            yield return () => hq.IsDone;
            Assert.True(hq.Health.IsMax);
        }
    }
}
