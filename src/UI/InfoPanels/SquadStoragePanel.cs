/*
 * Lays out a squad's storage with one slot per unit of each resource instead of one slot per type,
 * then pads the grid with empty slots up to the container's capacity.
 */
using Gameplay.GameResources;

namespace UI.InfoPanels
{
    public class SquadStoragePanel : StoragePanel
    {
        protected override void RefreshUI(ResourcesContainer resourcesContainer, bool unknown = false)
        {
            ResetResourcePanels();

            var panelIndex = 0;
            foreach (ResourceID resource in resourcesContainer.Resources.Keys)
            {
                // Zero or negative amounts, None and the basic melee weapon never get a slot.
                if (resourcesContainer.Resources[resource] <= 0 || resource == ResourceID.None || resource == ResourceID.eq_basic_melee_weapon) continue;

                // A resource gets as many slots as its amount rounded up; 2.5 runs i = 0, 1 and 2.
                for (int i = 0; i < resourcesContainer.Resources[resource]; i++)
                {
                    var newPanel = PrepareResourcePanel(panelIndex);
                    // Each whole unit gets a slot with a crate holding the full amount, labelled
                    // with quantity 1, and the label is hidden.
                    if (resourcesContainer.Resources[resource] - i >= 1)
                    {
                        newPanel.SetResourceCrates(new ResourceCrate(resource, resourcesContainer.Resources[resource]), 1,
                            resourcesContainer);

                        newPanel.SetResourceContainer(resourcesContainer);

                        newPanel.DragCaller.SetStatus(false);
                        newPanel.TriggerValueVisibility(false);
                    }
                    else
                    {
                        // This is the fractional remainder slot. For 0.4, only i = 0 runs and the
                        // slot shows 0.4; for 2.5, the slot at i = 2 shows 2.5 % 2 = 0.5.
                        if (i == 0)
                        {
                            newPanel.SetResourceCrates(
                                new ResourceCrate(resource, resourcesContainer.Resources[resource]),
                                resourcesContainer.Resources[resource], resourcesContainer);
                        }
                        else
                        {
                            newPanel.SetResourceCrates(
                                new ResourceCrate(resource, resourcesContainer.Resources[resource]),
                                resourcesContainer.Resources[resource] % i, resourcesContainer);
                        }

                        newPanel.SetResourceContainer(resourcesContainer);

                        newPanel.DragCaller.SetStatus(false);
                        newPanel.TriggerValueVisibility(true);
                    }

                    newPanel.SetShowDropDescriptionStatus(true);
                    newPanel.SetShowUseDescriptionStatus(true);
                    newPanel.SetShowDiscardDescriptionStatus(true);
                    
                    newPanel.ResetTooltipText();
                    
                    panelIndex++;
                }
            }

            // Padding counts from panelIndex, so a capacity of 10 with 7 filled slots adds 3 empty
            // ones; if the slots already reach capacity, nothing is added.
            var remainingPanels = _displayedResourcesContainer.Capacity - panelIndex;
            for (var i = 0; i < remainingPanels; ++i)
            {
                var newPanel = PrepareResourcePanel(panelIndex);
                newPanel.SetResourceContainer(resourcesContainer);
                panelIndex++;
            }

            SetResourcesCountText(resourcesContainer);
        }
    }
}
