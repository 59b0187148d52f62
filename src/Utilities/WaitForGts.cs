/*
 * A coroutine wait that ends once Gts units of TimeController.GameplayTime have passed since
 * construction or the last Reset.
 */
using System.Collections;
using System.Collections.Generic;
using Controllers.Time;
using UnityEngine;

namespace Utilities
{
    public sealed class WaitForGts : IEnumerator
    {
        public float Gts;
        private float _startTime;

        public WaitForGts(float gts)
        {
            Gts = gts;
            _startTime = TimeController.GameplayTime;
        }

        public bool MoveNext()
        {
            // The wait continues while this returns true; for example, Gts 2 started at time 10
            // ends when GameplayTime reaches 12.
            return TimeController.GameplayTime - _startTime < Gts;
        }

        public void Reset()
        {
            _startTime = TimeController.GameplayTime;
        }

        public object Current => null;
    }
}
