/*
 * Asset that holds the debris prefabs the factory picks from, either at random or by name.
 */
using UnityEngine;

namespace MapEssentials.Temp
{
    [CreateAssetMenu(fileName = "DebrisSet", menuName = "ScriptableObject/DebrisSet")]
    public class DebrisContainer : ScriptableObject
    {
        [SerializeField]
        private Debris[] debrisPrefabs;

        public Debris[] DebriPrefabs => debrisPrefabs;
    }
}
