/*
 * Creates event markers from a prefab, keeps the live ones in a list and answers lookups by id,
 * mission id or building; the same list is exposed as searchable objects. SpawnMarker instantiates
 * the marker under this transform and subscribes its pointer aim to the distance pointer. It
 * registers the marker and hooks the marker's OnDestroy, so a destroyed marker unsubscribes and
 * leaves the list. It then applies spawn settings and, for expedition tiles, the tile coordinates.
 * FollowMarker points the game camera at a marker, zooming out to the expedition view first when
 * that view is not active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EventsSystem.Missions;
using Expedition;
using Gameplay.ObjectsSearching;
using GameInput;
using Cameras;
using Controllers;
using Controllers.Weather;
using JetBrains.Annotations;
using SpawnSystem;
using Sirenix.OdinInspector;
using UnityEngine;
using Zenject;

namespace EventsSystem
{
	public class MarkersController : MonoBehaviour, IObjectsContainer
	{
		[SerializeField] private ExtraMarkerObjectsContainer extraMarkerObjectsContainer;
		[SerializeField] private List<EventMarker> eventMarkers = new List<EventMarker>();
		[SerializeField] private GameObject eventMarkerPrefab;

		[Inject] private DistancePointerController _distancePointerController;
		[Inject] private EventTriggerManager _eventTriggerManager;
		[Inject] private WeatherController _weatherController;
		[Inject] private ExpeditionGridController _expeditionGridController;

		public ExtraMarkerObjectsContainer ExtraMarkerObjectsContainer => extraMarkerObjectsContainer;

		public EventMarker SpawnMarker(Vector3 position, string id, bool hidden, IClickable clickable,
			SpawnSettings.PlaceTypeToSpawn placeTypeToSpawn, string missionId = null, SpawnSettings spawnSettings = null)
		{
			Debug.Log("Spawn marker: " + id);
			// The prefab root or one of its children must carry an EventMarker; otherwise the next
			// line dereferences null.
			var markerComponent = Instantiate(eventMarkerPrefab, position, Quaternion.identity, transform)
				.GetComponentInChildren<EventMarker>();
			
			_distancePointerController.Subscribe(markerComponent.PointerAim);
			markerComponent.SetId(id);

			// Registering and hooking OnDestroy go together: RemoveMarkerFromList undoes both the
			// Subscribe above and this Add.
			AddActiveMarker(markerComponent);
			markerComponent.OnDestroy += RemoveMarkerFromList;
			
			markerComponent.SetClickable(clickable);
			markerComponent.SetVisible(!hidden);
			markerComponent.SetExactPlaceType(placeTypeToSpawn);
			
			markerComponent.SetMissionId(missionId);
			markerComponent.SetSpawnSettings(spawnSettings);

			// Runs after the setters, so the marker already holds its settings and clickable when
			// the extra object and collider are set up.
			HandleSpawnSettingsInit(markerComponent, spawnSettings, clickable);
			HandleExactPlaceType(placeTypeToSpawn, markerComponent);
			return markerComponent;
		}

		private void HandleExactPlaceType(SpawnSettings.PlaceTypeToSpawn placeTypeToSpawn, EventMarker marker)
		{
			if (placeTypeToSpawn == SpawnSettings.PlaceTypeToSpawn.ExpeditionTile)
			{
				var expeditionGrid = _expeditionGridController.AvailableExpeditionTiles;

				foreach (var expeditionTilerTile in expeditionGrid)
				{
					// Matches only when the marker's x and z equal a tile pivot exactly as floats.
					// The loop does not stop at a match, so if several tiles match, the last one's
					// coordinates stay.
					if (expeditionTilerTile.Pivot.x == marker.Position.x && expeditionTilerTile.Pivot.z == marker.Position.z)
					{
						marker.AssignExpeditionTileCoords(expeditionTilerTile.Coords);
					}
				}
			}
		}

		private void HandleSpawnSettingsInit(EventMarker marker, SpawnSettings spawnSettings, IClickable clickable)
		{
			if (spawnSettings == null)
				return;

			if (spawnSettings.addRadiusToMarker)
			{
				marker.InitColliderDetector(spawnSettings.radiusToInclude, spawnSettings.tagsToCollide,
					spawnSettings.disableColliderOnEnter);

				// The arrival callback is added only when the tags include "Soldier" or
				// "SquadInVehicle"; other tags get the collider without notifying the trigger
				// manager.
				if (spawnSettings.tagsToCollide.Contains("Soldier") || spawnSettings.tagsToCollide.Contains("SquadInVehicle"))
					marker.AddActionOnEnterCollider(() => { _eventTriggerManager.PlayerGroupArrivedToMarkerId(marker.Id);});
			}

			var objectType = spawnSettings.ExtraObjectToSpawn;

			ExtraMarker spawnedObject = null;

			// When no prefab is registered for the type, spawnedObject stays null and the marker
			// receives a null extra object.
			if (ExtraMarkerObjectsContainer.objectsToSpawn.TryGetValue(objectType, out ExtraMarker extraMarker))
			{
				spawnedObject = Instantiate(extraMarker);

				// Requires clickable to be a non-null MonoBehaviour; the extra object is placed at
				// its transform's position.
				spawnedObject.transform.position = ((MonoBehaviour) clickable).transform.position;
				spawnedObject.Init(_weatherController);

				if (spawnSettings.CenterCameraOnExtraObject)
					GameCamera.Active.CenterOnObjectWithCamZoom(spawnedObject.transform, true);
			}

			// Uses Unity's null check so a missing object is passed as null instead of
			// dereferenced.
			marker.SetExtraObject(spawnedObject == null ? null : spawnedObject.gameObject);
		}

		private void AddActiveMarker(EventMarker marker)
		{
			eventMarkers.Add(marker);
		}

		private void RemoveMarkerFromList(EventMarker marker)
		{
			_distancePointerController.Unsubscribe(marker.PointerAim);
			eventMarkers.Remove(marker);
		}

		/// <summary>
		/// Scans from the newest marker and hides only the first whose clickable is this building,
		/// then detaches this handler from OnScavenged. If no marker matches, the handler stays
		/// subscribed. The cast requires the scavengable to be a Building.
		/// </summary>
		public void HideMarkerAtBuilding(Gameplay.Core.IScavengable building)
		{
			for (int i = eventMarkers.Count - 1; i >= 0; i--)
			{
				var marker = eventMarkers[i];
				var componentBuilding = marker.Clickable as Gameplay.Buildings.Building;

				if (componentBuilding == (Gameplay.Buildings.Building) building)
				{ 
					marker.Hide();
					building.OnScavenged -= HideMarkerAtBuilding;
					break;
				}
			}
		}

		/// <summary>
		/// Returns true if any live marker's clickable is this building.
		/// </summary>
		public bool IsBuildingHasMarker(Gameplay.Buildings.Building building)
		{
			for (int i = eventMarkers.Count - 1; i >= 0; i--)
			{
				if (eventMarkers[i].Clickable as Gameplay.Buildings.Building == building)
					return true;
			}

			return false;
		}

		[CanBeNull]
		public EventMarker GetMarkerById(string markerId)
		{
			// Returns the earliest-added live marker with this id, or null when none has it.
			for (var i = 0; i < eventMarkers.Count; i++)
			{
				var marker = eventMarkers[i];
				if (marker.Id == markerId)
					return marker;
			}

			return null;
		}

		/// <summary>
		/// Builds a new list on each call; a null missionId collects markers that have no mission
		/// id.
		/// </summary>
		public List<EventMarker> GetMarkersByMissionId(string missionId)
		{
			var markers = new List<EventMarker>();

			foreach (var marker in eventMarkers)
			{
				if (marker.MissionId == missionId)
					markers.Add(marker);
			}

			return markers;
		}

		public void FollowMarkerId(string markerId)
		{
			var marker = GetMarkerById(markerId);
			// Unity's bool conversion is false for null and for destroyed markers, so both are
			// logged as errors.
			if (marker)
				FollowMarker(marker);
			else
				Debug.LogError("Can not get and follow marker: " + markerId);
		}

		public void FollowMarker(EventMarker marker)
		{
			// For expedition-tile markers the camera follows at once if the expedition view is
			// active; otherwise it zooms out first and follows in the completion callback.
			if (marker.ExactPlaceType == SpawnSettings.PlaceTypeToSpawn.ExpeditionTile)
			{
				if (ExpeditionView.Active)
				{
					GameCamera.Active.FollowObject(marker.transform);
					return;
				}

				_expeditionGridController.RunZoomOutToExpeditionView(
					() =>
					{
						GameCamera.Active.FollowObject(marker.transform);
					});
			}
			else
				GameCamera.Active.FollowObject(marker.transform);
		}

		/// <summary>
		/// Exposes the live marker list itself, so searches see markers added or removed later.
		/// </summary>
		public IReadOnlyList<ISearchableObject> Objects => eventMarkers;
		public SearchType SearchType => SearchType.EventMarker;
		public Type ContainerObjectType => typeof(EventMarker);
	}
}
