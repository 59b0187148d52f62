/*
 * Contract for a unit group that can be targeted on the map. It exposes its fraction, its draft,
 * its characters and components for affiliation, targeting, collisions, enemies, fog of war and
 * vehicles. It can move, show and hide, reports emptiness through IsEmpty and the OnEmpty event,
 * and tells whether its characters are inside an enterable.
 */
using System;
using System.Collections.Generic;
using Gameplay.CollisionDetections;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Enemy;
using Gameplay.Units.Icons;
using Gameplay.Units.Virtual;
using UnityEngine;

namespace Gameplay.Units.Interfaces
{
    public interface IGroup : ITargetable
    {
        Pointer Pointer { get; }
        event Action<IGroup> OnEmpty;

        bool IsEmpty();
        bool IsVisible();
        float FightRange { get; }
        Fraction Fraction { get; }

        GroupDraft Draft { get; }
        AffiliationProvider AffiliationProvider { get; }
        TargetHandler TargetHandler { get; }
        TargetSelector TargetSelector { get; }
        CollisionDetector CollisionDetector { get; }
        EnemiesProvider EnemiesProvider { get; }
        /// <summary>
        /// FogOfWarHandler is the only settable component, so it can be replaced after the group
        /// exists.
        /// </summary>
        FogOfWarHandler FogOfWarHandler { get; set; }
        VehicleHandler VehicleHandler { get; }
        IReadOnlyList<ICharacter> ICharacters { get; }

        void MoveTo(Vector3 position);
        void Show();
        void Hide(bool shouldHideImmediately = false);
        /// <summary>
        /// This overload checks one given enterable; the parameterless overload below checks for
        /// any enterable.
        /// </summary>
        bool IsInsideEnterable(IEnterable enterable);
        bool AreAllCharactersInEnterable();
        void HideWhenNecessary();
        bool IsInsideEnterable();
    }
}
