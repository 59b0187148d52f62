/*
 * Checks Markable against a fake building that records every SetVisuallyValidState call it gets.
 * Two blockers mark the building invalid, then one clears twice and the other once, and the
 * recorded states must show it turning valid only once both blockers have cleared.
 */
using System.Collections.Generic;
using Gameplay.Rebuilding;
using Xunit;

namespace Game.Tests
{
    public class AdaptationTests
    {
        private class Building : IMarkableObject
        {
            /// <summary>
            /// One entry per call Markable makes, in call order.
            /// </summary>
            public readonly List<bool> States = new List<bool>();

            public Building()
            {
                Markable = new Markable(this);
            }

            public Markable Markable { get; }

            public void SetVisuallyValidState(bool state)
            {
                States.Add(state);
            }
        }

        [Fact]
        public void BuildingLooksValidOnlyWhenNoBlockerIsLeft()
        {
            var building = new Building();
            var cursor = new object();
            var wall = new object();

            building.Markable.MarkInvalid(cursor);
            building.Markable.MarkInvalid(wall);
            building.Markable.MarkValid(cursor);
            // A repeated MarkValid from the same blocker, while the wall still blocks.
            building.Markable.MarkValid(cursor);
            building.Markable.MarkValid(wall);

            // One false for each MarkInvalid and a single true. So the MarkValid calls made while
            // the wall still blocks, the repeated one included, must record nothing.
            Assert.Equal(new[] { false, false, true }, building.States);
        }
    }
}
