/*
 * Plays the events, radio and dialogue systems through scripted scenarios: the day-two survivors
 * call accepted or declined, events turned on only after the start, a call taken at once from the
 * radio, a command condition naming an unknown collection, and a building search by height under a
 * comma-decimal culture. Each scenario is an iterator of conditions given to Play.Run. The accept
 * and decline scenarios share WaitForTheCall for their opening steps. An iterator can return
 * nothing except its steps, so WaitForTheCall hands the dialogue panel back through a callback
 * that the caller stores in a local.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Commands;
using DialogueSystem.Runtime.Core;
using DialogueSystem.Runtime.Core.UI;
using EventsSystem;
using EventsSystem.Conditions;
using EventsSystem.EventMethods;
using Gameplay.Buildings;
using Gameplay.ObjectsSearching;
using Opencoding.CommandHandlerSystem;
using Gameplay.Units.Player.Workers;
using TransmissionSystem;
using TransmissionSystem.UI;
using UI.Clock;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class EventDecisionTests
    {
        [Fact]
        public void SecondDayCallOffersADecisionAndTheAcceptedMissionCompletes() => Play.Run(AcceptSurvivors);

        [Fact]
        public void DeclinedCallEndsWithItsLinesInTheLog() => Play.Run(DeclineSurvivors);

        [Fact]
        public void EventsTurnedOffBeforeTheStartRunTheGameStartEventWhenTurnedOn() => Play.Run(TurnEventsOn);

        private static IEnumerable<Func<bool>> TurnEventsOn()
        {
            // The player turned the events off in an earlier game and keeps them off until this one has started.
            UnityEngine.PlayerPrefs.SetInt(EventsSystemController.EventSystemDisabledKey, 1);
            yield return Play.Started;
            GameConsoleCommandHandler.Instance.SetEventsSystemState(true);
            // The assertion checks the game start event through the mission it leaves active.
            Assert.Contains(Object.FindObjectOfType<EventsSystemController>().ActiveMissions, mission => mission.Id == "mission_squad");
        }

        [Fact]
        public void CallTakenAtOnceFromTheRadioLeavesItsCloudHidden() => Play.Run(TakeTheCallAtOnce);

        private static IEnumerable<Func<bool>> TakeTheCallAtOnce()
        {
            yield return Play.Started;
            GameConsoleCommandHandler.Instance.SetEventsSystemState(true);
            var transmissions = Object.FindObjectOfType<TransmissionManager>();
            ((TimeSpeedSetter)Play.Get(transmissions, "_timeSpeedSetter")).SetFastSpeed();
            // The incoming call's cloud starts to show and the player takes the call from the radio right away.
            yield return () => (bool)Play.Get(transmissions, "_canInterruptCloudStartingTransmission");
            // The call is taken while its cloud can still be interrupted, before the cloud has
            // finished showing.
            Object.FindObjectOfType<TransmissionCanvas>().PushToTalkBtn.OnPointerClick(new PointerEventData(EventSystem.current));
            yield return Play.Frames(30);
            // Thirty frames later the cloud's canvas group must be fully transparent.
            Assert.Equal(0f, ((CanvasGroup)Play.Get(Object.FindObjectOfType<TransmissionCanvasAnimator>().CloudAnimator, "canvasGroup")).alpha);
        }

        [Fact]
        public void CommandConditionNamingAnObjectItDoesNotSearchForFails() => Play.Run(CheckUnsearchedObject);

        private static IEnumerable<Func<bool>> CheckUnsearchedObject()
        {
            yield return Play.Started;
            var condition = ScriptableObject.CreateInstance<Condition>();
            condition.conditionType = ConditionType.Command;
            var squads = new BaseObjectSearchSpecification { SearchType = SearchType.Squad, SelectOption = SelectOption.All };
            // The condition's only object collection has the id "squads" and selects every squad.
            condition.Objects = new List<EventObject> { new EventObject { Id = "squads", SearchSpecification = new ObjectsSearchSpecification { SearchSpecification = squads } } };
            // The designer's check names "groups", which the condition never searches for.
            var method = new EventMethodData { Name = "IsCollectionEmpty" };
            method.Parameters.Add(new EventMethodData.Parameter { Name = "objects", Value = "groups" });
            condition.ConditionGroups = new[] { new Condition.EventConditionsGroup { Conditions = new[] { new Condition.EventConditionMethod { EventMethodData = method } } } };

            // A check that names a collection id the condition never searched for makes the whole
            // condition come out false.
            Assert.False(EventDraft.CheckCondition(condition, Object.FindObjectOfType<EventsSystemController>()));
        }

        [Fact]
        public void BuildingHeightBoundsWrittenWithADecimalPointHoldOnACommaLocale() => Play.Run(FindByHeightOnACommaLocale);

        private static IEnumerable<Func<bool>> FindByHeightOnACommaLocale()
        {
            yield return Play.Started;
            // For a building of height 3.2 the bounds are written "2.7" and "3.7", so its own
            // height falls inside them.
            var building = Object.FindObjectsOfType<Building>().First(b => b.RawBuilding.Height > 1f);
            // Event data writes its numbers with a decimal point; the player's machine uses a decimal comma.
            var method = new EventMethodData { Name = "HeightBetween" };
            method.Parameters.Add(new EventMethodData.Parameter { Name = "min", Value = (building.RawBuilding.Height - 0.5f).ToString("0.0", CultureInfo.InvariantCulture) });
            method.Parameters.Add(new EventMethodData.Parameter { Name = "max", Value = (building.RawBuilding.Height + 0.5f).ToString("0.0", CultureInfo.InvariantCulture) });
            var search = new BaseObjectSearchSpecification { SearchType = SearchType.Building, SelectOption = SelectOption.All, Conditions = new[] { method } };
            var found = new List<ISearchableObject>();
            var culture = CultureInfo.CurrentCulture;
            // Under de-DE, '.' is the group separator, so a parse by the current culture would
            // read "2.7" as 27 and leave the building outside the bounds.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // Find adds every match to the list passed in.
                Object.FindObjectOfType<SceneContext>().Container.Resolve<ObjectsFinder>().Find(search, found);
            }
            finally
            {
                // Restoring the culture in finally keeps de-DE from leaking into later tests, even
                // when Find throws.
                CultureInfo.CurrentCulture = culture;
            }

            Assert.Contains(building, found);
        }

        private static IEnumerable<Func<bool>> AcceptSurvivors()
        {
            DialoguePanel panel = null;
            foreach (Func<bool> step in WaitForTheCall(p => panel = p))
            {
                yield return step;
            }
            var events = Object.FindObjectOfType<EventsSystemController>();
            // The worker count is taken before answering, as the baseline for the workers the
            // mission adds.
            int workers = WorkersController.WorkersCount;

            // Option 0 accepts the call, and the mission is active as soon as it is clicked.
            panel.Options[0].Click();
            Assert.Contains(events.ActiveMissions, mission => mission.Id == "mission_survivors");
            yield return () => events.IsMissionComplete("mission_survivors");
            // The two survivors join as workers; the check is "at least two more", so other
            // workers gained during the mission do not fail it.
            Assert.True(WorkersController.WorkersCount >= workers + 2);
        }

        private static IEnumerable<Func<bool>> DeclineSurvivors()
        {
            DialoguePanel panel = null;
            foreach (Func<bool> step in WaitForTheCall(p => panel = p))
            {
                yield return step;
            }
            var transmissions = Object.FindObjectOfType<TransmissionManager>();
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            // The unlock makes the outgoing broadcast outtrans_welcome available, which the radio
            // offers later in this scenario.
            Assert.True(CommandHandlers.ExecuteCommand("UnlockContent outtrans_welcome"));

            // Option 1 declines; once the spoken answer ends there is no active dialogue, and the
            // mission was never started.
            panel.Options[1].Click();
            yield return () => transmissions.ActiveDialogueId == null;
            Assert.DoesNotContain(Object.FindObjectOfType<EventsSystemController>().ActiveMissions, mission => mission.Id == "mission_survivors");
            // The player makes a broadcast from the radio while the answer is still spoken: the answer ends there and the
            // call goes into the log.
            Object.FindObjectOfType<TransmissionCanvas>().PushToTalkBtn.OnPointerClick(new PointerEventData(EventSystem.current));
            yield return () => panel.AnswersVisible;
            // The first radio option is the unlocked broadcast, which cuts off the reply still
            // being spoken and becomes the active dialogue.
            panel.Options[0].Click();
            Assert.Equal("outtrans_welcome", transmissions.ActiveDialogueId);
            // The log gains the declined call's reply, which confirms that the interrupted call
            // was still logged, together with the caller's line.
            yield return () => SaveHandler.SaveData.TransmissionLog.GetAsText().Contains("We have no room for you");
            Assert.Contains("Two of us are hiding near your base", SaveHandler.SaveData.TransmissionLog.GetAsText());
        }

        /// <summary>The player turns the events on from the console and speeds time up until the survivors call on day two.</summary>
        private static IEnumerable<Func<bool>> WaitForTheCall(Action<DialoguePanel> answers)
        {
            yield return Play.Started;
            GameConsoleCommandHandler.Instance.SetEventsSystemState(true);
            var transmissions = Object.FindObjectOfType<TransmissionManager>();
            ((TimeSpeedSetter)Play.Get(transmissions, "_timeSpeedSetter")).SetFastSpeed();
            // The panel is taken from the dialogue manager before the wait, so the condition can
            // watch it.
            var panel = ((DialogueManager)Play.Get(transmissions, "_dialogueManager")).DialoguePanel;
            yield return () => panel.AnswersVisible;
            Assert.Equal("call_survivors", transmissions.ActiveDialogueId);
            // Exactly two answers are offered: the callers use option 0 to accept and option 1 to
            // decline.
            Assert.Equal(2, panel.Options.Count);
            Assert.Equal("Two of us are hiding near your base. Can you take us in?", panel.TextPrinter.ShownText);
            answers(panel);
        }
    }
}
