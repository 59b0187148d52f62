/*
 * Gives characters random appearance ids. Infected groups get ids from 1 to infectedTextureCount,
 * and all other groups get ids from 0 to one less than the citizen texture array's depth. The
 * generator uses a fixed seed, so every instance produces the same sequence.
 */
using System.Collections.Generic;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Unity.Mathematics;
using UnityEngine;

namespace Controllers
{
    public class TextureRandomizerController : MonoBehaviour
    {
        [SerializeField]
        private Texture2DArray citizenTextureArray;

        [SerializeField]
        private int infectedTextureCount;
        
        /// <summary>
        /// The fixed seed makes every instance draw the same sequence of values.
        /// </summary>
        private Unity.Mathematics.Random _random = new Unity.Mathematics.Random(342);

        public void RandomizeTexturesForHorde(Group group)
        {
            foreach (Character npc in group.Characters)
            {
                // The Unity object's bool conversion skips characters that have no randomizer.
                if (npc.CharacterTextureRandomizer)
                {
                    // The upper bound of NextInt is exclusive, so the +1 includes the last id. For
                    // example, a count of 4 gives ids 1 to 4.
                    npc.CharacterTextureRandomizer.SetAppearanceId(_random.NextInt(1, infectedTextureCount + 1));
                }
            }
        }

        public void RandomizeTextureForWorker(Character worker)
        {
            // Picks any slice of the array, from 0 to depth minus 1.
            worker.CharacterTextureRandomizer.SetAppearanceId(_random.NextInt(citizenTextureArray.depth));
        }

        public void RandomizeTexturesForWorkers(IEnumerable<Character> workers)
        {
            foreach (Character worker in workers)
            {
                RandomizeTextureForWorker(worker);
            }
        }

        public void RandomizeTexturesForGroup(Group group)
        {
            // Infected groups use the horde range; every other fraction is treated as workers.
            if (group.Fraction == Fraction.Infected)
            {
                RandomizeTexturesForHorde(group);
                return;
            }

            RandomizeTexturesForWorkers(group.Characters);
        }
    }
}
