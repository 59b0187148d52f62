/*
 * Hands out group map pointers from four injected pools, picking the pool by icon type on spawn
 * and by the pointer's runtime type on despawn. Swarm and infected pointers share the
 * InfectedPointer type, so the Swarm flag set at spawn decides which pool takes one back. After
 * Dispose, every despawn is ignored, including those arriving late from a death-animation
 * coroutine.
 */
using System;
using System.Collections;
using Zenject;
using UnityEngine;

namespace Gameplay.Units.Icons
{
	public class GroupIconsPool : IDisposable
	{
		[Inject] private Pointer.Pool<VehiclePointer> _vehicleIconPool;
		[Inject] private Pointer.Pool<HumanPointer> _humanIconPool;
		[Inject(Id = "InfectedPointers")] private Pointer.Pool<InfectedPointer> _infectedIconPool;
		[Inject(Id = "SwarmPointers")] private Pointer.Pool<InfectedPointer> _swarmPointerPool;
		private bool _disposed;

		public Pointer Spawn(GroupIconType groupIconType)
		{
			return groupIconType switch
			{
				GroupIconType.Vehicle => _vehicleIconPool.Spawn(),
				GroupIconType.Human => _humanIconPool.Spawn(),
				GroupIconType.Infected => _infectedIconPool.Spawn(),
				GroupIconType.Swarm => SpawnSwarmPointer(),
				_ => throw new ArgumentOutOfRangeException(nameof(groupIconType), groupIconType, null)
			};
		}

		private Pointer SpawnSwarmPointer()
		{
			var infectedPointer = _swarmPointerPool.Spawn();
			infectedPointer.Swarm = true;
			return infectedPointer;
		}

		public void Dispose() => _disposed = true;

		/// <summary>
		/// The pointer is detached from its parent first. Unity cannot start a coroutine on an
		/// inactive object, so an inactive pointer goes straight back to its pool. An active one
		/// goes back after the delay that PlayDeath returns.
		/// </summary>
		public void DespawnWithDeathAnimation(Pointer pointer)
		{
			pointer.transform.SetParent(null);
			if (!pointer.gameObject.activeInHierarchy)
			{
				Despawn(pointer);
				return;
			}

			pointer.StartCoroutine(Despawn(pointer, pointer.PlayDeath()));
		}

		private IEnumerator Despawn(Pointer pointer, float delay)
		{
			yield return new WaitForSeconds(delay);
			Despawn(pointer);
		}
		
		public void Despawn(Pointer pointer)
		{
			if (_disposed)
				return;

			// The group link is cleared before pooling, so a reused pointer starts with no group.
			pointer.SetGroup(null);

			switch (pointer)
			{
				case VehiclePointer vehiclePointer:
					_vehicleIconPool.Despawn(vehiclePointer);
					break;
				case HumanPointer humanPointer:
					_humanIconPool.Despawn(humanPointer);
					break;
				case InfectedPointer infectedPointer:
					// Swarm is only set in SpawnSwarmPointer, so it routes the pointer back to the
					// pool it came from.
					if (infectedPointer.Swarm)
						_swarmPointerPool.Despawn(infectedPointer);
					else
						_infectedIconPool.Despawn(infectedPointer);
					break;
				default:
					throw new ArgumentException(pointer.GetType().Name + " is not handled by GroupIconsPool");
			}
		}
		
		
	}
}
