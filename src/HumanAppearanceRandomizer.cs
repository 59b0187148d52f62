/*
 * Gives every object made by the linked spawner a random appearance id. It does this once, one
 * frame after start.
 */
using System.Collections;
using Gameplay.Units.Characters;
using UnityEngine;

public class HumanAppearanceRandomizer : MonoBehaviour
{
    [SerializeField]
    private GameObjectSpawner gameObjectSpawner;

    private IEnumerator Start()
    {
        // Wait to spawner end spawning instances.
        yield return null;

        foreach (var obj in gameObjectSpawner.SpawnedInstances)
        {
            // Random.Range with int arguments excludes the upper bound, so ids run from 0 to 10.
            // Every spawned instance must carry a CharacterTextureRandomizer.
            obj.GetComponent<CharacterTextureRandomizer>().SetAppearanceId(Random.Range(0, 11));
        }
    }
}
