/*
 * Two play-mode tests of the main menu, both run through Play.Run with an empty second argument.
 * One adds a LocalServer that answers only /ip-query to the server config, waits for the
 * location-permission popup, accepts it, and checks that the free-game panel and tile grid open
 * and that the roadmap is shown afterwards and can be closed and reopened. The other checks that
 * the menu's panels replace each other, that hovering swaps a button's sprite, and that the follow
 * button's pulse ends after a click. Private fields are read with Play.Get, and clicks are sent as
 * pointer events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DecisionPopup;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Configs;
using Roadmap;
using UI;
using UI.EscMenu;
using UI.MainMenu;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MainMenuTests
    {
        [Fact]
        public void FirstStartOffersThePlayersLocationThenShowsTheRoadmap() => Play.Run(AcceptLocationThenReadRoadmap, "");

        [Fact]
        public void MenuKeepsOnePanelOpenAndItsButtonsAnswerThePointer() => Play.Run(UseMenuButtons, "");

        /// <summary>
        /// Sends a pointer click to the EventTriggerComponent held in the named field of owner, as
        /// a mouse click on it would.
        /// </summary>
        private static void Click(object owner, string trigger)
        {
            ((EventTriggerComponent)Play.Get(owner, trigger)).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        private static IEnumerable<Func<bool>> AcceptLocationThenReadRoadmap()
        {
            // A look-up service that places the player in Warsaw, beside the map server, which cannot place this machine.
            using var lookUp = new LocalServer(path => path == "/ip-query"
                ? (200, Encoding.UTF8.GetBytes("{\"latitude\":52.23,\"longitude\":21.01,\"radius\":10}")) : (404, new byte[0]));
            // Registers the local server in the loaded ServersConfig's GenerateServers list; any
            // path other than /ip-query gets a 404 with an empty body.
            Configs.GetConfig<ServersConfig>().GenerateServers.Add(new ServerSettings { Url = lookUp.Url });
            DecisionPopupController popup = null;
            yield return () => (popup = Object.FindObjectOfType<DecisionPopupController>()) != null
                && popup.CurrentContainerLabel == PlayFromCurrentLocation.LocationPermissionTranslationKey;
            var roadmap = Object.FindObjectOfType<RoadmapController>();
            // While the location offer is open, the roadmap has not been shown yet.
            Assert.False((bool)Play.Get(roadmap, "_isShown"));
            // Reads the popup's buttons in child order, so index 0 is the Yes button, as the label
            // check below confirms.
            var buttons = ((Transform)Play.Get(Play.Get(popup, "decisionPopupWindow"), "buttonsContainer")).Cast<Transform>()
                .Select(child => child.GetComponent<DecisionButton>()).ToArray();
            Assert.Equal(new[] { "Yes", "No", "Never" }, buttons.Select(button => button.label.text));
            buttons[0].button.onClick.Invoke();
            // The city search opens on the grid at the looked-up place; the roadmap follows once the offer closes.
            Assert.True(FreeGamePanel.Activated);
            Assert.True(Object.FindObjectOfType<TilesGridController>().IsActive);
            yield return () => (bool)Play.Get(roadmap, "_isShown");
            Assert.Equal(2, ((Transform)Play.Get(roadmap, "featureContainer")).childCount);
            Click(roadmap, "okContainerButton");
            // The ok button hides the roadmap's container, and the menu button shows it again.
            Assert.False(((GameObject)Play.Get(roadmap, "container")).activeSelf);
            Click(roadmap, "menuButton");
            Assert.True(((GameObject)Play.Get(roadmap, "container")).activeSelf);
        }

        private static IEnumerable<Func<bool>> UseMenuButtons()
        {
            yield return () => Object.FindObjectOfType<MenuCanvas>() != null;
            var menu = Object.FindObjectOfType<MenuCanvas>();
            var settingsBtn = (MenuButton)Play.Get(menu, "settingsBtn");
            var settings = (MonoBehaviour)Play.Get(menu, "_settingsWindow");
            var extras = (MonoBehaviour)Play.Get(menu, "_extrasWindow");
            Click(settingsBtn, "eventTrigger");
            Assert.True(settings.gameObject.activeSelf);
            // Extras replaces settings, whose button is released.
            Click(Play.Get(menu, "extrasBtn"), "eventTrigger");
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(extras.gameObject.activeSelf);
            Assert.False(settingsBtn.IsClicked);

            var newGame = (MenuButton)Play.Get(menu, "newGameBtn");
            // Hovering newGame must put the PointerEnter sprite from its sprite changer's data
            // onto the button image.
            var sprites = (ButtonSpriteChangeData)Play.Get(newGame.GetComponent<MenuButtonSpriteChanger>(), "spriteChangeData");
            ((EventTriggerComponent)Play.Get(newGame, "eventTrigger")).OnPointerEnter(new PointerEventData(EventSystem.current));
            Assert.Same(sprites.PointerEnter, ((Image)Play.Get(newGame, "buttonImage")).sprite);

            // The follow button pulses until it is clicked.
            var follow = Object.FindObjectOfType<SteamButtonAnimation>();
            var background = ((GameObject)Play.Get(follow, "followButtonContainer")).GetComponent<Image>();
            // Waits until the pulse has moved the background colour away from white; after the
            // click and five frames it must be white again.
            yield return () => background.color != Color.white;
            Click(follow, "followEventTrigger");
            yield return Play.Frames(5);
            Assert.Equal(Color.white, background.color);
        }
    }
}
