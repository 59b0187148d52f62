/*
 * Assembles Group instances from saved data or spawn parameters through one reusable, injected
 * builder whose fields hold the pending settings. Callers reset it with Clear, chain setters, then
 * call Build. Build creates the group, fills it with reused and newly created characters, places
 * it, applies saved state, attaches a new vehicle and fires GroupCreateSignal. LoadGroup maps a
 * GroupSerializedInfo onto the setters and SpawnGroupAt does the same for fresh spawns. Both begin
 * with Clear so that settings from the previous build do not leak into the next. The squad counter
 * is kept across Clear so player squads keep numbering upward.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.CharacterLogic;
using Data.Resorces;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Immigrants;
using Gameplay.Signals;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Orders;
using Gameplay.Vehicles;
using JetBrains.Annotations;
using Language;
using MapOperator.Runtime.Utils.Extensions;
using Serialization.Data;
using Serialization.Data.Citizens;
using Utilities.Extensions;
using UnityEngine;
using Vehicle = Gameplay.Vehicles.Vehicle;
using CharacterInfo = Controllers.CharacterLogic.CharacterInfo;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units
{
	[UsedImplicitly]
	public class GroupBuilder
	{
		[Inject]
		public BuildingsController BuildingsController { get; private set; }
		[Inject]
		private readonly Group.Factory _groupFactory;
		[Inject] 
		private readonly Character.Factory _characterFactory;
		[Inject]
		private readonly Vehicle.Factory _vehicleFactory;
		[Inject]
		private readonly CitizensController _citizensController;
		[Inject]
		private readonly TextureRandomizerController _textureRandomizerController;
		[Inject]
		private readonly SignalBus _signalBus;
		[Inject]
		private readonly SquadsController _squadsController;
		[Inject]
		private readonly VehiclesController _vehiclesController;
		[Inject]
		private readonly HouseAssigner _houseAssigner;
		[Inject]
		private readonly IdProvider _idProvider;
		
		/// <summary>
		/// Counts player groups built over this builder's lifetime; Build uses it for default
		/// names, so the third unnamed player squad gets the localized squad word followed by 3.
		/// </summary>
		private int _createdSquadsCount;
		
		private const string SquadKey = "Code.squadPanel.squad";
		
		private string _name;
		private ResourceID _weapon;
		private List<CharacterSerializedInfo> _characterInfos;
		private Vector3 _position;
		private bool _hide;
		private Building _building;
		private bool _assignHouses;
		private int _charactersToCreate;
		private GroupSerializedInfo _serializedInfo;

		private IList<Character> _charactersToUse;
		private VehicleType _vehicleToCreate = VehicleType.None;
		private bool _canLeaveVehicle = true;

		public GroupBuilder Clear()
		{
			_name = null;
			_characterInfos = null;
			_weapon = ResourceID.None;
			// This is the fallback position when neither SetPosition nor SetBuilding is called
			// before Build.
			_position = new Vector3(100, 100, 100);
			_hide = false;
			_building = null;
			_assignHouses = false;
			_charactersToCreate = 0;
			_charactersToUse = null;
			_serializedInfo = null;
			_vehicleToCreate = VehicleType.None;

			return this;
		}
		
		public GroupBuilder SetSerializedInfo(GroupSerializedInfo serializedInfo)
		{
			_serializedInfo = serializedInfo;
			return this;
		}

		public GroupBuilder SetName(string name)
		{
			_name = name;
			return this;
		}

		public GroupBuilder SetWeapon(ResourceID weapon)
		{
			_weapon = weapon;
			return this;
		}

		public GroupBuilder AssignHouses()
		{
			_assignHouses = true;
			return this;
		}

		public GroupBuilder SetBuilding(Building building)
		{
			_building = building;
			return this;
		}

		public GroupBuilder SetPosition(Vector3 position)
		{
			_position = position;
			return this;
		}

		public GroupBuilder Hide()
		{
			_hide = true;
			return this;
		}
		
		public GroupBuilder SetCitizenInfos(List<CharacterSerializedInfo> citizenInfos)
		{
			_characterInfos = citizenInfos;
			return this;
		}

		public GroupBuilder SetCharactersCountToCreate(int charactersCount)
		{
			_charactersToCreate = charactersCount;
			return this;
		}

		public GroupBuilder SetCharactersToUse(IList<Character> characters)
		{
			_charactersToUse = characters;
			return this;
		}

		/// <summary>
		/// Applies saved state after the group has been created and placed; it does nothing for
		/// fresh spawns where no serialized info was set.
		/// </summary>
		private void LoadFromInfo(
			Group group)
		{
			if (_serializedInfo == null)
			{
				return;
			}
			
			group.ConvertIntoSpawnPoint = _serializedInfo.ConvertIntoSpawnPoint;

			if (!_serializedInfo.HelpingIds.IsNullOrEmpty())
			{
				group.HelpingIds.AddRange(_serializedInfo.HelpingIds);
			}

			group.HealInBuildings = _serializedInfo.HealInBuildings;
			group.ImmigrantsTransmissionPlayed = _serializedInfo.ImmigrantsTransmissionPlayed;

			group.ImmigrantsState = _serializedInfo.ImmigrantsState;
			// A group saved while waiting for its transmission comes back in state None with the
			// transmission marked unplayed.
			if (group.ImmigrantsState == ImmigrantsState.WaitingForTransmission)
			{
				group.ImmigrantsTransmissionPlayed = false;
				group.ImmigrantsState = ImmigrantsState.None;
			}
			
			if (!_serializedInfo.Resources.IsNullOrEmpty())
			{
				group.ResourcesContainer?.LoadResources(_serializedInfo.Resources);
			}

			// This relies on the group already being placed, since the target is the headquarters
			// entrance closest to the group's current position.
			if (_serializedInfo.AttackHq)
			{
				var eh = BuildingsController.MainHeadquarter;
				var order = new MoveOrder(eh.GetClosestEntrance(group.Position),
					true);
				group.OrdersHandlers.GiveOrder(order, true);
			}

			group.PatrolRange = _serializedInfo.PatrolRange;
			group.PatrolOrigin = _serializedInfo.PatrolOrigin;

			if (!string.IsNullOrEmpty(_serializedInfo.VehicleId))
			{
				var vehicle = _vehiclesController.GetVehicleById(_serializedInfo.VehicleId);
				group.VehicleHandler.AssignVehicle(vehicle);

				// Characters enter the restored vehicle only when the vehicle handler does not
				// report a walking group.
				foreach (var character in group.Characters)
				{
					if (!character.Group.VehicleHandler.IsWalkingGroup)
					{
						character.VehicleModule.EnterVehicle(character.Group.VehicleHandler.Vehicle);
					}
				}
			}
			
			if (!string.IsNullOrEmpty(_serializedInfo.WaitingVehicleId))
			{
				var vehicle = _vehiclesController.GetVehicleById(_serializedInfo.WaitingVehicleId);

				// The waiting vehicle is only flagged and stored on the handler; no character is
				// put inside it here.
				vehicle.IsWaiting = true;
				group.VehicleHandler.VehicleWaiting = vehicle;
			}
		}
		
		private void CreateCharacters(int amount, Group group, CharacterDraft draft, Fraction fraction)
		{
			// When saved infos are set, index i reads _characterInfos, so amount must not exceed
			// that list's length.
			for (var i = 0; i < amount; i++)
			{
				CharacterInfo info;
				// Infected characters get a bare info named Enemy instead of a generated citizen;
				// saved infos are not used for the info here but are still applied through
				// Deserialize below.
				if (fraction != Fraction.Infected)
				{
					info = _characterInfos == null
						? _citizensController.GenerateCitizenInfo()
						: _characterInfos[i].CharacterInfo;
				}
				else
				{
					info = new CharacterInfo()
					{
						Name = "Enemy"
					};
				}

				var character = _characterFactory.Create(draft, info, false).GetComponent<Character>();

				if (_characterInfos != null)
				{
					character.Deserialize(_characterInfos[i]);
				}

				AddCharacter(group, character);
			}
		}

		private void AddCharacter(Group group, Character character)
		{
			// Runs for both reused and newly created characters, so the weapon and house settings
			// apply to every member.
			character.SetFogOfWarState(false);
			character.AssignGroup(group, false, -1);
			if (_weapon != ResourceID.None)
			{
				var weapon = ResourcesDataContainer.Instance.GetWeaponById(_weapon);
				character.ItemsContainer.WeaponHandler.AssignWeapon(weapon, false);
				// Weapons that use ammunition start with a full load.
				if (weapon.UsesAmmunition())
				{
					character.ItemsContainer.AmmunitionHandler.SetMaxAmmo();
				}
			}

			if (_assignHouses)
			{
				_houseAssigner.AssignHouse(character);
			}
		}

		/// <summary>
		/// Convenience overload that configures the builder from saved data, builds the group and
		/// updates its view range in one call.
		/// </summary>
		public Group LoadGroup(GroupSerializedInfo groupInfo, GroupDraft groupDraft)
		{
			var group = LoadGroup(groupInfo).Build(groupDraft);
			group.UpdateViewRange(true);

			return group;
		}
		
		public GroupBuilder LoadGroup(GroupSerializedInfo groupInfo)
		{
			// Member infos and count come from the same saved record so that CreateCharacters can
			// index them one to one.
			var builder = Clear()
				.SetCitizenInfos(groupInfo.GetMembers())
				.SetCharactersCountToCreate(groupInfo.MembersCount)
				.SetSerializedInfo(groupInfo);
			
			// A group saved inside a structure is placed into that building; otherwise it goes to
			// its saved position.
			if (groupInfo.OccupiedStructure == null)
			{
				builder.SetPosition(groupInfo.Position);
			}
			else
			{
				builder.SetBuilding(builder.BuildingsController.GetBuildingById(groupInfo.OccupiedStructure.Id));
			}

			// Only groups saved with the player draft get houses assigned to their members.
			if (groupInfo.GroupDraftName == "player")
			{
				builder.AssignHouses();
			}

			if (!groupInfo.IsVisible)
			{
				builder.Hide();
			}
			
			return builder.SetName(groupInfo.GroupName);
		}

		public GroupBuilder AssignVehicle(VehicleType vehicleType, bool canLeaveVehicle = true)
		{
			_vehicleToCreate = vehicleType;
			_canLeaveVehicle = canLeaveVehicle;
			
			return this;
		}
		
		public Group Build(GroupDraft groupDraft)
		{
			string id;
			// Saved groups keep their id; fresh groups draw a new one from IdProvider.
			if (_serializedInfo != null && !string.IsNullOrEmpty(_serializedInfo.Id))
			{
				id = _serializedInfo.Id;
			}
			else
			{
				id = _idProvider.GetNextId();
			}
			
			var group = _groupFactory.Create(id, groupDraft);
			
			if (groupDraft.Fraction == Fraction.Player)
			{
				_createdSquadsCount++;
				// The localized default name is applied only when no name was set.
				if (string.IsNullOrEmpty(_name))
				{
					group.SetGroupName(LEManager.Get(SquadKey, false) + " " + _createdSquadsCount);
				}
				// Player groups forward added characters to the squads controller through
				// OnCharacterAdded.
				group.OnCharacterAdded += _squadsController.AddSoldier;
			}
			
			// With a null array, Length? yields null and the comparison is false, so the loop is
			// skipped.
			for (var i = 0; i < groupDraft.stancesToUse?.Length; i++)
			{
				group.StancesHandler.AddStance(groupDraft.stancesToUse[i]);
			}
			
			for (var i = 0; i < groupDraft.activeOnStartStances?.Length; i++)
			{
				group.StancesHandler.SetStateToStance(groupDraft.activeOnStartStances[i], true);
			}
			
			// Assigns _name only when the group has no name yet at this point.
			if (string.IsNullOrEmpty(group.GroupName))
			{
				group.SetGroupName(_name);
			}

			// Existing characters are added before new ones are created, so a group can mix both.
			if (_charactersToUse != null)
			{
				foreach (var character in _charactersToUse)
				{
					AddCharacter(group, character);
				}
			}
			
			CreateCharacters(_charactersToCreate, group, groupDraft.CharacterDraft, groupDraft.Fraction);

			_textureRandomizerController.RandomizeTexturesForGroup(group);

			// The building takes precedence over the position; Unity's implicit bool test treats a
			// destroyed building as absent.
			if (_building)
			{
				group.Movement.Teleport(_building);
				// If player characters are inside, the group stays visible even when Hide was
				// requested, and the building's hidden groups are shown.
				if (_building.ArePlayerCharacterInside())
				{
					_hide = false;
					_building.ShowHiddenGroups();
				}
			}
			else
			{
				group.Movement.Teleport(_position);
			}

			// Saved state is applied after placement and before the vehicle is created and the
			// group is hidden.
			LoadFromInfo(group);
			CreateNewVehicle(group);
			
			if (_hide)
			{
				group.Hide(true);
			}

			// Listeners receive the group only after it is fully configured.
			_signalBus.Fire(new GroupCreateSignal(group));
			
			return group;
		}

		/// <summary>
		/// Spawns the requested vehicle at _position, registers it with the vehicles controller and
		/// hands it to the group, with the leave flag set before assignment.
		/// </summary>
		private void CreateNewVehicle(Group group)
		{
			if (_vehicleToCreate == VehicleType.None)
			{
				return;
			}
			
			var vehicle = _vehicleFactory
				.Create(_idProvider.GetNextId(), _vehicleToCreate, _position, Quaternion.identity);
			
			vehicle.DiscoverVehicle();
			
			_vehiclesController.AddVehicle(vehicle);
			group.VehicleHandler.CanLeaveVehicle = _canLeaveVehicle;
			group.VehicleHandler.AssignVehicle(vehicle);
		}
		
		public Group SpawnGroupInBuilding(Building building, GroupDraft type, int size, float overridenViewRange)
		{
			return SpawnGroupAt(building.GetEntrances().GetRandom(), type, size, overridenViewRange: overridenViewRange, building: building, vehicleType: VehicleType.None);
		}

		public Group SpawnGroupAt(
			Vector3 position, 
			GroupDraft type, 
			int size, 
			ResourceID weapon = ResourceID.None,
			float overridenViewRange = 0f,
			Building building = null,
			VehicleType vehicleType = VehicleType.None,
			bool canLeaveVehicle = true)
		{
			// Spawned groups are named after their fraction and start hidden unless Build finds
			// player characters in the target building.
			var groupBuilder = Clear()
				.SetWeapon(weapon)
				.SetCharactersCountToCreate(size)
				.SetName(type.Fraction.ToString())
				.Hide();

			if (building == null)
			{
				groupBuilder.SetPosition(position);
			}
			else
			{
				groupBuilder.SetBuilding(building);
			}

			if (vehicleType != VehicleType.None)
			{
				groupBuilder.AssignVehicle(vehicleType, canLeaveVehicle);
			}

			var group = groupBuilder.Build(type);

			// Zero or a negative value leaves ViewRangeOverride untouched.
			if (overridenViewRange > 0)
			{
				group.ViewRangeOverride = overridenViewRange;
			}
			
			group.UpdateViewRange(false);

			return group;
		}
	}
}
