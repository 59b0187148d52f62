/*
 * Asset listing the groups a swarm is made of; each entry names a group draft with two integer
 * pairs, Amount and Size.
 */
using System;
using UnityEngine;
using Utilities.Collections;

namespace Gameplay.Units.Spawning
{
    [Serializable]
    [CreateAssetMenu(menuName = "SELROZO/Swarm/Definition", fileName = "SwarmDefinition")]
    public class SwarmDefinition : ScriptableObject
    {
        [Serializable]
        public class GroupAmount
        {
            public GroupDraft Draft;
            public Vector2Int Amount;
            public Vector2Int Size;
        }

        public GroupAmount[] GroupToSpawns;

        public SwarmDefinition Item => this;
    }
}
