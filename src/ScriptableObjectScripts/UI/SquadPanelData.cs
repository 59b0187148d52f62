/*
 * Holds squad panel settings set in the editor: the SquadLabel prefab, label colours for the
 * normal and selected states, and a material for the selected label. Each is exposed through a
 * read-only property.
 */
using UI;
using UnityEngine;

namespace ScriptableObjectScripts.UI
{
    [CreateAssetMenu(fileName = "SquadPanelData", menuName = "Game Settings Containers/General/UI/SquadPanelData")]
    public class SquadPanelData : ScriptableObject
    {
        [SerializeField] private SquadLabel labelPrefab;
        [SerializeField] private Color normalLabelColor;
        [SerializeField] private Color selectedLabelColor;
        [SerializeField] private Material selectedLabelMaterial;
        public SquadLabel LabelPrefab => labelPrefab;
        public Color NormalLabelColor => normalLabelColor;
        public Color SelectedLabelColor => selectedLabelColor;
        public Material SelectedLabelMaterial => selectedLabelMaterial;
        
    }
}
