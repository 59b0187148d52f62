/*
 * Pairs a number with a comparison sign to express a numeric condition.
 */
using System;
using UnityEngine;

namespace EventsSystem.Conditions.ConditionsType
{
    [Serializable]
    public struct NumericalCondition
    {
        public float numericValue;
        public MathSign mathSign;
    }
}
