/*
 * Asset holding the building menu's prefabs and materials: a window button prefab, action button
 * and action window prefabs, an expanding window prefab with its own expand button prefab, a hide
 * button, an inactive and a pressed material, and a resized header object. Each serialized field
 * is exposed by a read-only property of the same name, and the asset has no behaviour.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "BuildingMenuView",
    menuName = "Game Settings Containers/General/UI/BuildingMenuView")]
public class BuildingMenuView : ScriptableObject
{
    [SerializeField] private Button showWindowBtnPrefab;
    [SerializeField] private ButtonWithIcon actionBtnPrefab;
    [SerializeField] private GameObject actionWindowPrefab;
    [SerializeField] private ExpandingBuildingWindow expandingActionWindowPrefab;
    [SerializeField] private ButtonWithIcon expandActionBtnPrefab;
    [SerializeField] private UnityEngine.UI.Button hideBuildingMenuBtn;
    [SerializeField] private Material inactiveMaterial;
    [SerializeField] private GameObject resizedMainHeader;
    [SerializeField] private Material pressedMaterial;

    public Button ShowWindowBtnPrefab => showWindowBtnPrefab;
    
    public ButtonWithIcon ActionBtnPrefab => actionBtnPrefab;
    
    public GameObject ActionWindowPrefab => actionWindowPrefab;
    
    public ExpandingBuildingWindow ExpandingActionWindowPrefab => expandingActionWindowPrefab;
    
    public ButtonWithIcon ExpandActionBtnPrefab => expandActionBtnPrefab;

    public Button HideBuildingMenuBtn => hideBuildingMenuBtn;

    public Material InactiveMaterial => inactiveMaterial;

    public GameObject ResizedMainHeader => resizedMainHeader;

    public Material PressedMaterial => pressedMaterial;
}
