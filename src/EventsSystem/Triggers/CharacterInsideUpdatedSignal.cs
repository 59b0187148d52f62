/*
 * Trigger signal raised for an enterable whose characters inside have changed; the enterable is
 * also the object the marker relates to. Its two event methods are registered by name through
 * EventMethod. Each returns false unless the enterable is a Building, and otherwise passes the
 * range check to that building.
 */
using EventsSystem.EventMethods.Attributes;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units;

namespace EventsSystem.Triggers
{
    public class CharacterInsideUpdatedSignal : EventTriggerSignal
    {
        public readonly IEnterable Enterable;
        
        public override TriggerType TriggerType => TriggerType.CharactersInsideUpdated;
        public override object ObjectRelatedToMarker => Enterable;

        public CharacterInsideUpdatedSignal(IEnterable enterable)
        {
            Enterable = enterable;
        }

        [EventMethod("FractionCharactersBetween")]
        public bool FractionCharactersBetween(Fraction fraction, int min, int max)
        {
            return Enterable is Gameplay.Buildings.Building buildingEnter &&
                   buildingEnter.FractionCharactersBetween(fraction, min, max);
        }
        
        /// <summary>
        /// Only min and max reach the building; the fraction argument is not passed on.
        /// </summary>
        [EventMethod("WorkersInsideBetween")]
        public bool WorkersInsideBetween(Fraction fraction, int min, int max)
        {
            return Enterable is Gameplay.Buildings.Building buildingEnter &&
                   buildingEnter.WorkersInsideBetween(min, max);
        }
    }
}
