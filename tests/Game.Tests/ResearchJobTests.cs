/*
 * Plays research jobs in a full game through Play.Run. Each job first runs the shared Adapt steps:
 * these turn the building nearest the HQ into the given draft through the building menu, then wait
 * at fast speed until it is built and the given worker condition holds. The job then drives the
 * research, laws or weather UI by reflection on private fields and handlers. The jobs cover a
 * technology refused and later paid, a law researched, a forecast shown in the weather panel, and
 * a mast without scientists asking for workers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Controllers.Weather;
using Gameplay.Buildings;
using Gameplay.Research;
using Gameplay.Research.UI;
using Gameplay.Weather.UI;
using Language;
using TMPro;
using UI;
using UI.Clock;
using UI.Tooltips;
using UITools;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ResearchJobTests
    {
        [Fact]
        public void ScientistsResearchATechnologyOnceItsMaterialsAreGathered() => Play.Run(ResearchTechnology);

        [Fact]
        public void ScientistsResearchALawPickedFromTheLawsView() => Play.Run(ResearchLaw);

        [Fact]
        public void ScientistsAtAWeatherMastDevelopTheForecastShownInTheWeatherPanel() => Play.Run(DevelopForecast);

        [Fact]
        public void AWeatherMastWithoutScientistsKeepsAskingForWorkersInItsForecastTooltip() => Play.Run(ForecastWithoutScientists);

        private static IEnumerable<Func<bool>> ResearchTechnology()
        {
            // Adapt's steps are yielded one by one, so they become this job's own steps.
            foreach (Func<bool> step in Adapt("bld_research_center", () => Container.Resolve<ResearchController>().ScientistsNumber > 0))
            {
                yield return step;
            }
            var research = Container.Resolve<ResearchController>();
            // With under 2 materials, the first press leaves the research unlocked; once 2 are
            // gathered, the same press starts it.
            Assert.True(research.GatheredScientificMaterials < 2);

            // The technology view from the HUD's research button, and its research button, refused while materials are short.
            var canvas = Object.FindObjectOfType<ResearchLawsCanvas>();
            var panel = (ResearchPanel)Play.Get(Object.FindObjectOfType<ResearchCanvas>(), "technologyPanel");
            Research radio = research.GetResearch(ResearchID.tech_radio_base);
            // The HUD button's click handler is called directly, with a PointerEventData that has
            // no event system.
            Play.Call(Play.Get(canvas, "technologyBtn"), "OnPointerClickHandler", new PointerEventData(null));
            Play.Call(panel, "OnResearchButtonClick");
            Assert.Equal(ResearchStates.unlocked, radio.ResearchState);
            ((EventTriggerComponent)Play.Get(panel, "closeButton")).OnPointerClick(new PointerEventData(null));

            // Checked once a frame at fast speed until the scientists have gathered 2 materials.
            yield return () => research.GatheredScientificMaterials >= 2;
            Play.Call(Play.Get(canvas, "technologyBtn"), "OnPointerClickHandler", new PointerEventData(null));
            Play.Call(panel, "OnResearchButtonClick");
            Assert.Equal(ResearchStates.being_researched, radio.ResearchState);
            ((EventTriggerComponent)Play.Get(panel, "closeButton")).OnPointerClick(new PointerEventData(null));

            yield return () => radio.ResearchState == ResearchStates.completed;
            Assert.Equal(ResearchStates.unlocked, research.GetResearch(ResearchID.tech_radio_low).ResearchState);
            Assert.True(SaveHandler.SaveData.ContentStateController.IsContentUnlocked("outtrans_welcome"));
        }

        private static IEnumerable<Func<bool>> ResearchLaw()
        {
            foreach (Func<bool> step in Adapt("bld_research_center", () => Container.Resolve<ResearchController>().ScientistsNumber > 0))
            {
                yield return step;
            }
            Research law = Container.Resolve<ResearchController>().GetResearch(ResearchID.law_extra_shifts);
            var panel = (ResearchPanel)Play.Get(Object.FindObjectOfType<ResearchCanvas>(), "lawsPanel");
            Play.Call(Play.Get(Object.FindObjectOfType<ResearchLawsCanvas>(), "lawsBtn"), "OnPointerClickHandler", new PointerEventData(null));
            // No law is picked before the press; the test expects the one it starts to be
            // law_extra_shifts.
            Play.Call(panel, "OnResearchButtonClick");
            Assert.Equal(ResearchStates.being_researched, law.ResearchState);
            ((EventTriggerComponent)Play.Get(panel, "closeButton")).OnPointerClick(new PointerEventData(null));
            yield return () => law.ResearchState == ResearchStates.completed;

            // The laws button pressed while the technology view is open swaps one view for the other.
            Play.Call(Play.Get(Object.FindObjectOfType<ResearchLawsCanvas>(), "technologyBtn"), "OnPointerClickHandler", new PointerEventData(null));
            // Both presses run in one frame, so the swap is checked without waiting.
            Play.Call(Play.Get(Object.FindObjectOfType<ResearchLawsCanvas>(), "lawsBtn"), "OnPointerClickHandler", new PointerEventData(null));
            Assert.True(panel.gameObject.activeSelf);
            Assert.False(((ResearchPanel)Play.Get(Object.FindObjectOfType<ResearchCanvas>(), "technologyPanel")).gameObject.activeSelf);
        }

        private static IEnumerable<Func<bool>> DevelopForecast()
        {
            foreach (Func<bool> step in Adapt("bld_mast", () => Object.FindObjectOfType<WeatherController>().ScientistsNumber > 0))
            {
                yield return step;
            }
            var weather = Object.FindObjectOfType<WeatherController>();
            // Checked once a frame until the forecast is fully developed.
            yield return () => weather.IsForecastFull;

            // Today's night, developed, shows in the weather panel by day.
            Assert.False(TimeController.IsNight());
            Play.Call(Play.Get(Object.FindObjectOfType<ResearchLawsCanvas>(), "weatherBtn"), "OnPointerClickHandler", new PointerEventData(null));
            var panel = (WeatherPanel)Play.Get(Object.FindObjectOfType<WeatherPanelCanvas>(), "_weatherPanel");
            // Index 0 of the month list is today's row; its night text is compared with
            // Forecast[1], formatted by NumbersContainer.GetTruncateFloatAsString.
            var today = ((WeatherMonth[])Play.Get(panel, "_monthList"))[0];
            Assert.Equal(NumbersContainer.GetTruncateFloatAsString(weather.Forecast[1].temperature), ((TextMeshProUGUI)Play.Get(today, "_nightTemperatureText")).text);
        }

        private static IEnumerable<Func<bool>> ForecastWithoutScientists()
        {
            foreach (Func<bool> step in Adapt("bld_mast", () => Object.FindObjectOfType<WeatherController>().ScientistsNumber > 0))
            {
                yield return step;
            }
            var weather = Object.FindObjectOfType<WeatherController>();

            // The mast's panel: its workers sent away, then its forecast ring hovered.
            Object.FindObjectsOfType<Building>().First(b => b.Draft.Id == "bld_mast").OnReleasedPrimary(GameInput.CursorsManager.CurrentCursor);
            var panel = InfoPanelController.Instance.CurrentDisplayedPanel;
            ((Button)Play.Get(Play.Get(panel, "workersPanel"), "removeAllWorkersBtn")).onClick.Invoke();
            Assert.Equal(0, weather.ScientistsNumber);
            var cycle = Play.Get(Play.Get(panel, "forecastPanel"), "forecastCycle");
            // The tooltip is shown with the current EventSystem, and its label is then read from
            // the TooltipManager's ForecastTooltip.
            Play.Call(cycle, "ShowTooltip", new PointerEventData(EventSystem.current));
            var time = (TextMeshProUGUI)Play.Get(TooltipManager.Instance.GetTooltipByType<ForecastTooltip>(), "productionTextLabel");
            // EndsWith accepts any text before the localised hire-workers string.
            Assert.EndsWith(LEManager.Get("Code.production.hireWorkers"), time.text);

            // The next sunrise uses up the developed forecast and turns the weather; the tooltip still asks for workers.
            yield return () => TimeController.IsNight();
            yield return () => !TimeController.IsNight();
            // Three more frames pass after sunrise before the checks.
            yield return Play.Frames(3);
            Assert.Equal(0, weather.ScientistsNumber);
            Assert.False(weather.IsForecastFull);
            Assert.EndsWith(LEManager.Get("Code.production.hireWorkers"), time.text);
        }

        /// <summary>The draft from the building menu, adapted at the building nearest the HQ, until its worker is counted.</summary>
        private static IEnumerable<Func<bool>> Adapt(string draft, Func<bool> working)
        {
            // Nothing in the scene is looked up until the game has started.
            yield return Play.Started;
            Building hq = BuildingsController.MainHeadquarter;
            // Only buildings that can adapt are ranked by straight-line distance to the HQ; First
            // throws if none can.
            Building building = Object.FindObjectsOfType<Building>().Where(b => b.CanAdapt)
                .OrderBy(b => (b.transform.position - hq.transform.position).magnitude).First();
            Object.FindObjectOfType<BuildingMenuCanvas>().ShowBuildingWindowBtn.onClick.Invoke();
            Click("Code.buildingMenu.MainSectionButtons_buildings");
            Click(draft);
            var cursor = (StartAdaptCursor)GameInput.CursorsManager.CurrentCursor;
            // The draft picked in the menu is read from the adapt cursor's private field and
            // handed to AdaptController directly, instead of clicking a building on the map.
            Container.Resolve<AdaptController>().StartFullAdapt(building, (PlaceableObjectDraft)Play.Get(cursor, "_placeableObjectDraftTypeToAdapt"));
            cursor.OnPressedSecondary();
            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            // Both the building being done and the caller's condition are checked once a frame.
            yield return () => building.IsDone && working();
        }

        /// <summary>
        /// Looks up the SceneContext on every read; before one exists the lookup returns null, and
        /// reading Container throws.
        /// </summary>
        private static DiContainer Container => Object.FindObjectOfType<SceneContext>().Container;

        private static void Click(string id)
        {
            // Inactive buttons are searched too; ids are whatever key the caller passes, a menu
            // label key or a draft id.
            Object.FindObjectsOfType<ButtonWithIcon>(true).First(b => b.Id == id).EventTriggerComponent
                .OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
