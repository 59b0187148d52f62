/*
 * Pairs a sun position with an hour interval for sun-based conditions.
 */
using System;
using UnityEngine;

namespace EventsSystem.Conditions.ConditionsType
{
    [Serializable]
    public class SunSystemCondition
    {
        public SunPosition hourAddictedTo;
        public float hourInterval;
    }
}
