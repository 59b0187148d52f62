/*
 * Waits under Play.Run until a LoadingTipsButtons object exists, then reads the tip text held by
 * its tipsChanger field. It presses next and checks the tip changed to another non-empty one, then
 * presses previous and checks the first tip is back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UI;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class LoadingTipsTests
    {
        [Fact]
        public void LoadingScreenButtonsStepThroughTheTips() => Play.Run(StepTips);

        private static IEnumerable<Func<bool>> StepTips()
        {
            LoadingTipsButtons buttons = null;
            // Shown while the game loads.
            yield return () => (buttons = Object.FindObjectsOfType<LoadingTipsButtons>().FirstOrDefault()) != null;
            var text = (TextMeshProUGUI)Play.Get(Play.Get(buttons, "tipsChanger"), "tipsText");
            string first = text.text;
            Assert.NotEmpty(first);
            ((Button)Play.Get(buttons, "nextButton")).onClick.Invoke();
            Assert.NotEqual(first, text.text);
            Assert.NotEmpty(text.text);
            ((Button)Play.Get(buttons, "previousButton")).onClick.Invoke();
            Assert.Equal(first, text.text);
        }
    }
}
