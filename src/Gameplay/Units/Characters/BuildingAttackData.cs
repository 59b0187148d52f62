/*
 * Holds the building a character is attacking, with a point and a direction. Clear resets only the
 * building reference.
 */
using Gameplay.Buildings;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Characters
{
    public class BuildingAttackData
    {
        public Building Building;
        public Vector3 Point;
        public Vector3 Dir;

        public void Clear()
        {
            Building = null;
        }
    }
}
