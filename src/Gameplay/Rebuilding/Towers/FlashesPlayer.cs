/*
 * Plays every assigned fire effect each time the linked attack performer fires a non-default
 * weapon; shots with the default weapon produce no flashes.
 */
using Gameplay.Guns;
using Gameplay.Units.Equipment;
using UnityEngine;

namespace Gameplay.Rebuilding.Towers
{
    public class FlashesPlayer : MonoBehaviour
    {
        [SerializeField]
        private StructureAttackPerformer structureAttackPerformer;

        [SerializeField]
        private GunFireEffect[] fireAnims;

        private void Awake()
        {
            structureAttackPerformer.OnFire += HandleOnFire;
        }
        
        private void OnDestroy()
        {
            structureAttackPerformer.OnFire -= HandleOnFire;
        }

        private void HandleOnFire(Weapon weapon, bool isDefault)
        {
            // Attack passes true here when the shot used the default weapon, so those shots are
            // skipped.
            if(isDefault)
                return;

            foreach (var anim in fireAnims)
            {
                anim.StartAnimation();
            }
        }
    }
}
