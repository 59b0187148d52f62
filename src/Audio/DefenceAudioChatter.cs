/*
 * Plays a shot sound for each fire event of the assigned structure attack performer, using audio
 * paths set up in Awake before subscribing; the subscription is removed on destroy after the base
 * cleanup.
 */
using Cameras;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Equipment;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using ZenjectExtensions.Installers;

namespace Audio
{
    public class DefenceAudioChatter : GroupAudioChatter
    {
        [SerializeField]
        private StructureAttackPerformer structureAttackPerformer;

        private void Awake()
        {
            InitEquipmentsAudioPaths();
            InitAttenuatedAudioPaths();
            
            structureAttackPerformer.OnFire += HandleOnFire;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            structureAttackPerformer.OnFire -= HandleOnFire;
        }

        private void HandleOnFire(Weapon weapon, bool isDefault)
        {
            PlayShotFiredClip(weapon.ResourceType, true);
        }
    }
}
