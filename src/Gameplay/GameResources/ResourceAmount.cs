/*
 * Serializable pair of a resource identifier and a float quantity of it.
 */
using System;

namespace Gameplay.GameResources
{
    [Serializable]
    public struct ResourceAmount
    {
        public ResourceID ResourceID;
        public float Quantity;
    }    
}
