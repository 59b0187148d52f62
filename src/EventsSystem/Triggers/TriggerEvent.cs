/*
 * Asset describing one trigger: its type plus settings that apply only to some types. Odin ShowIf
 * attributes use the bool properties below to show only the fields relevant to the current
 * triggerType. OnSave writes the asset as JSON through EventsSystemSerializer, skipping null
 * members and writing triggerType first. Loading goes back through the serializer, which calls
 * Init to turn successConditionId into a loaded SuccessCondition. Awake points the asset save
 * folder at the triggers directory.
 */
using System;
using System.Collections;
using EventsSystem.Actions;
using EventsSystem.Conditions;
using EventsSystem.Conditions.ConditionsType;
using EventsSystem.Objectives;
using Gameplay.GameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Enemy;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using Newtonsoft.Json;
using Sirenix.OdinInspector;
using SpawnSystem;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities;

namespace EventsSystem.Triggers
{
	[CreateAssetMenu(fileName = "Trigger", menuName = "EventsSystem/Trigger")]
	[JsonObject(ItemNullValueHandling = NullValueHandling.Ignore)]
	public class TriggerEvent : SaveableScriptableObject
	{
		/// <summary>
		/// Order -2 writes triggerType before members that have no explicit order.
		/// </summary>
		[JsonProperty(Order = -2)] public TriggerType triggerType;

		public int minSpace;

		/// <summary>
		/// Offers the tag names known to AddressablesAdapter as choices.
		/// </summary>
		[ValueDropdown("@AddressablesAdapter.Instance.GetAllTagNames()")]
		public string hordeType;

		[ShowIf("IsDistanceTrigger")] public float minDistance;

		[ShowIf("IsDistanceTrigger")] public float maxDistance;

		[ShowIf("IsDistanceTrigger")] public SpawnSettings.PlaceTypeToSpawn placeFromWhichMeasureDistance;

		[ShowIf("PlaceReferenceIdShowIf")] public string placeReferenceId;

		[ShowIf("SearchSpecificationShowIf")]
		[ValueDropdown("@ObjectsSearchConfig.Instance.Available")]
		public ObjectsSearchSpecification PlaceFromWhichMeasureDistanceSearchSpecification;

		[ShowIf("RelatedToResourceId")] public ResourceID resourceIdToFind;

		[ShowIf("RelatedToNumericalCondition")]
		public NumericalCondition numericalCondition;

		/// <summary>
		/// Keeps values saved under the field's older name markBuildingByMarker.
		/// </summary>
		[FormerlySerializedAs("markBuildingByMarker")]
		[ShowIf("ShowMarkerIdField")]
		public bool addMarker;

		[ShowIf("ShowMarkerIdField")] 
		[ShowIf("AddMarker")]
		public string markerId;

		[ShowIf("ShowMarkerIdField")] 
		[ShowIf("AddMarker")]
		public bool markerHidden;
		
		[ShowIf("ShowMarkerIdField")]
		[ShowIf("AddMarker")]
		public bool destroyPreviousMarkerWithSameId = false;

		public bool notMarkedByDifferentMarker = true;

		[ShowIf("GroupIdRelated")]
		[ValueDropdown("@"+nameof(ActionDraft) + "." + nameof(ActionDraft.GetGroupTypes))]
		public string groupId;

		[ShowIf("ScavengeStarted")] public string specificPoiGroup;

		[ShowIf("RelatedToScavengeProgress")] [Range(0, 1)]
		public float progressToInvoke;

		/// <summary>
		/// Limited to 0 through 1 in the inspector and defaults to 1.
		/// </summary>
		[ShowIf("HasChanceToStart")] [Range(0, 1)]
		public float chanceToStart = 1f;

		[ShowIf("RelatedToWeather")]
		public WeatherTriggerDetails weatherTriggerDetails;

		[ShowIf("@this.triggerType == TriggerType.GroupHpChanged || this.triggerType == TriggerType.PlayerGroupHpChanged")]
		public CharacterHpLossTriggerDetails characterHpLossTriggerDetails;

		/// <summary>
		/// Only this id goes into JSON; the Condition object is JsonIgnore and is rebuilt from the
		/// id when loaded.
		/// </summary>
		[HideInInspector] public string successConditionId;
		[JsonIgnore]
		public Condition SuccessCondition { get; private set; }

		private bool PlaceReferenceIdShowIf => placeFromWhichMeasureDistance == SpawnSettings.PlaceTypeToSpawn.AdaptedBuilding ||
		                                       placeFromWhichMeasureDistance == SpawnSettings.PlaceTypeToSpawn.SpecificGroup;

		private bool SearchSpecificationShowIf => placeFromWhichMeasureDistance == SpawnSettings.PlaceTypeToSpawn.Object;
		/// <summary>
		/// True only when the flag is set and markerId is non-empty.
		/// </summary>
		public bool AddMarker => !string.IsNullOrEmpty(markerId) && addMarker;

		private bool ScavengeStarted => triggerType == TriggerType.ScavengeStarted;

		private bool GroupIdRelated =>
			triggerType == TriggerType.GroupIsDead || triggerType == TriggerType.GroupHpChanged;

		public bool IsDistanceTrigger => triggerType == TriggerType.SquadIsInDistance;

		/// <summary>
		/// The marker fields show for explicit markers, for distance measured from a marker, and
		/// for the two marker-based trigger types.
		/// </summary>
		public bool ShowMarkerIdField => addMarker || 
		                                 placeFromWhichMeasureDistance == SpawnSettings.PlaceTypeToSpawn.Marker || 
		                                 triggerType == TriggerType.SquadArrivedToMarker ||
		                                 triggerType == TriggerType.ScavengingSpecificExpeditionTile;

		private bool HasChanceToStart => ScavengeStarted || triggerType == TriggerType.ScavengingOnExpedition;

		private bool RelatedToResourceId
		{
			get { return triggerType == TriggerType.ResourceFound || 
			             triggerType == TriggerType.FullAdaptBigBuilding; } 
		}

		private bool RelatedToWeather => triggerType == TriggerType.WeatherChanged;

		private bool RelatedToNumericalCondition => triggerType == TriggerType.FullAdaptBigBuilding || triggerType == TriggerType.GroupHpChanged || triggerType == TriggerType.PlayerGroupHpChanged;

		private bool RelatedToScavengeProgress => ScavengeStarted || triggerType == TriggerType.ScavengingSpecificExpeditionTile;
		
		/// <summary>
		/// When a condition object is already set, only the id is refreshed from it; otherwise the
		/// condition is read by id, and an empty id leaves both unchanged.
		/// </summary>
		private void LoadSuccessCondition()
		{
			if(SuccessCondition != null)
			{ReassignSuccessConditionId();
				return;}
			if (string.IsNullOrEmpty(successConditionId))
				return;

			SuccessCondition = EventsSystemSerializer.LoadCondition(successConditionId);
			ReassignSuccessConditionId();
		}

		/// <summary>
		/// Keeps the id in step with the object; a null object clears the id, so a removed
		/// condition is not read again on a later load.
		/// </summary>
		private void ReassignSuccessConditionId() ////necessary if we use not object files but SO
		{
			if (SuccessCondition == null)
			{
				successConditionId = null;
				return;
			}

			successConditionId = SuccessCondition.Id;
		}

		/// <summary>
		/// Reads the condition only when an id is present, replacing any object already held; with
		/// no id, SuccessCondition is left as it was.
		/// </summary>
		public void Init()
		{
			if (!string.IsNullOrEmpty(successConditionId))
				SuccessCondition = EventsSystemSerializer.LoadCondition(successConditionId);
		}
		
		/// <summary>
		/// Yields each group draft name from GroupsConfig; the config is read only when enumeration
		/// starts.
		/// </summary>
		public static IEnumerable GetGroupsTypes()
		{
			var configs = Configs.GetConfig<GroupsConfig>().GroupDrafts;

			foreach (var groupDraft in configs)
			{
				yield return groupDraft.name;
			}
		}

		public static IEnumerable BuildingsTypes => EventsSystem.Objectives.ObjectiveTypesData.BuildingObjectiveData
			.GetBuildingsTypes();

		public override void OnSave()
		{
			EventsSystemSerializer.SaveTriggerToJson(this);
		}

		/// <summary>
		/// The base Awake runs first, and then the asset folder is set to the triggers
		/// ScriptableObject directory.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			directoryToSaveScriptableObj = EventsSystemSerializer.TriggersPathScriptableObjects;
		}
	}
}
