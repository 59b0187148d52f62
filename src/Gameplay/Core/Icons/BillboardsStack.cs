/*
 * Lays out a group of billboards around one shared point. Billboards are grouped into stacks keyed
 * by their stack settings. Every LateUpdate recomputes the shared centre from the active
 * billboards, merges icons for the same resource, and places each active billboard by its stack
 * and its place within the stack, widening the spacing while one is hovered. OnEmpty fires when a
 * removal leaves every stack empty, and the nested pool clears the stacks on despawn.
 */
using System;
using System.Collections.Generic;
using Gameplay.GameResources;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Sirenix.OdinInspector;
using UI.MapIcons;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Core.Icons
{
	[UsedImplicitly]
	public class BillboardsStack : MonoBehaviour
	{
		public event Action<BillboardsStack> OnEmpty;

		[SerializeField, Range(1, 4)]
		private float _expandMaxValue = 1.5f;
		
		[SerializeField]
		private float _expandSpeed = 10f;
		
		/// <summary>
		/// Maps each distinct stack settings object to its slot in _billboards; entries are never
		/// removed, so a slot stays assigned through Remove and Clear.
		/// </summary>
		private readonly Dictionary<BillboardStackSettings, int> _stackId = new();
		/// <summary>
		/// Slots fill from 0 upward, so the first null slot ends the used range; at most 10
		/// distinct stack settings fit.
		/// </summary>
		private readonly List<Billboard>[] _billboards = new List<Billboard>[10];
		private int _lastIndex;
		private Vector3 _center = Vector3.zero;
		private float _expandValue = 1f;
		public bool Static;
		public Vector3 StaticPosition;
		private bool _expand;
		/// <summary>
		/// Number of non-empty stacks minus one, e.g. 3 stacks give 2; it drives the offset that
		/// shifts the whole layout.
		/// </summary>
		private int _stacksCount;
		/// <summary>
		/// Lowest default click priority among active clickable billboards, or int.MaxValue when
		/// there are none.
		/// </summary>
		private int _minClickPriority;

		private readonly Dictionary<ResourceID, Billboard> _resourcesToBillboards = new();

		private void OnDrawGizmos()
		{
		}

		public void Add(Billboard billboard)
		{
			if (!_stackId.ContainsKey(billboard.StackSettings))
			{
				_stackId.Add(billboard.StackSettings, _lastIndex);
				_billboards[_lastIndex] = new List<Billboard> { billboard };
				_lastIndex++;
				return;
			}

			// Later billboards with known settings go through AddSorted, keeping the stack
			// ordered.
			_billboards[_stackId[billboard.StackSettings]].AddSorted(billboard);
		}

		private void CalculateSizeAndCenter()
		{
			_center = Vector3.zero;
			// Starts at 0, so if every stack sits below zero the centre's height is 0.
			var maxYPosition = 0f;
			_stacksCount = 0;
			_minClickPriority = int.MaxValue;
			var itemsCount = 0;
			for (var index = 0; index < _billboards.Length; index++)
			{
				var billboards = _billboards[index];
				if (billboards.IsNullOrEmpty()) continue;
				var isStackThere = false;

				for (var i = 0; i < billboards.Count; i++)
				{
					var billboard = billboards[i];
					if (!billboard.gameObject.activeInHierarchy) continue;
					isStackThere = true;
					if (billboard.Clickable != null &&
					    _minClickPriority > billboard.Clickable.DefaultClickPriority)
					{
						_minClickPriority = billboard.Clickable.DefaultClickPriority;
					}

					// Averages the parents' positions, not the billboards', so the centre does not
					// follow the offsets applied in LateUpdate.
					var position = billboard.transform.parent.position;
					_center += position;
					itemsCount++;
				}

				if (!isStackThere) continue;

				_stacksCount++;
				// Height comes from the stack's first billboard even if that one is inactive.
				var yPosition = billboards[0].transform.position.y;
				if (yPosition > maxYPosition) maxYPosition = yPosition;
			}

			_stacksCount--;

			if (itemsCount > 0) _center /= itemsCount;

			_center = _center.SetY(maxYPosition);
			if (Static) _center = StaticPosition;
			transform.position = _center;
		}

		public bool Remove(Billboard billboard)
		{
			if (_stackId.TryGetValue(billboard.StackSettings, out var index))
			{
				if (_billboards[index].Remove(billboard))
				{
					// Empty lists stay in their slots, so IsEmpty checks list contents rather than
					// slots.
					if (IsEmpty()) OnEmpty?.Invoke(this);
					return true;
				}
			}

			return false;
		}

		private bool IsEmpty()
		{
			foreach (var billboards in _billboards)
			{
				if (!billboards.IsNullOrEmpty()) return false;
			}

			return true;
		}

		public void LateUpdate()
		{
			CalculateSizeAndCenter();
			// SmoothStep moves the value part way toward the expanded or resting size each frame.
			// _expand is then reset and set again only by a hovered billboard in the loop below,
			// so hovering takes effect from the next frame.
			_expandValue = _expand
				? Mathf.SmoothStep(_expandValue, _expandMaxValue, Time.deltaTime * _expandSpeed)
				: Mathf.SmoothStep(_expandValue, 1, Time.deltaTime * _expandSpeed);
			_expand = false;

			var stackIndex = 0;
			for (var index = 0; index < _billboards.Length; index++)
			{
				var billboards = _billboards[index];
				if (billboards == null) break;
				if (billboards.Count == 0) continue;
				var isStackThere = false;

				var billboardIndex = 0;
				// Merging runs before positioning, so the billboards it hides are skipped by the
				// active check below.
				StackResources(billboards);
				for (var i = 0; i < billboards.Count; i++)
				{
					var billboard = billboards[i];
					if (!billboard.gameObject.activeInHierarchy) continue;
					isStackThere = true;
					if (billboard.IsHovered)
					{
						_expand = true;
					}

					if (billboard.SortingGroup != null)
					{
						// Earlier billboards draw on top: with 3 active entries they get 3, 2, 1.
						// The index counts only active billboards, while Count includes hidden
						// ones.
						billboard.SortingGroup.sortingOrder = billboards.Count - billboardIndex;
					}

					if (billboard.Clickable != null)
					{
						// With a minimum of 5 and 3 entries the priorities are 7, 6, 5, so the
						// last active billboard gets the minimum.
						billboard.Clickable.SetTemporaryClickPriority(_minClickPriority + billboards.Count - billboardIndex - 1);
					}

					var transform = billboard.transform;
					if (billboard.StackSettings.stackType == BillboardStackSettings.StackType.Vertical)
					{
						// Stacks spread along the billboard's right axis and items rise along up;
						// e.g. with 2 stacks, spacing 4 and size 1, the second stack lands 4 - 2 =
						// 2 units right of the centre and the first at -2.
						var offsetXFromCenter = transform.right * (_stacksCount * 2);
						var offsetXFromCenterEveryStack =
							transform.right * (billboard.StackSettings.SpacingBetweenStacks * stackIndex *
							                   billboard.SizeMultiplier);
						var offsetYIndex = transform.up *
						                   (billboard.StackSettings.SpacingInStack * billboardIndex *
						                    billboard.SizeMultiplier * _expandValue);

						transform.position =
							_center + offsetXFromCenterEveryStack + offsetYIndex - offsetXFromCenter;
					}
					else
					{
						// Horizontal stacks swap the axes: items spread along right and stacks
						// along up.
						var offsetYFromCenter = transform.up * (_stacksCount * 2);
						var offsetXIndex = transform.right *
						                   (billboard.StackSettings.SpacingInStack * billboardIndex *
						                    billboard.SizeMultiplier * _expandValue);
						var offsetYFromCenterEveryStack = transform.up *
						                                  (billboard.StackSettings.SpacingBetweenStacks *
						                                   stackIndex * billboard.SizeMultiplier);

						transform.position =
							_center + offsetXIndex + offsetYFromCenterEveryStack - offsetYFromCenter;
					}

					billboardIndex++;
				}

				if (isStackThere) stackIndex++;
			}
		}

		/// <summary>
		/// For each resource id among icons without a resource container, the first billboard in
		/// the list becomes the main one; the dictionary is cleared afterwards so merging never
		/// crosses stacks.
		/// </summary>
		private void StackResources(List<Billboard> billboards)
		{
			for (var i = 0; i < billboards.Count; i++)
			{
				var billboard = billboards[i];
				var resourceIcon = billboard._relatedResourceIcon;
				if (resourceIcon is not null && !resourceIcon.HasResourceContainer() &&
				    !_resourcesToBillboards.ContainsKey(resourceIcon.ResourceID))
				{
					_resourcesToBillboards.Add(resourceIcon.ResourceID, billboard);
				}
			}

			foreach (var pair in _resourcesToBillboards)
			{
				CreateResourceStack(pair.Value, billboards);
			}

			_resourcesToBillboards.Clear();
		}

		private void CreateResourceStack(Billboard mainBillboard, List<Billboard> billboards)
		{
			var mainResourceIcon = mainBillboard._relatedResourceIcon;
			float quantity = mainResourceIcon.Quantity;
			for (var i = 0; i < billboards.Count; i++)
			{
				var billboard = billboards[i];
				if (mainBillboard == billboard) continue;

				var resourceIcon = billboard._relatedResourceIcon;
				if (resourceIcon is not null && !resourceIcon.HasResourceContainer() &&
				    resourceIcon.ResourceID == mainResourceIcon.ResourceID)
				{
					// Duplicates are hidden and their quantities added, e.g. 3 + 2 shows 5 on the
					// main billboard.
					billboard.gameObject.SetActive(false);
					quantity += resourceIcon.Quantity;
				}
			}

			// Reactivated so the main billboard is visible even if an earlier pass hid it.
			mainBillboard.gameObject.SetActive(true);
			mainResourceIcon.SetQuantityText(quantity);
		}
		
		public Vector3 GetStackPosition(Billboard billboard)
		{
			if (!_stackId.ContainsKey(billboard.StackSettings)) return _center;
			// Unknown settings fall back to the centre; otherwise this returns the first
			// billboard's current position, which needs that stack to be non-empty.
			return _billboards[_stackId[billboard.StackSettings]][0].transform.position;
		}

		private void Clear()
		{
			for (var index = 0; index < _billboards.Length; index++)
			{
				var billboards = _billboards[index];
				// Lists are emptied but kept, along with the settings-to-slot map, for reuse after
				// respawn.
				if (billboards == null) break;
				billboards.Clear();
			}
		}

		[UsedImplicitly]
		public class Pool : MonoMemoryPool<BillboardsStack>
		{
			protected override void OnDespawned(BillboardsStack item)
			{
				item.Clear();
				// Static is reset so a reused stack computes its own centre again.
				item.Static = false;
				base.OnDespawned(item);
			}
		}
	}
}
