/*
 * Asset holding the references for the area-work menu: its button, options panel, active, inactive
 * and pressed materials, and a cursor texture. It has no behaviour of its own and exposes each
 * field through a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "AreaWorkMenuView", 
    menuName = "Game Settings Containers/General/UI/AreaWorkMenuView")]
public class AreaWorkMenuView : ScriptableObject
{
    [SerializeField] private Button areaWork;
    [SerializeField] private UI.AreaWork.AreaWorkOptionsPanel areaWorkOptionsPanel;
    [SerializeField] private Material activeMaterial;
    [SerializeField] private Material inactiveMaterial;
    [SerializeField] private Texture2D areaWorkCursor;
    [SerializeField] private Material pressedMaterial;
    public Material PressedMaterial => pressedMaterial;

    public Button AreaWork => areaWork;
    public UI.AreaWork.AreaWorkOptionsPanel OptionsPanel => areaWorkOptionsPanel;
    public Material ActiveMaterial => activeMaterial;
    public Material InactiveMaterial => inactiveMaterial;
    public Texture2D AreaWorkCursor => areaWorkCursor;
}
