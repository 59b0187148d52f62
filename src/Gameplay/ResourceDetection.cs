/*
 * Collects resources for a squad through trigger contacts. When a player squad enters a
 * collectable resource that is not blocked for it, ammo, weapons and gear first go to the matching
 * handler. Whatever the crate still holds is then stored in the vehicle trunk or the squad's
 * container, and the resource is destroyed once stored. When the squad leaves a resource that is
 * blocked for it, a coroutine unblocks it after a delay taken from the config.
 */
using System.Collections;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Player;
using UnityEngine;
using Zenject;
using Data.Resorces;

namespace Gameplay
{
    public class ResourceDetection : MonoBehaviour
    {
        [SerializeField] 
        private Group squad;

        private WaitForSeconds _waitForSeconds;

        /// <summary>
        /// Zenject injection builds one WaitForSeconds, which every unblock coroutine reuses. It
        /// must run before any trigger exit starts a coroutine.
        /// </summary>
        [Inject]
        private void Construct(SquadsConfig squadsConfig)
        {
            _waitForSeconds = new WaitForSeconds(squadsConfig.UnlockResourceForCollectingTime);
        }
        
        private void OnTriggerEnter(Collider other)
        {
            // Only player squads pick things up. The exit handler has no such check, so unblocking
            // happens for any squad.
            if (squad.Fraction != Fraction.Player)
            {
                return;
            }
            
            if (other.TryGetComponent(out Resource resource) 
                && resource.CanBeCollectedBySquad
                && resource.IsBlockedFor(squad) == false)
            {
                // At most one of these handlers runs. Resources that are not ammo, weapons or gear
                // skip straight to the storage step.
                if (resource.ResourceCrate.ResourceID == ResourceID.res_ammo)
                {
                    squad.WeaponsHandler.RefillAmmunition(resource);
                }
                else if (ResourcesDataContainer.Instance.IsWeapon(resource.ResourceCrate.ResourceID) == true)
                {
                    squad.WeaponsHandler.AssignWeaponToGroup(resource);
                }
                else if (ResourcesDataContainer.Instance.IsGear(resource.ResourceCrate.ResourceID) == true)
                {
                    squad.GearHandler.AssignGearToGroup(resource);
                }


                // A handler may already have started destroying the resource; storing it as well
                // is then skipped.
                if (resource.IsDestroying)
                {
                    return;
                }

                // The trunk is tried first. The squad container is used only when there is no
                // vehicle or the trunk refuses, and if both refuse the resource stays in the
                // world.
                if (resource != null && resource.ResourceCrate != null && resource.ResourceCrate.IsEmpty() == false)
                {
                    if (squad.VehicleHandler.HaveVehicle()
                        && squad.VehicleHandler.Vehicle.Trunk.AddResource(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity))
                    {
                        resource.Destroy(Resource.DestroyReason.PickedBySquad);
                    }
                    else if (squad.ResourcesContainer.AddResource(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity))
                    {
                        resource.Destroy(Resource.DestroyReason.PickedBySquad);
                    }
                }
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (other.TryGetComponent(out Resource resource) 
                && resource.CanBeCollectedBySquad
                && resource.IsBlockedFor(squad))
            {
                // Each exit starts its own coroutine, so leaving and re-entering can queue several
                // unblocks for the same resource.
                StartCoroutine(UnlockResourceForSquad(resource));
            }
        }

        private IEnumerator UnlockResourceForSquad(Resource resource)
        {
            yield return _waitForSeconds;
            
            resource.UnblockCollectingFor(squad);
        }
    }

}
