/*
 * Opens the main menu's exit popup twice. The second button is clicked first, and reopening must
 * still show exactly two buttons. The question text is then checked, and the first button must
 * raise Application.quitting. The window and its buttons are fetched afresh each time through
 * private fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionPopup;
using TMPro;
using UI.EscMenu;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ExitPopupTests
    {
        [Fact]
        public void ExitPopupShowsItsQuestionAndTwoButtonsEachTimeAndCancelThenExitQuits() => Play.Run(CancelThenExit, "");

        private static IEnumerable<Func<bool>> CancelThenExit()
        {
            Play.NeverOfferLocation();
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            var menu = Object.FindObjectOfType<MenuCanvas>();
            Play.Call(menu, "ShowExitPopup");
            yield return Play.Frames(1);
            Assert.Equal(2, Buttons().Length);
            // Clicking the second button and then reopening the popup checks that its buttons are
            // not added twice.
            Buttons()[1].button.onClick.Invoke();
            yield return Play.Frames(1);
            Play.Call(menu, "ShowExitPopup");
            yield return Play.Frames(1);
            DecisionButton[] buttons = Buttons();
            Assert.Equal(2, buttons.Length);
            Assert.Equal("Quit the game?", ((TextMeshProUGUI)Play.Get(Window(), "messageContainer")).text);
            bool quit = false;
            // The handler is subscribed just before the click, so only a quit caused by the first
            // button is recorded.
            Application.quitting += () => quit = true;
            buttons[0].button.onClick.Invoke();
            Assert.True(quit);
        }

        private static DecisionPopupWindow Window()
        {
            return (DecisionPopupWindow)Play.Get(Object.FindObjectOfType<DecisionPopupController>(), "decisionPopupWindow");
        }

        /// <summary>The buttons the popup shows.</summary>
        private static DecisionButton[] Buttons()
        {
            var container = (Transform)Play.Get(Window(), "buttonsContainer");
            // Returns the container's children in order. A child without a DecisionButton gives a
            // null entry.
            return container.Cast<Transform>().Select(child => child.GetComponent<DecisionButton>()).ToArray();
        }
    }
}
