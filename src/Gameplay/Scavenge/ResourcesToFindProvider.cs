/*
 * Builds the lists of resource crates found when scavenging a building or an expedition tile.
 * Volume is split among the POI groups present, and each group gets an amount range that grows
 * linearly with volume. A random count is picked from that range, and for each draw a resource is
 * chosen by weighted importance, where the weights can be scaled by the current biome. A last
 * inflation check against current stock can skip a draw. Every entry point clears one shared list,
 * fills it, and returns a copy.
 */
using System.Collections.Generic;
using Controllers.Time;
using GameCustomization;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap.POI;
using JetBrains.Annotations;
using MapEssentials;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using ScriptableObjectScripts.Containers;
using UI.MapIcons;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Gameplay.Scavenge
{
    [UsedImplicitly]
    public class ResourcesToFindProvider
    {
        /// <summary>
        /// Compared with a group's Name to detect the fallback group whose importances get biome
        /// modifiers.
        /// </summary>
        private const string NoPoiName = "NO POI";
        
        private readonly PoiController _poiController;
        private readonly GameCustomize _customize;
        private readonly InflationScavengeData _inflationScavengeData;
        private readonly Controllers.StockroomsController _stockroomsController;
        private readonly List<ResourceCrate> _resourcesToGet;
        private readonly BiomesController _biomesController;
        private readonly GameplayPoiContainer _poiContainer;
        private readonly Expedition.ExpeditionConfig _expeditionConfig;

        /// <summary>
        /// Tag used to look up the fallback group when a building has no usable POI.
        /// </summary>
        private readonly OsmTag _noOsmTag = new OsmTag("custom", "no key");
        //Slownik laczacy wykop z jego waga
        private Dictionary<ResourceID, float> resourceImportances = new Dictionary<ResourceID, float>();
        
        public ResourcesToFindProvider(PoiController poiController, GameCustomize customize, EconomyConfig economyConfig,
            Controllers.StockroomsController stockroomsController, BiomesController biomesController,
            GameplayPoiContainer poiContainer, Expedition.ExpeditionConfig expeditionConfig)
        {
            _poiController = poiController;
            _customize = customize;
            _inflationScavengeData = economyConfig.InflationScavengeData;
            _stockroomsController = stockroomsController;
            _resourcesToGet = new List<ResourceCrate>();
            _biomesController = biomesController;
            _poiContainer = poiContainer;
            _expeditionConfig = expeditionConfig;
        }

        /// <summary>
        /// HQ buildings yield an empty list. A building whose first POI is not default shares its
        /// volume evenly among its POI icons; any other building draws from the group mapped to the
        /// no-POI tag. The copy on return keeps callers' lists intact when the next call clears the
        /// shared list.
        /// </summary>
        public List<ResourceCrate> Get(Buildings.Building building)
        {
            _resourcesToGet.Clear();
            if (building.IsHq)
            {
                return new List<ResourceCrate>(_resourcesToGet);
            }
            
            float buildingScavengeVolume = building.Volume;
            
            if(building.PoisIconsCount > 0 && !building.GetFirstPoi.IsDefault)
            {
                DrawResourceForGameplayGroups(building.PoiMapIcons, buildingScavengeVolume);
            }
            else
            {
                DrawResourcesForTag(_noOsmTag, buildingScavengeVolume);
            }
            
            return new List<ResourceCrate>(_resourcesToGet);
        }
        
        /// <summary>
        /// Each POI type on the tile gets a share of the tile volume in proportion to its
        /// occurrences. For example, a volume of 1000 over 10 buildings with 3 occurrences gives
        /// 300. The clamped share is what is subtracted from the tile volume, while the unclamped
        /// share is used for drawing.
        /// </summary>
        public List<ResourceCrate> Get(Expedition.ExpeditionTilerTile tile)
        {
            _resourcesToGet.Clear();
            float scavengeVolume = tile.Volume;
            int buildingCount = tile.Stats.buildings.count;
            float sumOfCalculatedVolumes = 0.0f;
            
            Debug.Log($"ExpeditionTilerTile {tile.gameObject.name} res:", tile.gameObject);

            foreach (var occurences in tile.PoiTypeOccurences)
            {
                GameplayPoiGroup poiGroup = _poiContainer.GetGameplayGroup(occurences.Key);
                
                float tileScavengeVolume = occurences.Value * scavengeVolume / buildingCount;
                // Scales the share down by the expedition config multiplier, then caps it at
                // TileMaxVolumeForPoiVolumeCalculate. The result only feeds the remainder sum.
                float calculatedPoiVolume = tileScavengeVolume / _expeditionConfig.tileVolumeMultiplier;

                float calculatedVolumeValue = Mathf.Clamp(calculatedPoiVolume, 0, _expeditionConfig.TileMaxVolumeForPoiVolumeCalculate);
                sumOfCalculatedVolumes += calculatedVolumeValue;

                Debug.Log($"{poiGroup.Archetype} | calculatedVolume: {tileScavengeVolume} | realVolume: {calculatedPoiVolume} | clampedVolume: {calculatedVolumeValue}");
                DrawResourceForGameplayGroup(poiGroup, tileScavengeVolume, true);
            }

            // jak na tym kafelku jest cos poza POI to powinnismy dolozyc te POI
            float pureVolume = scavengeVolume - sumOfCalculatedVolumes;
            DrawResourceForGameplayGroup(_poiContainer.GetGameplayGroup(PoiArchetype.None), pureVolume, true);
            Debug.Log($"NO POI | realVolume: {pureVolume}");
            
            return new List<ResourceCrate>(_resourcesToGet);
        }

        /// <summary>
        /// Gives each POI an equal slice of the volume.
        /// </summary>
        private void DrawResourceForPointsOfInterests(List<PoiData> pointsOfInterest, float cubicMeter)
        {
            foreach (PoiData t in pointsOfInterest)
            {
                DrawResourceForPointOfInterest(t, cubicMeter / pointsOfInterest.Count);
            }
        }

        /// <summary>
        /// Uses the POI's gameplay group with the customisation quantity multiplier; when no group
        /// is found, it falls back to the no-POI tag.
        /// </summary>
        private void DrawResourceForPointOfInterest(PoiData poiData, float cubicMeter)
        {
            if (_poiController.TryGetGameplayPoiGroup(poiData, out GameplayPoiGroup group))
            {
                DrawResourcesForTag(group, cubicMeter, _customize.ResourcesFoundQuantityMultiplier);
                return;
            }

            DrawResourcesForTag(_noOsmTag, cubicMeter);
        }
        
        private void DrawResourceForGameplayGroups(ICollection<PoiMapIcon> poi, float cubicMeter)
        {
            foreach(PoiMapIcon icon in poi)
            {
                DrawResourceForGameplayGroup(icon.GameplayGroup, cubicMeter / poi.Count);
            }
        }
        
        private void DrawResourceForGameplayGroup(GameplayPoiGroup group, float cubicMeter, bool expedition = false)
        {
            DrawResourcesForTag(group, cubicMeter, _customize.ResourcesFoundQuantityMultiplier, expedition);
        }

        /// <summary>
        /// Draws nothing when the tag maps to no gameplay group.
        /// </summary>
        private void DrawResourcesForTag(OsmTag osmTag, float cubicMeter)
        {
            if (_poiController.TryGetPoiTagToResourcesInBuilding(osmTag, out GameplayPoiGroup gameplayPoi))
            {
                DrawResourcesForTag(gameplayPoi, cubicMeter, _customize.ResourcesFoundQuantityMultiplier);
            }
        }

        /// <summary>
        /// Amounts are given per 100 units of volume plus a shift. For example, MinAmountResources
        /// 20, volume 50 and shift 2 give 12. Outside expeditions both bounds are clamped to [0,
        /// cap], and the count is a random value in [min, max + 1], scaled by the multiplier and
        /// rounded. In expedition mode that roll goes unused, and the count is minValue plus half
        /// of maxValue, truncated.
        /// </summary>
        private void DrawResourcesForTag(GameplayPoiGroup poi, float cubicMeter, float amountMultiplier, bool expedition = false)
        {
            float minValue = poi.MinAmountResources * cubicMeter / 100f + poi.MinLineFunctionShift;
            float maxValue = poi.MaxAmountResources * cubicMeter / 100f + poi.MaxLineFunctionShift;

            if (!expedition)
            {
                minValue = Mathf.Clamp(minValue, 0, poi.MinAmountResourcesUpperCap);
                maxValue = Mathf.Clamp(maxValue, 0, poi.MaxAmountResourcesUpperCap);
            }
            
            int maxResourceAmount = 0;
            int resourceAmountValue = Mathf.RoundToInt(UnityEngine.Random.Range(minValue, maxValue + 1f) * amountMultiplier);
            if (!expedition)
            {
                maxResourceAmount = Mathf.Max(resourceAmountValue, 0);
            }
            else
            {
                maxResourceAmount = (int)(minValue + maxValue / 2.0f);
            }
            
            //Sprawdzamy czy POI zawiera wykopy z budynkow i jesli tak to wkladamy je do slownika resourceImportances
            for(int i = 0; i < poi.ResourcesInBuildings.Length; ++i)
            {
                // Each resource type may appear only once in ResourcesInBuildings, because
                // Dictionary.Add throws on a duplicate key.
                resourceImportances.Add(poi.ResourcesInBuildings[i].ResourceType, poi.ResourcesInBuildings[i].ResourceImportance);
            }
            
            //Oblicz modyfikator wszystkich importance jesli poi to "NO POI"
            if (poi.Name == NoPoiName)
            {
                // Multiplies the weight of each resource that the current biome lists by that
                // entry's modifierValue; resources the biome does not list keep their base weight.
                SELROZOBiome _currentBiome = _biomesController.CurrentBiome as SELROZOBiome;

                for (int i = 0; i < poi.ResourcesInBuildings.Length; ++i)
                {
                    if (_currentBiome.resourcesInBuildings.Exists(x => x.resourceID == poi.ResourcesInBuildings[i].ResourceType))
                    {
                        ResourceInBuilding tempResourceInBuilding = _currentBiome.resourcesInBuildings.Find(x => x.resourceID == poi.ResourcesInBuildings[i].ResourceType);
                        resourceImportances[poi.ResourcesInBuildings[i].ResourceType] *= tempResourceInBuilding.modifierValue;
                    }
                }
            }
            
            //Obliczamy sume wag wszystkich wykopow
            float importancesSum = 0f;
            foreach (var kvp in resourceImportances)
            {
                importancesSum += kvp.Value;
            }
            
            //Losujemy ilosc wykopow
            for (var i = 0; i < maxResourceAmount; i++)
            {               
                // Losujemy wartość z zakresu od 0 do sumy wartości w Slowniku i sprawdzamy, która pozycja słownika odpowiada wylosowanej wartości(w przedziale od aktualnej wartości w decyzji do następnej wartości)     
                float currentImportance = 0f;
                // Roulette selection over the cumulative weights. With weights A=1 and B=3, a roll
                // of 2.5 passes A at 1 and lands on B at 4. A failed inflation check adds nothing
                // for that draw, so the final list can be shorter than maxResourceAmount.
                float value = UnityEngine.Random.Range(0f, importancesSum);

                foreach (var kvp in resourceImportances)
                {
                    currentImportance += kvp.Value;
                    // Sprawdzamy, czy wylosowana wartość to aktualna wartość w decyzji
                    if (value < currentImportance)
                    {
                        if (!CheckIfShouldBeDrawn(kvp.Key))
                        {
                            break;
                        }

                        _resourcesToGet.Add(new ResourceCrate(kvp.Key, 1));
                        break;

                    }
                }
            }
            // Cleared so the next call starts from an empty table; the Add calls above depend on
            // this.
            resourceImportances.Clear();
        }

        /// <summary>
        /// Resources without inflation data are always drawn. Otherwise the spawn chance comes from
        /// the current stockroom quantity. A chance of exactly 0 is rejected up front because
        /// Random.Range(0, 1) includes 0 and could otherwise pass the check.
        /// </summary>
        private bool CheckIfShouldBeDrawn(ResourceID resourceType)
        {
            if(_inflationScavengeData.TryGetResourceInflationData(resourceType, out var resourceInflationData))
            {
                float resourceQuantity = _stockroomsController.GetResourceQuantity(resourceType);
                float resourceChance = resourceInflationData.GetSpawnChanceByResourceQuantity(resourceQuantity);
                if (resourceChance == 0f)
                {
                    return false;
                }

                return UnityEngine.Random.Range(0f, 1f) <= resourceChance;
            }

            return true;
        }
    }
}
