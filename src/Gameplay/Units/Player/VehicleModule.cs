/*
 * Moves a character into and out of its group's vehicle, keeps the character on the vehicle's
 * position while riding, and moves carried resources between hand, trunk and group container.
 * Entering takes the driver seat if it is free, syncs the position and hides the GameObject.
 * Exiting teleports the character to a random vehicle entrance and shows it again. Resource
 * transfers go through ResourceInHandModule.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Vehicles;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Gameplay.Units.Player
{
	public class VehicleModule : MonoBehaviour
	{
		[SerializeField] private Character _character;

		private readonly List<ResourceID> _resourcesTypesInVehicleContainer = new List<ResourceID>();
		
		/// <summary>
		/// True only when a group, its vehicle handler and a vehicle all exist.
		/// </summary>
		public bool InVehicle => _character.Group != null && _character.Group.VehicleHandler != null && _character.Group.VehicleHandler.HaveVehicle();
		public bool IsDriver { get; private set; }

		/// <summary>
		/// Raised only by SetIsDriver; EnterVehicle and ExitVehicle set IsDriver without invoking
		/// it.
		/// </summary>
		public Action<bool> OnIsDriverChanged;

		public bool IsInVehicle()
		{
			return InVehicle;
		}

		public void EnterVehicle(Vehicle vehicle)
		{
			if (_character.IsInsideBuilding())
			{
				_character.ExitEnterableImmediately();
			}
            
			if (!vehicle.HasDriver)
			{
				IsDriver = true;

				vehicle.SetHasDriverStatus(true);
			}
            
			// The position is synced before the GameObject is deactivated.
			UpdatePositionInCar();
			_character.Movement.StopMoving();
			gameObject.SetActive(false);
		}

		public void ExitVehicle()
		{
			IsDriver = false;
            
			_character.Movement.Teleport(_character.Group.VehicleHandler.Vehicle.GetEntrances().GetRandom(), true);
			gameObject.SetActive(true);
		}
        
		public void UpdatePositionInCar()
		{
			if (_character.Group == null)
			{
				return;
			}
			
			// Walking groups are never snapped to a vehicle.
			if (_character.Group.VehicleHandler.IsWalkingGroup)
			{
				return;
			}
			
			if (!InVehicle)
			{
				return;
			}
			
			if (_character.Movement.Position != _character.Group.VehicleHandler.Vehicle.Movement.Position)
			{
				_character.Movement.Teleport(_character.Group.VehicleHandler.Vehicle.Movement.Position);
			}
		}

		public void SetIsDriver(bool status)
		{
			IsDriver = status;
            
			OnIsDriverChanged?.Invoke(IsDriver);
		}

		public bool HaveVehicleToTake()
		{
			return _character.Group.VehicleHandler.HaveVehicleToTake();
		}

		public void TakeVehicle()
		{
			if (!HaveVehicleToTake())
			{
				return;
			}
			
			_character.Group.VehicleHandler.TakeVehicle(TimeController.GameplayDeltaTime);
		}

		public void AddResourceToVehicle()
		{
			if (!_character.Group.VehicleHandler.HaveVehicle())
			{
				return;
			}
			
			_character.ResourceInHandModule.ReturnResourceTo(_character.Group.VehicleHandler.Vehicle.Trunk);
		}

		public void TakeResourceFromVehicle()
		{
			// Fills the reused list with the types present in the group container. The loop stops
			// at the first type that ends up in the hand.
			_character.Group.ResourcesContainer.GetTypesInContainer(_resourcesTypesInVehicleContainer);
			foreach (ResourceID resourceID in _resourcesTypesInVehicleContainer)
			{
				_character.ResourceInHandModule.GetResourceFrom(_character.Group.ResourcesContainer, resourceID);
				
				if (_character.ResourceInHandModule.HaveResource())
				{
					return;
				}
			}
		}
	}
}
