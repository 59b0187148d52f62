/*
 * One toggle in the POI filter panel, bound to a single archetype. Construct sets the archetype,
 * icon and starting state and wires the click and pointer events. Each state change raises
 * ActiveStateChanged and recolours the icon. Hover highlighting applies only while the toggle is
 * unselected, and Update restores the highlight when the pointer is still over a toggle that has
 * just been deselected.
 */
using System;
using Gameplay.ObjectOnMap.POI;
using Gameplay.Units.Cursors;
using ScriptableObjectScripts.UI;
using UI.ViewLayers;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FilterPoiTypeButton : MonoBehaviour
{
	[SerializeField]
	private Image icon;

	[SerializeField]
	private Image background;

	[SerializeField]
	private Button button;

	[SerializeField]
	private Color onColor;

	[SerializeField]
	private Color onMouseColor;

	[SerializeField]
	private Color onMouseIconColor;

	[SerializeField]
	private Color offColor;

	[SerializeField]
	protected EventTriggerComponent eventTrigger;

	private PoiArchetype _filterArchetype;

	private bool _isSelected;

	private bool _isBlocked;

	private bool _isPointerEnter;

	private bool _isHighlighted;

	public Button Button => button;

	public event Action<PoiArchetype, bool> ActiveStateChanged;

	public virtual void Construct(FilterPoiGroupData filterPoiGroupData)
	{
		_filterArchetype = filterPoiGroupData.Archetype;
		SetTypeIconSprite(filterPoiGroupData.IconSprite);
		SetActiveState(filterPoiGroupData.ActiveOnStart);
		button.onClick.AddListener(HandleButtonClick);
		eventTrigger.OnPointerEnterAction += HandleOnPointerEnter;
		eventTrigger.OnPointerExitAction += HandleOnPointerExit;
	}

	private void SetTypeIconSprite(Sprite iconSprite)
	{
		icon.sprite = iconSprite;
	}

	protected virtual void HandleOnPointerEnter(PointerEventData eventData)
	{
		_isPointerEnter = true;
		if (!_isSelected)
		{
			Highlight();
		}
	}

	protected virtual void HandleOnPointerExit(PointerEventData eventData)
	{
		_isPointerEnter = false;
		if (!_isSelected)
		{
			Unhighlight();
		}
	}

	private void Update()
	{
		// After a click deselects the toggle under the pointer, SetupColor clears _isHighlighted,
		// so on the next frame this branch highlights it again.
		if (_isPointerEnter && !_isSelected && !_isHighlighted)
		{
			Highlight();
		}
	}

	private void OnDestroy()
	{
		button.onClick.RemoveListener(HandleButtonClick);
		// Unity's bool conversion skips the unsubscription when the trigger is unassigned or
		// already destroyed.
		if ((bool)eventTrigger)
		{
			eventTrigger.OnPointerEnterAction -= HandleOnPointerEnter;
			eventTrigger.OnPointerExitAction -= HandleOnPointerExit;
		}
	}

	/// <summary>
	/// The event fires even when status equals the current state, so listeners receive every call.
	/// </summary>
	public void SetActiveState(bool status)
	{
		_isSelected = status;
		this.ActiveStateChanged?.Invoke(_filterArchetype, _isSelected);
		SetupColor();
	}

	private void HandleButtonClick()
	{
		if (!_isBlocked)
		{
			SetActiveState(!_isSelected);
			// After a toggle, the cursor is reset to the default one unless the squad cursor is
			// active.
			if (!(GameInput.CursorsManager.CurrentCursor is SquadCursor))
			{
				GameInput.CursorsManager.SelectDefaultCursor();
			}
		}
	}

	/// <summary>
	/// A selected toggle uses onColor and an unselected one uses onMouseColor, the same colour
	/// Unhighlight applies. Clearing _isHighlighted lets Update or the pointer handlers highlight
	/// again.
	/// </summary>
	private void SetupColor()
	{
		icon.color = (_isSelected ? onColor : onMouseColor);
		_isHighlighted = false;
	}

	protected virtual void Highlight()
	{
		icon.color = onMouseIconColor;
		_isHighlighted = true;
	}

	protected virtual void Unhighlight()
	{
		icon.color = onMouseColor;
		_isHighlighted = false;
	}
}
