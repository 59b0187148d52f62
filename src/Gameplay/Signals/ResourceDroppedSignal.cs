/*
 * Message describing a resource drop: which resource, the world position, and whether it landed on
 * the ground or at a building.
 */
using Gameplay.GameResources;
using UnityEngine;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable UnusedMember.Global
namespace Gameplay.Signals
{
    public struct ResourceDroppedSignal
    {
        public readonly ResourceID Resource;
        public readonly Vector3 Position;
        public readonly DropPlaceType DropPlace;

        public ResourceDroppedSignal(ResourceID resourceID, Vector3 position, DropPlaceType dropPlace)
        {
            Resource = resourceID;
            Position = position;
            DropPlace = dropPlace;
        }
        
        
        /// <summary>
        /// Nested in the signal, so code outside names it ResourceDroppedSignal.DropPlaceType.
        /// </summary>
        public enum DropPlaceType
        {
            Ground,
            Building
        }
    }
}
