/*
 * Base window that lists saves as toggle elements in a scroll view. Show destroys and unregisters
 * the old elements, spawns one element per save that has data, newest first, and scrolls to the
 * top. Subclasses supply the prefab and can spawn extra elements through SpawnPanelElement.
 * Thumbnails load lazily: each scroll starts loading for elements that are visible, not empty and
 * not yet started. A static delete event, subscribed from Awake to OnDestroy, removes the element
 * with the matching directory path.
 */
using System.Collections.Generic;
using DecisionPopup;
using GameInput;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using UI.EscMenu;

public abstract class SaveDisplayerWindow : MenuPanel
{
	protected abstract LoadSaveElement LoadSavePanelElementPrefab { get; }
	

	[SerializeField] protected ToggleGroup toggleGroup;
	[SerializeField] private ScrollRect scrollRect;
	
	[Inject] protected SaveUIConfig SaveUIConfig;
	[Inject] public DecisionPopupController decisionPopupController;
	[Inject] private KeyboardControllersManager _keyboardControllersManager;
	
	private readonly List<LoadSaveElement> _loadSaveElements = new List<LoadSaveElement>();
	private Transform _parent;
	
	protected override void Awake()
	{
		base.Awake();
        // Elements are parented under the toggle group's transform, so the list lives inside the
        // group object.
        _parent = toggleGroup.transform;

        scrollRect.onValueChanged.AddListener(OnScroll);
        LoadSaveElement.OnDeleteSave += OnDeleteSave;
    }

	private void OnDestroy()
	{
		LoadSaveElement.OnDeleteSave -= OnDeleteSave;
	}

	public virtual void Show()
	{
		if (_loadSaveElements.Count > 0)
		{
			for (int i = _loadSaveElements.Count - 1; i >= 0; i--)
			{
				LoadSaveElement loadSaveElement = _loadSaveElements[i];
				toggleGroup.UnregisterToggle(loadSaveElement.Toggle);
				Destroy(loadSaveElement.gameObject);
			}
			_loadSaveElements.Clear();
		}

		InitSaveElements();

		scrollRect.verticalNormalizedPosition = 1;
	}

	private void InitSaveElements()
	{
		var saves = SaveHandler.GetSavesFromYoungest();

		for (int i = 0; i < saves.Count; i++)
		{
			var saveData = saves[i];
			if (saveData.Data == null)
			{
				continue;
			}
			
			var newElement = SpawnPanelElement();
			newElement.SetSaveNameText(saveData.Data.Name);
            // The flag is true for the first five entries of the save list, and entries skipped
            // for missing data still count toward those five.
            newElement.RefreshPanel(saveData, i < 5);
		}
    }

	protected LoadSaveElement SpawnPanelElement()
	{
		var newElement = Instantiate(LoadSavePanelElementPrefab, _parent);
		newElement.AssignDisplayerWindow(this);

		var toggle = newElement.Toggle;
		toggleGroup.RegisterToggle(toggle);
		toggle.group = toggleGroup;

		_loadSaveElements.Add(newElement);

		return newElement;
	}

	public void OnPopupClosed()
	{
		_keyboardControllersManager.SetPreviousKeyboardController();
	}

	public void SetEmptyKeyboardController()
	{
		_keyboardControllersManager.SetKeyboardController<EmptyKeyboardController>();
	}

	private void OnScroll(Vector2 arg0)
	{
		for (int i = 0; i < _loadSaveElements.Count; i++)
		{
			LoadSaveElement element = _loadSaveElements[i];
			if (element.LoadingTextureStarted == false && element.IsEmptySlot() == false && element.rectTransform.IsVisibleFrom(null))
			{
				element.StartLoadTexture();
			}
		}
	}

	private void OnDeleteSave(string dirPath)
	{
		for (int i = 0; i < _loadSaveElements.Count; i++)
		{
			var loadSaveElement = _loadSaveElements[i];
			if (loadSaveElement.DirPath == dirPath)
			{
				Destroy(loadSaveElement.gameObject);
				// Stops at the first element whose path matches.
				_loadSaveElements.RemoveAt(i);
				break;
			}
		}
	}
}
