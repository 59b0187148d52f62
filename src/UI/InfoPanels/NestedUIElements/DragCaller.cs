/*
 * Base for UI elements that start a drag on pointer down. Unless it is blocked or the subclass
 * reports it unavailable, it locks camera dragging, notifies its reactor and raises OnDragStart
 * with the subclass's data. Pointer up or HandleDragCanceled lift the lock and notify the reactor
 * again.
 */
using System;
using Cameras;
using Controllers.Dragging;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.InfoPanels.NestedUIElements
{
	public abstract class DragCaller : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
		[SerializeField] protected Image imageToCopy;
		[SerializeField] private DragReactor dragReactor;

		/// <summary>
		/// The element starts blocked, so no drag can begin until SetStatus(false) is called.
		/// </summary>
		private bool _isBlocked = true;
		private bool _isDragging;

		public event Action<DragData> OnDragStart;
		public event Action OnDragEnd;

		public abstract DragData CreateDragData();

		public void SetStatus(bool isBlocked) => _isBlocked = isBlocked;

		public void OnPointerDown(PointerEventData eventData)
		{
			if (_isBlocked || !IsAvailable()) return;

			GameCamera.Active.BlockDragging();
			dragReactor.ReactOnDragStart();
			
			var dragData = CreateDragData();
			
			// A null result skips the start event but still marks the drag active, so pointer up
			// still unlocks the camera.
			if (dragData != null) 
				OnDragStart?.Invoke(dragData);	

			_isDragging = true;
		}

		protected virtual bool IsAvailable() => true; 

		public void OnPointerUp(PointerEventData eventData)
		{
			if (!_isDragging) return;

			GameCamera.Active.UnlockDragging();
			dragReactor.ReactOnDragEnd();
			
			OnDragEnd?.Invoke();
			_isDragging = false;
		}
		
		public void HandleDragCanceled()
		{
			_isDragging = false;
			GameCamera.Active.UnlockDragging();
			dragReactor.ReactOnDragEnd();
		}

		public void OnDrag(PointerEventData eventData)
		{
		}
	}
}
