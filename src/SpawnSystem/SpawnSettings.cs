/*
 * Holds one spawn rule's configuration, which both Unity and Newtonsoft.Json serialize and
 * SpawnSystemController reads to pick a position. The rule names an exact place type to spawn on.
 * Unless DontMeasureDistance is set, it also names a location reference type from which distance
 * and angle are measured. The controller keeps candidates in the MinDistance to MaxDistance range
 * and chooses one by closeness, by angle or at random. Most private fields are exposed through
 * getters marked JsonIgnore, so the JSON carries each value once, under the field's name.
 */
using System.Collections;
using EventsSystem;
using EventsSystem.Objectives;
using EventsSystem.Objectives.ObjectiveTypesData;
using Gameplay.ObjectsSearching;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;
using static ExtraMarker;

namespace SpawnSystem
{
    [System.Serializable]
    public class SpawnSettings
    {
        [SerializeField, JsonProperty]
        private string markerId;

        [SerializeField, JsonProperty]
        private float minDistance;

        [SerializeField, JsonProperty]
        private float maxDistance;

        /// <summary>
        /// When true, the controller takes the candidate with the smallest measured distance, ahead
        /// of angle matching and random choice.
        /// </summary>
        [SerializeField, JsonProperty]
        private bool getClosest;

        /// <summary>
        /// Kind of place the spawn position is taken from; it also decides whether
        /// ExactObjectToSpawnOnSearchSpecification or exactPlaceToSpawnId is read.
        /// </summary>
        [SerializeField, JsonProperty]
        private PlaceTypeToSpawn exactPlaceToSpawn;

        [SerializeField, JsonProperty]
        public ObjectsSearchSpecification ExactObjectToSpawnOnSearchSpecification;

        /// <summary>
        /// Compared with an adapted building's draft Id or with a group's id, but only when
        /// exactPlaceToSpawn is AdaptedBuilding or SpecificGroup.
        /// </summary>
        [SerializeField, JsonProperty]
        private string exactPlaceToSpawnId;

        /// <summary>
        /// When true, the controller skips the reference lookup and the distance range and chooses
        /// straight from the exact positions.
        /// </summary>
        public bool DontMeasureDistance;
        
        /// <summary>
        /// Kind of place that distances and angles are measured from; read only when
        /// DontMeasureDistance is false.
        /// </summary>
        [SerializeField, JsonProperty]
        private PlaceTypeToSpawn locationReference;

        [SerializeField, JsonProperty]
        private string locationReferenceId;

        [SerializeField, JsonProperty]
        public ObjectsSearchSpecification LocationReferenceSearchSpecification;

        /// <summary>
        /// Id of the event marker looked up whenever the exact place or the location reference is
        /// Marker.
        /// </summary>
        public string markerReferenceId;

        [SerializeField, JsonProperty]
        private ExtraMarkerTypes extraObjectToSpawn;

        [SerializeField, JsonProperty]
        private bool centerCameraOnExtraObject;

                    /// <summary>
                    /// When true, each candidate gets its bearing from the reference, and the
                    /// bearing closest to angleFromNorth wins unless getClosest is also set.
                    /// </summary>
                    public bool handleAngle;

        /// <summary>
        /// Target bearing in degrees, compared with bearings in the range -180 to 180; a direction
        /// along negative X, for example, has bearing -90.
        /// </summary>
        public float angleFromNorth;

        public bool addRadiusToMarker;

        public float radiusToInclude;

        public bool disableColliderOnEnter;

        public string[] tagsToCollide;

        public bool tilesWithoutMarkers;

        public bool checkRange;

        public Vector2Int range;

        [UsedImplicitly]
        public static IEnumerable BuildingsTypes => BuildingObjectiveData.GetBuildingsTypes();

        /// <summary>
        /// Each ShowIf property follows the controller's GetPositions branch that reads the
        /// matching field: the search specification for Object, and the id for AdaptedBuilding and
        /// SpecificGroup.
        /// </summary>
        private bool ExactObjectToSpawnOnSearchSpecificationShowIf => exactPlaceToSpawn == PlaceTypeToSpawn.Object;

        private bool ExactPlaceToSpawnIdShowIf
        {
            get
            {
                return exactPlaceToSpawn == PlaceTypeToSpawn.AdaptedBuilding ||
                       exactPlaceToSpawn == PlaceTypeToSpawn.SpecificGroup;
            }
        }

        public bool ExactPlaceIsExpeditionTile => exactPlaceToSpawn == PlaceTypeToSpawn.ExpeditionTile;

        private bool MeasureDistance => !DontMeasureDistance;

        private bool LocationReferenceSearchSpecificationShowIf => locationReference == PlaceTypeToSpawn.Object;

        private bool LocationReferenceIdShowIf
        {
            get
            {
                return locationReference == PlaceTypeToSpawn.AdaptedBuilding ||
                       locationReference == PlaceTypeToSpawn.SpecificGroup;
            }
        }

        
        /// <summary>
        /// These getters are JsonIgnore, so each value is serialized only through its backing
        /// field.
        /// </summary>
        [JsonIgnore]
        public string MarkerId => markerId;

        [JsonIgnore]
        public bool GetClosest => getClosest;

        [JsonIgnore]
        public float MinDistance => minDistance;

        [JsonIgnore]
        public float MaxDistance => maxDistance;

        [JsonIgnore]
        public PlaceTypeToSpawn ExactPlaceToSpawn => exactPlaceToSpawn;

        [JsonIgnore]
        public string ExactPlaceToSpawnId => exactPlaceToSpawnId;

        [JsonIgnore]
        public PlaceTypeToSpawn LocationReference => locationReference;

        [JsonIgnore]
        public string LocationReferenceId => locationReferenceId;

        [JsonIgnore]
        public ExtraMarkerTypes ExtraObjectToSpawn => extraObjectToSpawn;

        [JsonIgnore]
        public bool CenterCameraOnExtraObject => centerCameraOnExtraObject;

        public IEnumerable GetExtraObjectTypes()
        {
            var extraObjects = GetExtraMarkerObjects;

            foreach (var objectToSpawn in extraObjects.objectsToSpawn)
                yield return objectToSpawn.Key;
        }

        private static ExtraMarkerObjectsContainer GetExtraMarkerObjects => null;
        
        /// <summary>
        /// StringEnumConverter writes these members by name in JSON, while the explicit numbers
        /// keep Unity's stored integers stable. Renaming a member breaks JSON data, and renumbering
        /// one breaks Unity-serialized data.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum PlaceTypeToSpawn
        {
            Street = 0,

            AdaptedBuilding = 1,

            AbandonedBuilding = 2,

            AbandonedVehicle = 3,

            /// <summary>
            /// Tree and LandType yield no candidates in the controller, so a rule that uses them
            /// finds no position.
            /// </summary>
            Tree = 4,

            LandType = 5,

            Squad = 6,

            Horde = 7,

            Marker = 8,

            EdgeOfMap = 9,

            SpecificGroup = 10,

            Object = 11,

            Building = 12,

            /// <summary>
            /// ExpeditionTile candidates come from ExpeditionTileSeeker, which is given the whole
            /// settings object.
            /// </summary>
            ExpeditionTile = 13,
        }
    }
}
