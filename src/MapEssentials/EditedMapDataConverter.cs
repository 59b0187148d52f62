/*
 * Declares an empty converter class in the MapEssentials namespace.
 */
using Gameplay.Buildings;
using UnityEngine;
using Controllers.Weather;

namespace MapEssentials
{
    public class EditedMapDataConverter
    {
    }
}
