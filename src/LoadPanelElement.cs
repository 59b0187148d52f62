/*
 * A save-slot entry for the load window whose load button passes the slot's directory and save
 * info to LoadWindow.LoadPath and is shown only while the slot's toggle is on.
 */
using UI.EscMenu;
using UnityEngine;
using UnityEngine.UI;

public class LoadPanelElement : LoadSaveElement
{
    [SerializeField] private Button loadBtn;

    private void Start()
    {
        loadBtn.onClick.AddListener(Load);
    }

    private void Load()
    {
        ((LoadWindow)DisplayerWindow).LoadPath(DirPath, SaveInfoData);
    }

    protected override void SetEditControlsState(bool state)
    {
        base.SetEditControlsState(state);

        loadBtn.gameObject.SetActive(state);
    }
}
