/*
 * Config asset, created from the Configs/Gameplay/Workers asset menu, exposing one serialized
 * CharacterDraft read-only as WorkerDraft.
 */
using Gameplay.Units.Characters;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay.Units.Workers
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Workers", fileName = "WorkersConfig", order = 0)]
    public class WorkersConfig : Config
    {
        public CharacterDraft WorkerDraft => workerDraft;

        [SerializeField] private CharacterDraft workerDraft;
    }
}
