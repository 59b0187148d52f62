/*
 * Captures a BuildingsController's saveable state as JSON-ready data. Serialize copies the static
 * main headquarter, the deconstructed count and the two structure lists into fresh serialized
 * wrappers. AllUsedBuildingsId then reads those lists back to produce the numeric ids they
 * reference. Serialize must have run before AllUsedBuildingsId is enumerated.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Buildings;
using Gameplay.Rebuilding;
using Newtonsoft.Json;

namespace Serialization
{
    public class BuildingsControllerSerialized : ISerializedObjectInfo<BuildingsController>
    {
        /// <summary>
        /// Set only during Serialize so the helper methods can read from it. This private field has
        /// no JsonProperty attribute, so it is not written to the JSON.
        /// </summary>
        private BuildingsController _buildingsController;
        [JsonProperty]
        public List<SerializedStructureWithInteraction> BuildingsWithInteraction { get; private set; }
        [JsonProperty]
        public List<SerializedStructureMarkedForScavenge> BuildingsMarkedForScavenge { get; private set; }

        /// <summary>
        /// Stays null when no headquarter exists at save time, and AllUsedBuildingsId then skips
        /// it.
        /// </summary>
        [JsonProperty]
        public SerializedStructureInfo MainHeadquarter { get; private set; } = null;
        
        [JsonProperty]
        public int DeconstructedBuildingsCount { get; private set; }

        public void Serialize(BuildingsController serializableType)
        {
            _buildingsController = serializableType;
            
            // The headquarter comes from the static member on BuildingsController, not from the
            // instance passed in.
            if (BuildingsController.MainHeadquarter)
            {
                MainHeadquarter = new SerializedStructureInfo(BuildingsController.MainHeadquarter);
            }
            
            DeconstructedBuildingsCount = _buildingsController.DeconstructedBuildingsCount;
            
            // Each helper builds a new list, so calling Serialize again replaces earlier results
            // instead of appending to them. Entries keep the controller's list order.
            AddBuildingsWithInteraction();
            AddScavengedBuildings();
        }

        private void AddScavengedBuildings()
        {
            BuildingsMarkedForScavenge = new List<SerializedStructureMarkedForScavenge>();

            for (int i = 0; i < _buildingsController.BuildingsMarkedForScavenge.Count; i++)
            {
                var structure = _buildingsController.BuildingsMarkedForScavenge[i];
                BuildingsMarkedForScavenge.Add(new SerializedStructureMarkedForScavenge(structure));
            }
        }
        
        private void AddBuildingsWithInteraction()
        {
            BuildingsWithInteraction = new List<SerializedStructureWithInteraction>();

            for (int i = 0; i < _buildingsController.BuildingsWithInteraction.Count; i++)
            {
                var structure = _buildingsController.BuildingsWithInteraction[i];
                BuildingsWithInteraction.Add(new SerializedStructureWithInteraction(structure));
            }
        }

        /// <summary>
        /// Lazily yields ids in a fixed order: interaction buildings, then scavenge-marked ones,
        /// then the headquarter. Ids that do not parse as long are skipped silently, and duplicates
        /// are kept, so an id "42" present in both lists yields 42 twice. Both lists must be
        /// non-null when enumeration starts, which Serialize guarantees.
        /// </summary>
        public IEnumerable<long> AllUsedBuildingsId()
        {
            long result;
            
            foreach (var serializedStructureWithInteraction in BuildingsWithInteraction)
            {
                if (long.TryParse(serializedStructureWithInteraction.Id, out result))
                {
                    yield return result;
                }
            }
            
            foreach (var serializedStructureMarkedForScavenge in BuildingsMarkedForScavenge)
            {
                if (long.TryParse(serializedStructureMarkedForScavenge.Id, out result))
                {
                    yield return result;
                }
            }

            if (MainHeadquarter != null && long.TryParse(MainHeadquarter.Id, out result))
            {
                yield return result;
            }
        }
    }
}
