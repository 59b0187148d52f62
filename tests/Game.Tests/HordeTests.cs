/*
 * Checks two enemy-side rules. AffiliationProvider keeps its own copy of the starting
 * affiliations, raises its change event on each Set and throws for a fraction it never held.
 * TargetSelectionModifiers gives a multiplier of 1 to any target type missing from its list.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class HordeTests
    {
        [Fact]
        public void HordeTurnsHostileWhenItsAffiliationChanges()
        {
            var initial = new Dictionary<Fraction, Affiliation> { { Fraction.Player, Affiliation.Neutral } };
            var horde = new AffiliationProvider(initial);
            int changes = 0;
            horde.OnAffiliationChange += () => changes++;
            // Editing the source dictionary after construction does not reach the provider, so the
            // entries were copied.
            initial[Fraction.Player] = Affiliation.Own;

            Assert.Equal(Affiliation.Neutral, horde.Get(Fraction.Player));
            horde.Set(Fraction.Player, Affiliation.Hostile);
            // Army was not in the starting set, and Set adds it. Each of the two Sets raises the
            // event once.
            horde.Set(Fraction.Army, Affiliation.Hostile);

            Assert.Equal(Affiliation.Hostile, horde.Get(Fraction.Player));
            Assert.Equal(Affiliation.Hostile, horde.Get(Fraction.Army));
            Assert.Equal(2, changes);
            Assert.Throws<KeyNotFoundException>(() => horde.Get(Fraction.Bandits));
        }

        [Fact]
        public void TargetAppetiteDefaultsToOneForUnlistedTypes()
        {
            var modifiers = ScriptableObject.CreateInstance<TargetSelectionModifiers>();
            modifiers.TargetTypeAppetite = new[]
            {
                new TargetTypeAppetite { Type = TargetType.Farm, Appetite = 0.2f },
                new TargetTypeAppetite { Type = TargetType.Human, Appetite = 1.5f },
            };

            Assert.Equal(1.5f, modifiers.GetTargetTypeModifier(TargetType.Human));
            Assert.Equal(0.2f, modifiers.GetTargetTypeModifier(TargetType.Farm));
            // BuildingPassive has no entry, so it gets the neutral multiplier 1.
            Assert.Equal(1f, modifiers.GetTargetTypeModifier(TargetType.BuildingPassive));
            Object.DestroyImmediate(modifiers);
        }
    }
}
