/*
 * A MonoBehaviour that sums the resource quantities created by every ProductionWork through a
 * static event, and keeps a list of registered works.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Production;
using UnityEngine;

namespace Gameplay.Units.Player.Workers.WorkSystem
{
	public class WorksManager : MonoBehaviour
	{
		List<WorkBase> works = new List<WorkBase>();
		
		/// <summary>
		/// This field is static, so all managers share it. Awake resets it to zero.
		/// </summary>
		static float createdResourcesCount = 0;
		
		private void Awake()
		{
			createdResourcesCount = 0;
			
			// Subscribed in Awake and removed in OnDestroy, so the static event does not keep
			// calling a destroyed manager.
			ProductionWork.OnCreateResource += OnProductionWorkCreateResource;
		}
		
		private void OnDestroy()
		{
			ProductionWork.OnCreateResource -= OnProductionWorkCreateResource;
		}
		
		public int GetCreatedResourcesQuantity()
		{
			// The cast truncates toward zero; for example, a sum of 7.9 reports 7.
			return (int)createdResourcesCount;
		}

		private void OnProductionWorkCreateResource(ResourceCrate resourceCrate)
		{
			createdResourcesCount += resourceCrate.Quantity;
		}

		public void RegisterWork(WorkBase work)
		{
			works.Add(work);
		}
		
		public void UnregisterWork(WorkBase work)
		{
			works.Remove(work);
		}
    }
}
