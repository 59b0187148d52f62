/*
 * Defines a config asset that holds three prefab references for save and load UI elements, exposed
 * as read-only properties and created from the Configs/UI menu.
 */
using Gameplay.GameResources;
using JutsuGamesConfig.Runtime;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/UI/SaveUIConfig", fileName = "SaveUIConfig", order = 0)]
public class SaveUIConfig : Config
{
    [SerializeField]
    private LoadSaveElement loadSaveElementPrefab;

    [SerializeField]
    private SavePanelElement savePanelElement;

    [SerializeField]
    private LoadPanelElement loadPanelElement;

    public LoadSaveElement LoadSaveElementPrefab => loadSaveElementPrefab;

    public SavePanelElement SavePanelElement => savePanelElement;

    public LoadPanelElement LoadPanelElement => loadPanelElement;
}
