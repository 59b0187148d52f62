/*
 * Tracks which configured weapon types the player has come to own, and completes the achievement
 * when the owned count equals the configured count. Weapons are counted from several sources:
 * squads (their characters' default and current weapons, weapon changes, and resources put into
 * group containers), stockroom additions, storage buildings' containers, and the default weapon of
 * defensible structures that reach the Completed state. Every source funnels into AddOwnedWeapon,
 * which keeps _ownedWeapons free of duplicates and re-checks completion. LoadProgress must fill
 * both lists before any source fires, SaveProgress merges the list back into the saved data, and
 * OnDispose detaches the handlers and nulls the collections.
 */
using System.Collections.Generic;
using Controllers;
using Core;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Equipment;
using Gameplay.Units.Interfaces;

namespace Achievements
{
	public class WeaponsOwnedAchievementTrigger: BaseAchievementTrigger
	{
		/// <summary>
		/// Owned weapons stored as enum name strings, unique within the list; null after OnDispose.
		/// </summary>
		private List<string> _ownedWeapons;
		/// <summary>
		/// Weapon types from the economy config's Weapons group, the full set to collect.
		/// </summary>
		private List<ResourceID> _allWeaponsAvailable;
		
		/// <summary>
		/// Groups already hooked, so OnNewSquadSpawned does not subscribe a group twice.
		/// </summary>
		private List<IGroup> _groups = new List<IGroup>();
		/// <summary>
		/// Storage buildings hooked for resource additions; the set rejects duplicates.
		/// </summary>
		private HashSet<Structure> _buildings = new HashSet<Structure>();

		public override string ProgressToString
		{
			get
			{
				int total = _allWeaponsAvailable.Count;

				// A completed achievement always shows full progress, e.g. 12/12, whatever the
				// owned count.
				if (IsCompleted) 
					return string.Format("{0}/{1}", total, total);
                
				return string.Format("{0}/{1}", _ownedWeapons.Count, total);
			}
		}
		
		public WeaponsOwnedAchievementTrigger(AchievementsManager achievementsManager, string achId) : base(achievementsManager, achId)
		{
			if (IsCompleted)
				return;
			
			foreach (var group in _achievementsManager.SquadsController.Squads)
			{
				// Processing a squad can complete the achievement, which ends setup before any
				// event is subscribed.
				if(IsCompleted)
					return;
				
				OnNewSquadSpawned(group);
			}

			foreach (var building in _achievementsManager.BuildingsController.AdaptedBuildings)
				OnBuildingAdapted(building);
			
			SquadsController.OnNewSquadSpawned += OnNewSquadSpawned;
			SquadsController.OnSquadRemoved += OnSquadRemoved;
			BuildingsController.OnBuildingAdapted += OnBuildingAdapted;
			
			_achievementsManager.StockroomsController.Container.OnResourceAdded += OnResourceAdded;
			
			_achievementsManager.SignalBus.Subscribe<StructureStateChangedSignal>(OnStructureStateChanged);
		}

		/// <summary>
		/// Builds the weapon set from config and restores owned names from the save; AddOwnedWeapon
		/// reads _allWeaponsAvailable without a null check, so this must run before any weapon is
		/// added.
		/// </summary>
		protected override void LoadProgress(AchievementsData data)
		{
			_allWeaponsAvailable = new List<ResourceID>();
			
			foreach (var resData in _achievementsManager.EconomyConfig.ResourcePanelData.GetGroup(ResourcePanelData.ResourcesGroupType.Weapons).Resources)
				_allWeaponsAvailable.Add(resData.ResourceType);
			
			_ownedWeapons = new List<string>(data.OwnedWeapons);

			if (_ownedWeapons.Count > 0)
			{
				//bez tego w zapisach możesz mieć weapon naprawkę
				for (int i = _ownedWeapons.Count - 1; i >= 0; i--)
				{
					ResourceID resId;
					// Names that fail to parse as ResourceID are kept; only parsed names missing
					// from the weapon set are dropped.
					if (!System.Enum.TryParse(_ownedWeapons[i], out resId)) 
						continue;
					
					if(!_allWeaponsAvailable.Contains(resId))
						_ownedWeapons.Remove(_ownedWeapons[i]);
				} 
			}
		}

		public override void SaveProgress()
		{
			base.SaveProgress();
			
			// Merges into the saved list without duplicates; saved entries are not removed here.
			for (int i = 0; i < _ownedWeapons.Count; i++)
			{
				if(!_achievementsManager.AchievementsData.OwnedWeapons.Contains(_ownedWeapons[i]))
					_achievementsManager.AchievementsData.OwnedWeapons.Add(_ownedWeapons[i]);
			}
		}

		private void OnNewSquadSpawned(Group group)
		{
			if (_groups.Contains(group))
				return;

			_groups.Add(group);
			
			group.ResourcesContainer.OnResourceAdded += OnResourceAdded;

			group.WeaponsHandler.OnWeaponChange += OnWeaponChange;
			group.OnDisband += OnGroupDisband;
			group.OnEmpty += OnGroupEmpty;
	
			for (int i = 0; i < group.Characters.Count; i++)
			{
				var character = group.Characters[i];

				character.ItemsContainer.WeaponHandler.OnWeaponChange += OnWeaponChange;
				character.OnCharacterDestroyed += OnCharacterDestroyed;
                    
				// Counts each character's default and current weapon at once; OnWeaponChange
				// ignores null weapons.
				OnWeaponChange(character.ItemsContainer.WeaponHandler.DefaultWeapon);
				OnWeaponChange(character.ItemsContainer.WeaponHandler.Weapon);
			}
		}
		
		private void OnGroupDisband(Group group)
		{
			group.OnDisband -= OnGroupDisband;
		
			for (int i = 0; i < group.Characters.Count; i++)
			{
				var character = group.Characters[i];

				character.ItemsContainer.WeaponHandler.OnWeaponChange -= OnWeaponChange;
				character.OnCharacterDestroyed -= OnCharacterDestroyed;
			}

			TryRemoveGroup(group);
		}
		
		private void OnGroupEmpty(IGroup group)
		{
			group.OnEmpty -= OnGroupEmpty;
			// A non-Group passes null, which matches nothing in _groups.
			TryRemoveGroup(group as Group);
		}
			
		private void TryRemoveGroup(Group group)
		{
			// _groups is null after OnDispose, which leaves group disband and empty handlers
			// attached, so late calls return here.
			if(_groups == null)
				return;
			
			if (_groups.Contains(group))
				_groups.Remove(group);
		}
		
		private void OnResourceAdded(ResourcesContainer resourcesContainer, ResourceID resourceID, float value)
		{
			// Zero-amount additions do not count as owning a weapon.
			if(value == 0)
				return;

			if (!_achievementsManager.ResourcesDataContainer.IsWeapon(resourceID)) 
				return;

			AddOwnedWeapon(resourceID);
		}
		
		private void OnCharacterDestroyed(Character character)
		{
			character.OnCharacterDestroyed -= OnCharacterDestroyed;
			character.ItemsContainer.WeaponHandler.OnWeaponChange -= OnWeaponChange;
		}
		
		private void OnWeaponChange(Weapon weapon)
		{
			if (weapon == null)
				return;

			AddOwnedWeapon(weapon.ResourceType);
		}
		
		private void OnSquadRemoved(Group group)
		{
			if (!_groups.Contains(group))
				return;
			
			group.ResourcesContainer.OnResourceAdded -= OnResourceAdded;

			group.WeaponsHandler.OnWeaponChange -= OnWeaponChange;
			group.OnDisband -= OnGroupDisband;
			group.OnEmpty -= OnGroupEmpty;
			
			for (int i = 0; i < group.Characters.Count; i++)
			{
				var character = group.Characters[i];

				if (!character.IsDead())
				{
					character.ItemsContainer.WeaponHandler.OnWeaponChange -= OnWeaponChange;
					character.OnCharacterDestroyed -= OnCharacterDestroyed;
				}
			}
		}

		private void OnBuildingAdapted(Building building)
		{
			if(!building.Draft.HasStorageModule)
				return;
			
			// HashSet.Add returns false for a building already watched, preventing a second
			// subscription.
			if(!_buildings.Add(building))
				return;
			
			building.ResourcesContainer.OnResourceAdded += ResourcesContainer_OnResourceAdded;
			building.OnStructureDestroyed += OnStructureDestroyed;
		}

		private void OnStructureDestroyed(Structure structure, DestroyReason destroyReason)
		{
			if(structure == null)
				return;

			structure.OnStructureDestroyed -= OnStructureDestroyed;
			
			if(structure.ResourcesContainer == null)
				return;
			
			structure.ResourcesContainer.OnResourceAdded -= ResourcesContainer_OnResourceAdded;
			
			_buildings.Remove(structure);
		}

		private void ResourcesContainer_OnResourceAdded(ResourcesContainer resourcesContainer, ResourceID resourceID, float amount)
		{
			// No zero-amount or IsWeapon filter here; AddOwnedWeapon still drops types outside the
			// weapon set.
			AddOwnedWeapon(resourceID);
		}

		protected override void SetProgress()
		{
			// Example: with 6 configured weapons, adding the sixth distinct one makes both counts
			// 6 and calls Complete.
			if (_ownedWeapons.Count == _allWeaponsAvailable.Count)
				Complete();
		}
		
		private void AddOwnedWeapon(ResourceID resId)
		{
			if(!_allWeaponsAvailable.Contains(resId))
				return;

			// Stored as the enum name, the same form LoadProgress parses back.
			string resourceId = resId.ToString();
			
			// Late events after OnDispose stop here on the null list; a name already present is
			// not added twice.
			if(_ownedWeapons == null || _ownedWeapons.Contains(resourceId))
				return;
			
			_ownedWeapons.Add(resourceId);
			
			LogPrinter.PrintLogEditorOrDevBuild(Id + " Add weapon: " + resourceId, "[Achievements] ");

			SetProgress();
		}

		private void OnStructureStateChanged(StructureStateChangedSignal signal)
		{
			var structure = signal.Structure;
			var currentState = structure.StateMachine.CurrentState;

			// Only a structure entering the Completed state adds its defence module's default
			// weapon.
			if(currentState.StateType != StructureStateType.Completed)
				return;
			
			if(!structure.Draft)
				return;

			if(structure is IDefensible defensible)
				if(defensible.DefenceModule)
					OnWeaponChange(defensible.DefenceModule.DefaultWeapon);
		}

		protected override void OnDispose()
		{
			base.OnDispose();
			SquadsController.OnNewSquadSpawned -= OnNewSquadSpawned;
			SquadsController.OnSquadRemoved -= OnSquadRemoved;
			BuildingsController.OnBuildingAdapted -= OnBuildingAdapted;
			
			_achievementsManager.StockroomsController.Container.OnResourceAdded -= OnResourceAdded;
			
			_achievementsManager.SignalBus.TryUnsubscribe<StructureStateChangedSignal>(OnStructureStateChanged);
			
			// Living characters are detached through OnCharacterDestroyed; dead ones are skipped.
			for (int i = 0; i < _groups.Count; i++)
			{
				var group = _groups[i] as Group;
				
				group.ResourcesContainer.OnResourceAdded -= OnResourceAdded;
				group.WeaponsHandler.OnWeaponChange -= OnWeaponChange;
				
				for (int j = 0; j < group.Characters.Count; j++)
				{
					var character = group.Characters[j];

					if (!character.IsDead())
						OnCharacterDestroyed(character);
				}
			}
			
			_groups.Clear();
			// Nulling the collections makes late callbacks stop at the null checks in
			// TryRemoveGroup and AddOwnedWeapon.
			_groups = null;
			
			foreach (var building in _buildings)
			{
				building.ResourcesContainer.OnResourceAdded -= ResourcesContainer_OnResourceAdded;
				building.OnStructureDestroyed -= OnStructureDestroyed;
			}
			
			_buildings.Clear();
			_buildings = null;
			
			_ownedWeapons.Clear();
			_ownedWeapons = null;
		}
	}
}
