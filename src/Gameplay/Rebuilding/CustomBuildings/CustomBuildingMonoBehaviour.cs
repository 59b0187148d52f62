/*
 * Building subclass that adds no members or behavior of its own.
 */
using Gameplay.Buildings;
using UnityEngine;

namespace Gameplay.Rebuilding.CustomBuildings
{
    public class CustomBuildingMonoBehaviour : Building
    {
    }
}
