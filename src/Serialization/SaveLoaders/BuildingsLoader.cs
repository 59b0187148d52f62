/*
 * Restores buildings from the loaded save onto the map after the buildings themselves exist. Load
 * first re-creates scavenge markings and then restores buildings with an in-progress or finished
 * interaction, and only after both does it raise OnBuildingsLoaded. Each saved entry is matched to
 * a live building by id, and entries without a live building are skipped. Per-state helpers apply
 * the saved draft, adaptation progress, visuals and HP. The shared steps (headquarter, generated
 * flag, resources, previous state) then run for every matched building.
 */
using System;
using System.Collections.Generic;
using Data.Building;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Scavenge;
using Zenject;

namespace Serialization.SaveLoaders
{
    public class BuildingsLoader
    {
        [Inject] private Controllers.BuildingsController _buildingsController;

        [JetBrains.Annotations.CanBeNull]
        public static event Action OnBuildingsLoaded;
        public void Load()
        {
            LoadBuildingsMarkedForScavenge();
            LoadBuildingsWithInteraction();
            
            OnBuildingsLoaded?.Invoke();
        }

        private void LoadBuildingsWithInteraction()
        {
            foreach (SerializedStructureWithInteraction serializedBuildingInInteraction in SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsWithInteraction)
            {
                Building buildingOnMap = _buildingsController.GetBuildingById(serializedBuildingInInteraction.Id);
                if (buildingOnMap)
                {
                    // Completed and Repairing are both restored as adapted buildings. The listed
                    // passive states get no state-specific restore but still go through the shared
                    // steps below. Any enum value not listed throws.
                    switch (serializedBuildingInInteraction.StructureStateType)
                    {
                        case StructureStateType.Constructing:
                            LoadBuildingInAdaptation(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.Completed:
                            LoadAdaptedBuilding(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.Repairing:
                            LoadAdaptedBuilding(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.Deconstructing:
                            LoadDeconstructingBuilding(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.Deadaptation:
                            LoadDeadaptingBuilding(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.ExtraAdapting:
                            LoadBuildingInExtraAdaptation(serializedBuildingInInteraction, buildingOnMap);
                            break;
                        case StructureStateType.None:
                        case StructureStateType.Empty:
                        case StructureStateType.Abandoned:
                        case StructureStateType.Ruined:
                        case StructureStateType.Placing:
                        case StructureStateType.Demolishing:
                        case StructureStateType.Rubble:
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    
                    if (SaveHandler.SaveData.BuildingsControllerSerialized.MainHeadquarter.Id == serializedBuildingInInteraction.Id)
                    {
                        _buildingsController.SetMainHeadquarter(buildingOnMap);
                    }

                    if (serializedBuildingInInteraction.IsGenerated)
                    {
                        buildingOnMap.MarkAsGenerated();
                    }
                    buildingOnMap.StructureResourceContainer.LoadResources(serializedBuildingInInteraction.Resources);
                    // This runs for every matched building, so the previous state is restored even
                    // for states the switch leaves alone.
                    buildingOnMap.StateMachine.SetPreviousStateByType(serializedBuildingInInteraction.PreviousStructureStateType);
                }
            }
        }

        /// <summary>
        /// The target value is set before StartAdapt, and the saved progress is applied after it,
        /// so the building ends with the saved values rather than those StartAdapt sets. This reads
        /// PartialBuildingHandler.TargetValue directly, so a Constructing entry is expected to
        /// carry a saved handler.
        /// </summary>
        private void LoadBuildingInAdaptation(SerializedStructureWithInteraction buildingInAdaptation, Building buildingOnMap)
        {
            PlaceableObjectDraft adaptationDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(buildingInAdaptation.PlaceableDraftId);
            UpdateTargetValueOfPartialAdaptation(buildingOnMap, buildingInAdaptation.PartialBuildingHandler.TargetValue);
            buildingOnMap.StartAdapt(adaptationDraft);
            LoadPartialBuildingHandler(buildingInAdaptation, buildingOnMap);

            // Workers are removed and the building is deselected, so no worker assignment or
            // selection is restored by this step.
            buildingOnMap.BuildWork.RemoveAllWorkers();
            buildingOnMap.Unselect();
        }
        
        /// <summary>
        /// Extra adaptation sits on top of a finished base adaptation. The base draft is therefore
        /// applied immediately at full value (1f, vertical) before the saved progress is restored
        /// and extra adaptation restarts. The building Id must parse as a long, or long.Parse
        /// throws.
        /// </summary>
        private void LoadBuildingInExtraAdaptation(SerializedStructureWithInteraction buildingInAdaptation, Building buildingOnMap)
        {
            PlaceableObjectDraft adaptationDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(buildingInAdaptation.PlaceableDraftId);
            UpdateTargetValueOfPartialAdaptation(buildingOnMap, buildingInAdaptation.PartialBuildingHandler.TargetValue);
            _buildingsController.AdaptBuildingImmediatelyById(long.Parse(buildingOnMap.Id), adaptationDraft, AdaptationStyle.Vertical, 1f);
            LoadPartialBuildingHandler(buildingInAdaptation, buildingOnMap);
            buildingOnMap.StartExtraAdapt();

            buildingOnMap.ExtraAdaptationWork.RemoveAllWorkers();
            buildingOnMap.Unselect();
        }

        /// <summary>
        /// Without a saved handler the building is adapted fully (vertical, 1f). With one, it is
        /// adapted to the saved style and partial value, and its rotation and length are reapplied.
        /// HP is restored in both cases.
        /// </summary>
        private void LoadAdaptedBuilding(SerializedStructureWithInteraction adaptedBuilding, Building buildingOnMap)
        {
            PlaceableObjectDraft targetDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(adaptedBuilding.PlaceableDraftId);
            
            PartialBuildingHandler buildingHandler = adaptedBuilding.PartialBuildingHandler;
            
            if (buildingHandler == null)
            {
                _buildingsController.AdaptBuildingImmediatelyById(long.Parse(adaptedBuilding.Id), targetDraft, AdaptationStyle.Vertical, 1f);
            }
            else
            {
                _buildingsController.AdaptBuildingImmediatelyById(long.Parse(adaptedBuilding.Id), targetDraft, buildingHandler.AdaptationStyle, buildingHandler.CurrentPartialValue);
                buildingOnMap.BuildingMaterialChanger.SetRotation(buildingHandler.Rotation);
                buildingOnMap.BuildingMaterialChanger.SetLength(buildingHandler.Lenght);
            }

            UpdateStructureHp(adaptedBuilding, buildingOnMap);
        }

        /// <summary>
        /// Only the draft and the progress visuals are restored here; no deconstruction process is
        /// restarted.
        /// </summary>
        private void LoadDeconstructingBuilding(SerializedStructureWithInteraction deadaptingBuilding, Building buildingOnMap)
        {
            PlaceableObjectDraft targetDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(deadaptingBuilding.PlaceableDraftId);
            buildingOnMap.SetDraft(targetDraft);
            LoadPartialBuildingHandler(deadaptingBuilding, buildingOnMap);
        }
        
        private void LoadDeadaptingBuilding(SerializedStructureWithInteraction deadaptingBuilding, Building buildingOnMap)
        {
            PlaceableObjectDraft targetDraft = BuildingsDatas.Instance.GetPlaceableObjectDraftById(deadaptingBuilding.PlaceableDraftId);
            buildingOnMap.SetDraft(targetDraft);
            LoadPartialBuildingHandler(deadaptingBuilding, buildingOnMap);
        }
        
        /// <summary>
        /// Restores the maximum HP before the current HP. It then refreshes the icon's bar, if the
        /// structure has an icon, from the 0–1 health fraction; for example 30 of 120 HP gives
        /// 0.25.
        /// </summary>
        public static void UpdateStructureHp(SerializedStructureWithInteraction structureWithInteraction, Gameplay.Rebuilding.Structure buildingOnMap)
        {
            buildingOnMap.Health.SetMaxHp(structureWithInteraction.MaxHp);
            buildingOnMap.Health.SetHp(structureWithInteraction.Hp);

            if (buildingOnMap.StructureIcon)
            {
                buildingOnMap.StructureIcon.SetHpBarFillAmount(buildingOnMap.Health.GetHealthAmount01());
            }
        }

        /// <summary>
        /// Does nothing when no handler was saved. Otherwise it restores the current and target
        /// progress and switches the material changer to show adaptation progress with the saved
        /// style, rotation, value and length.
        /// </summary>
        public static void LoadPartialBuildingHandler(SerializedStructureWithInteraction buildingInAdaptation, Building buildingOnMap)
        {
            PartialBuildingHandler handler = buildingInAdaptation.PartialBuildingHandler;
            if (handler == null)
            {
                return;
            }
            
            buildingOnMap.PartialBuildingHandler.SetCurrentPartialValue(handler.CurrentPartialValue);
            UpdateTargetValueOfPartialAdaptation(buildingOnMap, handler.TargetValue);

            buildingOnMap.BuildingMaterialChanger.SetShowingAdaptationProgress(true);
            buildingOnMap.BuildingMaterialChanger.SetAdaptationStyle(handler.AdaptationStyle);
            buildingOnMap.BuildingMaterialChanger.SetRotation(handler.Rotation);
            buildingOnMap.BuildingMaterialChanger.SetAdaptationValue(handler.CurrentPartialValue);
            buildingOnMap.BuildingMaterialChanger.SetLength(handler.Lenght);
        }

        /// <summary>
        /// Buildings without a PartialBuildingHandler are skipped silently by the null-conditional
        /// call.
        /// </summary>
        static void UpdateTargetValueOfPartialAdaptation(Building buildingOnMap, float targetValue)
        {
            buildingOnMap.PartialBuildingHandler?.SetTargetValue(targetValue);
        }

        private void LoadBuildingsMarkedForScavenge()
        {
            foreach (SerializedStructureMarkedForScavenge serializedScavengeStructure in SaveHandler.SaveData.BuildingsControllerSerialized.BuildingsMarkedForScavenge)
            {
                Building buildingOnMap = _buildingsController.GetBuildingById(serializedScavengeStructure.Id);
                if (buildingOnMap)
                {
                    if (serializedScavengeStructure.IsGenerated)
                    {
                        buildingOnMap.MarkAsGenerated();
                    }

                    // Saved resources are expanded into one crate per unit, each of amount 1. A
                    // saved quantity of 3 wood becomes three crates. Null resources give an empty
                    // crate list.
                    List<ResourceQuantity> resources = serializedScavengeStructure.Resources;
                    List<ResourceCrate> crates = new List<ResourceCrate>();
                    if (resources != null)
                    {
                        foreach (ResourceQuantity resource in resources)
                        {
                            for (int i = 0; i < resource.value; i++)
                            {
                                crates.Add(new ResourceCrate(resource.resourceType, 1f));
                            }
                        }
                    }
                    buildingOnMap.InitializeScavengeWork(crates);
                    ScavengeWork scavengeWork = buildingOnMap.ScavengeWork;
                    // Remaining space is the full space scaled by the unscavenged fraction. With
                    // 200 space and a saved progress of 0.25, 150 is left.
                    scavengeWork.SetLeftSpaceToScavenge(scavengeWork.SpaceToScavenge * (1f - serializedScavengeStructure.ScavengedProgress01));
                    _buildingsController.MarkBuildingForScavenge(buildingOnMap);
                }
            }
        }
    }
}
