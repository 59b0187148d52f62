/*
 * Wraps an array of citizen entries in one serializable record.
 */
using System;

namespace GameCustomization.CitizensCustomization
{
    [Serializable]
    public struct CitizensData
    {
        public CitizenData[] citizens;
    }
}
