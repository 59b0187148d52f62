/*
 * Decides how immigrant groups arrive and what happens to them. A broadcast roll in TrySpawn
 * picks, by weighted chance, between doing nothing, spawning immigrants directly, queuing an event
 * and starting an invite event, and each of these outcomes resets the spawner's cooldown. A
 * spotted signal makes the group and its first helping ID current and marks every part carrying
 * that ID as waiting, and accept or decline then act on that same current set. Groups that reach
 * HQ are converted to workers. This object and the spawner register themselves as function
 * libraries with the dialogue manager.
 */
using System;
using Controllers.CharacterLogic;
using DialogueSystem.Runtime.Core;
using EventsSystem;
using EventsSystem.Triggers;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using JetBrains.Annotations;
using Serialization;
using SpawnSystem;
using TransmissionSystem;
using UnityEngine.Internal;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Immigrants
{
    [UsedImplicitly]
    public class ImmigrantsController
    {
        [Inject]
        private TransmissionManager _transmissionManager;

        [Inject]
        private GroupsController _groupsController;

        [Inject]
        private ImmigrantsSpawner _immigrantsSpawner;

        [Inject]
        private EventsSystemController _eventsSystemController;

        [Inject]
        private CharactersConverter _charactersConverter;

        [Inject]
        private EventsLimiter _eventsLimiter;

        [Inject]
        private SpawnSystemController _spawnSystemController;

        [Inject]
        private SignalBus _signalBus;

        [Inject]
        private CitizensController _citizensController;

        [Inject]
        private Mood.MoodController _moodController;

        /// <summary>
        /// ID shared by all parts of the current immigrant wave; it is empty when the spotted group
        /// had no helping ID.
        /// </summary>
        public string CurrentImmigrantsId => _currentID;
        public event Action<Group> GroupAccepted;
        public event Action<Group> GroupDennied;

        public readonly ImmigrantsSettings Settings;

        private string _currentID;
        private Group _currentGroup;

        /// <summary>
        /// Running total of characters converted at HQ, summed over every group.
        /// </summary>
        public int ImmigrantsTaken = 0;
        /// <summary>
        /// Signals are subscribed through the constructor's signalBus argument, while the
        /// conversion signal fires through the injected _signalBus field.
        /// </summary>
        public ImmigrantsController(DialogueManager dialogueManager, ImmigrantsSpawner immigrantsSpawner, ImmigrantsSettings settings, SignalBus signalBus)
        {
            Settings = settings;
            dialogueManager.AddFunctionLibrary(this);
            _immigrantsSpawner = immigrantsSpawner;
            dialogueManager.AddFunctionLibrary(_immigrantsSpawner);
            signalBus.Subscribe<ImmigrantsSpottedSignal>(ImmigrantsSpottedSignal);
            signalBus.Subscribe<ImmigrantsReachedHqSignal>(OnImmigrantsReachedHq);
        }

        private void ImmigrantsSpottedSignal(ImmigrantsSpottedSignal obj)
        {
            ImmigrantsSpotted(obj.Group);
        }

        [UsedImplicitly]
        public bool AcceptImmigrants()
        {
            // Without an ID only the spotted group itself is accepted, and only while it still has
            // characters; the method returns true either way.
            if (string.IsNullOrEmpty(_currentID))
            {
                if (_currentGroup != null && !_currentGroup.IsEmpty())
                {
                    AcceptSpecificImmigrants(_currentGroup);
                }

                return true;
            }

            // With an ID, every immigrant group carrying it is accepted, which covers each part
            // that ImmigrantsSpawner.SpawnImmigrants split the wave into.
            foreach (Group group in _groupsController.Groups)
            {
                if (group.Fraction != Fraction.Immigrants || !group.HasId(_currentID))
                {
                    continue;
                }

                AcceptSpecificImmigrants(group);
            }

            return true;
        }

        public void AcceptSpecificImmigrants(Group group)
        {
            // Groups of any other fraction are ignored without raising GroupAccepted.
            if (group.Fraction != Fraction.Immigrants)
            {
                return;
            }

            // Listeners see the group before its state changes; marking the transmission as played
            // also stops MarkWaitingForTransmission from queuing it again.
            GroupAccepted?.Invoke(group);
            group.ImmigrantsTransmissionPlayed = true;
            group.ImmigrantsState = ImmigrantsState.Accepted;
        }

        [UsedImplicitly]
        public bool DeclineImmigrants()
        {
            // Uses the same selection rules as AcceptImmigrants, but declines the groups.
            if (string.IsNullOrEmpty(_currentID))
            {
                if (_currentGroup != null && !_currentGroup.IsEmpty())
                {
                    DeclineSpecificImmigrant(_currentGroup);
                }

                return true;
            }

            foreach (Group group in _groupsController.Groups)
            {
                if (group.Fraction != Fraction.Immigrants || !group.HasId(_currentID))
                {
                    continue;
                }

                DeclineSpecificImmigrant(group);
            }

            return true;
        }

        public bool DeclineSpecificImmigrant(Group group)
        {
            // Returns false for a non-immigrant group so the caller can tell that nothing changed.
            if (group.Fraction != Fraction.Immigrants)
            {
                return false;
            }

            GroupDennied?.Invoke(group);
            group.ImmigrantsTransmissionPlayed = true;
            group.ImmigrantsState = ImmigrantsState.Decline;
            return true;
        }

        private void OnImmigrantsReachedHq(ImmigrantsReachedHqSignal obj)
        {
            OnImmigrantsReachedHq(obj.Group);
        }
        
        private void OnImmigrantsReachedHq(Group group)
        {
            // The converted signal fires before any character is converted, so listeners still see
            // the group's original members.
            _signalBus.Fire(new ImmigrantsGroupConvertedSignal(group));
            ImmigrantsTaken += group.Characters.Count;

            // Walking from the last index keeps the loop valid if ConvertToWorker removes the
            // character from group.Characters; each converted character adds one new-citizen mood
            // modifier.
            for (int i = group.Characters.Count - 1; i >= 0; i--)
            {
                Character groupCharacter = group.Characters[i];
                _charactersConverter.ConvertToWorker(groupCharacter);
                _moodController.AddNewCitizenModifier();
            }
        }

        [UsedImplicitly]
        public bool StartBroadcastInviteSystem()
        {
            TrySpawn();
            return true;
        }

        [UsedImplicitly]
        public bool SpawnImmigrantsAccepted()
        {
            // Spawns a wave and makes its ID current with no single group, so the AcceptImmigrants
            // call that follows accepts every part by ID at once.
            _currentID = _immigrantsSpawner.SpawnImmigrants();
            _currentGroup = null;
            AcceptImmigrants();
            return true;
        }
        
        [UsedImplicitly]
        public bool IsLastCachedImmigrantsCountInRange(float min, float max)
        {
            int count = _immigrantsSpawner.LastCachedImmigrantsCount;;
            // Both bounds are inclusive; for example, a cached count of 5 passes for min 5 and max
            // 5.
            return count >= min && count <= max;
        }

        private void TrySpawn()
        {
            //получить шанс спавна
            //заспавнить если шанс выпадает на диапазон
            //получить шанс события
            //заспавнить событие
            var cooldown = _immigrantsSpawner.CurrentCooldown;
            // A broadcast is allowed only once CurrentCooldown has counted down to zero or below;
            // the spawner's passive timer lowers the same value.
            if (cooldown > 0)
            {
                LogPrinter.PrintLog($"Immigrants invite is on cooldown - {cooldown}");
                return;
            }
            
            if(!_eventsLimiter.CanRunImmigrantInvite())
            {
                LogPrinter.PrintLog($"Immigrants invite is limited by event slots");
                return;
            }

            // The multiplier scales only the two spawn weights, so larger towns shift the odds
            // toward doing nothing or starting an event. With the default settings, 100 or fewer
            // citizens give 1, 300 give 0.55, and 500 or more give the floor of 0.1.
            var citizenshipFlexibility =
                    Settings.GetCitizenshipFlexibilityMultiplierForImmigrantsGroups(_citizensController.Citizens.Count);
            
            // The weights are stacked into cumulative thresholds. With the defaults and a
            // multiplier of 1 the total is 0.9: nothing happens below 0.2, a direct spawn below
            // 0.5, a queued event below 0.7, and the invite event from 0.7 up to 0.9. With a
            // multiplier of 0.55 the thresholds become 0.2, 0.365 and 0.475 out of 0.675.
            var totalChance = Settings.ChanceForNothing + Settings.ChanceToSpawnImmigrantsNoTransmission * 
                citizenshipFlexibility + Settings.ChanceToSpawnImmigrantsWithTransmission * citizenshipFlexibility + Settings.ChanceToStartEvent;
            var chance = Random.Range(0f, totalChance);
            var chanceForNothing = Settings.ChanceForNothing;
            var chanceToSpawnImmigrantsNoTransmission =
                Settings.ChanceToSpawnImmigrantsNoTransmission * citizenshipFlexibility + chanceForNothing;
            var chanceToSpawnImmigrantsWithTransmission =
                Settings.ChanceToSpawnImmigrantsWithTransmission * citizenshipFlexibility + chanceToSpawnImmigrantsNoTransmission;
            var chanceToStartEvent = Settings.ChanceToStartEvent;
            
            LogPrinter.PrintLogEditor($"Total Chance : {totalChance}");
            LogPrinter.PrintLogEditor($"Chance : {chance}");
            LogPrinter.PrintLogEditor($"ChanceForNothing : {chanceForNothing}");
            LogPrinter.PrintLogEditor($"ChanceToSpawnImmigrantsNoTransmission : {chanceToSpawnImmigrantsNoTransmission}");
            LogPrinter.PrintLogEditor($"ChanceToSpawnImmigrantsWithTransmission : {chanceToSpawnImmigrantsWithTransmission}");
            LogPrinter.PrintLogEditor($"CitizenshipFlexibility : {citizenshipFlexibility}");
            
            if (chance < chanceForNothing)
            {
                LogPrinter.PrintLog($"Nothing happen after broadcast");
                _immigrantsSpawner.CurrentCooldown = Settings.Cooldown;
            }
            else if (chance >= chanceForNothing && chance < chanceToSpawnImmigrantsNoTransmission)
            {
                LogPrinter.PrintLog($"Spawned immigrants without event");
                // This runs before the cooldown reset, so the spawner's size formula still sees
                // the current, non-positive cooldown.
                _immigrantsSpawner.SpawnImmigrants();
                _immigrantsSpawner.CurrentCooldown = Settings.Cooldown;
            }
            else if (chance >= chanceToSpawnImmigrantsNoTransmission && chance < chanceToSpawnImmigrantsWithTransmission)
            {
                LogPrinter.PrintLog($"Spawned immigrants with event");
                // This branch spawns nothing itself; it only adds the event to the event pool.
                _eventsSystemController.LoadAndAddToEventPool("event_newpeople");
                _immigrantsSpawner.CurrentCooldown = Settings.Cooldown;
            }
            else if (chance >= chanceToSpawnImmigrantsWithTransmission)
            {
                LogPrinter.PrintLog($"Not spawning immigrants, option with events list");
                _eventsSystemController.StartEventByInvite();
                _immigrantsSpawner.CurrentCooldown = Settings.Cooldown;
            }
            else
            {
                UnityEngine.Debug.LogError("Immigrants Spawn failed");
            }
        }

        private void ImmigrantsSpotted(Group immigrants)
        {
            // Non-immigrant groups leave the current ID and group untouched.
            if (immigrants.Fraction != Fraction.Immigrants)
            {
                return;
            }

            // The first helping ID identifies the wave; an empty ID makes later accept or decline
            // calls act on this group alone.
            _currentID = immigrants.HelpingIds.Count > 0 ? immigrants.HelpingIds[0] : string.Empty;
            _currentGroup = immigrants;

            bool canPlayTransmission = false;
            if (string.IsNullOrEmpty(_currentID))
            {
                canPlayTransmission = MarkWaitingForTransmission(_currentGroup);
            }
            else
            {
                // Every part of the wave is marked, but the dilemma action starts at most once,
                // and only if at least one part was newly marked.
                foreach (Group group in _groupsController.Groups)
                {
                    if (group.Fraction != Fraction.Immigrants || !group.HasId(_currentID))
                    {
                        continue;
                    }

                    if (MarkWaitingForTransmission(group))
                    {
                        canPlayTransmission = true;
                    }
                }
            }

            if (canPlayTransmission)
            {
                _eventsSystemController.StartAction("action_start_dilemma_immigrants_spotted");
            }
        }

        private bool MarkWaitingForTransmission(Group immigrant)
        {
            // Groups hostile to the player are declined as soon as they are spotted and never
            // trigger the dilemma.
            if (immigrant.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
            {
                immigrant.ImmigrantsTransmissionPlayed = true;
                immigrant.ImmigrantsState = ImmigrantsState.Decline;
                return false;
            }

            // Skipping groups that are already played or already waiting stops the dilemma from
            // starting again when another part of the same wave, or the same group, is spotted
            // later.
            if (immigrant.ImmigrantsTransmissionPlayed ||
                immigrant.ImmigrantsState == ImmigrantsState.WaitingForTransmission)
            {
                return false;
            }

            immigrant.ImmigrantsState = ImmigrantsState.WaitingForTransmission;

            return true;
        }
    }
}
