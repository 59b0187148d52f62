/*
 * Exercises StancesHandler on a bare GameObject and the static right-mouse squad-move setting
 * stored in PlayerPrefs.
 */
using Gameplay.Units;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class SquadTests
    {
        [Fact]
        public void StancesAreAddedOnceAndOnlyKnownOnesSwitch()
        {
            var squad = new GameObject("squad");
            try
            {
                var stances = squad.AddComponent<StancesHandler>();
                // UseStances is false before any stance is added and true once one is.
                Assert.False(stances.UseStances);

                stances.AddStance(GroupStanceId.HoldYourFire);
                stances.SetStateToStance(GroupStanceId.HoldYourFire, true);
                // Adding a stance that is already present keeps a single entry and its active
                // state; switching MoveAtWill, which was never added, leaves it inactive.
                stances.AddStance(GroupStanceId.HoldYourFire);
                stances.SetStateToStance(GroupStanceId.MoveAtWill, true);

                Assert.True(stances.UseStances);
                Assert.True(stances.IsActive(GroupStanceId.HoldYourFire));
                Assert.False(stances.IsActive(GroupStanceId.MoveAtWill));
                Assert.Single(stances.Stances);
            }
            finally
            {
                Object.DestroyImmediate(squad);
            }
        }

        [Fact]
        public void RightMouseMovesSquadsUntilThePlayerTurnsItOff()
        {
            try
            {
                // This expects true when no value is stored yet.
                Assert.True(SquadMoverInput.IsMoveSquadByRMB);
                SquadMoverInput.SetMovingByRMB(false);
                Assert.False(SquadMoverInput.IsMoveSquadByRMB);
            }
            finally
            {
                // Removing the key means the next run's first assert again sees no stored value.
                PlayerPrefs.DeleteKey("RMB_Moves_Squad");
            }
        }
    }
}
