/*
 * Builds player squads out of available workers, always taking the most experienced ones first and
 * capping a squad at four members. After the initial workers are created, an initial squad is
 * formed at the main headquarter and sent to its first entrance. Replenishing tops up an existing
 * squad in a building, and empty squads can also be made at a point. Conversion and building
 * errors are logged and rethrown.
 */
using Gameplay.Buildings;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Orders;
using Gameplay.Units.Player;
using Gameplay.Units.Workers.WorkSystem;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Controllers;
using System.Linq;
using System;

namespace Gameplay.Units
{
    [UsedImplicitly]
    public class SquadsCreator
    {
        [Inject] private readonly WorkController _workController;
        [Inject] private readonly CharactersConverter _charactersConverter;
        [Inject] private readonly GroupBuilder _groupBuilder;
        [Inject] private readonly SquadsConfig _squadsConfig;

        private const int MaxSquadMemberCount = 4;

        /// <summary>
        /// The first squad appears only after InitialWorkersCreatedSignal, once there are workers
        /// to convert.
        /// </summary>
        public SquadsCreator(SignalBus signalBus)
        {
            signalBus.Subscribe<InitialWorkersCreatedSignal>(SpawnSquadInFirstHq);
        }
        
        private void SpawnSquadInFirstHq(InitialWorkersCreatedSignal signal)
        {
            var initialSquad = TransformCiviliansToSquadAtBuilding(BuildingsController.MainHeadquarter);
            initialSquad.Movement.MoveTo(BuildingsController.MainHeadquarter.Enterable.GetEntrances()[0]);
        }

        /// <summary>
        /// Turns some civilians into squad members
        /// </summary>
        /// <returns>The created squad, or null if there are no available workers</returns>
        [CanBeNull]
        public Group TransformCiviliansToSquadAtBuilding(Building building)
        {
            var availableWorkersCount = _workController.AvailableWorkers.Count;
            if (availableWorkersCount <= 0)
            {
                Debug.Log("Can't create squad due to available workers count");
                return null;
            }

            // Example: with 2 available workers the squad has 2 members; with 10 it has 4.
            var squadMembersAmount = Mathf.Min(availableWorkersCount, MaxSquadMemberCount);
            try
            {
                var membersToSquad = SelectBestWorkersToSquad(squadMembersAmount);

                foreach (var member in membersToSquad)
                {
                    // Workers are converted to soldiers before the group is built from them.
                    _charactersConverter.ConvertToSoldier(member);
                }
                    
                var squad = _groupBuilder
                    .Clear()
                    .SetCharactersToUse(membersToSquad)
                    .SetBuilding(building)
                    .Build(_squadsConfig.GroupDraft);

                // Each new member tries to take items from the building's resource container.
                foreach (var character in squad.Characters)
                {
                    character.ItemsContainer.TryTakeFromResourceContainer(building.ResourcesContainer);
                }

                return squad;
            }
            catch (Exception)
            {
                Debug.LogError("Creating squad was unsuccessful due to exception");
                throw;
            }
        }

        public void ReplenishGroup(Group squad, Building building)
        {
            var availableWorkersCount = _workController.AvailableWorkers.Count;
            if (availableWorkersCount <= 0)
            {
                return;
            }

            // Example: a squad of 1 is missing 3 members; with 2 available workers, only 2 are
            // added.
            var missingMembersCount = MaxSquadMemberCount - squad.Characters.Count;
            if (missingMembersCount <= 0)
            {
                return;
            }

            var squadMembersAmount = Mathf.Min(availableWorkersCount, missingMembersCount);
            try
            {
                foreach (var member in SelectBestWorkersToSquad(squadMembersAmount))
                {
                    _charactersConverter.ConvertToSoldier(member);
                    member.ItemsContainer.TryTakeFromResourceContainer(building.ResourcesContainer);
                    // Members are converted, given items, then assigned to the squad before it
                    // moves into the building.
                    member.AssignGroup(squad, true);
                }
                
                squad.Movement.MoveTo(building.Enterable);
            }
            catch (Exception)
            {
                Debug.LogError("Replenish squad was unsuccessful due to exception");
                throw;
            }
        }

        /// <summary>
        /// Highest ExperienceLevel first; takes fewer when fewer workers are available.
        /// </summary>
        private Character[] SelectBestWorkersToSquad(int workersCount)
        {
            return _workController.AvailableWorkers
                .OrderByDescending(x => x.CharacterInfo.ExperienceLevel)
                .Take(workersCount)
                .ToArray();
        }

        public Group CreateEmptySquadAt(Vector3 position)
        {
            // The new squad has no characters, is put in its exchange-inactive state and gets zero
            // resource capacity.
            var group = _groupBuilder.Clear().SetPosition(position).Build(_squadsConfig.GroupDraft);
            group.SetExchangeInactiveState();
            group.ResourcesContainer.SetCapacity(0);
            return group;
        }
    }
}
