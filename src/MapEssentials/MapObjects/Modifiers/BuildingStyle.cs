/*
 * Styles a generated building by filling one MaterialPropertyBlock in a fixed sequence (walls,
 * roof, windows, tunnel gates, vines, damage) and then pushing that block to the building's
 * MeshRenderer. The nested style classes each keep the building and the block for the length of
 * their own Apply call, so they share that block and write different shader properties into it. It
 * also supplies building and roof colours from the OSM "building:colour" and "roof:colour" tags,
 * clamping their saturation and value. When a tag is missing or cannot be parsed, the colour comes
 * from configured sets chosen by height or by roof type.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.ObjectOnMap.POI;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.MeshConstructors.Buildings.Roofs;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Utils.Extensions;
using ScriptableObjectScripts.Buildings;
using ScriptableObjectScripts.Containers;
using Unity.Mathematics;
using UnityEngine;
using Random = Unity.Mathematics.Random;
using Object = UnityEngine.Object;
using Building = MapOperator.Runtime.MapObjects.Building;

namespace MapEssentials.MapObjects.Modifiers
{
    [CreateAssetMenu(menuName = "MapOperator/Modifiers/BuildingStyle", fileName = "BuildingStyle")]
    public partial class BuildingStyle : ScriptableObject, IOsmBuildingColorProvider
    {
        /// <summary>
        /// Colour sets for walls; the first whose height requirement matches the building wins,
        /// otherwise a random set is used.
        /// </summary>
        [SerializeField] private ColorSet[] sets;
        /// <summary>
        /// x is the lowest and y the highest saturation allowed for colours read from OSM tags.
        /// </summary>
        [SerializeField] private Vector2 minMaxSaturation;
        /// <summary>
        /// x is the lowest and y the highest HSV value allowed for colours read from OSM tags.
        /// </summary>
        [SerializeField] private Vector2 minMaxValue;
        [SerializeField] private WallStyle wallStyle;
        [SerializeField] private RoofStyle roofStyle;
        [SerializeField] private WindowsStyle windowsStyle;
        [SerializeField] private TunnelStyle _tunnelStyle;
        public TunnelStyle TStyle => _tunnelStyle;
        /// <summary>
        /// Upper bound for the random vines distribution value.
        /// </summary>
        [SerializeField] private float maxVinesDistribution;
        /// <summary>
        /// Lower bound of the random damage intensity, which is drawn from [minDestructionLevel,
        /// 1).
        /// </summary>
        [SerializeField] [Range(0, 1)] private float minDestructionLevel;

        private static readonly int VinesStartPointId = Shader.PropertyToID("_StartPoint");
        private static readonly int VinesDistributionId = Shader.PropertyToID("_Distribution");
        private static readonly int DamageIntensityId = Shader.PropertyToID("_DamageIntensity");

        private static readonly int PlanksColorId = Shader.PropertyToID("_EnforceElementsColor");

        /// <summary>
        /// Reassigned on each Apply from the building's own wrapper, so it holds only the block of
        /// the building styled most recently.
        /// </summary>
        private MaterialPropertyBlock _materialPropertyBlock;
        /// <summary>
        /// Used by the wall style for house-scale buildings, so AssignBiomesController has to run
        /// before Apply styles such a building.
        /// </summary>
        private BiomesController _biomesController;

        /// <summary>
        /// Only Building instances are styled; any other MapObject is ignored. The sub-styles write
        /// into the same block, and SetPropertyBlock runs last, so every property set above reaches
        /// the renderer in one call.
        /// </summary>
        public void Apply(MapObject mapObject)
        {
            if (mapObject is not Building building) return;

            _materialPropertyBlock = building.MaterialPropertyBlockWrapper.GetMaterialPropertyBlock();
            wallStyle.Apply(building, _materialPropertyBlock, _biomesController);
            roofStyle.Apply(building, _materialPropertyBlock);
            windowsStyle.Apply(building, _materialPropertyBlock);
            _tunnelStyle.Apply(building);
            ModifyVines(building, _materialPropertyBlock);
            ModifyDestructionValue(building, _materialPropertyBlock);

            building.GameObject.GetComponent<MeshRenderer>().SetPropertyBlock(_materialPropertyBlock);
        }

        public void AssignBiomesController(BiomesController biomesController)
        {
            _biomesController = biomesController;
        }
        
        /// <summary>
        /// The vines start point is drawn from [0, half the building height); for a building 20
        /// high, that range is [0, 10).
        /// </summary>
        private void ModifyVines(Building building, MaterialPropertyBlock materialPropertyBlock)
        {
            Random random = building.Data.GetRandom();
            materialPropertyBlock.SetFloat(VinesStartPointId, random.NextFloat(0, building.Height * 0.5f));
            materialPropertyBlock.SetFloat(VinesDistributionId, random.NextFloat(0, maxVinesDistribution));
        }

        /// <summary>
        /// Takes its own Random from building.Data.GetRandom() and writes a damage intensity drawn
        /// from [minDestructionLevel, 1).
        /// </summary>
        private void ModifyDestructionValue(Building building, MaterialPropertyBlock materialPropertyBlock)
        {
            Random random = building.Data.GetRandom();
            materialPropertyBlock.SetFloat(DamageIntensityId, random.NextFloat(minDestructionLevel, 1));
        }

        /// <summary>
        /// Wall colour: a parsable "building:colour" tag is clamped in HSV; otherwise the colour
        /// comes from the height-matched or random ColorSet and is converted to linear.
        /// </summary>
        public Color Get(BuildingData buildingData)
        {
            if (!TryGetColor(buildingData.Tags, out var color))
            {
                return GetSelrozoColor(buildingData, buildingData.GetRandom());
            }

            return ClampHsvColorValues(color);
        }

        /// <summary>
        /// Roof colour: a parsable "roof:colour" tag is clamped in HSV; otherwise RoofStyle picks
        /// from its flat or diagonal list according to the roof type.
        /// </summary>
        public Color GetRoofColor(BuildingData buildingData)
        {
            if (!TryGetRoofColor(buildingData.Tags, out Color color))
            {
                return GetSelrozoRoofColor(buildingData);
            }

            return ClampHsvColorValues(color);
        }
        
        private static bool TryGetColor(Dictionary<string, string> tags, out Color color)
        {
            return TryGetTagColor(tags, "building:colour", out color);
        }

        private static bool TryGetRoofColor(Dictionary<string, string> tags, out Color color)
        {
            return TryGetTagColor(tags, "roof:colour", out color);
        }

        /// <summary>
        /// The colour the tag names, as a colour name or an HTML code; false when it is missing or
        /// cannot be read.
        /// </summary>
        private static bool TryGetTagColor(Dictionary<string, string> tags, string key, out Color color)
        {
            color = default;
            // A null tag dictionary yields false, so the caller falls back to the configured
            // colours.
            return tags != null && tags.TryGetValue(key, out string value) && ColorUtility.TryParseHtmlString(value, out color);
        }

        /// <summary>
        /// Only saturation and value are clamped; hue is kept. For example, with minMaxSaturation
        /// (0.2, 0.6), a tag colour with saturation 0.9 comes back with 0.6, and the result is
        /// converted to linear space.
        /// </summary>
        private Color ClampHsvColorValues(Color color)
        {
            Color.RGBToHSV(color, out var h, out var s, out var v);
            return Color.HSVToRGB(h, Mathf.Clamp( s, minMaxSaturation.x, minMaxSaturation.y), 
                Mathf.Clamp(v, minMaxValue.x, minMaxValue.y)).linear;
        }

        private Color GetSelrozoColor(BuildingData buildingData, Unity.Mathematics.Random random)
        {
            // Scans in array order, so when several sets match the height, the earliest one
            // decides.
            for (var i = 0; i < sets.Length; i++)
            {
                if (sets[i].Requirements.Match(buildingData))
                {
                    return sets[i].GetColor(random).linear;
                }
            }

            // No set matched the height, so a set is picked at random and a colour is picked
            // within it.
            return sets.GetRandom(ref random).GetColor(random).linear;
        }

        private Color GetSelrozoRoofColor(BuildingData buildingData)
        {
            return roofStyle.GetColor(buildingData).linear;
        }
        
        [Serializable]
        private class WindowsStyle
        {
            [SerializeField] private WindowSet[] _sets;
            [SerializeField] private Color[] _plankColors;
            [SerializeField] private GameplayPoiContainer poiContainer;
            [SerializeField] private PoiArchetype[] poiArchetapesWithShopExpositions;
            [SerializeField] private OsmTag[] osmTagsWithShopExpositions;
            [SerializeField] private float minHeightForShopExpositionsAndWindows;
            [SerializeField] private OsmTag[] osmTagsWithoutWindows;

            private Building _building;
            private MaterialPropertyBlock _materialPropertyBlock;

            /// <summary>
            /// The order matters: AddShopExpositions may already turn windows off for low shop
            /// buildings, and the tag loop below can then turn them off for any building carrying a
            /// listed tag.
            /// </summary>
            public void Apply(Building mapObject, MaterialPropertyBlock materialPropertyBlock)
            {
                _building = mapObject;
                _materialPropertyBlock = materialPropertyBlock;

                foreach (WindowSet networkSet in _sets)
                {
                    // Only the first WindowSet whose height range matches sets the three window
                    // textures; when none match, the textures are left untouched.
                    if (networkSet.Requirements.Match(_building))
                    {
                        TextureSet textureSet = networkSet.GetTextureSet(_building.Data.GetRandom());
                        _materialPropertyBlock.SetTexture(WindowsAlbedoTextureId, textureSet.albedoTexture);
                        _materialPropertyBlock.SetTexture(WindowsNormalTextureId, textureSet.normalTexture);
                        _materialPropertyBlock.SetTexture(WindowsEnforcedTextureId, textureSet.enforcedTexture);
                        break;
                    }
                }

                var random = mapObject.Data.GetRandom();
                // NextInt excludes the upper bound, so the index always lies in [0,
                // _plankColors.Length).
                var index = random.NextInt(0, _plankColors.Length);
                materialPropertyBlock.SetColor(PlanksColorId, _plankColors[index]);
                AddShopExpositions();
                
                // Any building tag equal to an entry of osmTagsWithoutWindows disables windows;
                // the first match ends Apply, because nothing follows this loop.
                foreach (var t in _building.Data.Tags)
                {
                    OsmTag tag = new OsmTag(t.Key, t.Value);
                    for (var x = 0; x < osmTagsWithoutWindows.Length; x++)
                    {
                        if (osmTagsWithoutWindows[x] == tag)
                        {
                            _materialPropertyBlock.SetInt(EnableWindowsId, 0);
                            return;
                        }
                    }
                }
            }
            
            /// <summary>
            /// Builds one list of shop tags from the configured POI archetypes and the explicit OSM
            /// tags, then checks every tag of every point of interest in the building against it.
            /// </summary>
            private void AddShopExpositions()
            {
                List<OsmTag> shopTags = new List<OsmTag>();
                for (int i = 0; i < poiArchetapesWithShopExpositions.Length; i++)
                {
                    shopTags.AddRange(poiContainer.GetTagsForPoiArchetype(poiArchetapesWithShopExpositions[i]));
                }

                for (int i = 0; i < osmTagsWithShopExpositions.Length; i++)
                {
                    shopTags.Add(osmTagsWithShopExpositions[i]);
                }

                bool shopExpositionsAdded = false;
                for (int p = _building.PointsOfInterest.Count - 1; p >= 0; p--)
                {
                    foreach (KeyValuePair<string, string> tags in _building.PointsOfInterest[p].Tags)
                    {
                        if (shopTags.Contains(new OsmTag(tags.Key, tags.Value)))
                        {
                            shopExpositionsAdded = true;
                        }
                    }
                }
                
                // A shop building gets shop expositions; if it is also lower than
                // minHeightForShopExpositionsAndWindows, for example 4 against a minimum of 6, its
                // windows are turned off as well.
                if (shopExpositionsAdded)
                {
                    _materialPropertyBlock.SetInt(ShopExpositionsId, 1);
                    if (_building.Height < minHeightForShopExpositionsAndWindows)
                    {
                        _materialPropertyBlock.SetInt(EnableWindowsId, 0);
                    }
                }
            }

            [Serializable]
            private struct WindowSet
            {
                public BuildingRequirements Requirements;
                public TextureSet[] textures;

                /// <summary>
                /// NextInt excludes the upper bound, so any entry of textures can be chosen and the
                /// index stays in range.
                /// </summary>
                public TextureSet GetTextureSet(Unity.Mathematics.Random random)
                {
                    return textures[random.NextInt(0, textures.Length)];
                }
            }

            [Serializable]
            private struct TextureSet
            {
                public Texture2D albedoTexture;
                public Texture2D normalTexture;
                public Texture2D enforcedTexture;
            }
            
            private static readonly int WindowsAlbedoTextureId = Shader.PropertyToID("_WindowsTexture");
            private static readonly int WindowsNormalTextureId = Shader.PropertyToID("_WindowsNormalTexture");
            private static readonly int WindowsEnforcedTextureId = Shader.PropertyToID("_EnforcedTexture");
            private static readonly int ShopExpositionsId = Shader.PropertyToID("_EnableShopExposition");
            private static readonly int EnableWindowsId = Shader.PropertyToID("_WindowsEnabled");
        }

        [Serializable]
        private class RoofStyle
        {
            [SerializeField] private Color[] flat;
            [SerializeField] private Color[] diagonal;
            [SerializeField] private OsmTag[] osmTagsDisableRoofDecorations;

            private Building _building;
            private MaterialPropertyBlock _materialPropertyBlock;

            
            /// <summary>
            /// Decorations are checked for each building part and then for the building itself; a
            /// match on the building's own tags also clears every part's roof elements.
            /// </summary>
            public void Apply(Building mapObject, MaterialPropertyBlock materialPropertyBlock)
            {
                _building = mapObject;
                _materialPropertyBlock = materialPropertyBlock;
                for (int i = 0; i < _building.BuildingsParts.Count; i++)
                {
                    RemoveRoofDecorations(_building.BuildingsParts[i]);
                }

                RemoveRoofDecorations(_building);
                // A parsable "roof:colour" tag is written as is, without HSV clamping or linear
                // conversion, and returns before SetColor, so entrances do not get the roof colour
                // in that case.
                if (TryAssignColorFromOsm())
                {
                    return;
                }

                var random = _building.Data.GetRandom();
                var roofType = _building.Data.RoofConfig.RoofType;
                switch (roofType)
                {
                    // Flat and pyramidal roofs share the flat palette; every other roof type uses
                    // the diagonal palette.
                    case RoofType.Flat:
                    case RoofType.Pyramidal:
                    {
                        var color = flat.GetRandom(ref random);
                        SetColor(color);
                        break;
                    }
                    default:
                        var standardColor = diagonal.GetRandom(ref random);
                        SetColor(standardColor);
                        break;
                }
            }

            /// <summary>
            /// On the first tag that matches osmTagsDisableRoofDecorations, destroys the
            /// GameObjects of all roof elements of the building's parts and of the building itself,
            /// empties those lists, and stops.
            /// </summary>
            private void RemoveRoofDecorations(Building building)
            {
                foreach (var t in building.Data.Tags)
                {
                    OsmTag tag = new OsmTag(t.Key, t.Value);
                    for (var x = 0; x < osmTagsDisableRoofDecorations.Length; x++)
                    {
                        if (osmTagsDisableRoofDecorations[x] == tag)
                        {
                            for (var i = 0; i < building.BuildingsParts.Count; i++)
                            {
                                for (int j = building.BuildingsParts[i].RoofElements.Count - 1; j >= 0; j--)
                                {
                                    Object.Destroy(building.BuildingsParts[i].RoofElements[j].GameObject);
                                }

                                building.BuildingsParts[i].RoofElements.Clear();
                            }

                            for (var k = building.RoofElements.Count - 1; k >= 0; k--)
                            {
                                Object.Destroy(building.RoofElements[k].GameObject);
                            }

                            building.RoofElements.Clear();
                            return;
                        }
                    }
                }
            }

            /// <summary>
            /// Makes the same palette choice as Apply, using a Random from the data's GetRandom();
            /// GetRoofColor uses it when no OSM roof colour can be parsed.
            /// </summary>
            public Color GetColor(BuildingData data)
            {
                Unity.Mathematics.Random random = data.GetRandom();
                switch (data.RoofConfig.RoofType)
                {
                    case RoofType.Flat:
                    case RoofType.Pyramidal:
                        return flat.GetRandom(ref random);
                    default:
                        return diagonal.GetRandom(ref random);
                }
            }

            private static readonly int ColorId = Shader.PropertyToID("_RoofColor");

            private bool TryAssignColorFromOsm()
            {
                if (!_building.Data.Tags.ContainsKey("roof:colour"))
                {
                    return false;
                }

                var colorString = _building.Data.Tags["roof:colour"];

                if (!ColorUtility.TryParseHtmlString(colorString, out Color color))
                {
                    return false;
                }

                _materialPropertyBlock.SetColor(ColorId, color);
                return true;
            }

            /// <summary>
            /// Sets the roof colour on the building's block and on each entrance, so entrances
            /// match the palette roof colour.
            /// </summary>
            private void SetColor(Color color)
            {
                _materialPropertyBlock.SetColor(ColorId, color);
                SetEntranceColor(color);
            }

            private void SetEntranceColor(Color color)
            {
                foreach (var entrance in _building.Entrances)
                {
                    entrance.MaterialPropertyBlockWrapper.SetColor("_RoofColor", color);
                }
            }
        }

        [Serializable]
        public class TunnelStyle
        {
            [SerializeField] private GameObject[] _tunnelPrefabs;

            /// <summary>
            /// Prefers the closed-tunnel prefabs when that array has any entries; otherwise it
            /// falls back to the regular tunnel prefabs.
            /// </summary>
            public GameObject GetClosedRandomPrefab(Building building)
            {
                var random = building.Data.GetRandom();
                if (!_closedTunnelPrefabs.IsNullOrEmpty())
                {
                    return _closedTunnelPrefabs.GetRandom(ref random);
                }

                return _tunnelPrefabs.GetRandom(ref random);
            }

            [SerializeField] private GameObject[] _closedTunnelPrefabs;

            public void Apply(Building building)
            {
                var random = building.Data.GetRandom();
                // One prefab is chosen per building and reused at every gate.
                var tunnelPrefab = _tunnelPrefabs.GetRandom(ref random);

                foreach (var tunnel in building.Data.ConstructedTunnels)
                {
                    foreach (var gate in tunnel.Gates)
                    {
                        // Comparing squared distances finds which end of the tunnel path the gate
                        // sits at, without taking square roots.
                        var tPosSquarePow0 = (tunnel.Positions[0] - gate.Center).sqrMagnitude;
                        var tPosSquarePow1 = (tunnel.Positions[tunnel.Positions.Length - 1] - gate.Center).sqrMagnitude;

                        // Takes the path point next to that end, which needs at least two
                        // positions; for Positions [A, B, C, D] with the gate nearest A, this
                        // gives B.
                        var nextToCenterPosition = tPosSquarePow0 < tPosSquarePow1
                            ? tunnel.Positions[1]
                            : tunnel.Positions[tunnel.Positions.Length - 2];

                        var directionToOutside = (gate.Center - nextToCenterPosition).normalized;
                        // Chooses between Perp() and its negation so that the facing direction has
                        // a non-positive dot product with directionToOutside, which points from
                        // the inner point to the gate.
                        var currentDirection = Vector2.Dot(gate.Direction.Perp(), directionToOutside) > 0
                            ? -gate.Direction.Perp()
                            : gate.Direction.Perp();

                        var rotation = currentDirection.GetRotation();

                        // Subtracting 0.01 of currentDirection moves the instance slightly outward
                        // from the gate centre before it is parented to the building.
                        var newTunnel = Object.Instantiate(tunnelPrefab, (gate.Center - currentDirection * 0.01f).ToVector3XZ(),
                            rotation, building.GameObject.transform);

                        var scale = newTunnel.transform.localScale;
                        // Only the x scale follows the gate length; a gate 8.8 long doubles the
                        // prefab's x scale, and one 2.2 long halves it.
                        scale.x *= gate.Length / 4.4f;
                        newTunnel.transform.localScale = scale;
                    }
                }
            }
        }

        [Serializable]
        private class WallStyle
        {
            [SerializeField] private BuildingMaterialsDataContainer _buildingMaterialsData;
            [SerializeField] private AbandonedScaleInformer _abandonedScaleInformer;
            [SerializeField] private FacadeTextures[] _facadeTextures;

            private Building _building;
            private MaterialPropertyBlock _materialPropertyBlock;

            private static readonly int ChimneyColorId = Shader.PropertyToID("_MainColor");
            
            private static readonly int WallTextureId = Shader.PropertyToID("_WallTexture");
            private static readonly int WallNormalId = Shader.PropertyToID("_WallNormal");

            public void Apply(Building mapObject, MaterialPropertyBlock materialPropertyBlock, BiomesController biomesController)
            {
                _building = mapObject;
                _materialPropertyBlock = materialPropertyBlock;
                // Chimneys and entrances both take the building's data colour before the facade is
                // chosen.
                SetChimneyColor(_building.Data.Color);
                SetEntrancesColor(_building.Data.Color);
                
                // A facade taken from the tags is used directly; only FacadeType.none leads to the
                // weighted random choice below.
                FacadeType facade = _buildingMaterialsData.GetFacade(_building.Data.Tags);
                if (facade == FacadeType.none)
                {
                    var buildingScaleType = _abandonedScaleInformer.GetBuildingScaleTypeType(mapObject.Height, mapObject.Data.Surface);
                    BuildingMaterialsDataContainer.FacadeChance[] facadesChance = null;
                    // The first probability table whose scale type equals the building's scale
                    // type supplies the base chances.
                    for (int i = 0; i < _buildingMaterialsData.buildingScaleFacadeProbability.Length; i++)
                    {
                        if (_buildingMaterialsData.buildingScaleFacadeProbability[i].ScaleType == buildingScaleType)
                        {
                            facadesChance = _buildingMaterialsData.buildingScaleFacadeProbability[i].FacadeProbability;
                            break;
                        }
                    }

                    Dictionary<FacadeType, float> facadesProbability = new Dictionary<FacadeType, float>();
                    for (int i = 0; i < facadesChance.Length; i++)
                    {
                        facadesProbability.Add(facadesChance[i].Facade, facadesChance[i].Chance);
                    }

                    // For houses, each facade chance is multiplied by the current biome's
                    // probabilityModifier for that facade, when the biome lists one.
                    if (buildingScaleType == Temp.BuildingScaleType.House)
                    {
                        // The cast gives null when the current biome is not an SELROZOBiome, and the
                        // loop below needs it to be non-null.
                        SELROZOBiome biome = biomesController.CurrentBiome as SELROZOBiome;
                        for (int i = 0; i < facadesChance.Length; i++)
                        {
                            if (biome.detachedBuildingFacadeDistribution.Exists(x => x.facade == facadesChance[i].Facade))
                            {
                                var modifier = biome.detachedBuildingFacadeDistribution.Find(x => x.facade == facadesChance[i].Facade);
                                facadesProbability[facadesChance[i].Facade] *= modifier.probabilityModifier;
                            }
                        }
                    }

                    // The sum of the weights becomes the range for a single uniform draw.
                    float totalDistributionLength = 0;
                    foreach (var distribution in facadesProbability)
                    {
                        totalDistributionLength += distribution.Value;
                    }

                    // Walks the weights cumulatively, and the first facade whose running total
                    // exceeds the draw is chosen; with weights 2, 1 and 1 and a draw of 2.5, the
                    // totals run 2, then 3, so the second facade wins. The draw uses
                    // UnityEngine.Random, not the building's Random.
                    float temporaryLength = 0;
                    float newTotalDistributionLength = UnityEngine.Random.Range(0, totalDistributionLength);
                    foreach (var distribution in facadesProbability)
                    {
                        temporaryLength += distribution.Value;
                        if (newTotalDistributionLength < temporaryLength)
                        {
                            facade = distribution.Key;
                            break;
                        }
                    }
                }

                // There is no break, so if several entries share the facade, the last one's
                // textures stay.
                for (int i = 0; i < _facadeTextures.Length; i++)
                {
                    if (_facadeTextures[i].facade == facade)
                    {
                        _materialPropertyBlock.SetTexture(WallTextureId, _facadeTextures[i].albedoTexture);
                        _materialPropertyBlock.SetTexture(WallNormalId, _facadeTextures[i].normalTexture);
                    }
                }
                
                // The deconstruction resources come from the chosen facade, and the
                // Gameplay.Buildings.Building component on the same GameObject receives them.
                _building.GameObject.GetComponent<Gameplay.Buildings.Building>().AddDeconstructionResources(_buildingMaterialsData.GetDeconstructionResources(facade));
            }

            /// <summary>
            /// Both _WallColor and _DarkGrey on every entrance receive the same wall colour.
            /// </summary>
            private void SetEntrancesColor(Color color)
            {
                foreach (var entrance in _building.Entrances)
                {
                    entrance.MaterialPropertyBlockWrapper.SetColor("_WallColor", color);
                    entrance.MaterialPropertyBlockWrapper.SetColor("_DarkGrey", color);
                }
            }

            /// <summary>
            /// Gives every child renderer of each roof element a fresh block holding only
            /// _MainColor, then sets the roof element's own renderer from its wrapper block.
            /// GetComponentsInChildren also returns the root renderer, so the wrapper block
            /// replaces the fresh one there.
            /// </summary>
            private void SetChimneyColor(Color color)
            {
                foreach (var roof1 in _building.RoofElements)
                {
                    foreach (var meshRenderer in roof1.GameObject.GetComponentsInChildren<MeshRenderer>())
                    {
                        var materialPropertyBlock = new MaterialPropertyBlock();

                        materialPropertyBlock.SetColor(ChimneyColorId, color);
                        meshRenderer.SetPropertyBlock(materialPropertyBlock);
                    }


                    var roofMaterialPropertyBlock = roof1.MaterialPropertyBlockWrapper.GetMaterialPropertyBlock();

                    roofMaterialPropertyBlock.SetColor(ChimneyColorId, color);
                    roof1.GameObject.GetComponent<MeshRenderer>().SetPropertyBlock(roofMaterialPropertyBlock);
                }
            }
        }

        [Serializable]
        private struct ColorSet
        {
            public BuildingRequirements Requirements;
            public Color[] Colors;

            /// <summary>
            /// NextInt excludes the upper bound, so every colour in Colors can be picked and the
            /// index stays in range.
            /// </summary>
            public Color GetColor(Unity.Mathematics.Random random)
            {
                return Colors[random.NextInt(0, Colors.Length)];
            }
        }

        [Serializable]
        public class BuildingRequirements
        {
            public Vector2 Height;

            public bool Match(Building building)
            {
                // Both bounds are strict: with Height (0, 10), a building exactly 10 high does not
                // match.
                return Height.x < building.Height && Height.y > building.Height;
            }

            /// <summary>
            /// Same strict range test as the Building overload, read from BuildingData so that a
            /// colour can be chosen from data alone.
            /// </summary>
            public bool Match(BuildingData buildingData)
            {
                return Height.x < buildingData.Height && Height.y > buildingData.Height;
            }
        }

        [Serializable]
        private struct FacadeTextures
        {
            public FacadeType facade;
            public Texture2D albedoTexture;
            public Texture2D normalTexture;
        }
    }
}
