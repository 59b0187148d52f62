/*
 * Describes one scripted game action as an editor asset that is also written to JSON. actionType
 * decides which of the many fields matter. The private bool properties each list the action types
 * for which a field group is drawn in the inspector through ShowIf. The static properties feed
 * inspector dropdowns with values from configs, reflection and the time controller. On save, the
 * mission reference is reduced to its id and buildingId is cleared for non-building actions before
 * the serializer writes the asset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using EventsSystem.EventMethods;
using EventsSystem.EventMethods.Attributes;
using EventsSystem.Missions;
using EventsSystem.Objectives;
using Gameplay;
using Gameplay.GameResources;
using Gameplay.InGameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Research;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Units.Orders;
using Gameplay.Units.States;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using UnityEngine;
using SpawnSystem;
using TransmissionSystem;
using UnityEngine.Serialization;
using ObjectiveTypesData = EventsSystem.Objectives.ObjectiveTypesData;

namespace EventsSystem.Actions
{
    [CreateAssetMenu(fileName = "Action", menuName = "EventsSystem/Action")]
    [JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
    public class ActionDraft : SaveableScriptableObject
    {
        /// <summary>
        /// Order -2 places this member ahead of members with the default order in the JSON, so the
        /// action kind comes first.
        /// </summary>
        [JsonProperty(Order = -2)]
        public ActionType actionType;
        public int civiliansToAdd;
        [ShowIf(nameof(ActionRelatedToChangeContent))]
        public string contentIdToChange;

        /// <summary>
        /// The asset reference itself is left out of the JSON. OnSave copies its Id into missionId,
        /// which is the saved form.
        /// </summary>
        [ShowIf(nameof(ActionRelatedToMission))]
        [JsonIgnore]
        public Mission mission;

        /// <summary>
        /// Set only in OnSave from mission, and null when no mission is assigned.
        /// </summary>
        [ShowInInspector, HideInEditorMode]
        [JsonProperty]
        [HideInInspector]
        public string missionId;

        [ValueDropdown(nameof(GetBuildingsTypes))]
        [ShowIf(nameof(ActionRelatedToBuilding))]
        public string buildingId;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public SpawnSettings spawnSettings;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public string transmissionId;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public SpeakerTransformGetterType speakerTransformGetterType;

        [ValueDropdown(nameof(GetGroupTypes))]
        [ShowIf(nameof(GroupIdShowIf))]
        public string groupId;

        [ShowIf(nameof(GroupInfoIdShowIf))]
        public string groupInfoId;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public bool spawnImmidietly;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public string hordeType;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        [InfoBox("Horde Size >= 1")]
        public int hordeSize;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        [InfoBox("Horde Size upper bound >= 0")]
        public int hordeSizeMaxDifference;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public bool includeLevelDifficulty;

        [ShowIf(nameof(ResourceRelated))]
        public ResourceID weaponId;

        [ShowIf(nameof(ResourceRelated))]
        public ResourceAmount[] resources;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public float viewRange;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public float patrolRange;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public bool usePatrolOrigin;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public bool acceptImmigrantsAtStart;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public Vector2[] membersHq;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public ResourceID[] membersWeapon;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public Gameplay.Units.Enemy.TargetAppetite.LocationTargetType startTargetType;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public string buildingTargetId;

        [ShowIf(nameof(ActionRelatedToSpawn))]
        public VehicleType VehicleType;

        public string actionToRunId;

        public float hourToWait;
        public bool changeToHourRange;
        /// <summary>
        /// Holds a lower and an upper hour as x and y, each limited by the slider to the range 0 to
        /// 24.
        /// </summary>
        [MinMaxSlider(0, 24)]
        public Vector2 hourRange;
        public string timerId;
        /// <summary>
        /// Options are the values of TimeChangerController.SpeedDictionary, so only speeds defined
        /// there can be picked.
        /// </summary>
        [ValueDropdown(nameof(TimeSpeeds))]
        public float timeSpeed;

        [ShowIf(nameof(ActionRelatedToMarker))]
        public string markerId;

        [ShowIf(nameof(RelatedToHidingMarker))]
        public bool doNotDestroyMarkerOnComplete;

        [ValueDropdown(nameof(GetMechanicTypes))]
        [ShowIf(nameof(ActionRelatedToMechanic))]
        public string mechanicId;

        [ShowIf(nameof(ResourceRelated))]
        public ResourceQuantity resourceQuantity;

        public bool scavengedResource;

        [ShowIf(nameof(ResourceRelated))]
        public ResearchID research;

        [ShowIf(nameof(ResourceRelated))]
        public ResearchTypeID researchType;

        [ShowIf(nameof(RelatedToEvent))]
        public string eventId;

        [ShowIf(nameof(SlotsRelated))]
        public int value;
        
        [ShowIf(nameof(RelatedToEvent))]
        public EventDraft eventDraft;
        
        public string audioFileName;

        public string HelpingID;
        
        /// <summary>
        /// Shares GroupIdShowIf with groupId, so the fraction picker appears for spawning and for
        /// both change actions.
        /// </summary>
        [Title("Change Fraction or Affiliation")]
        [ShowIf(nameof(GroupIdShowIf))]
        public Fraction NewFraction;
        [ShowIf(nameof(FractionAffiliationShowIf))]
        public FractionAffiliation[] NewAffliction;
        [ValueDropdown(nameof(GetGroupStateNames))]
        public string GroupState;
        
        /// <summary>
        /// FormerlySerializedAs lets Unity load data stored under the name GroupSpecification into
        /// this field. Removing it would drop such values.
        /// </summary>
        [ShowIf(nameof(NeedToFindObject))]
        [FormerlySerializedAs("GroupSpecification")]
        public ObjectsSearchSpecification ObjectSpecification;
        
        [ShowIf(nameof(OrderDraftShowIf)), AssetsOnly]
        public OrderDraft OrderDraft;

        [ShowIf(nameof(RelatedToScavengeWork))]
        public float valueToAddToScavengeWork;
        
        [ShowIf(nameof(RelatedToHidingMarker))]
        public bool markerHidden;
        
        [Title("Actions")]
        public List<EventMethodData> Actions;

        [Title("Objects")]
        public List<EventObject> Objects;

        public Vector2Int hordeCount = new Vector2Int(1, 1);

        public bool CanLeaveVehicle = true;

        /// <summary>
        /// Each predicate below names the action types for which a field group is drawn. An
        /// ActionType that needs an existing field must be added to the matching predicate, or that
        /// field stays hidden in the inspector.
        /// </summary>
        private bool ActionRelatedToChangeContent =>
            actionType is ActionType.UnlockContentId or ActionType.LockContentId;

        /// <summary>
        /// The mission field is shown not only for StartMission but also for AddMarker and
        /// SpawnHorde.
        /// </summary>
        private bool ActionRelatedToMission => actionType is ActionType.StartMission or ActionType.AddMarker or ActionType.SpawnHorde;

        private bool ActionRelatedToBuilding => actionType is ActionType.SelectBuildingType or ActionType.PrepareToAdapt;

        /// <summary>
        /// Static dropdown source for buildingId, taken from the building objective data.
        /// </summary>
        public static IEnumerable GetBuildingsTypes => ObjectiveTypesData.BuildingObjectiveData.GetBuildingsTypes();

        private bool ActionRelatedToSpawn => actionType is ActionType.SpawnHorde or ActionType.AddMarker;

        public static GroupsConfig GroupsConfig => Configs.GetConfig<GroupsConfig>();

        /// <summary>
        /// Dropdown values for groupId are the asset names of the group drafts in GroupsConfig.
        /// </summary>
        public static IEnumerable<string> GetGroupTypes => GroupsConfig.GroupDrafts.Select(x => x.name);

        private bool GroupIdShowIf => actionType is ActionType.SpawnHorde or ActionType.ChangeAffiliation or ActionType.ChangeFraction;
        private bool GroupInfoIdShowIf => actionType is ActionType.SpawnHorde or ActionType.SaveGroupData;

        public static IEnumerable TimeSpeeds => TimeChangerController.SpeedDictionary.Values;

        /// <summary>
        /// True for the listed marker actions, or for SpawnHorde whose start target is a marker.
        /// For example, SpawnHorde with startTargetType Marker shows markerId, while SpawnHorde
        /// with any other target type does not.
        /// </summary>
        private bool ActionRelatedToMarker => actionType is 
            ActionType.AddCivilians or 
            ActionType.AddResourceToMarker or 
            ActionType.RemoveMarker or 
            ActionType.AddSpaceLeftToScavenge or 
            ActionType.AddSpaceToScavenge or
            ActionType.SetMarkerVisibility or
            ActionType.FollowMarkerByCamera
            || actionType == ActionType.SpawnHorde && startTargetType == Gameplay.Units.Enemy.TargetAppetite.LocationTargetType.Marker;

        private bool ActionRelatedToMechanic => actionType is ActionType.UnlockMechanic;

        public static IEnumerable GetMechanicTypes => ContentConfig.MechanicsToUnlock;

        /// <summary>
        /// SpawnHorde shares the resource fields, such as weaponId and resources, with the add and
        /// remove resource actions.
        /// </summary>
        private bool ResourceRelated => actionType is 
            ActionType.AddResources or 
            ActionType.RemoveResources or 
            ActionType.SpawnHorde;

        private bool RelatedToEvent => actionType is 
            ActionType.AddEventToPool or 
            ActionType.RemoveEventFromPool or 
            ActionType.RemoveActiveEvent;

        private bool SlotsRelated => actionType is 
            ActionType.SetEventSlots or
            ActionType.AddEventSlots or 
            ActionType.RemoveEventSlots or
            ActionType.SetEventSlotsPerDay;

        /// <summary>
        /// Scans only the assembly that declares GroupState and returns the simple names of all its
        /// subclasses, including indirect ones. Subclasses declared in other assemblies are not
        /// listed.
        /// </summary>
        public static IEnumerable<string> GetGroupStateNames()
        {
            Type groupStateType = typeof(GroupState);
            return groupStateType.Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(groupStateType))
                .Select(t => t.Name);
        }

        private bool FractionAffiliationShowIf => actionType is ActionType.ChangeAffiliation or ActionType.SpawnHorde;
        
        /// <summary>
        /// Action types whose target objects are found through ObjectSpecification.
        /// </summary>
        private bool NeedToFindObject => actionType is 
            ActionType.GiveOrder or
            ActionType.ClearOrders or
            ActionType.CenterCameraOnObject or 
            ActionType.AddResources or 
            ActionType.RemoveResources or
            ActionType.SaveGroupData or
            ActionType.DestroyGroup or
            ActionType.SetGroupState or
            ActionType.AddHelpingId;

        private bool OrderDraftShowIf => actionType is ActionType.GiveOrder or ActionType.SpawnHorde;

        private bool RelatedToScavengeWork => actionType is 
            ActionType.AddSpaceToScavenge or 
            ActionType.AddSpaceLeftToScavenge;

        private bool RelatedToHidingMarker => actionType is ActionType.AddMarker or ActionType.SetMarkerVisibility;

        /// <summary>
        /// Chooses the serializer's action folder as the place this asset is saved to.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            directoryToSaveScriptableObj = EventsSystemSerializer.ActionPathScriptableObjects;
        }

        /// <summary>
        /// The mission check uses Unity's object truthiness, so an unassigned or destroyed mission
        /// gives a null missionId. Clearing buildingId for non-building types keeps only building
        /// actions carrying one into the saved data.
        /// </summary>
        public override void OnSave()
        {
            missionId = mission ? mission.Id : null;

            if(!ActionRelatedToBuilding)
                buildingId = null;

            EventsSystemSerializer.SaveActionToJson(this);
        }
    }
}
