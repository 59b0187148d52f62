/*
 * Provides the base for objective assets, which carry an objective type, raise
 * OnObjectiveTypeChanged and can null a named field through reflection when their type falls
 * outside a given set. ObjectiveTypesContainer groups the building and resource types for those
 * checks. Building data counts finished structures, adapted surface and housed people. Horde data
 * counts infected group deaths received from a Zenject SignalBus, and resource data holds the
 * required resource. Counters call UpdateDescription when they change and Complete once their
 * target is met, and several handlers unsubscribe at that point.
 */
using System;
using System.Reflection;
using EventsSystem.Objectives.ObjectiveTypesData;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Serialization;
using Gameplay.Buildings;
using Zenject;

namespace EventsSystem.Objectives
{
    public abstract class ObjectiveTemplate : SaveableScriptableObject
	{
		/// <summary>
		/// Order -3 places the type ahead of JSON properties without an explicit order.
		/// </summary>
		[SerializeField, JsonProperty(Order = -3)] protected ObjectiveType objectiveType;

		[JsonIgnore] public ObjectiveType ObjectiveType => objectiveType;

		//use this event to add new data fields in method ObjectiveTypeChanged() to prevent data conflicts when user 
		//changes objective type in runtime
		[JsonIgnore] public Action<ObjectiveTemplate> OnObjectiveTypeChanged;
		
		private void ObjectiveTypeChanged() => OnObjectiveTypeChanged?.Invoke(this);

		//if type id not in following types list, reset field by name
		public bool IsBelongToFollowingTypes(ObjectiveType[] objectiveTypes, string fieldNameToResetIfFalse = null)
		{
			// Linear search over the given types; when the type matches or no field name is given,
			// nothing is changed and only the result is returned.
			bool isBelongToFollowingTypes = false;
			foreach (ObjectiveType objectiveType in objectiveTypes)
			{
				if (objectiveType == this.objectiveType)
				{
					isBelongToFollowingTypes = true;
					break;
				}
			}

			if (!isBelongToFollowingTypes && fieldNameToResetIfFalse != null)
			{
				ResetFieldByReflection(fieldNameToResetIfFalse, this);
			}

			return isBelongToFollowingTypes;
		}

		public static void ResetFieldByReflection(string propertyNameToResetIfFalse, object obj)
		{
			// Looks up instance fields of the object's runtime type, public or not, and nulls the
			// one whose name matches exactly, leaving it alone when it already holds null.
			FieldInfo[] publicFields = obj.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);

			 for (int i = 0; i < publicFields.Length; i++)
			 {
				 if (publicFields[i].GetValue(obj) != null && publicFields[i].Name == propertyNameToResetIfFalse)
				 {
					 publicFields[i].SetValue(obj, null);
				 }
			 }
		}
	}

	public static class ObjectiveTypesContainer
	{
		/// <summary>
		/// Each access builds a new array, so callers cannot change the shared groups.
		/// </summary>
		public static ObjectiveType[] BuildingObjectiveTypes => new ObjectiveType[]
		{ObjectiveType.AdaptBuilding, ObjectiveType.ConstructBuilding, ObjectiveType.DeconstructBuilding, ObjectiveType.AdaptLivingSpaceForCivilians};
		public static ObjectiveType[] ResourceObjectiveTypes => new ObjectiveType[]
		{ObjectiveType.CollectResource, ObjectiveType.ProduceResource, ObjectiveType.SendSquadToScavengeBuilding, ObjectiveType.ScavengeResource};
	}
}

namespace EventsSystem.Objectives.ObjectiveTypesData
{
	[Serializable]
	public class BuildingObjectiveData
	{
		[SerializeField, HideInInspector] private Objective objective;
		[SerializeField, JsonProperty] private string buildingId;
		/// <summary>
		/// With DefaultValueHandling.Ignore, a zero target is left out of the JSON.
		/// </summary>
		[SerializeField, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] private int peopleToAccommodate;
		[SerializeField, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] private float surfaceToAccommodate;
		/// <summary>
		/// The Ignore comparison is against the type default of 0, not this initializer, so a count
		/// of 1 is still written.
		/// </summary>
		[SerializeField, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] private int buildingCountToFinish = 1;
		private bool AdaptForPeople => IsAdaptedType(nameof(peopleToAccommodate));
		private bool AdaptSurface => IsAdaptedType(nameof(surfaceToAccommodate));

		[JsonIgnore] public string BuildingId => buildingId;
		[JsonIgnore] public int PeopleToAccommodate => peopleToAccommodate;
		[JsonIgnore] public float SurfaceToAccommodate => surfaceToAccommodate;
		
		private bool RelatedToBuildingCounter => objective.ObjectiveType == ObjectiveType.ConstructBuilding ||
			objective.ObjectiveType == ObjectiveType.DeconstructBuilding;
		public int BuildingCountToFinish => buildingCountToFinish;

		[JsonIgnore] public Building BuildingToEnter { get; private set; }

		/// <summary>
		/// Progress counters measured against the targets above.
		/// </summary>
		[HideInInspector] public int peopleToAccommodateState;
		[HideInInspector] public float surfaceToAccommodateState;
		[HideInInspector] public int buildingCountToFinishState;
		
		private bool IsAdaptedType(string fieldToReset)
		{
			return objective.IsBelongToFollowingTypes(new ObjectiveType[1], fieldToReset);
		}

		/// <summary>
		/// Yields ids one at a time from the building registry as the enumeration proceeds.
		/// </summary>
		public static System.Collections.IEnumerable GetBuildingsTypes()
		{
			var buildings = Data.Building.BuildingsDatas.Instance.GetAllBuildings();
			foreach (var building in buildings) yield return building.Id;
		}

		public BuildingObjectiveData(Objective objective)
		{
			this.objective = objective;
			
			// Outside play mode the default id is set and the type-change hook is added; at play
			// time only the owner is stored.
			if(Application.isPlaying) return;
			
			SetDefaultBuildingIdValue();
			objective.OnObjectiveTypeChanged += IsBuildingType;
		}

		private void IsBuildingType(ObjectiveTemplate objectiveTemplate)
		{
			var isBelongToBuildingObjectiveTypes = objectiveTemplate.IsBelongToFollowingTypes(ObjectiveTypesContainer.BuildingObjectiveTypes);
			// Refills only an empty id, so a chosen building survives switching between building
			// types.
			if (isBelongToBuildingObjectiveTypes && string.IsNullOrEmpty(buildingId)) SetDefaultBuildingIdValue();
		}

		private void SetDefaultBuildingIdValue()
		{
			// The default is the first building in the registry.
			buildingId = Data.Building.BuildingsDatas.Instance.GetAllBuildings()[0].Id;
		}

		public void SetBuildingToEnter(Building markerClickable) { BuildingToEnter = markerClickable; }

		public void OnAbandonedBuildingEnter(Building enteredBuilding)
		{
			// Only the building set through SetBuildingToEnter counts; the handler unsubscribes
			// from the static event before completing, so completion happens once.
			if (BuildingToEnter == null || BuildingToEnter != enteredBuilding) return;
			
			Building.OnSquadEnterAbandonedBuilding -= OnAbandonedBuildingEnter;
			objective.Complete();
		}
		
		public bool OnStructureStateChanged(Gameplay.Rebuilding.StateMachine.Signals.StructureStateChangedSignal signal)
		{
			var structure = signal.Structure;
			
			// Only a move into the Completed state is examined; the result tells the caller
			// whether the objective has just completed.
			return structure.StateMachine.CurrentState.StateType switch
			{
				Gameplay.Rebuilding.StateMachine.StructureStateType.Completed => OnConstructedStructure(structure),
				_ => false
			};
		}

		private bool OnConstructedStructure(Gameplay.Rebuilding.Structure structure)
		{
			if (structure.Draft.Id != BuildingId) return false;
			
			// Example: with a count of 3, the first two matches raise the counter to 1 and 2 and
			// return false, and the third reaches 3 and completes. A count of 1 or less completes
			// on the first match without touching the counter.
			if (BuildingCountToFinish > 1)
			{
				buildingCountToFinishState++;
				objective.UpdateDescription();
				if(buildingCountToFinishState < BuildingCountToFinish) return false;
				
			}
			objective.Complete();
			return true;
		}

		public void HandleAdaptionObjective(Building adaptedBuilding)
		{
			if (adaptedBuilding.Draft.Id == BuildingId)
			{
				// Adds the living capacity for this building's volume and partial value to people
				// progress, and its volume to surface progress. Example: with targets of 10 people
				// and 50 surface, two buildings each giving 6 people and 30 volume reach 12 and 60
				// on the second call and complete.
				var surface = adaptedBuilding.Volume;
				var peopleInBuilding =
					adaptedBuilding.Draft.GetLivingCapacity(adaptedBuilding.Volume,
						adaptedBuilding.PartialBuildingHandler.CurrentPartialValue);
				AddAccommodatedPeopleCount(peopleInBuilding);
				surfaceToAccommodateState += surface;
				objective.UpdateDescription();
				CheckPeopleToAccommodate();
			}
		}

		private void CheckPeopleToAccommodate()
		{
			// Both targets must be met; a zero target counts as met at once.
			if (peopleToAccommodateState >= PeopleToAccommodate && surfaceToAccommodateState >= SurfaceToAccommodate)
			{
				Controllers.BuildingsController.OnBuildingAdapted -= HandleAdaptionObjective;
				objective.Complete();
			}
		}


		public void AddAccommodatedPeopleCount(int peopleCount) => peopleToAccommodateState += peopleCount;

		public void SetPeopleToAccommodate(int count) => peopleToAccommodate = count;

		public void UpdateCitizensToAccommodate()
		{
			// The target becomes the current worker plus soldier count, then progress is
			// rechecked, so lowering the target can complete the objective immediately.
			int peopleCount = Gameplay.Units.Player.Workers.WorkersController.WorkersCount +
				Gameplay.Units.SquadsController.SoldiersCount;
			SetPeopleToAccommodate(peopleCount);
			objective.UpdateDescription();
			CheckPeopleToAccommodate();
		}
	}

	[Serializable]
	public class HordeObjectiveData
	{
		[SerializeField, HideInInspector] private Objective objective;
		/// <summary>
		/// Kept from HandleDefeatInfected so the same bus can be unsubscribed after completion;
		/// kills are only counted after that call.
		/// </summary>
		private SignalBus _signalBus;
		[SerializeField, JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)] private int hordeToKill;
		[HideInInspector] public int killedHordesCount;
		[SerializeField, JsonProperty] private string hordeId;


		[JsonIgnore] public int HordeToKill => hordeToKill;

		public HordeObjectiveData(Objective objective)
		{
			this.objective = objective;
		}

		public void HandleDefeatInfected(SignalBus signalBus)
		{
			_signalBus = signalBus;
			_signalBus.Subscribe<EventsSystem.Triggers.GroupDiedSignal>(OnGroupDied);
			_signalBus.Subscribe<EventsSystem.Triggers.VirtualGroupDiedSignal>(OnVirtualGroupDied);
		}

		private void OnVirtualGroupDied(EventsSystem.Triggers.VirtualGroupDiedSignal signal)
		{
			// Virtual group deaths pass silentDeath as false, so they always pass that check.
			CheckConditions(signal.VirtualGroup.Fraction, signal.DeadGroupHasId(hordeId), silentDeath:false);
		}

		private void OnGroupDied(EventsSystem.Triggers.GroupDiedSignal signal)
		{
			CheckConditions(signal.Group.Fraction, signal.DeadGroupHasId(hordeId), signal.SilentDeath);
		}

		private void CheckConditions(Gameplay.Units.Fraction groupFraction, bool killedWithCorrectId, bool silentDeath)
		{
			// A death counts only if the group is infected and did not die silently, and, when
			// hordeId is set, if it carries that id; an empty hordeId accepts any infected group.
			if(groupFraction != Gameplay.Units.Fraction.Infected) return;
			
			if (silentDeath) return;

			if (!string.IsNullOrEmpty(hordeId) && !killedWithCorrectId) return;

			killedHordesCount++;
			objective.UpdateDescription();
			// Example: with hordeToKill set to 2, the second qualifying death completes the
			// objective; a target of 0 completes on the first.
			if (killedHordesCount >= hordeToKill)
			{
				objective.Complete();
				_signalBus.TryUnsubscribe<EventsSystem.Triggers.GroupDiedSignal>(OnGroupDied);
				_signalBus.TryUnsubscribe<EventsSystem.Triggers.VirtualGroupDiedSignal>(OnVirtualGroupDied);
			}
		}
	}
	
	[Serializable]
	public class ResourceObjectiveData
	{
		/// <summary>
		/// Serialized to JSON as the objective's resource requirement.
		/// </summary>
		[JsonProperty] public Gameplay.InGameResources.ResourceObjective requiredResource;
	}
}
