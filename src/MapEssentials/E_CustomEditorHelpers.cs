/*
 * Defines serializable biome data for map configuration: face, animal and building-facade
 * distributions, a season for each month, per-resource building modifiers, and a biome subclass
 * that holds them all. Each helper class writes itself as tab-indented lines from ToString, and
 * SELROZOBiome.GetString appends these after the base biome text to build one readable report.
 * CopyFrom merges another biome into this one, filling only fields that are still unset and adding
 * resource modifiers for IDs not yet present. UpdateMapConfig lets the base biome update the map
 * config, then pushes the grass density into the global game settings.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Biomes;
using Sirenix.Utilities;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

namespace MapEssentials
{
    /// <summary>
    /// Fractions of faces per group for the biome, all zero by default; ToString puts each one on
    /// its own tab-indented line under a header.
    /// </summary>
    [System.Serializable]
    public class FacesDistribution
    {
        public float europeanFacesFraction = 0.0f;
        public float asianFacesFraction = 0.0f;
        public float africanFacesFraction = 0.0f;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Faces Distribution:");
            sb.Append("\tEuropean Faces: ");
            sb.AppendLine(europeanFacesFraction.ToString());
            sb.Append("\tAsian Faces: ");
            sb.AppendLine(asianFacesFraction.ToString());
            sb.Append("\tAfrican Faces: ");
            sb.AppendLine(africanFacesFraction.ToString());

            return sb.ToString();
        }
    }

    /// <summary>
    /// Assigns a weather season to each calendar month; ToString prints one tab-indented line per
    /// month in calendar order.
    /// </summary>
    [System.Serializable]
    public class MonthlySeasons
    {
        public Controllers.Weather.Season january;
        public Controllers.Weather.Season february;
        public Controllers.Weather.Season march;
        public Controllers.Weather.Season april;
        public Controllers.Weather.Season may;
        public Controllers.Weather.Season june;
        public Controllers.Weather.Season july;
        public Controllers.Weather.Season august;
        public Controllers.Weather.Season september;
        public Controllers.Weather.Season october;
        public Controllers.Weather.Season november;
        public Controllers.Weather.Season december;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Monthly Seasons:");
            sb.AppendLine($"\tJanuary: {january}");
            sb.AppendLine($"\tFebruary: {february}");
            sb.AppendLine($"\tMarch: {march}");
            sb.AppendLine($"\tApril: {april}");
            sb.AppendLine($"\tMay: {may}");
            sb.AppendLine($"\tJune: {june}");
            sb.AppendLine($"\tJuly: {july}");
            sb.AppendLine($"\tAugust: {august}");
            sb.AppendLine($"\tSeptember: {september}");
            sb.AppendLine($"\tOctober: {october}");
            sb.AppendLine($"\tNovember: {november}");
            sb.AppendLine($"\tDecember: {december}");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Per-animal weights for the biome, all zero by default, printed one per tab-indented line
    /// under a header.
    /// </summary>
    [System.Serializable]
    public class AnimalsDistribution
    {
        public float moose = 0.0f;
        public float bear = 0.0f;
        public float boar = 0.0f;
        public float birds = 0.0f;
        public float deer = 0.0f;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("Animals Distribution:");
            sb.AppendLine($"\tMoose: {moose}");
            sb.AppendLine($"\tBear: {bear}");
            sb.AppendLine($"\tBoar: {boar}");
            sb.AppendLine($"\tBirds: {birds}");
            sb.AppendLine($"\tDeer: {deer}");

            return sb.ToString();
        }
    }
    
    /// <summary>
    /// Pairs one facade type with a probability modifier; ToString yields a single tab-indented
    /// line, so a list of these prints as rows under the biome's facade header.
    /// </summary>
    [System.Serializable]
    public class BuildingFacadeProbability
    {
        public Gameplay.Buildings.FacadeType facade;
        public float probabilityModifier;

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"\t{facade}: {probabilityModifier}");

            return sb.ToString();
        }

    }
 
    /// <summary>
    /// Pairs a resource ID with a modifier value; the constructor lets CopyFrom create new entries
    /// instead of reusing the other biome's objects.
    /// </summary>
    [System.Serializable]
    public class ResourceInBuilding
    {
        public Gameplay.GameResources.ResourceID resourceID;
        public float modifierValue;

        public ResourceInBuilding(Gameplay.GameResources.ResourceID resourceID, float modifierValue)
        {
            this.resourceID = resourceID;
            this.modifierValue = modifierValue;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine($"\t{resourceID}: {modifierValue}");

            return sb.ToString();
        }
    }
    
    [System.Serializable]public class SELROZOBiome:Biome
    {
        public string namesFile;   
        public FacesDistribution facesDistribution;
        public float grassDensityModifier;
        public MonthlySeasons monthlySeasons;
        public AnimalsDistribution animalsDistribution;
        public List<BuildingFacadeProbability> detachedBuildingFacadeDistribution;
        public List<ResourceInBuilding> resourcesInBuildings;
        
        /// <summary>
        /// The list is created here so that CopyFrom can call Exists and Add on it without a null
        /// check.
        /// </summary>
        public SELROZOBiome()
        {
            resourcesInBuildings = new List<ResourceInBuilding>();
        }
        
        /// <summary>
        /// Appends the base biome text first, then each section; the helper objects are appended
        /// through their ToString, so each one adds its own header and indented lines.
        /// </summary>
        public override string GetString()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append(base.GetString());
            
            sb.Append("Names file: ");
            sb.AppendLine(namesFile);

            sb.Append(facesDistribution);

            sb.Append("Grass to dirt ratio: ");
            sb.AppendLine(grassDensityModifier.ToString());

            sb.Append(monthlySeasons);
            sb.Append(animalsDistribution);

            sb.AppendLine("Buildings Facade Distribution:");
            // Each facade entry already ends with a newline, so the rows stack under the header.
            for (int i = 0; i < detachedBuildingFacadeDistribution.Count; i++)
            {
                sb.Append(detachedBuildingFacadeDistribution[i].ToString());
            }

            sb.AppendLine("Resources in buildings:");
            for (int i = 0; i < resourcesInBuildings.Count; i++)
            {
                sb.Append(resourcesInBuildings[i].ToString());
            }
            
            return sb.ToString();
        }

        public override void CopyFrom(Biome otherBiome)
        {
            base.CopyFrom(otherBiome);

            // The subclass fields are merged only when the source is also a SELROZOBiome;
            // otherwise only the base fields are copied.
            if (otherBiome is SELROZOBiome selrozoOtherBiome)
            {
                // A field counts as unset when it is null; fields that are already set keep their
                // values, and reference fields copied here point to the same objects as the source
                // biome's.
                if (namesFile == null) namesFile = selrozoOtherBiome.namesFile;
                if (facesDistribution == null) facesDistribution = selrozoOtherBiome.facesDistribution;

                // Zero stands for "not set", so a modifier deliberately set to zero is replaced by
                // the source's value.
                if (grassDensityModifier == 0) grassDensityModifier = selrozoOtherBiome.grassDensityModifier;

                if (monthlySeasons == null) monthlySeasons = selrozoOtherBiome.monthlySeasons;
                if (animalsDistribution == null) animalsDistribution = selrozoOtherBiome.animalsDistribution;
                
                if(detachedBuildingFacadeDistribution == null) detachedBuildingFacadeDistribution = selrozoOtherBiome.detachedBuildingFacadeDistribution;

                // Merges by resource ID: entries already present keep their own modifier, and
                // missing IDs are added as new copies. For example, if this biome has resource A
                // at 1.5 and the source has A at 2 and B at 0.5, the result is A at 1.5 and B at
                // 0.5.
                if(selrozoOtherBiome.resourcesInBuildings != null)
                {
                    for (int i = 0; i < selrozoOtherBiome.resourcesInBuildings.Count; i++)
                    {
                        if (!resourcesInBuildings.Exists(x => x.resourceID == selrozoOtherBiome.resourcesInBuildings[i].resourceID))
                        {
                            resourcesInBuildings.Add(new ResourceInBuilding(selrozoOtherBiome.resourcesInBuildings[i].resourceID, selrozoOtherBiome.resourcesInBuildings[i].modifierValue));
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Runs the base config update first, then writes this biome's grass density into the
        /// shared settings instance, where code that reads the settings rather than the map config
        /// will see it.
        /// </summary>
        public override void UpdateMapConfig(MapOperator.Runtime.Configs.MapGeneratorConfigs mapConfig)
        {
            base.UpdateMapConfig(mapConfig);

            Settings.GameSettings.Instance.GrassDensityModifier = grassDensityModifier;
        }
    }
}
