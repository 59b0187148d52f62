/*
 * Unit tests for Health: hit points clamped between 0 and the max, OnDeath raised once per death,
 * revival by healing, the kill-fraction check, and death deferred until InvokeOnDead is called by
 * hand.
 */
using Gameplay.Units;
using Xunit;

namespace Game.Tests
{
    public class HealthTests
    {
        [Fact]
        public void LethalHitsRaiseDeathOnceAndHealingRevives()
        {
            var health = new Health(100f);
            int deaths = 0;
            health.OnDeath += () => deaths++;

            health.SubtractHp(30f, SubtractionHpReason.Enemy);
            Assert.Equal(70f, health.Hp);
            Assert.False(health.IsDead());

            // 500 takes the hit points to 0 and raises OnDeath. The further 10-point hit on the
            // dead unit must not raise it again.
            health.SubtractHp(500f, SubtractionHpReason.Enemy);
            health.SubtractHp(10f, SubtractionHpReason.Enemy);
            Assert.Equal(0f, health.Hp);
            Assert.True(health.KilledByEnemy);
            Assert.Equal(1, deaths);

            // Healing 150 is clamped to the max of 100 and revives the unit, so Kill raises a
            // second death. Kill clears the KilledByEnemy flag that the enemy hits set.
            health.AddHp(150f);
            Assert.Equal(100f, health.Hp);
            health.Kill();
            Assert.Equal(2, deaths);
            Assert.False(health.KilledByEnemy);
        }

        [Fact]
        public void UnitRevivedToFullHealthRaisesDeathAgain()
        {
            var health = new Health(100f);
            int deaths = 0;
            health.OnDeath += () => deaths++;

            // SetMaxHealth after a kill restores the unit, so the next Kill counts as a new death.
            health.Kill();
            health.SetMaxHealth();
            health.Kill();
            Assert.Equal(2, deaths);
        }

        [Fact]
        public void CanBeKilledTakesAFractionOfMaxHp()
        {
            var health = new Health(100f);
            health.SetHp(40f);

            // With 40 of 100 left, 0.5 of the max is 50, which is at least 40, so the unit can be
            // killed; 0.3 of the max is 30, which is below 40.
            Assert.True(health.CanBeKilled(0.5f));
            Assert.False(health.CanBeKilled(0.3f));
        }

        [Fact]
        public void DeathCanBeDeferredAndNearlyFullHealthSnapsToMax()
        {
            var health = new Health(200f);
            int deaths = 0;
            health.OnDeath += () => deaths++;

            health.SetMaxHp(0f);
            // 0.02 of the 200 max removes 4 and leaves 196, which CheckIfNearMax snaps back to
            // 200. Later 0.5 removes 100, which is too far below the max to snap.
            health.SubtractNormalizedHp(0.02f, SubtractionHpReason.Enemy);
            health.CheckIfNearMax();
            Assert.Equal(200f, health.Hp);

            health.SubtractNormalizedHp(0.5f, SubtractionHpReason.Enemy);
            health.CheckIfNearMax();
            Assert.Equal(100f, health.Hp);

            // With false, OnDeath is held back: the unit is dead but no event fires until
            // InvokeOnDead, and a second call does not raise it again.
            health.SubtractHp(150f, SubtractionHpReason.Enemy, false);
            Assert.True(health.IsDead());
            Assert.Equal(0, deaths);
            health.InvokeOnDead();
            health.InvokeOnDead();
            Assert.Equal(1, deaths);
        }
    }
}
