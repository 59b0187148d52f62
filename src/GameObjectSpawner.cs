/*
 * Instantiates a grid of copies of one prefab as children of this object. The grid extends in
 * negative x and z from this object's position. Each instance is exposed in creation order through
 * SpawnedInstances.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectSpawner : MonoBehaviour
{
    [SerializeField]
    private bool spawnOnStart = true;

    [SerializeField]
    private GameObject objectToSpawn;

    [SerializeField]
    private int rows = 25;

    [SerializeField]
    private int columns = 40;

    public IReadOnlyList<GameObject> SpawnedInstances => _spawnedInstances;
    
    private readonly List<GameObject> _spawnedInstances = new List<GameObject>();

    private void Start()
    {
        if (spawnOnStart)
        {
            Spawn();
        }
    }

    private void Spawn()
    {
        _spawnedInstances.Clear();
        // The loops count down, so instances sit at offsets 0 to -(columns-1) on x and 0 to
        // -(rows-1) on z. With the defaults of 25 rows and 40 columns this makes 1000 instances. A
        // row or column count of zero or less spawns nothing.
        for (int i = 0; i > -rows; i--)
        {
            for (int j = 0; j > -columns; j--)
            {
                var spawnPosition = transform.position + new Vector3(j, 0, i);
                var instance = Instantiate(objectToSpawn, spawnPosition, Quaternion.identity, transform);
                _spawnedInstances.Add(instance);
            }
        }
    }
}
