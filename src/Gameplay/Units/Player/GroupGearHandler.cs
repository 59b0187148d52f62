/*
 * Lets a group hand gear items out to its members and report gear changes as one group-level
 * event. Initialize subscribes to the group's member add/remove events and to its resource
 * container, and OnDestroy removes those subscriptions. When resources arrive and refill isn't
 * blocked, gear is shared out one unit per living member who still has default gear. Each member's
 * own gear-change event is relayed through OnGearChange, so listeners only subscribe here.
 */
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using JetBrains.Annotations;
using UnityEngine;

namespace Gameplay.Units.Player
{
    public class GroupGearHandler : MonoBehaviour
    {
        [SerializeField] private Group group;

        /// <summary>
        /// Raised when any current member's gear changes and after every assignment pass, even one
        /// in which no member received anything.
        /// </summary>
        public event System.Action<Gear> OnGearChange;

        public void Initialize()
        {
            group.OnCharacterAdded += OnCharacterAdded;
            group.OnCharacterRemoved += OnCharacterRemoved;
            group.ResourcesContainer.OnResourceAdded += OnResourcesAdded;
        }

        private void OnDestroy()
        {
            group.OnCharacterAdded -= OnCharacterAdded;
            group.OnCharacterRemoved -= OnCharacterRemoved;
            group.ResourcesContainer.OnResourceAdded -= OnResourcesAdded;
        }

        /// <summary>
        /// Subscribes first and then relays the member's present gear, so listeners see the new
        /// member's gear right away.
        /// </summary>
        private void OnCharacterAdded([NotNull] Character character)
        {
            character.ItemsContainer.GearHandler.OnGearChange += OnGroupMemberGearChange;
            OnGroupMemberGearChange(character.ItemsContainer.GearHandler.Gear);
        }

        private void OnCharacterRemoved([NotNull] Character character)
        {
            character.ItemsContainer.GearHandler.OnGearChange -= OnGroupMemberGearChange;
        }

        /// <summary>
        /// Runs on every resource added to the group's container, so resources that aren't gear
        /// fall out at the null check in AssignGearToGroup.
        /// </summary>
        private void OnResourcesAdded(ResourcesContainer container, ResourceID resourceID, float quantity)
        {
            if (group.ItemsRefillBlocked)
            {
                return;
            }

            AssignGearToGroup(resourceID, quantity);
        }

        private void OnGroupMemberGearChange(Gear gear)
        {
            OnGearChange?.Invoke(gear);
        }

        /// <summary>
        /// Gives each living member who has default gear at most one unit and takes the same amount
        /// out of the group's container. For example, 2.5 units and three such members give 1, 1
        /// and 0.5. Members with other gear are skipped and use up none of the quantity. Returns
        /// with no event when the resource isn't a Gear.
        /// </summary>
        public void AssignGearToGroup(ResourceID resourceID, float quantity)
        {
            Gear assigningGear = (Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resourceID) ==
                                  null)
                ? null
                : Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resourceID) as Gear;

            if (assigningGear == null)
            {
                return;
            }

            float doneQuantity = quantity;

            foreach (Character character in group.Characters)
            {
                if (character.IsDead())
                {
                    continue;
                }

                if (doneQuantity <= 0)
                {
                    break;
                }

                float assignedQuantity = Mathf.Min(doneQuantity, 1f);

                if (character.ItemsContainer.HasDefaultGear())
                {
                    character.ItemsContainer.GearHandler.AssignGear(resourceID, assignedQuantity);
                    doneQuantity -= assignedQuantity;
                    group.ResourcesContainer.RemoveResource(resourceID, assignedQuantity);
                }
            }

            OnGroupMemberGearChange(assigningGear);
        }

        /// <summary>
        /// Unlike the quantity version, this puts the whole crate quantity on the first living
        /// member with default gear, destroys the resource and stops. Nothing is assigned if the
        /// crate is already empty or no member qualifies.
        /// </summary>
        public void AssignGearToGroup([NotNull] Resource resource)
        {
            Gear assigningGear = (Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) ==
                                  null)
                ? null
                : Data.Resorces.ResourcesDataContainer.Instance.GetResourceDataByType(resource.ResourceCrate.ResourceID) as Gear;

            if (assigningGear == null)
            {
                return;
            }

            foreach (Character character in group.Characters)
            {
                if (character.IsDead())
                {
                    continue;
                }

                if (resource.ResourceCrate.IsEmpty())
                {
                    break;
                }

                if (character.ItemsContainer.HasDefaultGear())
                {
                    character.ItemsContainer.GearHandler.AssignGear(assigningGear, resource.ResourceCrate.Quantity);
                    resource.Destroy(Resource.DestroyReason.AssignedAsGearToMember);

                    break;
                }
            }

            OnGroupMemberGearChange(assigningGear);
        }
    }
}
