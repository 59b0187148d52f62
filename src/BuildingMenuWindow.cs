/*
 * Builds one section of the building menu on a BuildingMenuCanvas. Init stores the canvas, runs
 * the SpawnExpandingActions hook that subclasses override, sets a prefixed Id and then has the
 * canvas spawn this section's main button. AddViewButton spawns buttons from the prefab passed to
 * AssignSectionBtnPrefab and keeps them in ViewButtons.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingMenuWindow
{
    private UI.BuildingMenuCanvas _gameInterface;
    
    public string Id { get; private set; }
    public UI.ButtonWithIcon SectionButton { get; private set; }
    public List<UI.ButtonWithIcon> ViewButtons = new List<UI.ButtonWithIcon>();

    private UI.ButtonWithIcon _btnPrefab;

    public virtual void Init(UI.BuildingMenuCanvas gameInterfaceCanvas, string id)
    {
        _gameInterface = gameInterfaceCanvas;
        
        // Runs before Id and SectionButton are set, so an override that reads either one sees its
        // earlier value, which is null on the first Init.
        SpawnExpandingActions();

        // An id of "Farm" gives "Code.buildingMenu.MainSectionButtons_Farm".
        Id = "Code.buildingMenu.MainSectionButtons_" + id;
        
        SectionButton = _gameInterface.SpawnMainSectionButton(this);
    }
    
    public UI.ButtonWithIcon AddViewButton(string id)
    {
        // The prefab must be assigned first; if it is not, null is handed to the canvas.
        UI.ButtonWithIcon btn = _gameInterface.SpawnExpandingSectionBtn(id, _btnPrefab);
        ViewButtons.Add(btn);
        return btn;
    }

    internal void AssignSectionBtnPrefab(UI.ButtonWithIcon sectionBtnPrefab)
    {
        _btnPrefab = sectionBtnPrefab;
    }
    
    protected virtual void SpawnExpandingActions()
    {
        // Implement in subclasses
    }
}
