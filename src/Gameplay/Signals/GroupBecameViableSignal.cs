/*
 * Group lifecycle messages: creation and viability are readonly structs, while the immigrant
 * sighting and HQ arrival messages are classes, so those two are passed by reference and can be
 * null.
 */
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.Interfaces;
using UnityEngine;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable UnusedMember.Global
namespace Gameplay.Signals
{
    public readonly struct GroupCreateSignal
    {
        public readonly Group Group;

        public GroupCreateSignal(Group group)
        {
            Group = group;
        }
    }
    /// <summary>
    /// Typed as IGroup, so any group implementation can be reported, not only the concrete Group.
    /// </summary>
    public readonly struct GroupBecameViableSignal
    {
        public readonly IGroup Group;

        public GroupBecameViableSignal(IGroup group)
        {
            Group = group;
        }
    }

    public class ImmigrantsSpottedSignal
    {
        public readonly Group Group;

        public ImmigrantsSpottedSignal(Group group)
        {
            Group = group;
        }
    }

    public class ImmigrantsReachedHqSignal
    {
        public readonly Group Group;

        public ImmigrantsReachedHqSignal(Group group)
        {
            Group = group;
        }
    }
}
