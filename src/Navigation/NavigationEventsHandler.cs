/*
 * Empties the shared Wall.ValidatedWalls collection when this modifier wakes, when it is destroyed
 * and after each graph update finishes. Each override calls the GraphModifier base method first,
 * keeping the base class's own handling.
 */
using Gameplay.Buildings;
using Pathfinding;
using UnityEngine;
using static Gameplay.Buildings.Building;

namespace Navigation
{
    public class NavigationEventsHandler : GraphModifier
    {
        protected override void Awake()
        {
            base.Awake();
            
            Wall.ValidatedWalls.Clear();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Wall.ValidatedWalls.Clear();
        }

        public override void OnGraphsPostUpdate()
        {
            base.OnGraphsPostUpdate();

            Wall.ValidatedWalls.Clear();
        }

    }
}
