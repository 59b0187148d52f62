/*
 * Acts as a clickable marker on the map for an event. A primary click goes to an attached
 * Clickable, if one is set, and then raises OnClickPrimary. A secondary click goes only to the
 * Clickable if one is set; otherwise a squad cursor can send squads to the marker's expedition
 * tile or to the marker itself. The marker also carries mission id, spawn settings and an
 * expedition tile for other code to read. Hide removes the extra object, notifies listeners and
 * destroys the parent object, and SetVisible turns the marker's colliders and pointer on or off
 * together.
 */
using System;
using System.Collections.Generic;
using Gameplay.Buildings;
using Gameplay.ObjectsSearching;
using Gameplay.Units.Cursors;
using Gameplay.Units;
using GameInput;
using MapOperator.Runtime.Geography.Coordinates;
using SpawnSystem;
using UI.DistancePointer;
using UnityEngine;

namespace EventsSystem
{
	public class EventMarker : ClickableMonoBehaviour, ISearchableObject
	{
		/// <summary>
		/// Raised by Hide before the parent object is destroyed, so listeners still see a live
		/// marker.
		/// </summary>
		public event Action<EventMarker> OnDestroy;
		public event Action OnClickPrimary;

		public string MissionId { get; private set; }
		public SpawnSettings SpawnSettings { get; private set; }
		public bool Visible { get; private set; }
		public PointerAim PointerAim => pointerAim;
		public SpawnSettings.PlaceTypeToSpawn ExactPlaceType { get; private set; }

		[SerializeField] private EventMarkerColliderDetector colliderDetector;
		[SerializeField] private PointerAim pointerAim;
		[SerializeField] private BoxCollider clickCollider;
		[SerializeField] private GameObject parentObject;
		[SerializeField] private GameObject spritesHolder;

		public GameInput.IClickable Clickable { get; private set; }
		
		public GoogleGeoTileCoordinate AssignedExpeditionTileCoords { get; private set; }

		public bool AddRadiusToMarker { get; private set; }

		private GameObject _extraObject;
		
		public Vector3 Position => transform.position;

		[EventsSystem.EventMethods.Attributes.EventMethod("HasId")]
        public bool HasId(string id)
        {
			// Compares against Id, the same value SetId also passes to the pointer aim.
			return this.Id == id;
        }

		public string Type => Id;

		public override void OnReleasedPrimary<T>(T cursor)
		{
			base.OnReleasedPrimary(cursor);
			Clickable?.OnReleasedPrimary(cursor);
			OnClickPrimary?.Invoke();
		}

		/// <summary>
		/// An attached Clickable handles the release on its own. Only without one does the squad
		/// logic run, and only when the squad cursor is set to move by right mouse button.
		/// </summary>
		public override void OnReleasedSecondary<T>(T cursor)
		{
			base.OnReleasedSecondary(cursor);
			if (Clickable != null)
				Clickable.OnReleasedSecondary(cursor);
			else
			{
				if (cursor is SquadCursor squadCursor && SquadMoverInput.IsMoveSquadByRMB)
				{
					if (HasAssignedExpeditionTileCoords())
					{
                        // A marker with an assigned tile sends squads to that expedition tile
                        // instead of to the marker.
                        squadCursor.SquadsController.MoveToExpeditionTile(AssignedExpeditionTileCoords);
					}
					else
					{
                        squadCursor.SquadsController.SetClickableToVisitBySquads(this);
					}
				}
			}
		}

		public bool HasAssignedExpeditionTileCoords()
		{
			// Only counts a tile as assigned when both Tx and Ty are nonzero, so a coordinate with
			// either part at zero reads as unassigned.
			return AssignedExpeditionTileCoords.Tx != 0 && AssignedExpeditionTileCoords.Ty != 0;
		}

		public void SetExtraObject(GameObject extraObject)
		{
			this._extraObject = extraObject;
		}

		public void SetExactPlaceType(SpawnSettings.PlaceTypeToSpawn placeType)
		{
			ExactPlaceType = placeType;
		}

		public void SetClickable(GameInput.IClickable clickable)
		{
			Clickable = clickable;
			// A building also records this marker through AddMarker.
			if (Clickable is Building building)
				building.AddMarker(this);
		}
		
		private void HideExtraRelatedObject()
		{
			if (_extraObject)
				Destroy(_extraObject);
		}

		public void Hide()
		{
			HideExtraRelatedObject();
			OnDestroy?.Invoke(this);
			// Destroys parentObject, which is not necessarily this component's own object.
			Destroy(parentObject);
		}
		
		public void SetId(string id)
		{
			Id = id;
			pointerAim.SetId(id);
		}
		
		public void InitColliderDetector(float radiusToInclude, string[] tagsToCollide, bool disableOnEnter)
		{
			colliderDetector.SetRadius(radiusToInclude);
			colliderDetector.SetTagsToCollide(tagsToCollide);
			colliderDetector.SetColliderStateOnEnter(disableOnEnter);
		}

		public void AddActionOnEnterCollider(Action actionOnEnterCollider)
		{
			colliderDetector.OnEnterCollider += actionOnEnterCollider;
		}

		/// <summary>
		/// The click collider, collider detector and pointer aim all follow the same state, so a
		/// hidden marker can neither be clicked nor trigger on enter.
		/// </summary>
		public void SetVisible(bool state)
		{
			Visible = state;
			clickCollider.enabled = state;
			colliderDetector.gameObject.SetActive(state);
			pointerAim.gameObject.SetActive(state);
			pointerAim.SetState(state);
		}

		public void GetSearchableObjects(List<ISearchableObject> result)
		{
			// The caller's list is cleared first, so it holds only this marker's results
			// afterwards.
			result.Clear();

			if (Clickable is ISearchableObject searchableObject)
				result.Add(searchableObject);

			if (Clickable is Building building)
			{
				// Adds the groups currently inside the attached building, after the building
				// itself when it is searchable.
				foreach (Group squad in building.GroupsInside)
				{
					result.Add(squad);
				}
			}
		}

		public void SetMissionId(string missionId)
		{
			MissionId = missionId;
		}

		public void SetSpawnSettings(SpawnSettings spawnSettings)
		{
			SpawnSettings = spawnSettings;
			// Null settings leave AddRadiusToMarker at its previous value.
			if (spawnSettings != null)
				AddRadiusToMarker = spawnSettings.addRadiusToMarker;
		}

		public void AssignExpeditionTileCoords(GoogleGeoTileCoordinate coordinates)
		{
			AssignedExpeditionTileCoords = coordinates;
		}
	}
}
