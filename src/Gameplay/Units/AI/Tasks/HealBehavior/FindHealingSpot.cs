/*
 * Behavior-tree condition that picks a building where the group can heal and writes it into the
 * shared HealingSpot variable. On each update it rebuilds a list of finished buildings whose draft
 * has a soldiers' treatment module. Each building is inserted in sorted order, so the list's first
 * entry is the best candidate. That first entry becomes HealingSpot. With no candidates the task
 * fails and HealingSpot keeps its previous value.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Controllers;
using Gameplay.Buildings;
using JetBrains.Annotations;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.AI.Tasks.HealBehavior
{
    [TaskCategory("Selrozo/Army")]
    [UsedImplicitly]
    public class FindHealingSpot : GroupConditional
    {
        public SharedBehaviour HealingSpot;

        [Inject]
        private BuildingsController _buildingsController;

        private readonly List<Building> _healingBuildings = new List<Building>();

        /// <summary>
        /// Puts the best building first. Beds and healing speed compare y against x, which gives
        /// descending order. A null sorts before any building.
        /// </summary>
        private struct TreatmentPlaceCompare : IComparer<Building>
        {
            public Vector3 Position;

            public int Compare(Building x, Building y)
            {
                if (ReferenceEquals(x, y))
                {
                    return 0;
                }

                if (ReferenceEquals(y, null))
                {
                    return 1;
                }

                if (ReferenceEquals(x, null))
                {
                    return -1;
                }

                int compare = y.TreatmentSubWork.GetAvailableBedsCount()
                    .CompareTo(x.TreatmentSubWork.GetAvailableBedsCount());
                if (compare != 0)
                {
                    return compare;
                }

                compare = y.Draft.BedHealingSpeed.CompareTo(x.Draft.BedHealingSpeed);
                if (compare != 0)
                {
                    return compare;
                }

                // Ties fall back to cost distance on the pathfinding integer grid, nearest first.
                // For example, distances 3 and 7 give -1, so the building at distance 3 comes
                // first.
                Pathfinding.Int3 self = new Pathfinding.Int3(Position);
                Pathfinding.Int3 a = new Pathfinding.Int3(x.Position);
                Pathfinding.Int3 b = new Pathfinding.Int3(y.Position);

                int da = (self - a).costMagnitude;
                int db = (self - b).costMagnitude;

                if (System.Math.Abs(da - db) == 0)
                {
                    return 0;
                }

                return da <= db ? -1 : 1;
            }
        }

        private TreatmentPlaceCompare _treatmentPlaceCompare;

        public override TaskStatus OnUpdate()
        {
            // Cleared every update so that buildings from an earlier tick never carry over.
            _healingBuildings.Clear();
            // Set before the loop so that every comparison measures from the group's current
            // position.
            _treatmentPlaceCompare.Position = Group.Position;
            for (int i = 0; i < _buildingsController.AdaptedBuildings.Count; i++)
            {
                Building building = _buildingsController.AdaptedBuildings[i];
                if (building.IsDone && building.Draft.HasSoldiersTreatmentModule)
                {
                    _healingBuildings.AddSorted(building, _treatmentPlaceCompare);
                }
            }

            if (_healingBuildings.Count > 0)
            {
                HealingSpot.SetValue(_healingBuildings[0]);
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
