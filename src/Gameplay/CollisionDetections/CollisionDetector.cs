/*
 * Tracks what overlaps a sphere trigger and exposes it as typed lists. Trigger enter and exit
 * callbacks sort each collider into one category list by component and layer, also add it to the
 * detectable list if it carries DetectableObject, and raise detect and undetect events.
 * FixedUpdate refreshes the character list with a physics overlap query when DetectCharacters is
 * set, then reports every Group still inside. The lists come from pools in Awake, are emptied on
 * disable and go back to the pools on destroy.
 */
using System.Collections.Generic;
using Core;
using Gameplay.Buildings;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Gameplay.Rebuilding.Gates;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Comparers;
using Gameplay.Units.Interfaces;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Gameplay.CollisionDetections
{
	[RequireComponent(typeof(SphereCollider))]
	public class CollisionDetector : ExtendedMonoBehavior
	{
		/// <summary>
		/// Filled from the sibling SphereCollider by OnValidate; RequireComponent guarantees one
		/// exists.
		/// </summary>
		[SerializeField]
		private SphereCollider sphereCollider;
		
		/// <summary>
		/// Local radius of the collider, not multiplied by the transform's scale.
		/// </summary>
		public float Radius => sphereCollider.radius;
		public SphereCollider Collider => sphereCollider;
		
		public IReadOnlyList<IGroup> Groups => _groups;
		public IReadOnlyList<Building> Buildings => _buildings;
		public IReadOnlyList<Farmland> Farmlands => _farmlands;
		public IReadOnlyList<Tower> Towers => _towers;
		public IReadOnlyList<Wall> Walls => _walls;
		public IReadOnlyList<Gate> Gates => _gates;

		public IReadOnlyList<Character> Characters => _characters;
		/// <summary>
		/// When false, FixedUpdate leaves the character list untouched, so Characters keeps its
		/// last contents.
		/// </summary>
		public bool DetectCharacters;

		public IReadOnlyList<DetectableObject> DetectableObjects => _detectableObjects;

		public event System.Action<ExtendedMonoBehavior> OnObjectDetected;
		public event System.Action<ExtendedMonoBehavior> OnObjectUndetected;
		/// <summary>
		/// Raised for each Group inside on every fixed step, not only when it first enters.
		/// </summary>
		public event System.Action<Group> OnGroupCollide;

		private List<IGroup> _groups;
		private List<Building> _buildings;
		private List<Farmland> _farmlands;
		private List<Tower> _towers;
		private List<Wall> _walls;
		private List<Gate> _gates;
		private List<Character> _characters;
		private List<DetectableObject> _detectableObjects;

		/// <summary>
		/// Pooled buffer of 100 entries; the overlap query writes at most that many colliders, so
		/// characters beyond 100 are not listed.
		/// </summary>
		private Collider[] _characterBuffer;
		private int _characterLayer;

		private IReadOnlyList<Building> _foundBuildings;

		private Rect _colliderRect;
		private Vector3 _refreshedPosition;

		private void Awake()
		{
			// A bit mask for the overlap query, not a layer index, unlike the NameToLayer
			// comparisons below.
			_characterLayer = LayerMask.GetMask("Character");
			// Puts the detector on Unity's built-in Ignore Raycast layer so default raycasts do
			// not hit the sphere.
			gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");

			_groups = ListPool<IGroup>.Instance.Spawn();
			_buildings = ListPool<Building>.Instance.Spawn();
			_farmlands = ListPool<Farmland>.Instance.Spawn();
			_towers = ListPool<Tower>.Instance.Spawn();
			_walls = ListPool<Wall>.Instance.Spawn();
			_characters = ListPool<Character>.Instance.Spawn();
			_gates = ListPool<Gate>.Instance.Spawn();
			_characterBuffer = ArrayPool<Collider>.GetPool(100).Spawn();
			_detectableObjects = ListPool<DetectableObject>.Instance.Spawn();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			
			ListPool<IGroup>.Instance.Despawn(_groups);
			ListPool<Building>.Instance.Despawn(_buildings);
			ListPool<Farmland>.Instance.Despawn(_farmlands);
			ListPool<Tower>.Instance.Despawn(_towers);
			ListPool<Wall>.Instance.Despawn(_walls);
			ListPool<Character>.Instance.Despawn(_characters);
			ListPool<Gate>.Instance.Despawn(_gates);
			ArrayPool<Collider>.GetPool(100).Despawn(_characterBuffer);
			// Nulled after it goes back to the pool so this instance no longer writes into a
			// buffer the pool may hand out again.
			_characterBuffer = null;
			ListPool<DetectableObject>.Instance.Despawn(_detectableObjects);

		}

		/// <summary>
		/// Sorts in place with the comparer built from the given point, so the order seen through
		/// Groups changes for every reader.
		/// </summary>
		public void SortGroupsByDistance(Vector3 to)
		{
			_groups.Sort(new TargetDistanceComparer(to));
		}

		public void SortBuildingsByDistance(Vector3 to)
		{
			_buildings.Sort(new TargetDistanceComparer(to));
		}

		private void OnDisable()
		{
			// Empties every list so a re-enabled detector does not start with entries gathered
			// before it was disabled.
			Clear();
		}

		public override void OnDynamicTriggerEnter(Collider other)
		{
			if (other == null) return;

			// emb stays null when the collider has no ExtendedMonoBehavior; OnObjectDetected is
			// still raised, with null.
			other.TryGetComponent(out ExtendedMonoBehavior emb);
			// The chain is exclusive: an IGroup is never also stored as a structure, and each
			// structure needs both its layer and its component. Add does not check for duplicates,
			// so a collider reported twice is listed twice.
			if (other.TryGetComponent(out IGroup group))
				_groups.Add(group);
			else if (other.gameObject.layer == LayerMask.NameToLayer("Building") &&
			         other.TryGetComponent(out Building building))
				_buildings.Add(building);
			else if (other.gameObject.layer == LayerMask.NameToLayer("Farmland") &&
			         other.TryGetComponent(out Farmland farmland))
				_farmlands.Add(farmland);
			else if (other.gameObject.layer == LayerMask.NameToLayer("Tower") &&
			         other.TryGetComponent(out Tower tower))
				_towers.Add(tower);
			else if (other.gameObject.layer == LayerMask.NameToLayer("Wall") &&
			         other.TryGetComponent(out Wall wall))
				_walls.Add(wall);
			else if (other.gameObject.layer == LayerMask.NameToLayer("Gate") &&
			         other.TryGetComponent(out Gate gate))
				_gates.Add(gate);

			// Tracked independently of the chain above, so one collider can be in a category list
			// and here at once.
			if (other.TryGetComponent(out DetectableObject detectableObject))
				_detectableObjects.Add(detectableObject);

			OnObjectDetected?.Invoke(emb);
		}

		private void FixedUpdate()
		{
			if (DetectCharacters)
			{
				// Queries the unscaled collider radius around the transform position, on the
				// Character layer only.
				var characterCount = Physics.OverlapSphereNonAlloc(transform.position, Collider.radius,
					_characterBuffer, _characterLayer);

				_characters.Clear();

				for (var i = 0; i < characterCount; i++)
				{
					_characters.Add(_characterBuffer[i].GetComponent<Character>());
				}
			}

			CheckGroupCollision();
		}

		private void CheckGroupCollision()
		{
			// Walks backwards so a handler that removes the current entry does not shift entries
			// still to be visited; only entries of concrete type Group are reported.
			for (int i = _groups.Count - 1; i >= 0; i--)
			{
				if (_groups[i] is Group group)
					OnGroupCollide?.Invoke(group);
			}
		}

		public override void OnDynamicTriggerExit(Collider other)
		{
			RemoveObject(other);
		}

		private void RemoveObject(Collider other)
		{
			if (other == null) return;

			var go = other.gameObject;

			if (go == null) return;

			go.TryGetComponent(out ExtendedMonoBehavior emb);

			// Mirrors the enter chain so an object leaves the same list it joined; List.Remove
			// drops only the first matching entry.
			if (go.TryGetComponent(out IGroup IUnit))
			{
				_groups.Remove(IUnit);
			}
			else if (go.layer == LayerMask.NameToLayer("Building") && go.TryGetComponent(out Building building))
				_buildings.Remove(building);

			else if (go.layer == LayerMask.NameToLayer("Farmland") && go.TryGetComponent(out Farmland farmland))
				_farmlands.Remove(farmland);

			else if (go.layer == LayerMask.NameToLayer("Tower") && go.TryGetComponent(out Tower tower))
				_towers.Remove(tower);

			else if (go.layer == LayerMask.NameToLayer("Wall") && go.TryGetComponent(out Wall wall))
				_walls.Remove(wall);

			else if (go.layer == LayerMask.NameToLayer("Gate") && go.TryGetComponent(out Gate gate))
				_gates.Remove(gate);
			
			if (go.TryGetComponent(out DetectableObject detectableObject))
				_detectableObjects.Remove(detectableObject);

			OnObjectUndetected?.Invoke(emb);
		}

		private void Clear()
		{
			_groups.Clear();
			_buildings.Clear();
			_farmlands.Clear();
			_towers.Clear();
			_walls.Clear();
			_characters.Clear();
			_gates.Clear();
			_detectableObjects.Clear();
		}

		private void OnValidate()
		{
			sphereCollider = GetComponent<SphereCollider>();

			Assert.IsNotNull(sphereCollider);
		}
	}
}
