/*
 * ScriptableObject asset, created from the Configs/Gameplay/Squads menu, exposing squad settings
 * as read-only properties: group draft, order queue limit, resource unlock delay and base minimum
 * squad group size.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Units.Player
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Squads", fileName = "SquadsConfig", order = 0)]
    public class SquadsConfig : Config
    {
        [SerializeField] private GroupDraft groupDraft;
        [SerializeField] private int maxOrdersInQueue;

        [SerializeField] private float unlockResourceForCollectingTime = 0.5f;
        /// <summary>
        /// Limits the inspector value to 1 through 9.
        /// </summary>
        [Range(1,9)]
        [SerializeField] private int baseMinSquadsGroup = 4;

        public GroupDraft GroupDraft => groupDraft;
        public int MaxOrdersInQueue => maxOrdersInQueue;
        public float UnlockResourceForCollectingTime => unlockResourceForCollectingTime;
        public int BaseMinSquadsGroup => baseMinSquadsGroup;
    }
}
