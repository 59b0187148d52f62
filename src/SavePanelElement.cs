/*
 * A save-list element whose button asks the owning SaveWindow to save under this entry's folder
 * name, or null when it has no path, along with the typed text.
 */
using System.IO;
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;

public class SavePanelElement : LoadSaveElement
{
	[SerializeField] private Button saveBtn;
	
	private void Start()
	{
		saveBtn.onClick.AddListener(Save);
	}

	private void Save()
	{
		var fileName = string.IsNullOrEmpty(DirPath) 
			? null 
			: new DirectoryInfo(DirPath).Name;
		
		((SaveWindow)DisplayerWindow).StartSaving(fileName, inputFieldSwitchComponent.Text);
	}

	protected override void SetEditControlsState(bool state)
	{
		base.SetEditControlsState(state);
		saveBtn.gameObject.SetActive(state);

		// Opening the edit controls replaces the new-file placeholder with the map's default save
		// name.
		if (state && inputFieldSwitchComponent.Text == SaveWindow.NewFileName)
		{
			inputFieldSwitchComponent.SetInputFieldText(SaveHandler.GetDefaultName(((SaveWindow)DisplayerWindow).Map));
		}
	}
}
