using Gameplay.Buildings;
using UnityEngine;
using Controllers.Weather;
using Gameplay.Units.Animals.AnimalBehaviour;

namespace MapEssentials
{
    public class EditedMapDataConverter
    {
    }
}
