/*
 * Serializable pair that assigns one Affiliation to one Fraction.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Gameplay.Units
{
    [Serializable]
    public struct FractionAffiliation
    {
        public Fraction Fraction;
        public Affiliation Affiliation;
    }
}
