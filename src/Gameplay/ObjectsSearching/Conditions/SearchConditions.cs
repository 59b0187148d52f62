/*
 * Collects the predicates that ObjectsFinder applies for enum filters needing more than an id or
 * type comparison. Each predicate type-tests the object and returns false for kinds it does not
 * handle, so such a filter excludes every unrelated object type.
 */
using Core.States;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Vehicles;

namespace Gameplay.ObjectsSearching.Conditions
{
    public static class SearchConditions
    {
        public static bool IsAbandon(ISearchableObject obj)
        {
            switch (obj)
            {
                case Building building:
                    // An unfinished building counts as abandoned, while a vehicle reports its own
                    // flag.
                    return !building.IsDone;
                case Vehicle vehicle:
                    return vehicle.IsAbandoned;
            }

            return false;
        }
        
        public static bool IsAdapted(ISearchableObject obj)
        {
            return obj is Building { IsDone: true };
        }

        public static bool IsFraction(ISearchableObject obj, Fraction fraction)
        {
            return obj is Group group && group.Fraction == fraction;
        }
        
        public static bool IsInState(ISearchableObject obj, StateType type)
        {
            return obj is Group group && group.StateMachine.InState(type);
        }

        public static bool HasPoiGroup(ISearchableObject obj, string groupId)
        {
            if (obj is Building building)
            {
                if (building.ContainsPoiGroup(groupId))
                    return true;
            }

            return false;
        }
    }
}
